using System;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A launched game on a fresh data folder, with the server stand-in on a free port.
/// </summary>
public sealed class GameSession : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly GameServer Server;
    public Host Host;

    /// <param name="beforeFirstFrame">Runs once the process is fresh, before any frame (a stand-in's test setting).</param>
    public GameSession(Action beforeFirstFrame = null)
    {
        Server = new GameServer(null);
        Launch(beforeFirstFrame);
    }

    /// <summary>A new process on the same saved data: it runs until the lobby shows.</summary>
    public void Launch(Action beforeFirstFrame = null)
    {
        Host = GameStart.Launch(Folder, Server.Url);
        beforeFirstFrame?.Invoke();
        Assert.True(Host.StepUntil(() => Host.Find("SplashOverlay") == null && UiManager.I != null));
        Host.Wait(0.5f);
    }

    public bool Active(string name) => Host.Find(name) is GameObject go && go.activeInHierarchy;

    public void Click(string label)
    {
        Assert.True(Host.Click(label), "no button " + label);
        Host.Wait(0.5f);
    }

    public void PassTutorial()
    {
        Click("Play");
        for (int i = 0; i < 3; i++) Click("Next");
    }

    /// <summary>Passes the tutorial and opens the first level (one word on a 2x2 grid).</summary>
    public void OpenFirstLevel()
    {
        PassTutorial();
        Click("Category 1");
        Click("1");
    }

    /// <summary>Plays the first level, then opens the second (three words on a 3x3 grid).</summary>
    public void OpenSecondLevel()
    {
        OpenFirstLevel();
        PlayLevel();
        Click("Next");
    }

    public Vector2[] WordPath(int word) =>
        LevelManager.I._bubbles.Where(c => c.wordId == word)
            .OrderBy(c => int.Parse(c.bubble.GetComponentInChildren<Text>().text))
            .Select(c => Host.ScreenPosition(c.bubble)).ToArray();

    public void PlayWord(int word)
    {
        Host.Touch(WordPath(word));
        Host.Wait(0.2f);
    }

    public void PlayLevel()
    {
        for (int i = 0; i < LevelManager.I._words.Count; i++) PlayWord(i);
        Host.Wait(0.5f);
    }

    public void Dispose()
    {
        Server.Dispose();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
