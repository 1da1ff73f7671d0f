/*
 * Queries and resets level progress held in DataManager's game data.
 */
using System.Linq;
using UnityEngine;

public class LevelUtil
{
    public static Level GetOpenLevel()
    {
        Level openLevel = null;

        var categories = DataManager.I.GameDB.AllLevelsInfo;

        foreach (var category in categories)
        {
            // Searches categories in order and returns the first open, incomplete level it finds.
            // It returns null if there is none. SingleOrDefault throws if one category has more
            // than one such level.
            openLevel = category.levels.SingleOrDefault(l => l.isComplete == false && l.isOpen);
            
            if (openLevel != null)
            {
                break;
            }
        }

        return openLevel;
    }

    public static Category GetCurrentCategory(Level level)
    {
        if (level == null)
            return null;

        // Throws if more than one category has the level's categoryId, and returns null if none
        // does.
        var category = DataManager.I.GameDB.AllLevelsInfo.SingleOrDefault(c => c.id == level.categoryId);
        return category;
    }

    /// <summary>
    /// Restarts the daily quest at day 1, reopens every daily level with its hints, time and
    /// completion cleared, and saves.
    /// </summary>
    public static void SetDeilyLevelsNotComplete()
    {
        var daily = DataManager.I.GameDB.DailyQuest;

        daily.dayNumber = 1;

        foreach(var l in daily.levels)
        {
            l.hintUse   = 0;
            l.isComplete = false;
            l.isOpen     = true;
            l.time       = 0.0;
        }

        DataManager.I.SaveData();
    }
}
