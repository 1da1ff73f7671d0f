/*
 * Loads the level and daily data from CSV into the saved game data when the stored version is
 * lower than DB_VERSION, then saves it.
 */
using System.Collections.Generic;
using UnityEngine;

public class InitDB
{
    public static int DB_VERSION = 1;

    private static InitDB I;

    private InitDB()
    {
    }

    public void RefreshDB()
    {
        // Returns early when the stored version is equal or newer, so existing progress is kept.
        if(DataManager.I.GameDB.DB_VERSION >= DB_VERSION)
            return;

        var categories = DbCsvParcer.ParceDB();
        DataManager.I.GameDB.DailyQuest = DbCsvDailyParser.ParceDailyDB();
        SaveDbStatus(categories);
    }

    private void SaveDbStatus(List<Category> categories)
    {
        // Requires at least one category with at least one level. The first level of the first
        // category is opened so play can start.
        categories[0].isOpen = true;
        categories[0].levels[0].isOpen = true;

        // Stores the new version so later calls return early.
        DataManager.I.GameDB.DB_VERSION = DB_VERSION;
        DataManager.I.GameDB.AllLevelsInfo.Clear();
        DataManager.I.GameDB.AllLevelsInfo = categories;
        DataManager.I.SaveData();
    }

    public static InitDB GetIntstance()
    {
        if (I == null)
        {
            I = new InitDB();
        }

        return I;
    }
}
