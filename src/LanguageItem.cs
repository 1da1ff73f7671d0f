/*
 * Marks a UI item with its language and whether it is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageItem : MonoBehaviour
{
    public bool Selected;
    public LanguageEnum language;
}
