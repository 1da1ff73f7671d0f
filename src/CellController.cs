/*
 * Holds the letter grid for one puzzle. DetectTableParameters sizes a square grid from the letter
 * count. CreateBubles must run after it, because it builds the row and column matrix from RowCount
 * and ColumnCount. It then stores the words sorted longest first and passes them on to
 * SymbolsUtils.
 */
using System.Collections.Generic;
using UnityEngine;

public class CellController
{
    public List<string> Words = new List<string>();

    public int CellCount;
    public int BubbleCount;

    public int RowCount;
    public int ColumnCount;

    public List<CellBubble>              Bubbles       = new List<CellBubble>();
    public List<List<CellBubble>> BubblesMatrix = new List<List<CellBubble>>();

    /// <summary>
    /// Picks the smallest square that fits every letter. For example, 10 letters gives sqrt 3.16,
    /// which rounds up to 4, so the grid is 4 by 4 with 16 cells. A count below 1 returns early and
    /// keeps the previous values.
    /// </summary>
    public void DetectTableParameters(int lettersCount)
    {
        if (lettersCount < 1)
            return;

        BubbleCount = lettersCount;

        float sqrt = Mathf.Sqrt(BubbleCount);
        sqrt = Mathf.Ceil(sqrt);
        RowCount = ColumnCount = (int)sqrt;

        CellCount  = RowCount * ColumnCount;

    }

    public void CreateBubles(List<CellBubble> _bubles, List<string> _words)
    {
        Bubbles  = _bubles;

        BubblesMatrix  = BubblesFabric.CreateBubblesMatrix(_bubles, RowCount,  ColumnCount);

        Words = _words;
        // The lambda's parameters are named in reverse order, so the sort is descending by length.
        // It sorts the caller's list in place, because Words refers to the same list.
        Words.Sort((string b, string a) => { return a.Length.CompareTo(b.Length); });

        // Runs after the sort, so the bubbles receive the words longest first.
        SymbolsUtils.InitBubbles(Bubbles, Words);
    }

    public void SetCellsFinded(List<CellBubble> cells)
    {
        foreach(var cell in cells)
        {
            cell.isFinded = true;
        }
    }
}
