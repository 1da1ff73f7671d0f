/*
 * Chooses which promotional offer to show. CheckPromo first looks for an already active promo: one
 * still valid is shown, and stale ones are deactivated with the holder's progress counters reset.
 * Otherwise it activates the first eligible inactive promo, stamps its time window, refreshes its
 * info and shows it. At most one promo is shown per call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class PromoHelper : MonoBehaviour
{
    public PromoHelper()
    {
    }

    public static PromoHelper I { get; set; }

    void Awake()
    {
        I = this;
    }

    void Start()
    {
    }

    private void Update()
    {
    }

    private bool _isShowToday;
    public void CheckPromo()
    {
        var promoItemHolder = DataManager.I.GameDB.UserPromoHolder;
        foreach (var promoItemModel in promoItemHolder.models)
        {
            // An active promo that is unexpired and unbought is reshown and ends the check.
            if (promoItemModel.isActive)
            {
                if (!promoItemModel.isExpired && !promoItemModel.isBought)
                {
                    ShowPromo(promoItemModel);
                    return;
                }

                // An expired or bought promo is switched off, and the shared counters restart so
                // the next promo's requirements count from zero.
                promoItemModel.isActive = false;
                promoItemHolder.LevelsComplete = 0;
                promoItemHolder.DayСontinuousSequence = 0;
                promoItemHolder.LastEnterToGame = 0;
                DataManager.I.SaveData();
            }
        }

        // Promos are tried in list order; the first one passing every condition wins.
        foreach (var promoItemModel in promoItemHolder.models)
        {
            if (!promoItemModel.isActive && !promoItemModel.isExpired && !promoItemModel.isBought &&
                CheckRules(promoItemModel))
            {
                // Promos for the FreeGems screen are never activated here.
                if (promoItemModel.screenName == "FreeGems")
                {
                    continue;
                }
                promoItemModel.isActive = true;
                promoItemHolder.LevelsComplete = 0;
                promoItemHolder.DayСontinuousSequence = 0;
                promoItemHolder.LastEnterToGame = 0;
                StartCoroutine(PromoInfoSetter.I.RefreshPromoItem(promoItemModel.id));
                // The start time is whole seconds since the Unix epoch, taken from the local
                // clock. The end time is that start plus delayPromo seconds.
                promoItemModel.timeStart = (long)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                promoItemModel.timeEnd = promoItemModel.timeStart + promoItemModel.delayPromo;
                ShowPromo(promoItemModel);
                DataManager.I.SaveData();
                return;
            }
        }
    }

    public void ShowNotoficationRequest(PromoItemModel model)
    {
        if (model != null)
        {
            // A notification-driven grant pays only the gems part and shows the dialog with zero
            // hints.
            BankManager.I.AddGems(model.additionalValue);
            model.isBought = true;
            DataManager.I.SaveData();
            DialogHelper.I.AddPromoDialog(0, model.additionalValue);
            AudioManager.I.PlayAudio("Gems", false);
        }
    }
    private void NotificationIosLogic()
    {
    }
    private bool CheckRules(PromoItemModel model)
    {
        return PromoCheckerUtil.CheckRequirements(model);
    }

    private void ShowPromo(PromoItemModel model)
    {
        PromoManager.I.OpenPromoPanel(model);
    }
}
