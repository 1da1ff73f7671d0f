/*
 * Shows a timed hot deal. InitDialog looks up the promo by id, stores it with its end time, and
 * writes its additionalValue and defaultValue into the header and body texts. Update refreshes
 * Timer once a second. Once the end passes, Update hides the parent panel, marks the promo
 * inactive and expired, saves, and clears Timer so that the expiry runs only once. BuyPromo sends
 * the stored promo to the purchase manager, so it depends on InitDialog having found one.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;

public class HotDealDialog : MonoBehaviour, IPromoDialog
{
    public TextMeshProUGUI Timer;

    public TextMeshProUGUI DescriptionHeader;
    public TextMeshProUGUI DescriptionBody;

    private PromoItemModel promoModel;
    private float elapsed = 0f;

    private double TimeLimit;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        elapsed += Time.deltaTime;

        if (elapsed >= 1f) {
            // Keeping the fractional remainder keeps later ticks aligned to whole seconds.
            elapsed = elapsed % 1f;

            if (this.gameObject.activeSelf && Timer != null) {
                if (TimeUtil.CheckIfTimeNotOver(TimeLimit)) {
                    Timer.text = TimeUtil.GetTimeLeftStringCustom(TimeLimit);
                } else {
                    UiManager.I.DisableDialogPanels(this.gameObject.transform.parent.gameObject);

                    if(promoModel != null) {
                        promoModel.isActive = false;
                        promoModel.isExpired = true;
                        DataManager.I.SaveData();
                    }

                    promoModel = null;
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
        // TimeLimit is a Unix time in seconds, since TimeUtil compares it against seconds counted
        // from 1970.
        TimeLimit = promoModel.timeEnd;

        DescriptionHeader.text = model.additionalValue.ToString();
        DescriptionBody.text = model.defaultValue.ToString();

        yield return null;
    }

    public void CloseDialog()
    {
        
    }
}
