using UnityEngine;

/// <summary>
/// Base of the managers that live once in the scene.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
}
