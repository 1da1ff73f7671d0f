using System.Collections.Generic;
using System;
using System.Text;
using Firebase;
using Firebase.Auth;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

/// <summary>
/// Scene-wide manager reached through I; Firebase anonymous sign-in yields an ID token, which is
/// exchanged at URLBackToken for a server token that is cached in GameDB.
/// </summary>
public class AuthManager : MonoBehaviour
{
    public static AuthManager I { get; set; }
    public Text text;
    #region FireBase's

    /// <summary>
    /// Defines the current authentication instance object.
    /// </summary>
    [Header("FireBase's")]
    protected FirebaseAuth Auth;
   

    /// <summary>
    /// Defines the other authentication instance object.
    /// </summary>
    protected FirebaseAuth OtherAuth;
    #endregion

    #region Booleans

    [Header("Booleans")]
    /// <summary>
    /// A value indicating whether this object is fetching authentication token.
    /// </summary>
    [SerializeField]
    bool _fetchingAuthToken = false;

    /// <summary>
    /// A value indicating whether this object is fetching back token.
    /// </summary>
    [SerializeField]
    bool _fetchingBackToken = false;

    /// <summary>
    /// A value indicating whether this object is sending session.
    /// </summary>
    [SerializeField]
    bool _sendingSession = false;

    /// <summary>
    /// A value indicating whether this object is getting updates list.
    /// </summary>
    [SerializeField]
    bool _gettingUpdatesList = false;
    #endregion

    #region URL's

    [Header("URL's")]
    /// <summary>
    /// Defines the firebase project app identifier.
    /// </summary>
    public string AppId;

    /// <summary>
    /// Defines the URL to request back token.
    /// </summary>
    public string URLBackToken;

    /// <summary>
    /// Defines the URL to send sessions.
    /// </summary>
    public string URLSessions;

    /// <summary>
    /// Defines the URL to get updates list.
    /// </summary>
    public string URLUpdatesList;

    /// <summary>
    /// Defines the URL to get update info by Id.
    /// </summary>
    public string URLUpdateInfo;

    /// <summary>
    /// Defines the URL to get level info by Id.
    /// </summary>
    public string URLLevelInfo;

    [Space(5)]
    /// <summary>
    /// Defines the URL to get information about player.
    /// </summary>
    public string URLInfoAboutPlayer;

    /// <summary>
    /// Defines the URL to save palyer facebook info.
    /// </summary>
    public string URLSavePalyerFacebookInfo;

    /// <summary>
    /// Defines the URL to add players firebase cloud messaging token.
    /// </summary>
    public string URLAddPlayersFCMToken;

    /// <summary>
    /// Defines the URL to remove players firebase cloud messaging token.
    /// </summary>
    public string URLRemovePlayersFCMToken;

    /// <summary>
    /// Defines the URL to get players firebase cloud messaging token list.
    /// </summary>
    public string URLGetPlayersFCMTokenList;

    [Space(5)]
    /// <summary>
    /// Defines the URL to information.
    /// </summary>
    public string URLInfo;
    #endregion

    #region Results

    [Header("Results")]
    /// <summary>
    /// Defines the authentication token for server.
    /// </summary>
    [TextArea(3, 10)]
    public string AuthToken;

    /// <summary>
    /// Defines the back token from server.
    /// </summary>
    public string BackToken = string.Empty;

    /// <summary>
    /// Defines the getted information.
    /// </summary>
    public string GettedInfo;
    #endregion

    /// <summary>
    /// Defines the log text element.
    /// </summary>
    public TextMeshProUGUI LogTextElement;

    /// <summary>
    /// A value indicating whether the push token must be fetched.
    /// </summary>
    private bool _fcmNeedFetch;

    #region UI

    [Space(10)]
    [Header("UI")]
    /// <summary>
    /// A message to screen.
    /// </summary>
    private string _logText = string.Empty;
    #endregion

    #region Classes

