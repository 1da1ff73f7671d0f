/// <summary>
/// Bank offer labels; GameScene makes a card badge for each value except None.
/// </summary>
public enum BankItemEnum
{
    None,
    BestPrice,
    BestValue,
    Sale,
    LimitedTimeOffer
}
