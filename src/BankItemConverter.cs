/*
 * Turns shop data models into BankItem objects, copies the same eight fields between BankItem and
 * BankItemMono in either direction, and derives an item type from the model's boolean flags.
 */
using System.Collections.Generic;

public class BankItemConverter
{
    /// <summary>
    /// Builds a new list with one converted item per model, in input order; an empty input gives an
    /// empty list.
    /// </summary>
    public static List<BankItem> ConvertBankModelToListItems(List<BankModel> items)
    {
        var bankItems = new List<BankItem>();
        
        foreach(var i in items)
        {
            bankItems.Add(ConvertBankModelToItem(i));
        }

        return bankItems;
    }

    /// <summary>
    /// CurrentPrice, HintCoast and HintOldCoast are not set here, so they keep their defaults until
    /// a later copy fills them.
    /// </summary>
    public static BankItem ConvertBankModelToItem(BankModel item)
    {
        return new BankItem()
        {
            itemType = GetType(item),
            HintCount = item.value,
            HintOldCount = item.valueAdditional,
            ProductId = item.productId,
            TimeLimit = item.timeOffer
        };
    }

    /// <summary>
    /// Copies from item into bankItem, the component side.
    /// </summary>
    public static void ConvertToItemMono(BankItemMono bankItem, BankItem item)
    {
        bankItem.itemType = item.itemType;
        bankItem.HintCount = item.HintCount;
        bankItem.HintOldCount = item.HintOldCount;
        bankItem.CurrentPrice = item.CurrentPrice;
        bankItem.ProductId = item.ProductId;
        bankItem.HintCoast = item.HintCoast;
        bankItem.HintOldCoast = item.HintOldCoast;
        bankItem.TimeLimit = item.TimeLimit;
    }

    /// <summary>
    /// Copies the other way: from the component item into bankItem. In both copy methods the first
    /// parameter is the destination.
    /// </summary>
    public static void ConvertToItem(BankItem bankItem, BankItemMono item)
    {
        bankItem.itemType = item.itemType;
        bankItem.HintCount = item.HintCount;
        bankItem.HintOldCount = item.HintOldCount;
        bankItem.CurrentPrice = item.CurrentPrice;
        bankItem.ProductId = item.ProductId;
        bankItem.HintCoast = item.HintCoast;
        bankItem.HintOldCoast = item.HintOldCoast;
        bankItem.TimeLimit = item.TimeLimit;
    }

    /// <summary>
    /// The checks run in a fixed order, so the first flag set decides the type. For example, a
    /// model with both bestValue and sale gives BestValue, and a model with no flags gives None.
    /// </summary>
    private static BankItemEnum GetType(BankModel item)
    {
        if (item.bestPrice)
            return BankItemEnum.BestPrice;
        if (item.bestValue)
            return BankItemEnum.BestValue;
        if (item.sale)
            return BankItemEnum.Sale;
        if (item.limitedTimeOffer)
            return BankItemEnum.LimitedTimeOffer;

        return BankItemEnum.None;
    }

    /// <summary>
    /// Uses the same flag order as GetType and returns the same result for any model.
    /// </summary>
    public static BankItemEnum GetItemType(BankModel model)
    {
        var result = BankItemEnum.None;

        if(model.bestPrice)
            result = BankItemEnum.BestPrice;
        else if(model.bestValue)
            result = BankItemEnum.BestValue;
        else if(model.sale)
            result = BankItemEnum.Sale;
        else if(model.limitedTimeOffer)
            result = BankItemEnum.LimitedTimeOffer;
        else
            result = BankItemEnum.None;

        return result;
    }
}
