/*
 * Destroys each GameObject in the list with Unity's Destroy, leaving the list's entries in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectUtil : MonoBehaviour
{
    public static void DestroyGameObjects(List<GameObject> objects)
    {
        foreach (var item in objects)
        {
            Destroy(item);
        }
    }
}
