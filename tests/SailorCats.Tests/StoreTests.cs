/*
 * Boots a player past the tutorial through Game.Play with extra save keys, then drives the store,
 * exchanges, ads, social links, the diagnostics overlay, cat sharing and the season popup. Results
 * are read from GeneralStats, from the DeltaDNA events list, from the IronSource agent's shown
 * list and from the rendered screen text. The ad test counts the shown list before it acts and
 * compares only the entries added after that.
 */
using System.Linq;
using DeltaDNA;
using UnityEngine;
using Xunit;

public class StoreTests
{
    // A player past the tutorial, with the given extra save keys.
    static void Boot(string prefs = "")
    {
        Game.Play("\"tutorialPhase\": -1, \"firstInit\": 1" + prefs);
    }

    // The player leaves for the page opened and comes back to the game.
    static void LeaveAndReturn()
    {
        // The game notices a return from a page it opened only after focus is lost and then
        // regained; the link test shows that a bare focus-true leaves the skin locked.
        EngineLoop.ApplicationFocus(false);
        EngineLoop.ApplicationFocus(true);
        Game.Wait(0.5f);
    }

    /// <summary>
    /// Counts only transaction events whose type parameter is TRADE, so other transactions in the
    /// list don't move the count.
    /// </summary>
    static int Trades() { return DDNA.Instance.events.Count(e => e.Name == "transaction" && (string)e.parameters["transactionType"] == "TRADE"); }

    [Fact]
    public void AMoneyPurchaseIsRefusedAndGivesNothing()
    {
        Boot();
        Game.Run("click CoinsController.CoinsButton", "click StoreBoard.BuyShells 0", "click StoreBoard.BuyNoAds");
        // 1 is the shell count a new save starts with, so neither buy press changed it.
        Assert.Equal(1, GeneralStats.hardCoins.content);
        Assert.False(Purchases.noads);
        Assert.DoesNotContain(DDNA.Instance.events, e => e.Name == "transaction");
    }

    [Fact]
    public void ExchangesTradeShellsOrWoodForCoinsWhileAffordableAndRecordTheTrade()
    {
        Boot(", \"hardCoins\": 15");
        var hud = (CoinsController)Host.Live(typeof(CoinsController));
        int closed = 0;
        hud.myEvent.AddListener(() => closed++);
        Game.Run("click CoinsController.CoinsButton", "click StoreBoard.ExchangeHard");
        // With 15 shells, one hard exchange takes 10 shells and adds 1000 coins to the starting
        // 100: 15 → 5 and 100 → 1100. The recorded trade carries the balances after it, with wood
        // still at its starting 175.
        Assert.Equal(5, GeneralStats.hardCoins.content);
        Assert.Equal(1100, GeneralStats.coins.content);
        Assert.Equal(1, Trades());
        var trade = DDNA.Instance.events.Last().parameters;
        Assert.Equal(new object[] { 1100, 5, 175 }, new[] { trade["currentCoins"], trade["currentHard"], trade["currentWood"] });
        // The red price shows that 5 shells can't pay for another hard exchange, so the next press
        // changes nothing. The wood exchange then takes 100 of the 175 wood for 200 coins: 1100 →
        // 1300.
        Assert.Equal(Color.red, StoreBoard.instance.hardExchangePriceText.color);
        Game.Run("click StoreBoard.ExchangeHard", "click StoreBoard.ExchangeWood");
        Assert.Equal(5, GeneralStats.hardCoins.content);
        Assert.Equal(75, GeneralStats.wood.content);
        Assert.Equal(1300, GeneralStats.coins.content);
        Assert.Equal(2, Trades());
        // Back closes the store, firing the HUD's event once and returning to the main screen.
        Game.Run("back");
        Assert.Equal(1, closed);
        Assert.Equal(UIState.Main, UIController.uiState);
    }

    [Fact]
    public void ANewSessionReportsTheLastSessionsAdsAndWood()
    {
        // These saved counters describe the previous session; booting a new session reports them
        // in its single session event.
        Boot(", \"analytics_totalSessions\": 1, \"analytics_session_ads\": 2, \"analytics_session_wood\": 40");
        var session = DDNA.Instance.events.Single(e => e.Name == "session").parameters;
        Assert.Equal(2, session["sessionAds"]);
        Assert.Equal(40, session["sessionWood"]);
    }

    [Fact]
    public void ARewardedVideoDoublesAWoodCatchAndAnInterstitialFollowsAMarkedEvent()
    {
        Boot();
        int shown = IronSource.Agent.shown.Count;
        GeneralStats.AddWood(18); // a catch, as Fishing.Caught gives it
        // Inserted at the front of the queue, so the catch popup is shown first; the interstitial
        // flag set next is what makes an interstitial follow once the popup closes.
        UIController.instance.queue.Insert(0, () => PopupPool.Instance.ReusePopup<FishingPopup>().Wood(18, 0));
        UIController.doInterstitial = true;
        Game.Wait(0.2f);
        Assert.True(FishingPopup.instance.getMoreButton.activeSelf);
        Game.Run("click FishingPopup.PubliButton");
        // The rewarded video adds twice the 18 caught, 36, on top of the starting 175 and the
        // catch itself.
        Assert.Equal(175 + 18 + 36, GeneralStats.wood.content);
        Assert.False(Publi.onVideo);
        Assert.Contains("[numberText] 36", Host.Screen());
        Game.Run("click FishingPopup.NiceButton");
        Game.Wait(0.2f);
        // Only ads shown after the count taken at the start are compared: the rewarded video
        // first, then the interstitial after Nice.
        Assert.Equal(new[] { "rewarded", "interstitial" }, IronSource.Agent.shown.Skip(shown));
    }

