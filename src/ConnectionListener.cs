/*
 * Checks network access in two strengths. The bool overload only asks the platform whether any
 * network is reachable. The callback overload also makes a real web request before running the
 * action, and shows the no-connection dialog on either failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;

public class ConnectionListener : MonoBehaviour {
    public ConnectionListener() {
    }

    public static ConnectionListener I { get; set; }

    void Awake() {
        I = this;
    }

    public bool CheckConnection() {
        // This reports only the device's network state, not whether a request would succeed.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            return false;
        }
        return true;
    }

    public void CheckConnection(UnityAction action) {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            DialogHelper.I.NoConnectionErrorDialog();
            return;
        }
        // The action runs only after the request finishes without error, so it runs at least one
        // frame later.
        StartCoroutine(checkInternetConnection((isConnected) => {
            if (isConnected)
                action.Invoke();
            else
                DialogHelper.I.NoConnectionErrorDialog();
        }));
    }

    IEnumerator checkInternetConnection(Action<bool> action) {
        // A fixed external address is fetched purely to confirm that a response arrives.
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null) {
            action.Invoke(false);
        }
        else {
            action.Invoke(true);
        }
        // The request is disposed after the callback has run.
        www.Dispose();
    }
}
