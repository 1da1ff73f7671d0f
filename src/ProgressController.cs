/*
 * Switches a progress dot between its selected and plain image, showing exactly one of the two.
 */
using UnityEngine;

public class ProgressController : MonoBehaviour
{
    public GameObject SelectImage;
    public GameObject Image;

    public void SetVisibility(bool flag) {
        SelectImage.SetActive(flag);
        Image.SetActive(!flag);
    }
}
