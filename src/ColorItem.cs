using UnityEngine;

/// <summary>
/// Selectable colour entry for the bubble colour picker.
/// </summary>
public class ColorItem : MonoBehaviour
{
    public bool Selected;
    public BubbleColor color; //Color for fill (background) this item
}
