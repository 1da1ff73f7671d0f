/*
 * Lazily created singleton holding the chosen bubble color. Setting it saves the color and raises
 * OnColorChangeEvent. The getters pick the sprite whose name matches the color from UiManager's
 * lists.
 */
using System.Linq;
using UnityEngine;

public class ColorProvider 
{
    private static ColorProvider I;

    /// <summary>
    /// The saved color is read once, when getInstance first constructs the provider.
    /// </summary>
    private BubbleColor _actualColor = DataManager.I.GameDB.color;

    public BubbleColor ActualColor
    {
        get { return _actualColor; }
        set
        {
            // The new color is persisted before subscribers are notified.
            _actualColor = value;
            DataManager.I.GameDB.color = value;
            DataManager.I.SaveData();
            OnColorChangeEvent(_actualColor);
        }
    }

    public delegate void OnColorChange(BubbleColor color);
    public event OnColorChange OnColorChangeEvent;

    private ColorProvider()
    {
    }

    public Sprite GetBackgroundColor()
    {
        // Sprite names must equal the enum name exactly; Single throws if there are zero or
        // several matches.
        var bg = UiManager.I.BackgroundCommonColor.Single(s => s.name == _actualColor.ToString());
        return bg;
    }

    public Sprite GetLobbiBackgroundColor()
    {
        var bg = UiManager.I.BackgroundLobbiColor.Single(s => s.name == _actualColor.ToString());
        return bg;
    }

    public Sprite GetBubbleColor()
    {
        var b = UiManager.I.BubbleColorImage.Single(s => s.name == _actualColor.ToString());
        return b;
    }

    public static ColorProvider getInstance()
    {
        if (I == null)
        {
            I = new ColorProvider();
        }
        return I;
    }
}
