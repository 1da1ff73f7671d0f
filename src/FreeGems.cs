/*
 * Shows a free-gems promo. InitDialog finds the promo by id and, one frame later, stores it and
 * writes the gem amount both on its own and inside a localized sentence. BuyPromo passes the
 * stored promo to PromoHelper as a notification request. CloseDialog hides the parent panel and
 * marks the promo cancelled and inactive. It also resets the streak counters and saves.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;

public class FreeGems : MonoBehaviour , IPromoDialog
{
    public TextMeshProUGUI GemsText;
    public TextMeshProUGUI GemsTextCommon;

    private PromoItemModel promoModel;

    private void Start()
    {
       
    }

    public void BuyPromo()
    {
        PromoHelper.I.ShowNotoficationRequest(promoModel);
    }

    public IEnumerator InitDialog(int id)
    {
        var model = DataManager.I.GameDB.UserPromoHolder.models.SingleOrDefault(m => m.id == id);

        if (model == null) {
            yield break;
        }

        yield return null;
        promoModel = model;

        GemsText.text = model.additionalValue.ToString();

        var text = LocalizationManager.GetTextByKey("free_gems_notification_body");
        GemsTextCommon.text = string.Format(text, model.additionalValue.ToString());

        yield return null;
    }

    public void CloseDialog()
    {
        UiManager.I.DisableDialogPanels(gameObject.transform.parent.gameObject);

        if (promoModel != null) {
            // With this flag set, PromoCheckerUtil.CheckPrizePromo measures against
            // ifCancelFirstDisplayShowAfterLevelsComplete instead of necessaryСompleteLevels.
            promoModel.requirementsPrize.userCancelFirstDisplay = true;

            promoModel.isActive = false;
            // Zeroing these counters restarts the level and daily-streak progress that the prize
            // requirements are checked against.
            DataManager.I.GameDB.UserPromoHolder.DayСontinuousSequence = 0;
            DataManager.I.GameDB.UserPromoHolder.LevelsComplete = 0;
            DataManager.I.GameDB.UserPromoHolder.LastEnterToGame = 0;
            DataManager.I.SaveData();
        }
    }
}
