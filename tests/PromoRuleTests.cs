/*
 * Checks the rules PromoCheckerUtil.CheckRequirements applies to a promo item: common checks on
 * the state of other held promos, tutorial, completed levels and the visit streak, plus the prize
 * level count after a cancelled first display. It also checks the daily streak kept by
 * TimeUtil.DetectEnterDay. Each test builds a fresh GameSession, so DataManager.I.GameDB and its
 * UserPromoHolder, which holds the promo models and counters, start from new data. The helpers
 * build requirements with empty id lists, so each assertion varies a single field.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class PromoRuleTests
{
    /// <summary>
    /// Builds a held promo with the given id and flags; the flags feed the id-list checks below.
    /// </summary>
    static PromoItemModel Model(int id, bool active = false, bool bought = false, bool expired = false) =>
        new PromoItemModel { id = id, isActive = active, isBought = bought, isExpired = expired, requirementsCommon = new RequirementsCommonSale(), requirementsPrize = new RequirementsPrize() };

    /// <summary>
    /// A common requirement with a nonzero id and empty id lists passes on its own, and each case
    /// below changes one field.
    /// </summary>
    static RequirementsCommonSale Common() => new RequirementsCommonSale
    {
        id = 9,
        promoIdBuyBefore = new long[0],
        promoIdCompleteBefore = new long[0],
        promoIdNotCompleteBefore = new long[0],
        promoIdOneOfCompleteBefore = new long[0],
    };

    /// <summary>
    /// Wraps a common requirement in a promo with an empty prize requirement, so only the common
    /// checks decide.
    /// </summary>
    static bool Check(RequirementsCommonSale common) =>
        PromoCheckerUtil.CheckRequirements(new PromoItemModel { requirementsCommon = common, requirementsPrize = new RequirementsPrize() });

    [Fact]
    public void CommonRequirementsPassOnlyWhenEveryCheckDoes()
    {
        using var game = new GameSession();
        var holder = DataManager.I.GameDB.UserPromoHolder;
        // Held promos: 1 is bought, 2 expired, 3 untouched and 4 active; the requirement lists are
        // matched against these ids.
        holder.models = new List<PromoItemModel> { Model(1, bought: true), Model(2, expired: true), Model(3), Model(4, active: true) };

        Assert.True(Check(Common()));
        // With id 0 and most lists left unset, the check fails.
        Assert.False(Check(new RequirementsCommonSale { id = 0, promoIdCompleteBefore = new long[0] }));

        var tutorial = Common();
        tutorial.isTutorialEnd = true;
        // The tutorial requirement fails until GameDB records the tutorial as passed.
        Assert.False(Check(tutorial));
        DataManager.I.GameDB.IsTutorialPassed = true;
        Assert.True(Check(tutorial));

        var complete = Common();
        // The complete-before list passes for {1, 2}, since a bought and an expired promo both
        // count; it fails for 3, which is neither, and for 7, which is not held.
        complete.promoIdCompleteBefore = new long[] { 1, 2 };
        Assert.True(Check(complete));
        complete.promoIdCompleteBefore = new long[] { 1, 3 };
        Assert.False(Check(complete));
        complete.promoIdCompleteBefore = new long[] { 7 };
        Assert.False(Check(complete));

        var buy = Common();
        // The buy-before list needs the promo bought; expired 2 does not count.
        buy.promoIdBuyBefore = new long[] { 1 };
        Assert.True(Check(buy));
        buy.promoIdBuyBefore = new long[] { 2 };
        Assert.False(Check(buy));

        var notBought = Common();
        // The not-complete-before list passes for {2, 3} although 2 is expired, and fails for 1,
        // which is bought.
        notBought.promoIdNotCompleteBefore = new long[] { 2, 3 };
        Assert.True(Check(notBought));
        notBought.promoIdNotCompleteBefore = new long[] { 1 };
        Assert.False(Check(notBought));

        var oneOf = Common();
        // The one-of list passes when any listed promo is bought: {1, 3} and {1, 4} pass through
        // 1, while {2, 3} fails because 2 is only expired.
        oneOf.promoIdOneOfCompleteBefore = new long[] { 1, 3 };
        Assert.True(Check(oneOf));
        oneOf.promoIdOneOfCompleteBefore = new long[] { 1, 4 };
        Assert.True(Check(oneOf));
        oneOf.promoIdOneOfCompleteBefore = new long[] { 2, 3 };
        Assert.False(Check(oneOf));

        var levels = Common();
        // Needs at least this many completed levels: 1 fails and 2 passes.
        levels.necessaryСompleteLevels = 2;
        holder.LevelsComplete = 1;
        Assert.False(Check(levels));
        holder.LevelsComplete = 2;
        Assert.True(Check(levels));

        var days = Common();
        // With a one-day streak the check fails at 48 hours and passes at 47.
        days.enterToGameLastHours = 48;
        holder.DayСontinuousSequence = 1;
        Assert.False(Check(days));
        days.enterToGameLastHours = 47;
        Assert.True(Check(days));
    }

    [Fact]
    public void APrizeAfterACancelNeedsItsOwnLevelCount()
    {
        using var game = new GameSession();
        // Before a cancel the prize needs 3 completed levels; once userCancelFirstDisplay is set
        // it needs 6, so 3 fails and 6 passes.
        var prize = new RequirementsPrize { id = 3, necessaryСompleteLevels = 3, ifCancelFirstDisplayShowAfterLevelsComplete = 6 };
        var model = new PromoItemModel { requirementsCommon = new RequirementsCommonSale(), requirementsPrize = prize };
        DataManager.I.GameDB.UserPromoHolder.LevelsComplete = 3;
        Assert.True(PromoCheckerUtil.CheckRequirements(model));
        prize.userCancelFirstDisplay = true;
        Assert.False(PromoCheckerUtil.CheckRequirements(model));
        DataManager.I.GameDB.UserPromoHolder.LevelsComplete = 6;
        Assert.True(PromoCheckerUtil.CheckRequirements(model));
    }

    [Fact]
    public void TheVisitStreakCountsDaysInARow()
    {
        using var game = new GameSession();
        var holder = DataManager.I.GameDB.UserPromoHolder;
        // now is seconds since 1970 taken from the local clock; the entries below are backdated
        // from it.
        long now = (long)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        Assert.Equal(1, holder.DayСontinuousSequence);
        long first = holder.LastEnterToGame;

        // A second detection on the same day leaves both the streak and the timestamp unchanged.
        game.Host.Run(TimeUtil.DetectEnterDay);
        Assert.Equal(1, holder.DayСontinuousSequence);
        Assert.Equal(first, holder.LastEnterToGame);

        // An entry exactly one day back raises the streak to 2 and moves the timestamp to now; 60
        // seconds of slack covers the test's run time.
        holder.LastEnterToGame = now - 24 * 60 * 60;
        game.Host.Run(TimeUtil.DetectEnterDay);
        Assert.Equal(2, holder.DayСontinuousSequence);
        Assert.InRange(holder.LastEnterToGame, now, now + 60);

        // An entry three days back breaks the streak and resets it to 1.
        holder.LastEnterToGame = now - 3 * 24 * 60 * 60;
        game.Host.Run(TimeUtil.DetectEnterDay);
        Assert.Equal(1, holder.DayСontinuousSequence);
        Assert.InRange(holder.LastEnterToGame, now, now + 60);
    }
}
