/*
 * Daily quest reward of hints: GetPrize rolls and caches 2 to 7 hints, and SetPrize later adds
 * that cached amount.
 */
using UnityEngine;

public class SmallHintDaily : IDailyQuest {
    public SmallHintDaily() {
    }

    private int randomFirst = 0;
    private int randomSecond = 5;

    private int prize;
    private int prizeAdditional = 2;
    public override int GetPrize() {
        // The integer Random.Range excludes 6, so 0 to 5 is added.
        prize = prizeAdditional + Random.Range(randomFirst, randomSecond + 1);
        return prize;
    }
    public override void SetPrize() {
        HintManager.I.Addhint(prize);
    }
    public override DailyTypePrize GetPrizeType() {
        return DailyTypePrize.HintPrize;
    }
}
