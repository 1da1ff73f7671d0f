/*
 * Parses CSV text line by line into lists of cells, then copies them into a rectangular grid.
 * SplitCsvGrid calls SplitCsvLine once per non-empty line, and LocalizationManager reads the
 * resulting grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Splits CSV text into a grid indexed [column, row]; row 0 is the header. A quoted cell may hold
/// commas, and "" inside quotes stands for one quote.
/// </summary>
public class CSVReader
{
    public static string[,] SplitCsvGrid(string csvText)
    {
        // Splitting on '\n' first means a quoted cell cannot span lines; a trailing '\r' is cut
        // from each line and empty lines are dropped.
        var rows = csvText.Split('\n')
            .Select(l => l.TrimEnd('\r'))
            .Where(l => l.Length > 0)
            .Select(SplitCsvLine)
            .ToList();

        int width = rows.Count == 0 ? 0 : rows.Max(r => r.Count);
        var grid = new string[width, rows.Count];
        for (int y = 0; y < rows.Count; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Short rows are padded: with rows of 3 and 2 cells, width is 3 and grid[2, 1] is
                // empty.
                grid[x, y] = x < rows[y].Count ? rows[y][x] : string.Empty;
            }
        }
        return grid;
    }

    public static List<string> SplitCsvLine(string line)
    {
        var cells = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
            {
                cell.Append('"');
                i++;
            }
            else if (c == '"')
            {
                quoted = !quoted;
            }
            else if (c == ',' && !quoted)
            {
                cells.Add(cell.ToString());
                cell.Clear();
            }
            else
            {
                cell.Append(c);
            }
        }
        // The last cell is added after the loop, so "a,b," yields three cells, the last one empty.
        cells.Add(cell.ToString());
        return cells;
    }
}
