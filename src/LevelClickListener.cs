/*
 * Button handler that forwards its Inspector-assigned category and level to the category manager
 * for selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelClickListener : MonoBehaviour {
    public Category category;
    public Level level;

    public void ClickToView()
    {
        CategoryManager.I.SelectLevel(category, level);
    }
}
