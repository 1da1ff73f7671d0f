/*
 * Promo dialog contract: set up by id in a coroutine, buy, or close.
 */
using System.Collections;

public interface IPromoDialog
{
    IEnumerator InitDialog(int id);
    void BuyPromo();
    void CloseDialog();
}
