using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the big-bubble grid; a new cell is empty, belongs to no word and has no neighbours
/// yet.
/// </summary>
public class CellBubble
{
    public GameObject bubble;
    public int index;
    public Vector2 location;
    public List<CellBubble> borderObjects = new List<CellBubble>();
    public int wordId = -1;
    public bool isEmpty = true;
    public bool isSelected;
    public bool isFinded;
}
