/*
 * Source of bank offers, returned as a list of BankItem.
 */
using System.Collections.Generic;

public interface IBankRemote
{
    List<BankItem> GetBankItems();
}
