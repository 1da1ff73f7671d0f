/*
 * Uploads stored play sessions to the server and removes them locally once the server accepts
 * them. Each frame, Update copies the tokens from AuthManager. When both tokens are set, a session
 * has started and more than one session is stored, it serializes every session but the newest and
 * starts SendSessions. SendingData blocks a second upload until the response arrives, and sessions
 * are removed only on HTTP 200.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class SessionSender : MonoBehaviour
{
    public string AuthToken;
    public string BackToken;
    public bool SendingData;
    public string URLSessions = "https://api.cyretra.example/session/add";

    public IEnumerator SendSessions(string sessionsJson)
    {
        if (BackToken == string.Empty)
        {
            yield break;
        }

        // GetSessionsJson sent every session but the newest, counted before the upload starts.
        int sentCount = SessionManager.I.SessionsDB.AllSessionsInfo.Count - 1;
        byte[] body = Encoding.UTF8.GetBytes(sessionsJson);
        DownloadHandler dH = new DownloadHandlerBuffer();
        UploadHandler upH = new UploadHandlerRaw(body);
        UnityWebRequest request = new UnityWebRequest(URLSessions, "POST", dH, upH);
        request.SetRequestHeader("Authorization", "Bearer " + BackToken);
        request.SetRequestHeader("Content-type", "application/json");

        yield return request.SendWebRequest();
        // Cleared before the result is checked, so a failed upload is retried by Update on a later
        // frame.
        SendingData = false;
        if (!request.isHttpError && !request.isNetworkError && request.responseCode == 200)
        {
            // Removes only the sessions that were sent; one finished during the upload stays for
            // the next.
            SessionManager.I.SessionsDB.AllSessionsInfo.RemoveRange(0, sentCount);
            SessionManager.I.SaveSessionsData();
        }
        else
        {
            Debug.LogError("request.isHttpError : " + request.responseCode);
        }
        request.Dispose();
    }
    /// <summary>
    /// Wrapper that lets JsonUtility, which cannot serialize a bare list, emit the sessions; the
    /// constructor copies the stored list and drops its last entry.
    /// </summary>
    [System.Serializable]
    private class SessionsToSend
    {
        public List<SessionInfo> SessionsToSendList;
        public SessionsToSend()
        {
            SessionsToSendList = new List<SessionInfo>(SessionManager.I.SessionsDB.AllSessionsInfo);
            SessionsToSendList.RemoveAt(SessionsToSendList.Count - 1);
        }
    }
    public string GetSessionsJson()
    {
        SessionsToSend session = new SessionsToSend();
        var JsonString = JsonUtility.ToJson(session);
        // Strips the wrapper: dropping the last character and everything before the first '['
        // turns {"SessionsToSendList":[a,b]} into [a,b].
        JsonString = JsonString.Remove(JsonString.Length - 1);
        JsonString = JsonString.Substring(JsonString.IndexOf("["));
        return JsonString;
        
    }
    private void Update()
    {
        BackToken = AuthManager.I.BackToken;
        AuthToken = AuthManager.I.AuthToken;
        // Count > 1 ensures at least one session besides the newest exists to send.
        if (BackToken != string.Empty && AuthToken != string.Empty && SessionManager.I != null && SessionManager.I.SessionsDB != null 
            && SessionManager.I.SessionsDB.AllSessionsInfo.Count > 1 && !SendingData && SessionManager.I.IsSessionStarted)
        {
            SendingData = true;
            StartCoroutine(SendSessions(GetSessionsJson()));
        }
    }
}
