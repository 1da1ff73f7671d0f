/*
 * Records player actions in the last entry of SessionManager's session list and saves right away.
 * Each public method returns this, so calls can be chained. The constructor captures the sessions
 * data at creation time.
 */
using UnityEngine;

public class SessionChange : ISessionChange
{
    private SessionsData SessionsDB;

    public SessionChange()
    {
        SessionsDB = SessionManager.I.SessionsDB;
    }

    /// <summary>
    /// Adds the video reward to the session's gem balance and counts one ad watched.
    /// </summary>
    public ISessionChange WatchAdReward()
    {
        var addGems = DataManager.I.GameDB.VideoReward;
        AddGems(addGems);

        // Needs at least one session. With an empty list the index is -1 and the indexer throws.
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].adWatch++;

        RefreshSession();

        return this;
    }

    /// <summary>
    /// Adds the level reward to the gem balance and counts one completed level.
    /// </summary>
    public ISessionChange CompleteLevel()
    {
        var addGems = DataManager.I.GameDB.LevelComleteReward;
        AddGems(addGems);

        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].levelsCompleted++;
        RefreshSession();
        return this;
    }

    public ISessionChange CompleteCategory()
    {
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].categoriesCompleted++;
        RefreshSession();
        return this;
    }

    public ISessionChange UseHint()
    {
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].hintsUsed++;
        RefreshSession();
        return this;
    }

    /// <summary>
    /// For example, HintExchange(2, 20) adds 2 to balanceHint and to hintsAddAfterExchange, and
    /// subtracts 20 from balanceGems.
    /// </summary>
    public ISessionChange HintExchange(int hint, int removeGems)
    {
        AddHint(hint);
        RemoveGems(removeGems);
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].hintsAddAfterExchange += hint;
        RefreshSession();
        return this;
    }

    /// <summary>
    /// Appends to three parallel lists at once. The single-field methods below each append to only
    /// one of them.
    /// </summary>
    public ISessionChange PurchaseProcess(int hint, string id, string token)
    {
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].purchasesAddHints.Add(hint);
        SessionsDB.AllSessionsInfo[lastIndex].purchasesId.Add(id);
        SessionsDB.AllSessionsInfo[lastIndex].purchasesToken.Add(token);
        RefreshSession();
        return this;
    }

    public ISessionChange HintPurchase(int hint)
    {
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].purchasesAddHints.Add(hint);
        RefreshSession();
        return this;
    }

    public ISessionChange HintPurchaseId(string id)
    {
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].purchasesId.Add(id);
        RefreshSession();
        return this;
    }

    public ISessionChange HintPurchaseToken(string token)
    {
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].purchasesToken.Add(token);
        RefreshSession();
        return this;
    }

    /// <summary>
    /// The private helpers only change the balance. The public caller saves through RefreshSession.
    /// </summary>
    private void AddGems(int gems)
    {
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].balanceGems += gems;
    }

    private void RemoveGems(int gems)
    {
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].balanceGems -= gems;
    }

    private void AddHint(int hint)
    {
        var lastIndex = SessionsDB.AllSessionsInfo.Count - 1;
        SessionsDB.AllSessionsInfo[lastIndex].balanceHint += hint;
    }

    private void RefreshSession()
    {
        SessionManager.I.SaveSessionsData();
    }
}
