/*
 * Builds the bubble UI: the main bubble grid, the rows of small bubbles that show each word's
 * letters, and the word rows of the completion screen. CreateBubbleGameObject instantiates hidden
 * bubbles and sizes the grid, and CreateBubblesMatrix then arranges those cells into rows and
 * links each cell to its neighbours. The small-bubble and completion builders size their cells
 * from a container's rect and the longest word, then instantiate one bubble per upper-cased
 * letter.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BubblesFabric : MonoBehaviour
{
    /// <summary>
    /// Cells are taken from Bubbles in order, row by row, and location is (column, row), so the
    /// list needs at least RowCount * ColumnCount entries. Neighbours are linked in a second pass
    /// because a cell's lower neighbours only exist once the whole matrix is built.
    /// </summary>
    public static List<List<CellBubble>> CreateBubblesMatrix(List<CellBubble> Bubbles, int RowCount, int ColumnCount)
    {
        var matrix = new List<List<CellBubble>>();
        int current = 0;

        for (int i = 0; i < RowCount; ++i)
        {
            List<CellBubble> subList = new List<CellBubble>();
            for (int j = 0; j < ColumnCount; ++j)
            {
                Bubbles[current].location = new Vector2(j, i);
                subList.Add(Bubbles[current]);
                current++;
            }
            matrix.Add(subList);
        }

        for (int i = 0; i < RowCount; i++)
        {
            for (int j = 0; j < ColumnCount; j++)
            {
                InitBorderElements(matrix, matrix[i][j], RowCount, ColumnCount);
            }
        }

        return matrix;
    }

    /// <summary>
    /// Adds each existing cell among the eight around this one to its borderObjects: in a 3x3 grid
    /// a corner gets 3, an edge cell 5 and the centre 8.
    /// </summary>
    static void InitBorderElements(List<List<CellBubble>> BubblesMatrix, CellBubble cell, int RowCount, int ColumnCount)
    {
        Vector2 location = cell.location;
        for (int i = -1; i < 2; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                if (j == 0 && i == 0)
                {
                    continue;
                }

                if (location.x + j >= 0 && location.x + j < ColumnCount && location.y + i >= 0 && location.y + i < RowCount)
                {
                    cell.borderObjects.Add(BubblesMatrix[(int)location.y + i][(int)location.x + j]);
                }
            }
        }
    }

    /// <summary>
    /// Cell side is a third of the container width. Fewer than 5 bubbles get constraint count 2 and
    /// cells 30 larger, more than 10 get 4, and 5 to 10 get 3. With width 900 and 4 bubbles the
    /// cells are 330 by 330.
    /// </summary>
    public static List<CellBubble> CreateBubbleGameObject(int bubbleCount, GameObject prefab, GameObject container)
    {
        var cellBubbles = new List<CellBubble>();
        var width = container.GetComponent<RectTransform>().sizeDelta.x;
        var cellWidth = width / 3;
        Vector2 newSize = new Vector2(cellWidth, cellWidth);
        if (bubbleCount < 5)
        {
            newSize = new Vector2(cellWidth + 30, cellWidth + 30);
            container.GetComponent<GridLayoutGroup>().constraintCount = 2;
        }

        else if (bubbleCount > 10)
        {
            newSize = new Vector2(cellWidth, cellWidth);
            container.GetComponent<GridLayoutGroup>().constraintCount = 4;
        }

        else
        {
            container.GetComponent<GridLayoutGroup>().constraintCount = 3;
        }

        container.GetComponent<GridLayoutGroup>().cellSize = newSize;

        for (int i = 0; i < bubbleCount; i++)
        {
            GameObject bubble = Instantiate(prefab, Vector2.zero, Quaternion.identity, container.transform);
            // The Image and both text components start disabled, so the bubble is invisible until
            // other code enables them; location is set later by CreateBubblesMatrix.
            bubble.GetComponent<Image>().enabled = false;
            bubble.GetComponentInChildren<TextMeshProUGUI>().enabled = false;
            bubble.GetComponentInChildren<Text>().enabled = false;
            CellBubble cell = new CellBubble();
            cell.bubble = bubble;
            cell.index = i;

            cellBubbles.Add(cell);
        }

        return cellBubbles;
    }

    public static List<CellSmallBubble> CreateSmallBubblesGameObjects(int _hintUsed, List<string>_words, GameObject PrefaSmallBubble, GameObject ContainerSmallBubble, GameObject ContainerPanelSmallBubble)
    {
        List<CellSmallBubble> Cells = new List<CellSmallBubble>();
        Vector2 newSize = DetectSizeSmallBubble(ContainerPanelSmallBubble, _words);
        float cellSpacing = newSize.y;
        int index = 0;

        for (int i = 0; i < _words.Count; i++)
        {
            var cellSmallBubble = new CellSmallBubble(i , _words[i]);
            GameObject ContainerCellsSmallBubble = Instantiate(ContainerSmallBubble, Vector2.zero, Quaternion.identity, ContainerPanelSmallBubble.transform);
            ContainerCellsSmallBubble.GetComponent<RectTransform>().sizeDelta = newSize;
            char[] currentWord = _words[i].ToUpper().ToCharArray();
            // HintManager opens letters round the words (every first letter, then every second
            // letter...), passing over words that are too short; letter j of this word is opened by
            // the hint that counts every letter up to it in that order, so count is how many of
            // this word's letters the used hints reached.
            int count = 0;
            // With the words cat and go and _hintUsed 3, the orders for cat are 1, 3 and 5, so
            // count is 2 and C and A are shown; for go they are 2 and 4, so only G is shown. With
            // _hintUsed 0 every letter of a non-empty word is hidden.
            for (int j = 0; j < currentWord.Length; j++)
            {
                int order = 0;
                for (int v = 0; v < _words.Count; v++)
                    order += System.Math.Min(_words[v].Length, v <= i ? j + 1 : j);
                if (order <= _hintUsed)
                    count++;
            }

            // Order grows with j, so the opened letters always form a prefix: the first count
            // letters are shown, and count drops by one per letter so the rest are hidden.
            foreach (var litera in currentWord)
            {
                string actuallitera = litera.ToString();
                var smallBubble = Instantiate(PrefaSmallBubble, Vector2.zero, Quaternion.identity, ContainerCellsSmallBubble.transform);
                // index runs across all words, so the names are unique within the panel.
                smallBubble.name = "small word " + index;
                index++;
                smallBubble.GetComponentInChildren<TextMeshProUGUI>().text = actuallitera;
                if (count > 0)
                {

                    smallBubble.GetComponentInChildren<TextMeshProUGUI>().enabled = true;

                }
                else
                {
                    smallBubble.GetComponentInChildren<TextMeshProUGUI>().enabled = false;
                }

                cellSmallBubble.bubble.Add(smallBubble);
                count--;
            }
            Cells.Add(cellSmallBubble);

            // Letter cells are squares whose side is the row height from DetectSizeSmallBubble,
            // spaced by a tenth of that side.
            ContainerCellsSmallBubble.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cellSpacing, cellSpacing);
            ContainerCellsSmallBubble.GetComponent<GridLayoutGroup>().spacing = new Vector2(cellSpacing / 10, cellSpacing / 10);
            ContainerPanelSmallBubble.GetComponent<VerticalLayoutGroup>().spacing = cellSpacing / 10;
        }

        return Cells;
    }

    public static void CreateCompleteGameBubles(GameObject PrefabBubbleCompleteGame, List<string> _words, GameObject PrefabPanelBubbleWordCompleteGame, GameObject ContainerCompleteGameWords)
    {
        int count = _words.Count;
        if (count == 0)
        { return; }
        // The int cast applies to the height before the division, so with height 500 and 3 words
        // each row is 166 high; an empty list returns before dividing.
        int rowHeight = (int)ContainerCompleteGameWords.GetComponent<RectTransform>().rect.height / count;
        Vector2 newSize = new Vector2(ContainerCompleteGameWords.GetComponent<RectTransform>().rect.width, rowHeight);
        // The panel passed in is resized before cloning, so every instantiated word row copies
        // this size and cell size.
        PrefabPanelBubbleWordCompleteGame.GetComponent<RectTransform>().sizeDelta = newSize; // init panel size
        Vector2 size = DetectCellSizeWordComplete(newSize, _words);
        PrefabPanelBubbleWordCompleteGame.GetComponent<GridLayoutGroup>().cellSize = new Vector2(size.x , size.y);
        for (int i = 0; i < count; i++)
        {
           
                GameObject ContainerCompleteWord = Instantiate(PrefabPanelBubbleWordCompleteGame, Vector2.zero, Quaternion.identity, ContainerCompleteGameWords.transform);
                char[] literi = _words[i].ToUpper().ToCharArray();

                foreach (var litera in literi)
                {
                    string leter = litera.ToString();
                    GameObject bubble = Instantiate(PrefabBubbleCompleteGame, Vector2.zero, Quaternion.identity, ContainerCompleteWord.transform);
                    bubble.GetComponentInChildren<TextMeshProUGUI>().text = leter;
                    
                }
            
        }

    }

   /// <summary>
   /// Row height starts at 70% of the container height split over the words. If the longest word's
   /// letters plus a tenth of spacing each would exceed the width, it becomes 85% of the width over
   /// the letter count: a 1000 by 400 container with 4 words gives 70, kept for 12 letters (924)
   /// but cut to about 56.7 for 15 (1155).
   /// </summary>
   private static Vector2 DetectSizeSmallBubble(GameObject container, List<string> words)
    {
        Rect contanierSize = container.GetComponent<RectTransform>().rect; // get container size
        int max = 0;
        int wordsCount = words.Count;
        Vector2 cell = new Vector2(contanierSize.width, (contanierSize.height / wordsCount) * 0.7f);
        foreach (var word in words) // find longest word
        {
            if (word.ToCharArray().Length > max)
            {
                max = word.ToCharArray().Length;
            }
        }
        if (cell.y  * max + cell.y * 0.1f * max > cell.x)
        {
            cell.y = (cell.x * 0.85f) / max;
        }
        return cell;
    }

    /// <summary>
    /// max starts at 1, so empty input never divides by zero. If the longest word at row-height
    /// squares overflows the width, the side is 90% of the width over its letters, else 95% of the
    /// row height: a 1000 by 166 row gives about 157.7 for 5 letters and 112.5 for 8.
    /// </summary>
    private static Vector2 DetectCellSizeWordComplete(Vector2 containerSize, List<string> words)
    {
        int max = 1;
        float result = 0;
        foreach (var word in words) // find longest word
        {
            if (word.ToCharArray().Length > max)
            {
                max = word.ToCharArray().Length;
            }
        }
        if (max * containerSize.y > containerSize.x)
        {
            result = (containerSize.x * 0.9f) / max;
        }
        else
        {
            result = (containerSize.y * 0.95f);
        }
        return new Vector2 (result, result);
    }
}
