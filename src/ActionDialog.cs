/*
 * Shows a timed promo offer. InitDialog looks up the promo by id and fills the gem count, hint
 * count, discount percentage and price, taking the price from the matching bank item, then starts
 * the countdown. Update refreshes the timer once a second. When the end time passes, Update hides
 * the dialog's parent panel, marks the promo inactive and expired, and saves. BuyPromo hands the
 * stored promo to the purchase manager, so InitDialog must have found a promo first.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;

public class ActionDialog : MonoBehaviour, IPromoDialog
{
    public TextMeshProUGUI GemsCount;
    public TextMeshProUGUI HintCount;
    public TextMeshProUGUI HintWord;
    public TextMeshProUGUI Price;
    public TextMeshProUGUI Timer;
    public TextMeshProUGUI Benefit;

    private float elapsed = 0f;

    private PromoItemModel promoModel;

    private double TimeLimit;

    private int gemsCount;

    private int hintCount;

    private void Update()
    {
        elapsed += Time.deltaTime;

        if (elapsed >= 1f) {
            // Keeping the remainder instead of zeroing stops the one-second ticks from drifting;
            // e.g. an elapsed of 1.03 carries 0.03 into the next second.
            elapsed = elapsed % 1f;

            if (this.gameObject.activeSelf && Timer != null) {
                if (TimeUtil.CheckIfTimeNotOver(TimeLimit)) {
                    Timer.text = TimeUtil.GetTimeLeftStringCustom(TimeLimit);
                } else {
                    UiManager.I.DisableDialogPanels(this.gameObject.transform.parent.gameObject);
                    if (promoModel != null) {
                        promoModel.isActive = false;
                        promoModel.isExpired = true;
                        DataManager.I.SaveData();
                    }
                    promoModel = null;
                    // Clearing Timer makes the outer check fail from now on, so the expiry and
                    // save happen only once.
                    Timer = null;
                }
            }
        }
    }

    public void BuyPromo()
    {
        PurchaseManager.I.BuyPromoProduct(promoModel);
    }

    public IEnumerator InitDialog(int id)
    {
        var model = DataManager.I.GameDB.UserPromoHolder.models.SingleOrDefault(m => m.id == id);

        if (model == null) {
            yield break;
        }

        promoModel = model;
        TimeLimit = promoModel.timeEnd;

        GemsCount.text = model.additionalValue.ToString();
        HintCount.text = model.defaultValue.ToString();

        // Single throws if no bank item, or more than one, has this purchase id.
        var item = DataManager.I.GameDB.BankItems.Single(i => i.ProductId == model.purchaseId);

        // Guards the division below; with a zero defaultValue the Benefit text keeps whatever it
        // held before.
        if (model.defaultValue != 0) {
            // Example: item.HintCount 60 and defaultValue 100 give (1 - 0.6) * 100 = 40, shown as
            // "40%"; Mathf.Abs keeps the result positive when the bank item has more hints than
            // defaultValue.
            float benefit = (1f - ((float)item.HintCount / model.defaultValue)) * 100;
            int percent = Mathf.Abs((int)benefit);
            Benefit.text = percent.ToString() + "%";
        }

        if (Timer != null) {
            Timer.text = TimeUtil.GetTimeLeftStringCustom(TimeLimit);
        }

        Price.text = item.CurrentPrice;

        yield return null;
    }

    public void CloseDialog()
    {
    }
}
