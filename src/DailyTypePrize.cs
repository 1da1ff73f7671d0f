/// <summary>
/// The two kinds of daily quest prize: gems or hints.
/// </summary>
public enum DailyTypePrize
{
    GemsPrize,
    HintPrize
}
