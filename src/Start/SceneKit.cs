/*
 * Builds UI objects in code. Node makes a named GameObject under an optional parent, with a size
 * and a local position, and the other helpers add an Image, a TextMeshProUGUI or a Button on top
 * of it. Each Button first gets an AudioClipChoose set to "UI click", whose PlayAudio is a
 * persistent onClick call. The overloads that take an action add it afterwards as a second
 * persistent call, so the click sound comes first.
 */
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small helpers that make the scene's UI objects in code, as the Inspector would have them:
/// sizes, images, texts, and buttons whose clicks are persistent calls that play "UI click".
/// </summary>
public static class SceneKit
{
    public static GameObject Node(string name, GameObject parent, float width, float height, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // Passing false for worldPositionStays keeps the local values, so the x and y set below
        // are relative to the parent, not to the world.
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        var rect = go.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(width, height);
        rect.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Fills the parent, less an inset on each side.
    /// </summary>
    public static GameObject Stretch(string name, GameObject parent, float inset = 0)
    {
        // Once the anchors span 0 to 1, the size is the parent's size plus sizeDelta. An inset of
        // 10 on a 1080-wide parent gives 1080 - 20 = 1060.
        var go = Node(name, parent, -2 * inset, -2 * inset);
        var rect = go.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        return go;
    }

    public static Image Picture(GameObject go, Sprite sprite = null)
    {
        var image = go.AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    public static Image Picture(string name, GameObject parent, float width, float height, float x = 0, float y = 0, Sprite sprite = null)
    {
        return Picture(Node(name, parent, width, height, x, y), sprite);
    }

    public static TextMeshProUGUI Label(string name, GameObject parent, string text, float width = 600, float height = 80, float x = 0, float y = 0)
    {
        var label = Node(name, parent, width, height, x, y).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    public static Sprite Blank(string name)
    {
        var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// A null text leaves only the Image, which has no sprite. Otherwise the Label is given the
    /// button's full size at its centre.
    /// </summary>
    public static Button Button(string name, GameObject parent, string text, float width, float height, float x, float y)
    {
        var go = Node(name, parent, width, height, x, y);
        Picture(go);
        var button = go.AddComponent<Button>();
        var click = go.AddComponent<AudioClipChoose>();
        click.ChoosedAudioClip = "UI click";
        // A persistent listener goes into the event's serialized call list, so the call is saved
        // with the scene instead of being added at run time.
        UnityEventTools.AddPersistentListener(button.onClick, click.PlayAudio);
        if (text != null)
            Label("Label", go, text, width, height);
        return button;
    }

    public static Button Button(string name, GameObject parent, string text, float width, float height, float x, float y, UnityAction action)
    {
        var button = Button(name, parent, text, width, height, x, y);
        UnityEventTools.AddPersistentListener(button.onClick, action);
        return button;
    }

    public static Button Button(string name, GameObject parent, string text, float width, float height, float x, float y, UnityAction<GameObject> action, GameObject argument)
    {
        var button = Button(name, parent, text, width, height, x, y);
        UnityEventTools.AddObjectPersistentListener(button.onClick, action, argument);
        return button;
    }
}
