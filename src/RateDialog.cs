/*
 * Rate-app promo dialog. BuyPromo writes the localized free-gems text, formatted with
 * GameDB.RateApp, into Gems. InitDialog only checks that the promo id exists and fills in nothing,
 * and CloseDialog does nothing.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;

public class RateDialog : MonoBehaviour, IPromoDialog
{
    public TextMeshProUGUI Gems;

    public void CloseDialog()
    {
        
    }

    public void BuyPromo()
    {
        var text = LocalizationManager.GetTextByKey("rating_text_want_free_gems_body");
        var count = DataManager.I.GameDB.RateApp;

        Gems.text = string.Format(text, count);
    }

    public IEnumerator InitDialog(int id)
    {
        var model = DataManager.I.GameDB.UserPromoHolder.models.SingleOrDefault(m => m.id == id);

        if(model == null) {
            yield break;
        }
    }
}
