/*
 * Fills a shop offer's UI object from its BankItemMono data, reverts an offer to its old hint
 * count, and hides an offer's optional panels. InitBankItem only switches panels on (old count,
 * old price, type badge), so on a reused offer the panels from its previous item stay visible
 * unless ClearBankItems hid them first. For a limited-time offer that is still running,
 * InitBankItem passes the offer object and its time limit to BankManager. HideOldHintCount reverts
 * an offer to its old count and, when a matching active bank item exists, converts it, saves and
 * rebuilds the bank.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class BankUtil
{
    public static void InitBankItem(BankItemMono item, GameObject offer)
    {
        // Only direct children are searched; the first one named TextBottom gets the text from
        // TextUtil for this key and hint count, and the loop stops there.
        foreach (Transform transform in offer.transform)
        {
            if (transform.name == "TextBottom")
            {
                string hintsText = TextUtil.GetString("dialog_exchange_text_hint", item.HintCount);

                transform.gameObject.GetComponent<TextMeshProUGUI>().text = hintsText;
                break;
            }
        }

        offer.transform.Find("CountText").gameObject.GetComponent<TextMeshProUGUI>().text = item.HintCount.ToString();

        // The old count and old price panels are shown only for positive values; a zero leaves
        // them in whatever state they already had.
        if (item.HintOldCount > 0)
        {
            offer.transform.Find("PanelOldCount/OldCountText").gameObject.GetComponent<TextMeshProUGUI>().text = item.HintOldCount.ToString();
            offer.transform.Find("PanelOldCount").gameObject.SetActive(true);
        }

        offer.transform.Find("PricePanel/TextPrice").gameObject.GetComponent<TextMeshProUGUI>().text = item.CurrentPrice;

        if (item.HintOldCoast > 0)
        {
            offer.transform.Find("PricePanel/PanelOldPrice/OldPriceCoast").gameObject.GetComponent<TextMeshProUGUI>().text = item.HintOldCoast.ToString();
            offer.transform.Find("PricePanel/PanelOldPrice").gameObject.SetActive(true);
        }

        string typeName = string.Empty;
        switch (item.itemType)
        {
            case BankItemEnum.None:
                typeName = null;
                break;
            case BankItemEnum.BestPrice:
                typeName = BankItemEnum.BestPrice.ToString();
                break;
            case BankItemEnum.BestValue:
                typeName = BankItemEnum.BestValue.ToString();
                break;
            case BankItemEnum.LimitedTimeOffer:
                typeName = BankItemEnum.LimitedTimeOffer.ToString();
                // The timer text is handed to BankManager before the time check, so it is set even
                // for an expired offer.
                BankManager.I.Timer = offer.transform.Find("Type/LimitedTimeOffer/Time").gameObject.GetComponent<TextMeshProUGUI>();
                TimeUtil.CheckIfTimeNotOver(item.TimeLimit);
                // While time remains, BankManager keeps the limit and the offer object. Once
                // expired, the offer falls back to its old count with no badge: HintCount 20 and
                // HintOldCount 10 shows 10, with the old-count panel hidden.
                if (TimeUtil.CheckIfTimeNotOver(item.TimeLimit))
                {
                    BankManager.I.TimeLimit = item.TimeLimit;
                    BankManager.I.BankItemTimer = offer;

                }
                else
                {
                    offer.transform.Find("PanelOldCount").gameObject.SetActive(false);
                    offer.transform.Find("CountText").gameObject.GetComponent<TextMeshProUGUI>().text = item.HintOldCount.ToString();
                    typeName = null;
                }
                break;
            case BankItemEnum.Sale:
                typeName = BankItemEnum.Sale.ToString();
                break;
        }
        // A null name means no badge; otherwise the child under Type named exactly like the enum
        // value is activated, so those child names must match the enum names.
        if (typeName is null)
        {
            return;
        }
        offer.transform.Find("Type/" + typeName).gameObject.SetActive(true);
    }

    public static void HideOldHintCount(GameObject offer)
    {
        if(offer == null)
        {
            return;
        }

        offer.transform.Find("PanelOldCount").gameObject.SetActive(false);
        var item = offer.GetComponent<BankItemMono>();
        
        item.HintCount = item.HintOldCount;

        // SingleOrDefault throws if two items share the ProductId; with no match among the active
        // items nothing is converted, saved or rebuilt, and only the object's count changes.
        var findedItem = DataManager.I.GameDB.ActiveBankItems.SingleOrDefault(s => s.ProductId == item.ProductId);
        var findedItem2 = DataManager.I.GameDB.BankItems.SingleOrDefault(s => s.ProductId == item.ProductId);

        if (findedItem != null)
        {
            BankItemConverter.ConvertToItem(findedItem, item);
            findedItem2 = findedItem;
            DataManager.I.SaveData();
            BankManager.I.InitBank();
        }
    }

    private static void HideChildren(GameObject parent)
    {
        foreach (Transform transform in parent.transform)
        {
            transform.gameObject.SetActive(false);
        }
    }

    public static void ClearBankItems(System.Collections.Generic.List<GameObject> items)
    {
        // Texts are left as they are; only the old-count panel, the old-price panel under
        // PricePanel and every badge under Type are hidden.
        foreach (var offer in items)
        {
            foreach (Transform transform in offer.transform)
            {
                if (transform.name == "PanelOldCount")
                {
                    transform.gameObject.SetActive(false);
                }

                if (transform.name == "PricePanel")
                {
                    var oldPrice = transform.Find("PanelOldPrice");
                    if (oldPrice != null)
                    {
                        oldPrice.gameObject.SetActive(false);
                    }
                }

                if (transform.name == "Type")
                {
                    HideChildren(transform.gameObject);
                }
            }
        }
    }
}