    /// <summary>
    /// Defines the back token request result class.
    /// </summary>
    [Header("Classes")]
    public TokenRequestResult BackTokenClass = new TokenRequestResult();

    [Serializable]
    public class TokenRequestResult
    {
        /// <summary>
        /// Defines the access token.
        /// </summary>
        public string accessToken;

        /// <summary>
        /// Defines the expires in.
        /// </summary>
        public int expiresIn;
    }

    [Serializable]
    public class SessionInfo
    {
        /// <summary>
        /// Defines the client version.
        /// </summary>
        public int clientVersion;

        /// <summary>
        /// Defines the device info.
        /// </summary>
        public string deviceInfo;

        /// <summary>
        /// Defines the os info.
        /// </summary>
        public string osInfo;

        /// <summary>
        /// Defines the session start date.
        /// </summary>
        public long sessionStartDate;

        /// <summary>
        /// Defines the session duration.
        /// </summary>
        public int sessionDuration;

        /// <summary>
        /// Defines the timezone in utc.
        /// </summary>
        public string timeZoneUTC;
    }

    /// <summary>
    /// Defines the current session info class.
    /// </summary>
    public SessionInfo CurrentSessionInfo = new SessionInfo();
    #endregion

    /// <summary>
    /// The current firebase dependancy status.
    /// </summary>
    DependencyStatus _dependencyStatus = DependencyStatus.UnavailableOther;

    #region Collections

    /// <summary>
    /// A collection containing authentication user hookup.
    /// </summary>
    protected Dictionary<string, FirebaseUser> UserByAuth =
      new Dictionary<string, FirebaseUser>();

    /// <summary>
    /// Defines the other authentication options.
    /// </summary>
    private Firebase.AppOptions OtherAuthOptions = new Firebase.AppOptions
    {
        ApiKey = string.Empty,
        AppId = string.Empty,
        ProjectId = string.Empty
    };
    #endregion

    private void Awake()
    {
        I = this;
    }

