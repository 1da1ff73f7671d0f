/*
 * Daily quest reward of hints: GetPrize rolls and caches 10 to 15 hints, and SetPrize later adds
 * that cached amount.
 */
using UnityEngine;

public class BigHintDaily : IDailyQuest {
    public BigHintDaily() {
    }

    private int randomFirst = 0;
    private int randomSecond = 5;

    private int prize;
    private int prizeAdditional = 10;
    public override int GetPrize() {
        // Random.Range with ints excludes its upper bound, so this adds 0 to 5.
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
