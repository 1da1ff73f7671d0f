/*
 * Decides whether a promo's requirements are met, using the saved user state in DataManager's
 * GameDB. CheckRequirements uses the common-sale rules when requirementsCommon has a nonzero id,
 * otherwise the prize rules when requirementsPrize has one. If neither id is set, it returns
 * false. The common-sale check runs its sub-checks in order and stops at the first failure:
 * tutorial, promos completed, bought, not bought, one-of, levels, then daily streak. Each list
 * check passes on an empty list and fails on an id that matches no promo.
 */
using System.Linq;

public class PromoCheckerUtil
{
    public PromoCheckerUtil()
    {
    }

    public static bool CheckRequirements(PromoItemModel model)
    {
        bool isRequirements = false;

        // When both ids are set, only the common-sale rules are checked.
        if (model.requirementsCommon.id != 0) {
            isRequirements = CheckCommon(model.requirementsCommon);
        } else if (model.requirementsPrize.id != 0) {
            isRequirements = CheckPrizePromo(model.requirementsPrize);
        }

        return isRequirements;
    }

    private static bool CheckCommon(RequirementsCommonSale require)
    {
        bool isOk = false;
        var gameDb = DataManager.I.GameDB;

        // A false isTutorialEnd sets no tutorial condition; true requires the tutorial to have
        // been passed.
        if (!require.isTutorialEnd) {
            isOk = true;
        } else {
            isOk = (require.isTutorialEnd == gameDb.IsTutorialPassed) ? true : false;
        }

        if (!isOk) {
            return isOk;
        }

        isOk = CheckPromoCompleteBefore(require.promoIdCompleteBefore);

        if (!isOk) {
            return isOk;
        }

        isOk = CheckPromoBuyBefore(require.promoIdBuyBefore);

        if (!isOk) {
            return isOk;
        }

        isOk = CheckPromoDontBuyBefore(require.promoIdNotCompleteBefore);

        if (!isOk) {
            return isOk;
        }

        isOk = CheckPromoOneOf(require.promoIdOneOfCompleteBefore);

        if (!isOk) {
            return isOk;
        }

        // Passes when the saved LevelsComplete is at least necessaryСompleteLevels; e.g. 5 needed
        // with 4 complete fails.
        isOk = require.necessaryСompleteLevels > gameDb.UserPromoHolder.LevelsComplete ? false : true;

        if (!isOk) {
            return isOk;
        }

        // Hours are divided by 24 and compared with the streak of consecutive days counted by
        // TimeUtil.DetectEnterDay; e.g. 48 hours needs a streak of at least 2.
        isOk = require.enterToGameLastHours / 24 > gameDb.UserPromoHolder.DayСontinuousSequence ? false : true;

        return isOk;
    }

    private static bool CheckPrizePromo(RequirementsPrize require)
    {
        bool isOk = false;
        var gameDb = DataManager.I.GameDB;

        // After the user cancelled the first display, a separate threshold applies; e.g. with
        // necessaryСompleteLevels 3 and the after-cancel value 10, a cancelled prize waits for 10
        // completed levels.
        int levelsComplete = require.userCancelFirstDisplay ? require.ifCancelFirstDisplayShowAfterLevelsComplete : require.necessaryСompleteLevels;

        isOk = gameDb.UserPromoHolder.LevelsComplete < levelsComplete ? false : true;

        return isOk;
    }

    /// <summary>
    /// Every listed promo must exist and be either bought or expired.
    /// </summary>
    private static bool CheckPromoCompleteBefore(long[] promoIdCompleteBefore)
    {
        if (promoIdCompleteBefore.Length == 0) {
            return true;
        }

        bool isOk = false;
        var holder = DataManager.I.GameDB.UserPromoHolder;

        var models = holder.models;

        foreach (long promoId in promoIdCompleteBefore) {
            // SingleOrDefault throws if two promos share this id.
            PromoItemModel currentModel = models.SingleOrDefault(m => m.id == promoId);

            if (currentModel == null) {
                return false;
            }

            if (currentModel.isBought || currentModel.isExpired) {
                isOk = true;
            } else {
                return false;
            }
        }

        return isOk;
    }

    /// <summary>
    /// Every listed promo must exist and be bought; one unbought entry fails the whole list.
    /// </summary>
    private static bool CheckPromoBuyBefore(long[] promoIdBuyBefore)
    {
        if (promoIdBuyBefore.Length == 0) {
            return true;
        }

        bool isOk = false;
        var holder = DataManager.I.GameDB.UserPromoHolder;

        var models = holder.models;

        foreach (long promoId in promoIdBuyBefore) {
            PromoItemModel currentModel = models.SingleOrDefault(m => m.id == promoId);

            if (currentModel == null) {
                return false;
            }

            if (currentModel.isBought) {
                isOk = true;
            } else {
                return false;
            }
        }

        return isOk;
    }

    /// <summary>
    /// Every listed promo must exist and must not be bought.
    /// </summary>
    private static bool CheckPromoDontBuyBefore(long[] promoIdNotCompleteBefore)
    {
        if (promoIdNotCompleteBefore.Length == 0) {
            return true;
        }

        bool isOk = false;
        var holder = DataManager.I.GameDB.UserPromoHolder;

        var models = holder.models;

        foreach (long promoId in promoIdNotCompleteBefore) {
            PromoItemModel currentModel = models.SingleOrDefault(m => m.id == promoId);

            if (currentModel == null) {
                return false;
            }

            if (!currentModel.isBought) {
                isOk = true;
            } else {
                return false;
            }
        }

        return isOk;
    }

    /// <summary>
    /// Passes when at least one listed promo is active or bought; an unknown id fails the whole
    /// check.
    /// </summary>
    private static bool CheckPromoOneOf(long[] promoIdOneOfCompleteBefore)
    {
        if (promoIdOneOfCompleteBefore.Length == 0) {
            return true;
        }

        var holder = DataManager.I.GameDB.UserPromoHolder;

        var models = holder.models;

        bool someComplete = false;

        foreach (long promoId in promoIdOneOfCompleteBefore) {
            PromoItemModel currentModel = models.SingleOrDefault(m => m.id == promoId);

            if (currentModel == null) {
                return false;
            }

            if (currentModel.isActive || currentModel.isBought) {
                someComplete = true;
            }
        }

        return someComplete;
    }
}