    [Fact]
    public void FollowingALinkUnlocksItsSkinOnlyAfterLeavingAndComingBack()
    {
        Boot();
        Game.Run("click UIController.ShowMenu", "click MenuController.ShowOptionsMenu", "click OptionsBoard.OptionsLikeFacebook", "click CatPopup.socialButton");
        Assert.Equal("https://www.facebook.com/SailorCatsGame", Application.openedURLs.Last());
        EngineLoop.ApplicationFocus(true);
        // Focus returning without a prior loss does not count as coming back, so the skin is still
        // locked.
        Assert.Equal(0, GeneralStats.idSkins[170].state.content);
        LeaveAndReturn();
        Assert.NotEqual(0, GeneralStats.idSkins[170].state.content);
        Assert.True(SkinPopup.instance.gameObject.activeSelf);

        // The rate and install links follow the same leave-and-return rule, each for its own skin.
        Game.Run("click OptionsBoard.RateApp", "click RatePopup.Rate");
        LeaveAndReturn();
        Assert.NotEqual(0, GeneralStats.idSkins[172].state.content);

        PopupPool.Instance.ReusePopup<SocialCatPopup>().PrepareForHappyHop();
        Game.Run("click SocialCatPopup.Install");
        LeaveAndReturn();
        Assert.NotEqual(0, GeneralStats.idSkins[73].state.content);
        Assert.Equal(6, GeneralStats.hardCoins.content);

        Game.Play("\"tutorialPhase\": 12, \"firstInit\": 1");
        // Taking the install route again through SocialManager leaves the skin unlocked and pays
        // no more shells, so the count stays at 6.
        Game.Run("click SocialManager.UrlClick hop");
        LeaveAndReturn();
        Assert.NotEqual(0, GeneralStats.idSkins[73].state.content);
        Assert.Equal(6, GeneralStats.hardCoins.content);
    }

    [Fact]
    public void TheDiagnosticsOverlayChecksTheServicesAndReportsPassedOrFailed()
    {
        Boot();
        Game.Run("click UIController.ShowMenu", "click MenuController.ShowOptionsMenu");
        for (int i = 0; i < 9; i++) Game.Run("click OptionsBoard.VersionButton");
        Assert.DoesNotContain("(button)", Host.Screen()); // nine presses leave it closed
        // The tenth press opens the overlay; the two backs leave the menus before the overlay
        // commands start every check and wait for them.
        Game.Run("click OptionsBoard.VersionButton", "back", "back", "gui ", "gui Start All", "wait 3");
        var screen = Host.Screen();
        foreach (var check in new[] { "Internet access", "Octahedron / " + Octahedron.id.content, "IronSource Video" })
            Assert.Contains("(button) " + check + "\n  (button) A Passed", screen);
        Assert.Contains("(button) Game Center\n  (button) A Failed", screen); // not signed in
        // With reachability set to none, clearing and rerunning the checks turns the internet
        // check to Failed.
        Application.internetReachability = NetworkReachability.NotReachable;
        Game.Run("gui Clear", "gui Start All", "wait 3");
        Assert.Contains("(button) Internet access\n  (button) A Failed", Host.Screen());
    }

    [Fact]
    public void SharingANewCatPaysOneShellOnce()
    {
        Boot();
        PopupPool.Instance.ReusePopup<CatPopup>().PrepareForCat(GeneralStats.idCats[1], true, false);
        // The first share pays one shell, 1 → 2; a second share of the same cat pays nothing.
        Game.Run("click CatPopup.Share");
        Assert.Equal(2, GeneralStats.hardCoins.content);
        Game.Run("click CatPopup.Share");
        Assert.Equal(2, GeneralStats.hardCoins.content);
    }

    [Fact]
    public void TheSeasonPopupShowsThisMonthsSkinsOnceAMonthFromLevelSeven()
    {
        Boot(", \"level/currentLevel\": 5");
        Game.Wait(1);
        Assert.Null(Host.Live(typeof(SeasonPopup)));
        // Level 5 shows no season popup and level 6 does. The title names the current month from
        // the localized month list, which is indexed from 0, hence Month - 1.
        Boot(", \"level/currentLevel\": 6");
        Game.Wait(1);
        var month = Localization.GetText("months", System.DateTime.Now.Month - 1);
        Assert.Equal("Available only in " + month + ".", ((SeasonPopup)Host.Live(typeof(SeasonPopup))).titleText.text);
        // Rebooting the same save in the same month does not show the popup again.
        Game.Boot(Game.SaveDir, Game.CloudFile);
        Game.Wait(1);
        Assert.Null(Host.Live(typeof(SeasonPopup)));
    }
}
