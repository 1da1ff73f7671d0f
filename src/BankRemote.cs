/*
 * Builds bank items by passing an empty BankModel list through BankItemConverter.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class BankRemote : IBankRemote
{
    public List<BankItem> GetBankItems()
    {
        var bankDbItem = new List<BankModel>();
        return BankItemConverter.ConvertBankModelToListItems(bankDbItem);
    }
}
