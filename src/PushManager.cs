/*
 * Fetches the Firebase Cloud Messaging token in a coroutine that polls the async task once per
 * frame. It keeps the result for GetFCMToken.
 */
using System.Collections;
using Firebase.Messaging;
using UnityEngine;

/// <summary>
/// Holds the push token; it is empty until GetNewFCMTokenProcess has fetched one.
/// </summary>
public class PushManager : MonoBehaviour
{
    public static PushManager I { get; set; }

    private string _token = string.Empty;

    private void Awake()
    {
        I = this;
    }

    public string GetFCMToken()
    {
        return _token;
    }

    public IEnumerator GetNewFCMTokenProcess()
    {
        var task = FirebaseMessaging.GetTokenAsync();
        while (!task.IsCompleted)
            yield return null;

        // On a fault or a cancel, the earlier token is kept; it is empty if none was fetched
        // before.
        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log("Push token fetch failed");
            yield break;
        }
        _token = task.Result;
        Debug.Log("Push token received");
    }
}
