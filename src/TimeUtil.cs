/*
 * Converts Unix times in seconds and tracks the daily login streak. The countdown helpers measure
 * an end time against the current seconds since 1970, taken from DateTime.Now, and format what
 * remains. DetectEnterDay compares the saved LastEnterToGame with now by calendar date. A visit on
 * the next day raises DayСontinuousSequence by one, a same-day visit leaves it alone, and a longer
 * gap restarts it at 1; each change is saved.
 */
using System;

public class TimeUtil
{
    public TimeUtil()
    {
    }

    public static DateTime UnixTimestampToDateTime(double unixTime)
    {
        DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        // Seconds become 100-nanosecond ticks so fractions survive; e.g. 1.5 seconds becomes
        // 15,000,000 ticks.
        long unixTimeStampInTicks = (long)(unixTime * TimeSpan.TicksPerSecond);
        return new DateTime(unixStart.Ticks + unixTimeStampInTicks, System.DateTimeKind.Utc);
    }

    public static bool CheckIfTimeNotOver(double unixTime)
    {
        DateTime unixStart = new DateTime(1970, 1, 1);
        var timestamp = (long)DateTime.Now.Subtract(unixStart).TotalSeconds;

        // Only an end strictly in the future counts; an end equal to the current whole second is
        // already over.
        return ((long)unixTime - timestamp) > 0;
    }

    public static string GetTimeLeftString(double unixTime)
    {
        DateTime unixStart = new DateTime(1970, 1, 1);
        var timestamp = (long)DateTime.Now.Subtract(unixStart).TotalSeconds;

        // An end already passed shows zero.
        var endTime = Math.Max((long)unixTime - timestamp, 0);

        // The remaining seconds are shown as a time of day counted from the Unix epoch, so HH
        // wraps every 24 hours; e.g. 90,000 seconds shows 01:00:00.
        return UnixTimestampToDateTime(endTime).ToString("HH:mm:ss");
    }

    public static string GetTimeLeftStringCustom(double unixTime)
    {
        DateTime unixStart = new DateTime(1970, 1, 1);
        var timestamp = (long)DateTime.Now.Subtract(unixStart).TotalSeconds;
        var endTime = Math.Max((long)unixTime - timestamp, 0);

        // Hours come straight from the seconds so they can pass 23, unlike TimeSpan.Hours; e.g.
        // 90,061 seconds gives 25:01:01.
        int hours = (int)endTime / 3600;
        TimeSpan t = TimeSpan.FromSeconds(endTime);
        string answer = String.Format("{0:D2}:{1:D2}:{2:D2}",
                        hours,
                        t.Minutes,
                        t.Seconds);

        return answer;
    }

    public static bool IsToday(double date)
    {
        // Zero means no stored date, which never counts as today.
        if (date == 0) {
            return false;
        }

        return DateTime.Today.Date == UnixTimestampToDateTime(date).Date;
    }

    public static void DetectEnterDay()
    {
        var timestamp = (long)System.DateTime.Now.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;
        var lastTime = DataManager.I.GameDB.UserPromoHolder.LastEnterToGame;

        var lastEnterToGame = UnixTimestampToDateTime(lastTime);
        var curDate = UnixTimestampToDateTime(timestamp);

        // A zero LastEnterToGame marks the first visit: the current time is stored and the streak
        // grows by one.
        if (lastTime == 0) {
            DataManager.I.GameDB.UserPromoHolder.LastEnterToGame= timestamp;
            DataManager.I.GameDB.UserPromoHolder.DayСontinuousSequence += 1;
            DataManager.I.SaveData();
            return;
        }

        // On the same calendar day nothing changes, not even the stored time.
        if (lastEnterToGame.Year == curDate.Year &&
            lastEnterToGame.Month == curDate.Month &&
            lastEnterToGame.Day == curDate.Day) {
            UnityEngine.Debug.Log("Same Day");
            return;
        }

        // Covers the next day within the same month, e.g. a stored 14th followed by the 15th.
        if (lastEnterToGame.Year == curDate.Year &&
            lastEnterToGame.Month == curDate.Month &&
            lastEnterToGame.Day + 1 == curDate.Day) {
            DataManager.I.GameDB.UserPromoHolder.LastEnterToGame = timestamp;
            DataManager.I.GameDB.UserPromoHolder.DayСontinuousSequence += 1;
            DataManager.I.SaveData();
            return;
        }

        // Covers a month boundary within one year: the last day of a month followed by the 1st of
        // the next month.
        if (lastEnterToGame.Year == curDate.Year &&
            lastEnterToGame.Month + 1 == curDate.Month) {
            int daysInMonth = DateTime.DaysInMonth(lastEnterToGame.Year, lastEnterToGame.Month);
            if (lastEnterToGame.Day == daysInMonth && curDate.Day == 1) {
                DataManager.I.GameDB.UserPromoHolder.LastEnterToGame = timestamp;
                DataManager.I.GameDB.UserPromoHolder.DayСontinuousSequence += 1;
                DataManager.I.SaveData();
                return;
            }
        }

        // Covers the year boundary: the last day of December followed by the first of January.
        if (lastEnterToGame.Year + 1 == curDate.Year &&
           lastEnterToGame.Month == 12 && curDate.Month == 1) {
            int daysInMonth = DateTime.DaysInMonth(lastEnterToGame.Year, lastEnterToGame.Month);
            if (lastEnterToGame.Day == daysInMonth && curDate.Day == 1) {
                DataManager.I.GameDB.UserPromoHolder.LastEnterToGame = timestamp;
                DataManager.I.GameDB.UserPromoHolder.DayСontinuousSequence += 1;
                DataManager.I.SaveData();
                return;
            }
        }

        // A longer gap restarts the streak from this visit.
        DataManager.I.GameDB.UserPromoHolder.LastEnterToGame = timestamp;
        DataManager.I.GameDB.UserPromoHolder.DayСontinuousSequence = 1;
        DataManager.I.SaveData();
    }
}
