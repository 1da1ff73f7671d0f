/// <summary>
/// Session events; each method returns an ISessionChange, so calls can be chained.
/// </summary>
public interface ISessionChange
{
    ISessionChange WatchAdReward();
    ISessionChange CompleteLevel();
    ISessionChange CompleteCategory();
    ISessionChange UseHint();
    ISessionChange HintExchange(int hint, int removeGems);
    ISessionChange PurchaseProcess(int hint, string id, string token);
}