    /// <summary>
    /// Starts this object.
    /// </summary>
    virtual public void Start()
    {
        // Seeding from the saved server token means Update never starts a new exchange while a
        // cached token exists, even if the server has since rejected it; an expired one is not
        // seeded, so Update exchanges again.
        if (DataManager.I.GameDB.ServerTokenExpires > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            BackToken = DataManager.I.GameDB.ServerToken;
        // This continuation may run off the main thread, so InitializeFirebase and its event
        // hookups may run there as well; Unity objects should not be touched on that path.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            _dependencyStatus = task.Result;
            if (_dependencyStatus == DependencyStatus.Available)
            {
                InitializeFirebase();
            }
            else
            {
                Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + _dependencyStatus);
            }
        });
    }

    /// <summary>
    /// Gets the player information test.
    /// </summary>
    /// <returns>The player information test.</returns>
    public System.Collections.IEnumerator GetPlayerInfoTest()
    {
        // Without a server token there is nothing to authorize with, so the request is skipped
        // entirely.
        if (DataManager.I.GameDB.ServerToken == string.Empty)
            yield break;

        var postHeaders = new Dictionary<string, string>();
        postHeaders.Add("Content-Type", "application/json");
        postHeaders.Add("Authorization", "Bearer " + DataManager.I.GameDB.ServerToken);
        byte[] formData = System.Text.Encoding.UTF8.GetBytes("{\"id\":0}");

        WWW www = new WWW(URLInfoAboutPlayer, formData, postHeaders);
        yield return www;

        if (www.error != null)
        {
            DebugLog("Eroor requesting Updates List: " + www.error + "\n");
        }
        else
        {
            Debug.Log("<color=red>Info after sending:</color> " + www.text + "\n");
            string tmp = www.text;
            // The raw response is wrapped under an UpdatesInfo key only for display; nothing is
            // parsed here.
            tmp = "{\"UpdatesInfo\":" + tmp + "}";
            text.text = tmp;
        }
        www.Dispose();
    }

    /// <summary>
    /// Updates the log text and starts pending token requests.
    /// </summary>
    public void Update()
    {
        if (LogTextElement != null)
        {
            LogTextElement.text = _logText;
        }

        // Starts an exchange only once an ID token exists and no server token is held; the flag
        // stops a new coroutine from starting on every frame.
        if (AuthToken != string.Empty && BackToken == string.Empty && !_fetchingBackToken)
        {
            _fetchingBackToken = true;
            StartCoroutine(TryGetServerToken());
        }
        // The push token request waits until no exchange is in flight, and it runs once per
        // InitializeFirebase because the flag is then cleared.
        if (_fcmNeedFetch)
        {
            if (!_fetchingBackToken)
            {
                Debug.Log("GetNewToken ");
                if (PushManager.I.GetFCMToken() == string.Empty)
                {
                    Debug.Log("GetNewToken ");
                    StartCoroutine(PushManager.I.GetNewFCMTokenProcess());
                }
                _fcmNeedFetch = false;
            }
        }
    }

    /// <summary>
    /// Unsubscribes from the authentication events.
    /// </summary>
    void OnDisable()
    {
        // Auth is only set by InitializeFirebase; disabled before that, there is nothing to
        // unsubscribe.
        if (Auth == null)
            return;
        Auth.StateChanged -= AuthStateChanged;
        Auth.IdTokenChanged -= IdTokenChanged;
        Auth = null;
        if (OtherAuth != null)
        {
            OtherAuth.StateChanged -= AuthStateChanged;
            OtherAuth.IdTokenChanged -= IdTokenChanged;
            OtherAuth = null;
        }
    }

    /// <summary>
    /// Initializes the firebase.
    /// </summary>
    protected void InitializeFirebase()
    {
        DebugLog("Setting up Firebase Auth");
        Auth = FirebaseAuth.DefaultInstance;
        Auth.StateChanged += AuthStateChanged;
        Auth.IdTokenChanged += IdTokenChanged;
        // Specify valid options to construct a secondary authentication object.
        if (OtherAuthOptions != null &&
            !(String.IsNullOrEmpty(OtherAuthOptions.ApiKey) ||
              String.IsNullOrEmpty(OtherAuthOptions.AppId) ||
              String.IsNullOrEmpty(OtherAuthOptions.ProjectId)))
        {
            try
            {
                OtherAuth = Firebase.Auth.FirebaseAuth.GetAuth(Firebase.FirebaseApp.Create(
              OtherAuthOptions, "Secondary"));
                OtherAuth.StateChanged += AuthStateChanged;
                OtherAuth.IdTokenChanged += IdTokenChanged;
            }
            catch (Exception)
            {
                DebugLog("ERROR: Failed to initialize secondary authentication object.");
            }
        }
        // Calling it by hand with this as sender does nothing, because the sender is not a
        // FirebaseAuth.
        AuthStateChanged(this, null);
        // _fcmNeedFetch is set after sign-in starts, so Update requests the push token on a later
        // frame.
        SigninAnonymouslyAsync();
        _fcmNeedFetch = true;
    }
    
    /// <summary>
    /// Reloads the user.
    /// </summary>
    public void ReloadUser()
    {
        if (Auth.CurrentUser == null)
        {
            DebugLog("Not signed in, unable to reload user.");
            return;
        }
        DebugLog("Reload User Data");
        Auth.CurrentUser.ReloadAsync().ContinueWith(task =>
        {
            if (LogTaskCompletion(task, "Reload"))
            {
                // This runs in a task continuation, so DebugLog only appends to _logText, and
                // Update copies that text to the UI.
                DisplayDetailedUserInfo(Auth.CurrentUser, 1);
            }
        });
    }

    /// <summary>
    /// Player sign anonym 
    /// </summary>
    public System.Threading.Tasks.Task SigninAnonymouslyAsync()
    {
        DebugLog("Attempting to sign anonymously...");
        // Fire-and-forget from the callers here; the result is only logged through
        // HandleSignInWithUser.
        return Auth.SignInAnonymouslyAsync().ContinueWith(HandleSignInWithUser);
    }

    /// <summary>
    /// Handles the sign in with user.
    /// </summary>
    /// <param name="task">Task.</param>
    void HandleSignInWithUser(System.Threading.Tasks.Task<FirebaseUser> task)
    {
        if (LogTaskCompletion(task, "Sign-in >> "))
        {
        }
    }
    
    /// <summary>
    /// If the app state is changed then it will change(Sign-in, sign-out, etc)
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="eventArgs">Event arguments.</param>
    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        DebugLog("<font color=green>AuthStateChangedAuthStateChanged</font>");

        FirebaseAuth senderAuth = sender as FirebaseAuth;
        FirebaseUser userByAuth = null;

        if (senderAuth != null)
        {
            // UserByAuth remembers the last user seen for each Firebase app name, so a change can
            // be told apart from a repeat event.
            UserByAuth.TryGetValue(senderAuth.App.Name, out userByAuth);
        }
        // Only the primary Auth is tracked; events from OtherAuth pass through without effect.
        if (senderAuth == Auth && senderAuth != null && senderAuth.CurrentUser != userByAuth)
        {
            // signedIn is false when CurrentUser became null, which is the sign-out case logged
            // next.
            bool signedIn = userByAuth != senderAuth.CurrentUser && senderAuth.CurrentUser != null;
            if (!signedIn && userByAuth != null)
            {
                DebugLog("Signed out " + userByAuth.UserId);
            }
            userByAuth = senderAuth.CurrentUser;
            UserByAuth[senderAuth.App.Name] = userByAuth;
            if (signedIn)
            {
                DebugLog("Signed in " + userByAuth.UserId);
                DisplayDetailedUserInfo(userByAuth, 1);
            }
        }
    }

    /// <summary>
    /// Entries that are null or empty are skipped; indentLevel is accepted but a fixed three-space
    /// indent is used.
    /// </summary>
    protected void DisplayUserInfo(Firebase.Auth.IUserInfo userInfo, int indentLevel)
    {
        var userProperties = new Dictionary<string, string> {
      {"Display Name", userInfo.DisplayName},
      {"Email", userInfo.Email},
      {"Photo URL", userInfo.PhotoUrl != null ? userInfo.PhotoUrl.ToString() : null},
      {"Provider ID", userInfo.ProviderId},
      {"User ID", userInfo.UserId}
    };
        foreach (var item in userProperties)
        {
            if (!String.IsNullOrEmpty(item.Value))
            {
                DebugLog(String.Format("{0}{1}: {2}", "   ", item.Key, item.Value));
            }
        }
    }


    /// <summary>
    /// Display detailed info about user
    /// </summary>
    /// <param name="user">User.</param>
    /// <param name="indentLevel">Indent level.</param>
    protected void DisplayDetailedUserInfo(Firebase.Auth.FirebaseUser user, int indentLevel)
    {
        // Two spaces per level, so level 1 gives two spaces and level 3 gives six.
        string indent = new String(' ', indentLevel * 2);
        DisplayUserInfo(user, indentLevel);
        DebugLog(String.Format("{0}Anonymous: {1}", indent, user.IsAnonymous));
        DebugLog(String.Format("{0}Email Verified: {1}", indent, user.IsEmailVerified));
        DebugLog(String.Format("{0}Phone Number: {1}", indent, user.PhoneNumber));
        var providerDataList = new List<Firebase.Auth.IUserInfo>(user.ProviderData);
        var providerDataCount = providerDataList.Count;
        if (providerDataCount > 0)
        {
            for (int i = 0; i < providerDataCount; ++i)
            {
                DebugLog(String.Format("{0}Provider Data: {1}", indent, i));
                DisplayUserInfo(providerDataList[i], indentLevel + 2);
            }
        }
    }

    /// <summary>
    /// Handles the token changed.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="eventArgs">Event arguments.</param>
    void IdTokenChanged(object sender, System.EventArgs eventArgs)
    {
        FirebaseAuth senderAuth = sender as FirebaseAuth;
        // Skipped while GetUserToken is already fetching, so a token change during a fetch does
        // not start a second one.
        if (senderAuth == Auth && senderAuth.CurrentUser != null && !_fetchingAuthToken)
        {
            senderAuth.CurrentUser.TokenAsync(false).ContinueWith(
              task => DebugLog(String.Format("Token[0:8] = {0}", task.Result.Substring(0, 8))));
            GetUserToken();
        }
    }

    void HandleSignInWithSignInResult(System.Threading.Tasks.Task<Firebase.Auth.SignInResult> task)
    {
        if (LogTaskCompletion(task, "Sign-in"))
        {
            DisplaySignInResult(task.Result, 1);
        }
    }


    /// <summary>
    /// Displaies the sign in result.
    /// </summary>
    /// <param name="result">Result.</param>
    /// <param name="indentLevel">Indent level.</param>
    protected void DisplaySignInResult(Firebase.Auth.SignInResult result, int indentLevel)
    {
        string indent = new String(' ', indentLevel * 2);
        DisplayDetailedUserInfo(result.User, indentLevel);
        Firebase.Auth.UserMetadata metadata = result.Meta;
        if (metadata != null)
        {
            DebugLog(String.Format("{0}Created: {1}", indent, metadata.CreationTimestamp));
            DebugLog(String.Format("{0}Last Sign-in: {1}", indent,
                                   metadata.LastSignInTimestamp));
        }
        Firebase.Auth.AdditionalUserInfo info = result.Info;
        if (info != null)
        {
            DebugLog(String.Format("{0}Additional User Info:", indent));
            DebugLog(String.Format("{0}  User Name: {1}", indent, info.UserName));
            DebugLog(String.Format("{0}  Provider ID: {1}", indent, info.ProviderId));
            DisplayProfile<string>(info.Profile, indentLevel + 1);
        }
    }

    /// <summary>
    /// Recurses into nested dictionaries, adding one indent level per depth.
    /// </summary>
    protected void DisplayProfile<T>(IDictionary<T, object> profile,
                                    int indentLevel)
    {
        string indent = new String(' ', indentLevel * 2);
        foreach (var kv in profile)
        {
            var valueDictionary = kv.Value as IDictionary<object, object>;
            if (valueDictionary != null)
            {
                DebugLog(String.Format("{0}{1}:", indent, kv.Key));
                DisplayProfile<object>(valueDictionary, indentLevel + 1);
            }
            else
            {
                DebugLog(String.Format("{0}{1}: {2}", indent, kv.Key, kv.Value));
            }
        }
    }


    /// <summary>
    /// Logs the task completion.
    /// </summary>
    /// <returns><c>true</c>, if task completion was logged, <c>false</c> otherwise.</returns>
    /// <param name="task">Task.</param>
    /// <param name="operation">Operation.</param>
    protected bool LogTaskCompletion(System.Threading.Tasks.Task task, string operation)
    {
        // Returns true only for a task that finished without cancel or fault; callers read Result
        // only in that case.
        bool complete = false;
        if (task.IsCanceled)
        {
            DebugLog(operation + " canceled.");
        }
        else if (task.IsFaulted)
        {
            DebugLog(operation + " encounted an error.");
            foreach (Exception exception in task.Exception.Flatten().InnerExceptions)
            {
                string authErrorCode = "";
                Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                if (firebaseEx != null)
                {
                    // Every FirebaseException code is cast to AuthError, even when it comes from
                    // outside Auth.
                    authErrorCode = String.Format("AuthError.{0}: ",
                                                  ((Firebase.Auth.AuthError)firebaseEx.ErrorCode).ToString());
                }
                DebugLog(authErrorCode + exception.ToString());
            }
        }
        else if (task.IsCompleted)
        {
            DebugLog(operation + " completed");
            complete = true;
        }
        return complete;
    }

    /// <summary>
    /// Signs out player.
    /// </summary>
    public void SignOut()
    {
        DebugLog("Signing out.");
        Auth.SignOut();
        DebugLog("Signed out " + (Auth.CurrentUser == null ? " is NULL" : "NOT null"));
    }

    /// <summary>
    /// Gets the user token.
    /// </summary>
    public void GetUserToken()
    {
        if (Auth.CurrentUser == null)
        {
            DebugLog("Not signed in, unable to get token.");
            return;
        }
        DebugLog("Fetching user token");
        // Cleared in the continuation whatever the outcome, so a failed fetch can be retried by
        // the next token change.
        _fetchingAuthToken = true;
        Auth.CurrentUser.TokenAsync(false).ContinueWith(task =>
        {
            _fetchingAuthToken = false;
            if (LogTaskCompletion(task, "User token fetch"))
            {
                // Throws if the token is shorter than 30 characters; in that case AuthToken stays
                // unset.
                DebugLog("Token >> = " + task.Result.Substring(0, 30));
                AuthToken = task.Result;
            }
        });
    }
    
    /// <summary>
    /// Gets the user info.
    /// </summary>
    public void GetUserInfo()
    {
        if (Auth.CurrentUser == null)
        {
            DebugLog("Not signed in, unable to get info.");
        }
        else
        {
            DebugLog("Current user info:");
            DisplayDetailedUserInfo(Auth.CurrentUser, 1);
        }
    }

    public void DebugLog(string s)
    {
        // _logText keeps growing for the object's lifetime; Update copies it to LogTextElement
        // every frame.
        _logText += s + "\n";
    }

    /// <summary>
    /// Buttons the sign anonym.
    /// </summary>
    public void ButtonSignAnonym()
    {
        SigninAnonymouslyAsync();
    }

    

    /// <summary>
    /// Tries the get server token.
    /// </summary>
    /// <returns>The get server token.</returns>
    System.Collections.IEnumerator TryGetServerToken()
    {
        // Sent as a form post with the Firebase app id and the ID token; the response is JSON with
        // accessToken and expiresIn.
        WWWForm form = new WWWForm();
        form.AddField("clientId", AppId);
        form.AddField("idToken", AuthToken);

        DebugLog("<color=green>SendToURL:</color> " + URLBackToken + "\n" +
            string.Format(" <color=green>clientId:</color>{0}", AppId) + "\n");
        var wwwRequest = UnityWebRequest.Post(URLBackToken, form);

        yield return wwwRequest.SendWebRequest();

        // On error the flag is cleared, so Update tries the exchange again.
        if (wwwRequest.error != null)
        {
            DebugLog("Eroor requesting BackTokenZ: " + wwwRequest.error + "\n");
            _fetchingBackToken = false;
        }
        else
        {
            Debug.Log(wwwRequest.responseCode + "/" + wwwRequest.downloadHandler.text.Length + " chars\n");
            // FromJsonOverwrite keeps any field missing from the response at its old value in
            // BackTokenClass.
            JsonUtility.FromJsonOverwrite(wwwRequest.downloadHandler.text, BackTokenClass);
            // An empty accessToken leaves BackToken empty, which makes Update start another
            // exchange once the flag is cleared.
            BackToken = BackTokenClass.accessToken;
            DebugLog("<color=purple>BackToken:</color> " + (string.IsNullOrEmpty(BackToken) ? "<empty>" : "<received>") + "\n");
            _fetchingBackToken = false;
            Debug.Log("AppId    : " + AppId);
            Debug.Log("idToken  : " + (string.IsNullOrEmpty(AuthToken) ? "<empty>" : "<set>"));
            Debug.Log("BackToken: " + (string.IsNullOrEmpty(BackToken) ? "<empty>" : "<set>"));
            // Persisted so that the next launch reuses the token, through Start, until it expires.
            DataManager.I.GameDB.ServerToken = BackToken;
            DataManager.I.GameDB.ServerTokenExpires = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + BackTokenClass.expiresIn;
            DataManager.I.SaveData();
        }
        wwwRequest.Dispose();
    }
}
