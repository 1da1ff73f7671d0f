/*
 * Handles completed store purchases by listening to PurchaseManager's static events. A consumable
 * purchase first checks for a promo waiting on payment and pays its bundle; otherwise it looks up
 * the hint count by product id. A non-consumable purchase reads its hint count from the product
 * id. Success dialogs and sound are deferred one frame through coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ListenPurchaise : MonoBehaviour
{
    public Text Balance;
    private int _balance;

    void Start()
    {
        // The subscriptions are static, so they outlive this object unless they are removed.
        PurchaseManager.OnPurchaseNonConsumable += PurchaseManager_OnPurchaseNonConsumable;
        PurchaseManager.OnPurchaseConsumable += PurchaseManager_OnPurchaseConsumable;
    }
    private void PurchaseManager_OnPurchaseConsumable(PurchaseEventArgs args)
    {
        // SingleOrDefault throws if more than one promo is flagged for purchase at once.
        var promoIsActive = DataManager.I.GameDB.UserPromoHolder.models.SingleOrDefault(m => m.isActivePurchase);
        var value = 0;
        if (promoIsActive != null)
        {
            value = promoIsActive.defaultValue;
            // A promo bundle pays defaultValue hints plus additionalValue gems, then marks the
            // promo as bought and inactive.
            BankManager.I.AddHints(promoIsActive.defaultValue);
            BankManager.I.AddGems(promoIsActive.additionalValue);
            promoIsActive.isActivePurchase = false;
            promoIsActive.isBought = true;
            promoIsActive.isActive = false;
            DataManager.I.SaveData();
            StartCoroutine(CreateSuccessPromoDialog(promoIsActive.defaultValue, promoIsActive.additionalValue));
            // This branch returns before the progress flag, activity indicator, session record and
            // analytics steps below.
            return;
        }

        string id = args.purchasedProduct.definition.id;
        var model = DataManager.I.GameDB.ActiveBankItems.SingleOrDefault(s => s.ProductId == id);
        // If no bank item matches the product id, value stays 0 and zero hints are added.
        if (model != null)
            value = model.HintCount;

        BankManager.I.AddHints(value);
        StartCoroutine(CreateSuccessDialog(value));
        
        PurchaseManager.I.IsPurchasinginProgress = false;
        Handheld.StopActivityIndicator();
        new SessionChange().PurchaseProcess(value, args.purchasedProduct.definition.id, args.purchasedProduct.transactionID);
        AnaliticsManager.I.BuyHint(args.purchasedProduct.definition.id, value);
    }

    void OnApplicationFocus(bool hasFocus)
    {
    }

    private void PurchaseManager_OnPurchaseNonConsumable(PurchaseEventArgs args)
    {
        Debug.Log("purchaise " + args.purchasedProduct.metadata.localizedTitle);
        string id = args.purchasedProduct.definition.id;
        // The hint count is the text after the first underscore, so "hint_25" yields 25. An id
        // without an underscore or a number throws.
        var val = int.Parse(id.Split('_')[1]);
        
        // Transaction id and receipt are appended to an on-screen text.
        PurchaseManager.I.text.text += "Buy args.purchasedProduct.transactionID: " + args.purchasedProduct.transactionID + " \n";
        PurchaseManager.I.text.text += "Buy args.purchasedProduct.receipt: " + args.purchasedProduct.receipt + " \n";
        PurchaseManager.I.text.text += "Buy: " + val + " \n";
        BankManager.I.AddHints(val);
    }
    
    private IEnumerator CreateSuccessDialog(int amount)
    {
        // Waiting one frame puts the dialog after the purchase callback has returned.
        yield return null;
        DialogHelper.I.AddHintsDialog(amount);
        AudioManager.I.PlayAudio("Gems", false);
    }

    private IEnumerator CreateSuccessPromoDialog(int defaultValue, int additionalValue)
    {
        yield return null;
        DialogHelper.I.AddPromoDialog(defaultValue, additionalValue);

        AudioManager.I.PlayAudio("Gems", false);
    }
}
