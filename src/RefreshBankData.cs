/*
 * Copies the store's localized price into every stored bank item whose ProductId equals a
 * product's id, in both lists, then saves once.
 */
using UnityEngine.Purchasing;

/// <summary>
/// Gives the stored bank items the store's localized prices.
/// </summary>
public class RefreshBankData
{
    public void RefreshBankPrices(Product[] products)
    {
        var gameDb = DataManager.I.GameDB;
        foreach (var product in products)
        {
            foreach (var item in gameDb.BankItems)
            {
                if (item.ProductId == product.definition.id)
                    item.CurrentPrice = product.metadata.localizedPriceString;
            }
            // ActiveBankItems is updated on its own, since its entries need not be the same
            // objects as in BankItems.
            foreach (var item in gameDb.ActiveBankItems)
            {
                if (item.ProductId == product.definition.id)
                    item.CurrentPrice = product.metadata.localizedPriceString;
            }
        }
        DataManager.I.SaveData();
    }
}
