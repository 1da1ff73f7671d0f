using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of small letter bubbles showing a word.
/// </summary>
public class CellSmallBubble
{
    public int index;
    public string word;
    public bool isFinded;
    public List<GameObject> bubble = new List<GameObject>();

    public CellSmallBubble(int index, string word)
    {
        this.index = index;
        this.word = word;
    }
}
