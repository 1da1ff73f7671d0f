/*
 * Records play sessions in a list that is stored as JSON in PlayerPrefs. Awake loads the saved
 * list, and Start opens a new session with a fresh id and device details. Every 30 seconds Update
 * adds the save period to the session's duration and saves. Focus changes measure pauses in UTC: a
 * pause longer than ten minutes closes the current session and starts another, while a shorter one
 * only adds to the pause total shown in the log text.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class SessionManager : MonoSingleton<SessionManager>
{
    /// <summary>
    /// PlayerPrefs key under which the whole SessionsDB is kept as one JSON string.
    /// </summary>
    private static string KEY = "SessionsJson";
    public SessionsData SessionsDB;

    [Header("Timer's part")]
    private float _mainTimer;
    /// <summary>
    /// UTC time the current session started; SessionState measures total time from it.
    /// </summary>
    private DateTime _startTime;

    /// <summary>
    /// UTC time focus was lost. DateTime.MinValue means no pause has been recorded, and the focus
    /// handler then skips both branches.
    /// </summary>
    private DateTime _startPauseTime;
    private double _timeFull;
    private double _timePauses;
    /// <summary>
    /// Seconds between automatic saves, and also the amount added to sessionDuration at each save,
    /// so duration grows in 30 second steps.
    /// </summary>
    private float _savePeriod = 30f;
    /// <summary>
    /// Pause length in seconds above which regaining focus starts a new session.
    /// </summary>
    private int _maxPauseTime = 600;

    [Space(10)]
    [Header("Session's part")]
    public SessionInfo CurrentSessionInfo;

    public int CurrentSessionId;
    public bool IsSessionStarted;

    [Space(10)]
    [Header("UI")]
    public TextMeshProUGUI LogText;

    public static SessionManager I
    {
        get;
        set;
    }
    private void Awake()
    {
        I = this;
        // Loaded in Awake so that LastSessionId from earlier runs is in place before Start opens a
        // session.
        LoadSessionsData();
    }

    private void Start()
    {
        StartSession();
        // StartSession set this to the start time. Resetting it to MinValue keeps the focus event
        // at launch from being counted as a pause.
        _startPauseTime = DateTime.MinValue;
    }

    private void Update()
    {
        _mainTimer += Time.deltaTime;

        if (_mainTimer > _savePeriod)
        {
            // Reset to zero rather than reduced by the period, so time beyond 30 seconds is
            // dropped at each save.
            _mainTimer = 0;
            SessionState();
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            // Example: focus regained 700 seconds after it was lost gives 700 > 600, so the
            // session is ended and saved and a new one starts; a 120 second gap only adds 120 to
            // _timePauses.
            var curPauseTime = (DateTime.UtcNow - _startPauseTime).TotalSeconds;
            Debug.Log("curPauseTime " + curPauseTime + " " + _startPauseTime);
            if (curPauseTime > _maxPauseTime && _startPauseTime != DateTime.MinValue)
            {
                EndSession();
                SaveSessionsData();
                StartSession();
            }
            else if (_startPauseTime != DateTime.MinValue)
            {
                _timePauses += curPauseTime;
            }
        }
        else
        {
            _startPauseTime = DateTime.UtcNow;
        }
    }

    private void SessionState()
    {
        // Adds the fixed period rather than the measured time, so EndSession also adds a full 30
        // seconds however long it has been since the last save.
        CurrentSessionInfo.sessionDuration += (int)_savePeriod;
        SaveSessionsData();
        _timeFull = (DateTime.UtcNow - _startTime).TotalSeconds;

        // Example: after 300 s in total with 50 s of pauses, the second line reads 250.0.
        if (LogText != null)
            LogText.text +=
                string.Empty +
                _timeFull.ToString("N1") +
                " - Total time\n" +
                (_timeFull - _timePauses).ToString("N1") +
                " - Time with pauses\n" +
                _timePauses.ToString("N1") +
                " - Pause times\n\n";
    }

    public void StartSession()
    {
        // A second call while a session is running skips the setup and only saves.
        if (!IsSessionStarted)
        {
            _startTime = DateTime.UtcNow;
            _startPauseTime = _startTime;

            if (LogText != null)
                LogText.text += "<color=green>Session started >>>>>>>>>>>>>>>>>></color>\n";

            // Ids keep growing by one across runs, because LastSessionId is saved together with
            // the list.
            SessionsDB.LastSessionId++;
            CurrentSessionId = SessionsDB.LastSessionId;
            SessionsDB.AllSessionsInfo.Add(new SessionInfo(CurrentSessionId));

            // Every other session in the list is marked finished, including one left open when the
            // app last closed without EndSession.
            foreach (var session in SessionsDB.AllSessionsInfo)
            {
                if (session.id == CurrentSessionId)
                {
                    CurrentSessionInfo = session;
                }
                else
                {
                    session.IsFinished = true;
                }
            }

            FillSessionInfo();
            IsSessionStarted = true;
        }

        SaveSessionsData();
    }

    public void EndSession()
    {
        if (CurrentSessionInfo != null)
        {
            CurrentSessionInfo.IsFinished = true;
            SessionState();
            IsSessionStarted = false;
        }
    }

    private void FillSessionInfo()
    {
        // Application.version must parse as a decimal number; for example "1.25" gives 125.
        CurrentSessionInfo.clientVersion = Mathf.RoundToInt(float.Parse(Application.version, CultureInfo.InvariantCulture) * 100);
        CurrentSessionInfo.deviceInfo = SystemInfo.deviceModel;
        CurrentSessionInfo.osInfo = SystemInfo.operatingSystem + " | " + SystemInfo.operatingSystemFamily;
        // Seconds since the Unix epoch.
        CurrentSessionInfo.sessionStartDate = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        CurrentSessionInfo.sessionDuration = 1;
        var utcOffset = TimeZoneInfo.Local.BaseUtcOffset;
        // BaseUtcOffset is the zone's standard offset without daylight saving. Duration drops the
        // sign and the first five characters of hh:mm:ss are kept, so an offset of -5 hours gives
        // "-05:00".
        CurrentSessionInfo.timeZoneUTC = (utcOffset < TimeSpan.Zero ? "-" : "+") + utcOffset.Duration().ToString().Substring(0,5);
    }

    public void ShowAllSessions()
    {

    }

    #region DataIOForSessionsData
    public void SaveSessionsData()
    {
        string json = JsonUtility.ToJson(this.SessionsDB);
        PlayerPrefs.SetString(KEY, json);
    }

    public void LoadSessionsData()
    {
        if (PlayerPrefs.HasKey(KEY))
        {
            string json = PlayerPrefs.GetString(KEY);
            // FromJsonOverwrite fills the existing SessionsDB object, so fields missing from the
            // JSON keep their current values.
            JsonUtility.FromJsonOverwrite(json, SessionsDB);
        }
        else
        {
            // With no saved data, the current SessionsDB is written first; the recursive call then
            // finds the key and loads it, so it recurses only once.
            string json = JsonUtility.ToJson(this.SessionsDB);
            PlayerPrefs.SetString(KEY, json);
            LoadSessionsData();
        }
    }

    #endregion

}
