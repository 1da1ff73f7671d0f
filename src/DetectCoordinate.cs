/*
 * Spawns a copy of prefab under this object's parent, placed at the world-space centre of this
 * object's RectTransform.
 */
using UnityEngine;

public class DetectCoordinate : MonoBehaviour
{
    public GameObject prefab;

    public void DetectCoordinateCenter()
    {
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        Vector3 center = rectTransform.rect.center;
        // rect.center is in local space; TransformPoint converts it to world space, which
        // transform.position expects.
        center = rectTransform.TransformPoint(center);

        GameObject newPref = Instantiate(prefab, Vector2.zero, Quaternion.identity, gameObject.transform.parent.transform);
        newPref.transform.position = center;
    }
}
