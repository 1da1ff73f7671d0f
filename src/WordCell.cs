/// <summary>
/// A selected cell with the word it belongs to and its letter.
/// </summary>
public class WordCell
{
    public int indexWord;
    public string letter;
    public CellBubble cell;

    public WordCell(int indexWord, string letter, CellBubble cell)
    {
        this.indexWord = indexWord;
        this.letter = letter;
        this.cell = cell;
    }
}
