/*
 * Decides whether today's daily quest can be started and, when the player starts it, picks a
 * reward type at random and launches the level. The shared state is _model, which is
 * GameDB.DailyQuest as read in Start. Levels are found by matching their number to dayNumber.
 * Update polls CheckDailyLevel every 100 frames to enable or disable the start button.
 * SetPrizeText and GetPrize both use _curDailyQuest, so StartDailyQuest has to run before either
 * of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DailyQuestManager : MonoBehaviour
{
    public static DailyQuestManager I { get; set; }

    public Button StartDailyButton;

    private IDailyQuest _curDailyQuest;
    private DailyModel _model;
    private int _curDay;

    private int _count;

    /// <summary>
    /// The weights for the four quest types sum to 1.0, and the returned index 0 to 3 selects the
    /// matching case in StartDailyQuest.
    /// </summary>
    private float[] chances = { 0.6f, 0.2f, 0.15f, 0.05f };

    private int _countRepeatFrameLimit = 100;

    private void Awake()
    {
        I = this;
    }

    private void Start()
    {
        _model = DataManager.I.GameDB.DailyQuest;
    }

    private void Update()
    {
        // _count starts at 0, so the check runs on the first frame and then on frames 100, 200,
        // and so on.
        if (_count % _countRepeatFrameLimit == 0)
        {
            CheckDailyLevel();
        }
        _count++;
    }

    public void SetPrizeText()
    {
        // The button stays disabled while the prize is on screen.
        StartDailyButton.interactable = false;
        int prize = _curDailyQuest.GetPrize();
        StartCoroutine(SetPrizeText(prize));
    }

    public void GetPrize()
    {
        _curDailyQuest.SetPrize();
        UiManager.I.ShowPrevScreen();
    }

    public void StartDailyQuest()
    {
        LevelDaily level = _model.levels.SingleOrDefault(l => l.number == _model.dayNumber);
        // When no level has today's number, the daily levels are reset and the first one is
        // played.
        if (level == null)
        {
            LevelUtil.SetDeilyLevelsNotComplete();
            level = _model.levels[0];
        }

        switch (RandomUtil.Choose(chances))
        {
            case 0:
                _curDailyQuest = new SmallGemsDaily();
                break;
            case 1:
                _curDailyQuest = new BigGemsDaily();
                break;
            case 2:
                _curDailyQuest = new SmallHintDaily();
                break;
            case 3:
                _curDailyQuest = new BigHintDaily();
                break;
        }
        // A time of 0 marks a level that was never started, so it is stamped once with the current
        // Unix seconds and then saved.
        if (level.time == 0)
        {
            level.time = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }
        DataManager.I.SaveData();
        StartCoroutine(LevelManager.I.StartDailyQuestLevel(_curDailyQuest, level));
        UiManager.I.OpenPanel(UiManager.I.GetPanel(PanelType.GamePanel));
    }

    /// <summary>
    /// Check current daily level
    /// </summary>
    private void CheckDailyLevel()
    {
        LevelDaily level = _model.levels.SingleOrDefault(l => l.number == _model.dayNumber);
        LevelDaily prevLevel = _model.levels.SingleOrDefault(l => l.number == _model.dayNumber - 1);
        if (prevLevel != null)
        {
            bool isTodayPrev = TimeUtil.IsToday(prevLevel.time);
            // A previous day's level stamped today means a daily was already played today, so the
            // next one has to wait.
            if (isTodayPrev)
            {
                StartDailyButton.interactable = false;
                return;
            }
        }
        if (level != null)
        {
            bool isToday = TimeUtil.IsToday(level.time);
            // Today's level stays playable unless it is both stamped today and complete; a stamp
            // from an earlier day re-enables the button.
            if (isToday && level.isComplete)
            {
                StartDailyButton.interactable = false;
            }
            else
            {
                StartDailyButton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Set text with prize
    /// </summary>
    /// <param name="prize"></param>
    /// <returns></returns>
    private IEnumerator SetPrizeText(int prize)
    {
        // The text is set before the first yield, so it changes in the same frame the coroutine
        // starts.
        LevelManager.I.GemsPrizeText.text = prize.ToString();
        yield return null;
    }
}
