/*
 * Drives the word game end to end through a GameSession. Each test opens a level, feeds touches or
 * clicks through game.Host, then asserts on the singleton managers (LevelManager.I, DataManager.I,
 * SessionManager.I) and on the host log of sound and analytics lines. The managers are shared by
 * every step of a test, so later assertions read state left by earlier clicks. Several tests end
 * with game.Launch() on the same session and then check that the opened levels and the gems still
 * hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{

    /// <summary>
    /// Counts log lines for bubble pop sounds; callers take the count before and after touches and
    /// compare the two, so earlier pops do not matter.
    /// </summary>
    static int Pops(GameSession game) => game.Host.Log.Count(l => l.StartsWith("[sound] pop_"));

    [Fact]
    public void PlayingACategoryThroughPaysUnlocksAndIsSaved()
    {
        using var game = new GameSession();
        game.OpenFirstLevel();
        Assert.True(game.Active("GamePanel"));
        // The first level of the first category holds a single word.
        Assert.Equal(new[] { "LION" }, LevelManager.I._words);
        var db = DataManager.I.GameDB;
        int gems = db.Gems;

        game.PlayLevel();

        Assert.True(game.Active("LevelCompletePanel"));
        // One first-time completion adds LevelComleteReward once, and the bank label must show the
        // new total as text.
        Assert.Equal(gems + db.LevelComleteReward, db.Gems);
        Assert.Equal(db.Gems.ToString(), BankManager.I.TextGemsCount.text);
        Assert.Equal("LION", string.Concat(game.Host.Find("CompleteWords").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text)));
        // Completing level 0 opens level 1 of the same category.
        Assert.True(db.AllLevelsInfo[0].levels[0].isComplete && db.AllLevelsInfo[0].levels[1].isOpen);
        Assert.Contains("[sound] Level done", game.Host.Log);
        Assert.Contains(game.Host.Log, l => l.StartsWith("[analytics] level_finished"));

        game.Click("Next");
        Assert.Equal(new[] { "CAT", "DOG", "COW" }, LevelManager.I._words);
        game.PlayLevel();
        game.Click("Next");
        // The second level holds three words and the third holds two.
        Assert.Equal(2, LevelManager.I._words.Count);
        game.PlayLevel();

        // Finishing the third level completes the first category and opens category 1 and its
        // first level; the session counts three levels and one category.
        Assert.True(db.AllLevelsInfo[0].isComplete && db.AllLevelsInfo[1].isOpen && db.AllLevelsInfo[1].levels[0].isOpen);
        Assert.Equal(3, SessionManager.I.CurrentSessionInfo.levelsCompleted);
        Assert.Equal(1, SessionManager.I.CurrentSessionInfo.categoriesCompleted);
        game.Click("Next");
        Assert.Equal(new[] { "CAKE" }, LevelManager.I._words);
        Assert.Empty(game.Host.Errors);

        game.Launch();
        Assert.True(DataManager.I.GameDB.AllLevelsInfo[1].levels[0].isOpen);
        // Three first-time completions raise gems by exactly 3 × LevelComleteReward; with a reward
        // of 10 and 50 starting gems that is 80.
        Assert.Equal(gems + 3 * db.LevelComleteReward, DataManager.I.GameDB.Gems);
    }

    [Fact]
    public void OnlyAWordSpelledInOrderIsFound()
    {
        using var game = new GameSession();
        game.OpenSecondLevel();
        // The reversed path visits the same cells in the opposite order, so the test shows that
        // direction matters and not just the set of cells.
        var backwards = game.WordPath(0).Reverse().ToArray();

        game.Host.Touch(backwards);

        // No bubble may stay selected or found afterwards, so a wrong spelling also clears the
        // selection.
        Assert.All(LevelManager.I._bubbles, c => Assert.False(c.isFinded || c.isSelected));
        Assert.All(LevelManager.I._smallBubbles, s => Assert.False(s.isFinded));
        Assert.True(game.Active("GamePanel"));
    }

    [Fact]
    public void ANonNeighbourIsSkippedAndABackStepDropsTheLastPick()
    {
        using var game = new GameSession();
        game.OpenSecondLevel();
        // start is the bubble of word 0 whose label reads "0"; the undo calls below reuse it.
        var start = LevelManager.I._bubbles.First(c => c.wordId == 0 && c.bubble.GetComponentInChildren<UnityEngine.UI.Text>().text == "0");
        // far is any bubble more than one cell from start on either axis, so it is no neighbour;
        // if none exists, the touch list leaves it out.
        var far = LevelManager.I._bubbles.FirstOrDefault(c => Math.Abs(c.location.x - start.location.x) > 1 || Math.Abs(c.location.y - start.location.y) > 1);
        var path = game.WordPath(0);
        int pops = Pops(game);

        // Touches: first letter, far cell, second, back to first, second, third. The far cell is
        // skipped and the back step drops the second pick, so pops come from first, second, second
        // again and third, which makes 4.
        var touches = new[] { path[0] }
            .Concat(far == null ? new Vector2[0] : new[] { Host.ScreenPosition(far.bubble) })
            .Concat(new[] { path[1], path[0], path[1], path[2] }).ToArray();
        game.Host.Touch(touches);

        Assert.Equal(4, Pops(game) - pops);
        Assert.True(LevelManager.I._smallBubbles.Single(s => s.word == LevelManager.I._words[0]).isFinded);
        // Word 0 has three letters, so exactly three bubbles end up found.
        Assert.Equal(3, LevelManager.I._bubbles.Count(c => c.isFinded));

        // An undo on an empty trail, or on one bubble, leaves a trail that can still be cleared.
        game.Host.Run(() =>
        {
            BubbleDrawController.I.DeleteLastPathEffect();
            BubbleDrawController.I.AddBubble(start.bubble);
            BubbleDrawController.I.DeleteLastPathEffect();
            BubbleDrawController.I.DestroyBubles();
        });
    }

    [Fact]
    public void EachWordIsPlacedOnceOnAGridWithCellsToSpare()
    {
        using var game = new GameSession();
        game.OpenFirstLevel();
        var category = DataManager.I.GameDB.AllLevelsInfo[0];
        var level = category.levels[0];
        // Replaces the English words of the first level with an eight-letter and a three-letter
        // word, so each layout must fit 11 letters.
        level.languages.Single(l => l.language == LanguageEnum.English).words = new List<string> { "ELEPHANT", "OWL" };

        // Forty seeds give forty layouts; each must place exactly 8 bubbles for word 0 and 3 for
        // word 1, so no word is dropped or doubled.
        for (int seed = 0; seed < 40; seed++)
        {
            UnityEngine.Random.InitState(seed);
            game.Host.Run(() => CategoryManager.I.SelectLevel(category, level));
            // Two host steps let the new level build before the bubbles are counted.
            game.Host.Step(2);
            Assert.Equal(new[] { 8, 3 }, new[] { 0, 1 }.Select(w => LevelManager.I._bubbles.Count(c => c.wordId == w)));
        }
    }

    [Fact]
    public void AReplayPaysNothing()
    {
        using var game = new GameSession();
        game.OpenFirstLevel();
        game.PlayLevel();
        int gems = DataManager.I.GameDB.Gems;
        // Back, then the level button "1", reopens the level that is already complete.
        game.Click("Back");
        game.Click("1");

        game.PlayLevel();

        Assert.True(game.Active("LevelCompletePanel"));
        // A replay pays no gems, shows "0" as the prize and does not raise the session's
        // completed-level count.
        Assert.Equal(gems, DataManager.I.GameDB.Gems);
        Assert.Equal("0", LevelManager.I.GemsPrizeText.text);
        Assert.Equal(1, SessionManager.I.CurrentSessionInfo.levelsCompleted);
    }

    [Fact]
    public void AfterContinueBackLeadsThroughTheLevelsToTheLobby()
    {
        using var game = new GameSession();
        game.OpenFirstLevel();
        game.PlayLevel();
        // Three Back clicks lead from the level-complete screen to the lobby.
        for (int i = 0; i < 3; i++) game.Click("Back");
        Assert.True(game.Active("LobbyPanel"));

        game.Click("Continue");

        // Continue resumes at the first unfinished level, the three-word second one.
        Assert.Equal(new[] { "CAT", "DOG", "COW" }, LevelManager.I._words);
        game.Click("Back");
        Assert.True(game.Active("LevelsPanel"));
        game.Click("Back");
        Assert.True(game.Active("LobbyPanel"));
        // Escape from the lobby requests quitting.
        game.Host.PressEscape();
        Assert.True(game.Host.QuitRequested);
    }

    [Fact]
    public void TheLastLevelBringsTheAllPassedDialog()
    {
        using var game = new GameSession();
        game.PassTutorial();
        // Categories with id below 3 become fully complete and the rest open only level 1; saving
        // and relaunching loads this, so Continue lands in category 3.
        foreach (var category in DataManager.I.GameDB.AllLevelsInfo)
        {
            category.isOpen = true;
            category.isComplete = category.id < 3;
            foreach (var level in category.levels)
            {
                level.isOpen = category.id < 3 || level.number == 1;
                level.isComplete = category.id < 3;
            }
        }
        DataManager.I.SaveData();
        game.Launch();
        game.Click("Continue");
        Assert.Equal(new[] { "DOOR" }, LevelManager.I._words);
        game.PlayLevel();
        game.Click("Next");
        Assert.Equal(new[] { "CHAIR", "LAMP" }, LevelManager.I._words);

        game.PlayLevel();

        // Finishing the last level brings up the dialog with the congratulation header.
        Assert.True(game.Active("Dialog"));
        Assert.Equal("Congratulations!", game.Host.Find("Dialog").GetComponent<DialogController>().HeaderText.text);
        game.Click("Great");
        Assert.True(game.Active("LobbyPanel"));
        // With every level done, Continue stays on the lobby and opens no game.
        game.Click("Continue");
        Assert.True(game.Active("LobbyPanel"));
        Assert.False(game.Active("GamePanel"));
        Assert.Empty(game.Host.Errors);
    }
}
