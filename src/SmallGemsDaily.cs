/*
 * Daily quest reward that grants a smaller gem amount. GetPrize computes and caches the amount,
 * and SetPrize pays the cached value, so GetPrize must run first.
 */
using UnityEngine;

public class SmallGemsDaily : IDailyQuest {
    public SmallGemsDaily() {
    }

    private int prize;
    private int border = 20;
    private int prizeMain = 50;
    private int prizeAdditional = 10;
    private int randomFirst = 1;
    private int randomSecond = 2;

    public override int GetPrize() {
        var currentDaySum = GetDaySum();
        var currentDay = DataManager.I.GameDB.DailyQuest.dayNumber;
        // Day 5 sums to 15, below 20, giving 50+15+10=75. Day 6 sums to 21, giving 21/6=3 plus 50
        // times 1 or 2, because Random.Range excludes its top: 53 or 103.
        if (currentDaySum < border) {
            prize = prizeMain + currentDaySum + prizeAdditional;
        }
        else {
            if (currentDay == 0)
                currentDay = 1;
            prize = currentDaySum / currentDay + prizeMain * Random.Range(randomFirst, randomSecond + 1);
        }
        return prize;
    }
    public override void SetPrize() {
        BankManager.I.AddGems(prize);
    }
    public override DailyTypePrize GetPrizeType() {
        return DailyTypePrize.GemsPrize;
    }
}
