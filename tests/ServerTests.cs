/*
 * Runs the game against a local GameServer and checks the paths that touch the network: exchanging
 * a sign-in for a server token and reusing it, retrying a failed exchange, uploading finished play
 * sessions, starting sessions after long pauses, promo deals and the connection check. game.Server
 * records each request as a "METHOD /path" string, along with the sessions it receives. Tests
 * count exchanges or wait for uploads by polling with Host.StepUntil. Some tests set private
 * fields by reflection to backdate a pause or to hold the server busy.
 */
using System;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ServerTests
{
    /// <summary>
    /// Counts token exchanges the server has seen.
    /// </summary>
    static int Exchanges(GameSession game) => game.Server.Requests.Count(r => r == "POST /auth/token");

    /// <summary>
    /// Finds the held promo for a screen name, or null if the server has not sent it yet.
    /// </summary>
    static PromoItemModel Deal(string screenName) =>
        DataManager.I.GameDB.UserPromoHolder.models.SingleOrDefault(m => m.screenName == screenName);

    [Fact]
    public void SignInExchangesTheTokenOnceAndTheNextLaunchReusesIt()
    {
        using var game = new GameSession();
        // Waits for both the server token and the push token to be filled.
        Assert.True(game.Host.StepUntil(() => DataManager.I.GameDB.ServerToken != "" && PushManager.I.GetFCMToken() != ""));
        var token = DataManager.I.GameDB.ServerToken;
        Assert.Equal(1, Exchanges(game));
        var log = game.Host.Find("AuthLog").GetComponent<TextMeshProUGUI>();
        Assert.Contains("Signed in", log.text);

        game.Click("Settings");
        game.Click("Player info");
        // Player info fills AuthManager's text with a JSON reply once it arrives, so the test
        // polls for its start.
        Assert.True(game.Host.StepUntil(() => AuthManager.I.text.text.StartsWith("{\"UpdatesInfo\":{\"id\":")));
        foreach (var button in new[] { "User info", "Reload", "Sign out", "Sign in" }) game.Click(button);
        foreach (var line in new[] { "Current user info:", "Reload completed", "Signing out.", "Attempting to sign anonymously..." })
            Assert.Contains(line, log.text);

        game.Launch();
        Assert.True(game.Host.StepUntil(() => AuthManager.I.AuthToken != "" && DataManager.I.GameDB.ActiveBankItems[1].HintCount == 30));
        // The relaunch takes the saved token, so BackToken equals it and no second exchange is
        // made.
        Assert.Equal(token, AuthManager.I.BackToken);
        Assert.Equal(1, Exchanges(game));
    }

    [Fact]
    public void AnExpiredTokenIsExchangedAgainAndAFailedExchangeIsRetried()
    {
        using var game = new GameSession();
        Assert.True(game.Host.StepUntil(() => DataManager.I.GameDB.ServerToken != ""));
        var token = DataManager.I.GameDB.ServerToken;
        // Backdates the expiry by one second and saves it, so the next launch must exchange again.
        DataManager.I.GameDB.ServerTokenExpires = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
        DataManager.I.SaveData();

        // The relaunch starts offline, so the first exchange fails and is logged; once
        // reachability returns, a retry gets a new token, for 2 exchanges in all.
        game.Launch(() => Application.internetReachability = NetworkReachability.NotReachable);
        Assert.True(game.Host.StepUntil(() => game.Host.Find("AuthLog").GetComponent<TextMeshProUGUI>().text.Contains("Eroor requesting BackTokenZ")));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        Assert.True(game.Host.StepUntil(() => Exchanges(game) == 2 && AuthManager.I.BackToken != token && AuthManager.I.BackToken != ""));
        // The new token is also stored in GameDB.
        Assert.Equal(AuthManager.I.BackToken, DataManager.I.GameDB.ServerToken);
    }

    [Fact]
    public void AuthDisabledBeforeFirebaseIsReadyStopsQuietly()
    {
        using var game = new GameSession();
        // Launches a second host directly and disables AuthManager as soon as it exists; no error
        // may be logged.
        var host = GameStart.Launch(game.Folder, game.Server.Url);
        Assert.True(host.StepUntil(() => AuthManager.I != null));

        host.Run(() => AuthManager.I.enabled = false);

        Assert.Empty(host.Errors);
    }

    [Fact]
    public void FinishedSessionsAreUploadedByTheNextLaunch()
    {
        using var game = new GameSession();
        var first = SessionManager.I.CurrentSessionInfo;
        // A fresh session records the client version, device text, a ±hh:mm time zone, 50 starting
        // gems and a start time within the last minute.
        Assert.Equal(100, first.clientVersion);
        Assert.Equal("Stand-in device", first.deviceInfo);
        Assert.Matches(@"^[+-]\d\d:\d\d$", first.timeZoneUTC);
        Assert.Equal(50, first.balanceGems);
        Assert.InRange(first.sessionStartDate, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        // One ad watch and one exchange are counted: the ad count is 1, 6 hints are added and the
        // gem balance ends at 0.
        game.Click("Bank");
        game.Click("Watch ad");
        game.Click("Exchange");
        game.Click("Get hints");
        Assert.Equal(1, first.adWatch);
        Assert.Equal(6, first.hintsAddAfterExchange);
        Assert.Equal(0, first.balanceGems);

        game.Launch();

        // The next launch sends the finished session with id 1 and removes it locally, leaving
        // only the new session with id 2.
        Assert.True(game.Host.StepUntil(() => game.Server.Sessions.Count == 1 && SessionManager.I.SessionsDB.AllSessionsInfo.Count == 1));
        var sent = game.Server.Sessions[0];
        Assert.Equal(1, (int)sent["id"]);
        Assert.Equal(1, (int)sent["adWatch"]);
        Assert.True((bool)sent["IsFinished"]);
        Assert.Equal(2, SessionManager.I.CurrentSessionInfo.id);
    }

    /// <summary>
    /// Fakes an 11-minute pause: it drops focus, backdates the private _startPauseTime and regains
    /// focus, so the resume sees a pause of more than ten minutes.
    /// </summary>
    static void LongPause(GameSession game)
    {
        game.Host.Focus(false);
        typeof(SessionManager).GetField("_startPauseTime", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(SessionManager.I, DateTime.UtcNow.AddMinutes(-11));
        game.Host.Focus(true);
    }

    [Fact]
    public void APauseOfOverTenMinutesStartsANewSession()
    {
        using var game = new GameSession();
        var first = SessionManager.I.CurrentSessionInfo;
        // A short loss of focus keeps the same session object.
        game.Host.Focus(false);
        game.Host.Focus(true);
        Assert.Same(first, SessionManager.I.CurrentSessionInfo);

        LongPause(game);

        // After the long pause the old session is finished and one with the next id starts; both
        // stay stored until uploaded.
        Assert.True(first.IsFinished);
        Assert.Equal(first.id + 1, SessionManager.I.CurrentSessionInfo.id);
        Assert.Equal(2, SessionManager.I.SessionsDB.AllSessionsInfo.Count);
    }

    [Fact]
    public void ASessionFinishedDuringAnUploadIsSentNext()
    {
        using var game = new GameSession();
        Assert.True(game.Host.StepUntil(() => DataManager.I.GameDB.ServerToken != ""));
        // The server answers nothing while its state is held, so the upload stays in flight.
        lock (typeof(GameServer).GetField("_state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.Server))
        {
            // The new host sends session 1, and that upload hangs; the long pause then finishes
            // session 2 while SendingData is still true and starts session 3.
            game.Host = GameStart.Launch(game.Folder, game.Server.Url);
            Assert.True(game.Host.StepUntil(() => game.Host.Find("SessionSender")?.GetComponent<SessionSender>().SendingData == true));
            LongPause(game);
        }

        // Once the lock is released both sessions arrive in order 1, 2 and only session 3 remains
        // stored.
        Assert.True(game.Host.StepUntil(() => game.Server.Sessions.Count == 2 && SessionManager.I.SessionsDB.AllSessionsInfo.Count == 1));
        Assert.Equal(new[] { 1, 2 }, game.Server.Sessions.Select(s => (int)s["id"]));
        Assert.Equal(3, SessionManager.I.SessionsDB.AllSessionsInfo[0].id);
    }

    /// <summary>
    /// Marks server deal 2 inactive, passes the tutorial, waits for five promo models and the bank
    /// data, then relaunches so the action deal shows at start.
    /// </summary>
    static void ShowActionDeal(GameSession game)
    {
        game.Server.Deals[2]["isActive"] = false;
        game.PassTutorial();
        Assert.True(game.Host.StepUntil(() => DataManager.I.GameDB.UserPromoHolder.models.Count == 5 && DataManager.I.GameDB.BankItems[2].HintCount == 80));
        game.Launch();
        Assert.True(game.Active("ActionDialog"));
    }

    [Fact]
    public void APaidDealAddsItsHintsAndGems()
    {
        using var game = new GameSession();
        ShowActionDeal(game);
        int gems = DataManager.I.GameDB.Gems, hints = DataManager.I.GameDB.Hints;
        // Lets the store report payment, so Buy credits 200 gems and 100 hints and marks the deal
        // bought and no longer active.
        TestStore.PaysPurchases = true;

        game.Click("Buy");

        Assert.Equal(gems + 200, DataManager.I.GameDB.Gems);
        Assert.Equal(hints + 100, DataManager.I.GameDB.Hints);
        Assert.True(Deal("ActionDialog").isBought && !Deal("ActionDialog").isActive);
        Assert.Equal("You got 100 hints! + 200 gems", UiManager.I.Dialog.GetComponent<DialogController>().BodyText.text);
    }

    [Fact]
    public void AnEligibleDealIsStartedShownAndExpires()
    {
        using var game = new GameSession();
        // A three-second duration lets the deal expire within the test's wait.
        game.Server.Deals[0]["duration"] = 3;

        ShowActionDeal(game);

        var deal = Deal("ActionDialog");
        Assert.True(deal.isActive);
        // Starting the deal sets timeEnd to timeStart plus the duration.
        Assert.Equal(deal.timeStart + 3, deal.timeEnd);
        var dialog = game.Host.Find("ActionDialog").GetComponent<ActionDialog>();
        Assert.Equal("200", dialog.GemsCount.text);
        Assert.Equal("100", dialog.HintCount.text);
        Assert.Equal("$3.99", dialog.Price.text);
        Assert.Matches(@"^(19|20)%$", dialog.Benefit.text);
        // Showing the deal reports its timer start to the server.
        Assert.True(game.Host.StepUntil(() => game.Server.Requests.Contains("POST /wordBubbles/deal/start-timer")));
        game.Click("Buy");
        // Without payment the purchase stays pending: isActivePurchase is set and the deal is not
        // bought.
        Assert.Contains("[store] hints_60: not paid", game.Host.Log);
        Assert.True(deal.isActivePurchase && !deal.isBought);

        // Within six seconds the three-second deal ends and the dialog closes; the expiry survives
        // a relaunch.
        Assert.True(game.Host.StepUntil(() => !game.Active("ActionDialog"), 6));

        Assert.True(deal.isExpired && !deal.isActive);
        game.Launch();
        Assert.True(Deal("ActionDialog").isExpired);
    }

    [Fact]
    public void AFreeGemsDealTheServerMarksActiveIsShownAndPays()
    {
        using var game = new GameSession();
        // The FreeGems deal arrives inactive, the next launch activates it and the one after shows
        // it.
        Assert.True(game.Host.StepUntil(() => Deal("FreeGems") != null));
        Assert.False(Deal("FreeGems").isActive);
        game.Launch();
        Assert.True(game.Host.StepUntil(() => Deal("FreeGems").isActive));

        game.Launch();

        Assert.True(game.Active("FreeGems"));
        Assert.Equal("Allow notifications and get 50 gems", game.Host.Find("FreeGems").GetComponent<FreeGems>().GemsTextCommon.text);
        // Closing marks the first display cancelled and deactivates the deal with no levels
        // completed, so the test reactivates it by hand and saves before relaunching.
        game.Click("Close");
        Assert.True(Deal("FreeGems").requirementsPrize.userCancelFirstDisplay);
        Assert.False(Deal("FreeGems").isActive);
        Assert.Equal(0, DataManager.I.GameDB.UserPromoHolder.LevelsComplete);

        Deal("FreeGems").isActive = true;
        DataManager.I.SaveData();
        game.Launch();
        int gems = DataManager.I.GameDB.Gems;
        // Get pays 50 gems and marks the deal bought.
        game.Click("Get");

        Assert.Equal(gems + 50, DataManager.I.GameDB.Gems);
        Assert.True(Deal("FreeGems").isBought);
        Assert.Equal("You got 50 gems!", UiManager.I.Dialog.GetComponent<DialogController>().BodyText.text);
    }

    [Fact]
    public void TheConnectionCheckRunsTheActionOrSaysThereIsNoConnection()
    {
        using var game = new GameSession();
        bool ran = false;
        // Online, the action runs, and a later step sees the flag set.
        game.Host.Run(() => ConnectionListener.I.CheckConnection(() => ran = true));
        Assert.True(game.Host.StepUntil(() => ran));

        // Offline, the action must not run; after half a second the dialog reports no connection.
        Application.internetReachability = NetworkReachability.NotReachable;
        game.Host.Run(() => ConnectionListener.I.CheckConnection(() => Assert.Fail("ran offline")));
        game.Host.Wait(0.5f);

        Assert.Equal("No internet connection", UiManager.I.Dialog.GetComponent<DialogController>().BodyText.text);
    }
}
