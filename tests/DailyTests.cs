/*
 * Tests the daily-level flow through a fresh GameSession. Each test gets its own data folder and
 * server, and the using declaration disposes them. The tests cover opening Daily and playing the
 * level, collecting the prize, the lock that lifts once a day has passed, the restart after the
 * last day, and the gem-prize values that grow with the day number.
 */
using System.Linq;
using Xunit;

public class DailyTests
{
    [Fact]
    public void TheDailyLevelPaysItsPrizeAndLocksUntilTheNextDay()
    {
        using var game = new GameSession();
        var daily = DataManager.I.GameDB.DailyQuest;
        game.Click("Daily");
        Assert.True(game.Active("GamePanel"));
        // Day 1's level holds the single word STAR.
        Assert.Equal(new[] { "STAR" }, LevelManager.I._words);
        Assert.Equal(1, daily.dayNumber);
        // Opening the level stores a positive time on it; subtracting a day from that time at the
        // end is what unlocks the Daily button again.
        Assert.True(daily.levels[0].time > 0);
        game.Click("Hint");
        Assert.Equal(1, daily.levels[0].hintUse);

        game.PlayLevel();

        Assert.True(game.Active("LevelCompletePanel") && game.Active("Get prize") && !game.Active("Next"));
        Assert.True(daily.levels[0].isComplete);
        // Completing the level moves dayNumber to 2 at once, before the prize is taken.
        Assert.Equal(2, daily.dayNumber);
        bool gemsPrize = game.Active("GemsIcon");
        Assert.NotEqual(gemsPrize, game.Active("HintIcon"));
        // The amount is read from the same label whether the prize is gems or hints, so the
        // balance checked is the one that matches the icon shown.
        int prize = int.Parse(LevelManager.I.GemsPrizeText.text);
        int before = gemsPrize ? DataManager.I.GameDB.Gems : DataManager.I.GameDB.Hints;
        game.Click("Get prize");
        Assert.Equal(before + prize, gemsPrize ? DataManager.I.GameDB.Gems : DataManager.I.GameDB.Hints);
        Assert.True(game.Active("LobbyPanel"));

        game.Host.Step(100);
        Assert.False(DailyQuestManager.I.StartDailyButton.interactable);
        // Taking 86400 seconds (24 hours) off the stored time makes the level look a day old, and
        // the next 100 steps give the lobby frames to enable the button.
        daily.levels[0].time -= 24 * 60 * 60;
        game.Host.Step(100);
        Assert.True(DailyQuestManager.I.StartDailyButton.interactable);
        game.Click("Daily");
        // After the day passes, day 2 brings SUN, SKY and SEA.
        Assert.Equal(new[] { "SUN", "SKY", "SEA" }, LevelManager.I._words);
    }

    [Fact]
    public void AfterTheLastDayTheDailyLevelsStartOver()
    {
        using var game = new GameSession();
        var daily = DataManager.I.GameDB.DailyQuest;
        // A day number one past the level count puts the game beyond its last day, and opening
        // Daily must reset every level and go back to day 1.
        daily.dayNumber = daily.levels.Count + 1;
        foreach (var level in daily.levels)
        {
            level.isComplete = true;
            level.hintUse = 2;
        }

        game.Click("Daily");

        Assert.Equal(1, daily.dayNumber);
        Assert.All(daily.levels, l => Assert.False(l.isComplete || l.hintUse > 0));
        Assert.Equal(new[] { "STAR" }, LevelManager.I._words);
    }

    [Fact]
    public void GemPrizesGrowWithTheDaysThenTurnRandom()
    {
        using var game = new GameSession();
        var daily = DataManager.I.GameDB.DailyQuest;
        daily.dayNumber = 2;
        // At day 2 the prizes are fixed sums: 50 + 3 + 10 = 63 for the small prize and 100 + 3 +
        // 150 = 253 for the big one.
        Assert.Equal(50 + 3 + 10, new SmallGemsDaily().GetPrize());
        Assert.Equal(100 + 3 + 150, new BigGemsDaily().GetPrize());
        daily.dayNumber = 6;
        for (int i = 0; i < 20; i++)
        {
            // From day 6 the prize is one of two values, each 3 (21 / 6 in integer division) above
            // a base, so 20 draws are checked against both.
            Assert.Contains(new SmallGemsDaily().GetPrize(), new[] { 21 / 6 + 50, 21 / 6 + 100 });
            Assert.Contains(new BigGemsDaily().GetPrize(), new[] { 21 / 6 + 200, 21 / 6 + 300 });
        }
    }
}
