/*
 * Base for daily quest rewards. Subclasses compute, pay and label a prize, and GetDaySum supplies
 * a day-based total.
 */
using UnityEngine;

public abstract class IDailyQuest
{
    public abstract int GetPrize();
    public abstract void SetPrize();
    public abstract DailyTypePrize GetPrizeType();

    public int GetDaySum()
    {
        var currentDay = DataManager.I.GameDB.DailyQuest.dayNumber;
        DataManager.I.SaveData();
        // Day 4 gives 10, and day 0 gives 0.
        return currentDay * (currentDay + 1) / 2; //Gauss method(1+2+3+4+5+..+n=n*(n+1)/2)
    }
}
