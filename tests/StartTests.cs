/*
 * Checks start-up through a disposable GameSession and the managers' static instances: launch must
 * show only the lobby with database-backed labels, a first run must load and save the bundled
 * tables, and the bubble fabric must link neighbouring cells.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LaunchReachesTheLobby()
    {
        using var game = new GameSession();
        Assert.Null(game.Host.Find("Splash"));
        // Any active panel besides LobbyPanel fails this comparison.
        Assert.Equal(new[] { "LobbyPanel" }, UiManager.I.GamePanels.Where(p => p.activeSelf).Select(p => p.name));
        Assert.Equal(DataManager.I.GameDB.Gems.ToString(), BankManager.I.TextGemsCount.text);
        Assert.Equal(DataManager.I.GameDB.Hints.ToString(), LevelManager.I.HintText.text);
        // Launch fails if the host logged any error, even when the UI looks right.
        Assert.Empty(game.Host.Errors);
    }

    [Fact]
    public void FirstRunParsesTheBundledTables()
    {
        using var game = new GameSession();
        var db = DataManager.I.GameDB;
        Assert.Equal(3, db.AllLevelsInfo.Count);
        Assert.True(db.AllLevelsInfo[0].isOpen && db.AllLevelsInfo[0].levels[0].isOpen);
        Assert.False(db.AllLevelsInfo[0].levels[1].isOpen || db.AllLevelsInfo[1].isOpen);
        var words = db.AllLevelsInfo[0].levels[1].languages;
        Assert.Equal(new[] { "CAT", "DOG", "COW" }, words.Single(l => l.language == LanguageEnum.English).words);
        Assert.Equal(new[] { "КОТ", "ЛЕВ", "ВОЛ" }, words.Single(l => l.language == LanguageEnum.Russian).words);
        Assert.Equal(3, db.DailyQuest.levels.Count);
        Assert.Equal(new[] { "SUN", "SKY", "SEA" }, db.DailyQuest.levels[1].languages[0].words);

        var saved = new GameDB();
        // The copy saved to PlayerPrefs on first run must reload with the same counts.
        JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString("PlayerDataToJson"), saved);
        Assert.Equal(3, saved.AllLevelsInfo.Count);
        Assert.Equal(3, saved.DailyQuest.levels.Count);
    }

    [Fact]
    public void BubbleMatrixLinksEveryNeighbour()
    {
        var cells = Enumerable.Range(0, 9).Select(i => new CellBubble { index = i }).ToList();
        var matrix = BubblesFabric.CreateBubblesMatrix(cells, 3, 3);
        int[] Around(int i) => cells[i].borderObjects.Select(c => c.index).OrderBy(x => x).ToArray();
        // Corner 0 gets three neighbours, edge 1 five and centre 4 eight, so diagonals count.
        Assert.Equal(new[] { 1, 3, 4 }, Around(0));
        Assert.Equal(new[] { 0, 2, 3, 4, 5 }, Around(1));
        Assert.Equal(new[] { 0, 1, 2, 3, 5, 6, 7, 8 }, Around(4));
        // Outer index is the row, inner the column; location holds column as x, row as y.
        Assert.Equal(new Vector2(2, 1), matrix[1][2].location);
    }
}
