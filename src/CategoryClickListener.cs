/*
 * Button handler that passes its Inspector-set CategoryId to the category manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CategoryClickListener : MonoBehaviour {
    public int CategoryId;

    public void ClickView() {
		CategoryManager.I.SelectCategory(CategoryId);
    }
}
