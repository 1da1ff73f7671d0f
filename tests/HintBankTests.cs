/*
 * Tests the hint and bank flows through a fresh GameSession, checking both what the screen shows
 * and the saved data. A hint reveals the next hidden letter and is saved with its level. Gems
 * convert to whole hints, and a watched video pays gems. The bank lists the server's hint counts
 * with the store catalogue's prices, and a limited offer falls back when its timer ends. A
 * purchase adds hints only when TestStore.PaysPurchases is set and the game is online. The asserts
 * show the starting balances: 3 hints and 50 gems.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class HintBankTests
{
    /// <summary>
    /// Finds a child by slash-separated path under the given object and returns its TextMeshPro
    /// text.
    /// </summary>
    static string Text(GameObject root, string path) => root.transform.Find(path).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void AHintShowsTheNextLetterAndIsSavedWithTheLevel()
    {
        using var game = new GameSession();
        game.OpenSecondLevel();
        // The first small bubble of each word starts with its letter hidden, and a hint enables
        // it.
        var first = LevelManager.I._smallBubbles[0].bubble[0].GetComponentInChildren<TextMeshProUGUI>();
        Assert.False(first.enabled);

        game.Click("Hint");

        Assert.True(first.enabled);
        // One hint reveals only the first word's letter; the second click moves on to the next
        // word.
        Assert.False(LevelManager.I._smallBubbles[1].bubble[0].GetComponentInChildren<TextMeshProUGUI>().enabled);
        // 3 starting hints minus 1 leaves 2, both in the saved data and on the hint label.
        Assert.Equal(2, DataManager.I.GameDB.Hints);
        Assert.Equal("2", LevelManager.I.HintText.text);
        Assert.Equal(1, SessionManager.I.CurrentSessionInfo.hintsUsed);
        Assert.Contains(game.Host.Log, l => l.StartsWith("[analytics] use_hint"));
        game.Click("Hint");
        Assert.True(LevelManager.I._smallBubbles[1].bubble[0].GetComponentInChildren<TextMeshProUGUI>().enabled);

        // Launch restarts on the same folder, so the two hints used must come back from disk as
        // hintUse of level 2 (index 1) in category 1 (index 0).
        game.Launch();
        Assert.Equal(2, DataManager.I.GameDB.AllLevelsInfo[0].levels[1].hintUse);
        game.Click("Play");
        game.Click("Category 1");
        game.Click("2");
        // Reopening the level shows the two letters already paid for, at no cost; the third hint
        // then spends the last one.
        Assert.Equal(new[] { true, true, false }, LevelManager.I._smallBubbles.Select(s => s.bubble[0].GetComponentInChildren<TextMeshProUGUI>().enabled));
        game.Click("Hint");
        Assert.Equal(0, DataManager.I.GameDB.Hints);
        Assert.True(LevelManager.I._smallBubbles[2].bubble[0].GetComponentInChildren<TextMeshProUGUI>().enabled);

        // With no hints left, a click opens the bank and the count stays at 0.
        game.Click("Hint");

        Assert.True(game.Active("BankPanel"));
        Assert.Equal(0, DataManager.I.GameDB.Hints);
    }

    [Fact]
    public void GemsBuyWholeHintsAndTooFewGemsOfferAVideo()
    {
        using var game = new GameSession();
        game.Click("Bank");
        game.Click("Exchange");
        Assert.True(game.Active("BuyGems") && !game.Active("WatchAd"));
        // 50 gems buy 5 hints, so a hint costs 10 gems here.
        Assert.Equal("Your gems buy\n5 hints", HintConverter.I.TextAddHints.text);
        Assert.Equal("Get hints", HintConverter.I.TextGetHint.text);

        game.Click("Get hints");

        // All 50 gems go, and 3 + 5 gives 8 hints; with 0 gems left the panel swaps the buy button
        // for the video offer.
        Assert.Equal(0, DataManager.I.GameDB.Gems);
        Assert.Equal(8, DataManager.I.GameDB.Hints);
        Assert.Equal("0", BankManager.I.TextGemsCount.text);
        Assert.Equal("8", LevelManager.I.HintText.text);
        Assert.Equal(5, SessionManager.I.CurrentSessionInfo.hintsAddAfterExchange);
        Assert.Contains("[analytics] exchange_gems gems_count=50, hint_count=5", game.Host.Log);
        Assert.True(game.Active("WatchAd") && !game.Active("BuyGems"));
        Assert.Equal("Not enough gems: watch a video to get more", HintConverter.I.TextAddHints.text);
    }

    [Fact]
    public void AWatchedVideoPaysGems()
    {
        using var game = new GameSession();
        game.Click("Bank");

        game.Click("Watch ad");

        // The 50 starting gems plus the 10 that the video pays give 60.
        Assert.Equal(60, DataManager.I.GameDB.Gems);
        Assert.Equal("60", BankManager.I.TextGemsCount.text);
        Assert.Equal(1, SessionManager.I.CurrentSessionInfo.adWatch);
        Assert.Contains("[analytics] ad_show", game.Host.Log);
        Assert.All(AdManager.I.Buttons, b => Assert.True(b.interactable));
    }

    [Fact]
    public void OfflineNoVideoReplacesTheShownOneAndTheErrorLeadsBackToTheBuyHintDialog()
    {
        using var game = new GameSession();
        Application.internetReachability = NetworkReachability.NotReachable;
        game.Click("Bank");
        game.Click("Watch ad");
        // The first video still pays although reachability is off; after the gems are spent and 6
        // seconds pass, the next Watch ad click ends in the Error dialog instead.
        Assert.Equal(60, DataManager.I.GameDB.Gems);
        game.Click("Exchange");
        game.Click("Get hints");
        Assert.True(game.Active("WatchAd"));
        game.Host.Wait(6);

        game.Click("Watch ad");

        Assert.True(game.Active("Dialog") && !game.Active("DialogBuyHint"));
        Assert.Equal("Error", UiManager.I.Dialog.GetComponent<DialogController>().HeaderText.text);
        game.Click("OK");
        // OK on the error returns to the buy-hint dialog that was hidden while the error showed.
        Assert.True(game.Active("DialogBuyHint") && !game.Active("Dialog"));
    }

    [Fact]
    public void TheBankShowsTheServersOffersWithStorePrices()
    {
        using var game = new GameSession();
        // Waiting until the second bank item holds the server's count of 30 makes sure the
        // server's reply has arrived before the bank opens.
        Assert.True(game.Host.StepUntil(() => DataManager.I.GameDB.ActiveBankItems[1].HintCount == 30));
        game.Click("Bank");
        var offers = BankManager.I.Offers;

        // The counts come from the server (30 and 80, where the store titles say 25 and 60), while
        // every price comes from the store catalogue.
        Assert.Equal(new[] { "10", "30", "80", "150", "999" }, offers.Select(o => Text(o, "CountText")));
        Assert.Equal(new[] { "$0.99", "$1.99", "$3.99", "$7.99", "$19.99" }, offers.Select(o => Text(o, "PricePanel/TextPrice")));
        Assert.Equal("hints", Text(offers[0], "TextBottom"));
        Assert.True(offers[1].transform.Find("PanelOldCount").gameObject.activeSelf);
        // The raised offer also shows 25 as its old count.
        Assert.Equal("25", Text(offers[1], "PanelOldCount/OldCountText"));
        Assert.True(offers[1].transform.Find("Type/Sale").gameObject.activeSelf);
        Assert.True(offers[3].transform.Find("Type/BestPrice").gameObject.activeSelf);
        Assert.True(offers[4].transform.Find("Type/BestValue").gameObject.activeSelf);
        Assert.False(offers[0].transform.Find("PanelOldCount").gameObject.activeSelf);
        // The countdown reads 01 or 02 hours in hh:mm:ss form.
        Assert.Matches(@"^0[12]:\d\d:\d\d$", Text(offers[2], "Type/LimitedTimeOffer/Time"));
        Assert.Equal("Watch a video and get 10 gems", BankManager.I.RewardVideoText.text);
    }

    [Fact]
    public void ALimitedOfferFallsBackToItsOldCountWhenItRunsOut()
    {
        using var game = new GameSession();
        // Cutting the server's hints_60 offer to 2 seconds and then relaunching, so the game
        // fetches the offers again, lets the offer expire during the test.
        game.Server.Products.Single(p => (string)p["productId"] == "hints_60")["offerSeconds"] = 2;
        game.Launch();
        Assert.True(game.Host.StepUntil(() => DataManager.I.GameDB.ActiveBankItems[2].HintCount == 80));
        game.Click("Bank");
        var offer = BankManager.I.Offers[2];
        Assert.True(offer.transform.Find("Type/LimitedTimeOffer").gameObject.activeSelf);

        // When the timer runs out, the count drops from 80 back to 60, the old-count and timer
        // panels hide, and the saved bank item changes too.
        Assert.True(game.Host.StepUntil(() => Text(offer, "CountText") == "60"));

        Assert.False(offer.transform.Find("PanelOldCount").gameObject.activeSelf);
        Assert.False(offer.transform.Find("Type/LimitedTimeOffer").gameObject.activeSelf);
        Assert.Equal(60, DataManager.I.GameDB.ActiveBankItems.Single(i => i.ProductId == "hints_60").HintCount);
    }

    [Fact]
    public void AnUnpaidPurchaseAddsNothingAndAPaidOneAddsHints()
    {
        using var game = new GameSession();
        game.Click("Bank");

        game.Click("Offer1");

        // With the store not paying, hints stay at 3, nothing is recorded in the session and the
        // in-progress flag is cleared.
        Assert.Equal(3, DataManager.I.GameDB.Hints);
        Assert.False(PurchaseManager.I.IsPurchasinginProgress);
        Assert.Empty(SessionManager.I.CurrentSessionInfo.purchasesId);

        TestStore.PaysPurchases = true;
        game.Click("Offer1");

        // Offer1 is hints_10, so a paid purchase takes hints from 3 to 13 and records one id, one
        // count of 10 and one token.
        Assert.Equal(13, DataManager.I.GameDB.Hints);
        Assert.Equal(new[] { "hints_10" }, SessionManager.I.CurrentSessionInfo.purchasesId);
        Assert.Equal(new[] { 10 }, SessionManager.I.CurrentSessionInfo.purchasesAddHints);
        Assert.Single(SessionManager.I.CurrentSessionInfo.purchasesToken);
        Assert.True(game.Active("Dialog"));
        Assert.Equal("You got 10 hints!", UiManager.I.Dialog.GetComponent<DialogController>().BodyText.text);
        Assert.Contains(game.Host.Log, l => l.StartsWith("[analytics] buy_hint purchase_id=hints_10"));
    }

    [Fact]
    public void BuyingOfflineShowsTheNoConnectionDialog()
    {
        using var game = new GameSession();
        game.Click("Bank");
        // Reachability goes off only after the bank is open and payment is on, so the lost
        // connection alone stops the purchase: hints stay at 3 and the no-connection dialog shows.
        Application.internetReachability = NetworkReachability.NotReachable;
        TestStore.PaysPurchases = true;

        game.Click("Offer1");

        Assert.Equal("No internet connection", UiManager.I.Dialog.GetComponent<DialogController>().BodyText.text);
        Assert.Equal(3, DataManager.I.GameDB.Hints);
    }
}
