using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The big bubble's look in its default, selected and found states; UiManager sets the sprites and
/// the default text colour for the chosen bubble colour.
/// </summary>
public class ChangeBubble : MonoBehaviour
{
    public Sprite DefaultImage;
    public Sprite FindedImage;
    public TextMeshProUGUI text;
    public Color ColorDefault;
    public Color ColorMarked = Color.white;

    public void SetDefaultState()
    {
        SetState(DefaultImage, ColorDefault, 1f);
    }

    public void SetSelectedState()
    {
        SetState(FindedImage, ColorMarked, 1.1f);
    }

    public void SetBubbleFindedState()
    {
        SetState(FindedImage, ColorMarked, 1f);
    }

    private void SetState(Sprite sprite, Color textColor, float scale)
    {
        GetComponent<Image>().sprite = sprite;
        text.color = textColor;
        transform.localScale = new Vector3(scale, scale, scale);
    }
}
