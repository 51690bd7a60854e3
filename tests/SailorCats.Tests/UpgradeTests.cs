/*
 * Each test boots a save with set wood, coins and shells, buys the boat's next upgrade through
 * OpenAndBuy, and reads the result from the boat's meta, GeneralStats, the HUD and the screen
 * text. A restart through Game.Boot on the same save checks that the countdown is reloaded. A zone
 * change checks that the HUD follows the current boat.
 */
using UnityEngine;
using Xunit;

// The boat upgrade: UIController's upgrade menu (UpgradeController, UpgradePager, UpgradePanel), its countdown on the HUD,
// the construction smoke (CraftSmokeFX), opening, speeding up and cancelling. The Sea raft's first upgrade costs 200 wood,
// 80 coins and takes 10 s; the countdown runs on the device clock, so the tests move the start back instead of waiting.
public class UpgradeTests
{
    /// <summary>
    /// Read afresh on every use, because a restart or a zone change puts a different boat in place.
    /// </summary>
    static BoatMeta Meta { get { return GameControl.instance.boat.meta; } }
    static UIController UI { get { return UIController.instance; } }

    static void Boot(int wood, int coins, int shells)
    {
        // The balances are spliced in as numbers, so the save starts with exactly these amounts.
        Game.Play("\"tutorialPhase\": -1, \"wood\": " + wood + ", \"coins\": " + coins + ", \"hardCoins\": " + shells);
    }

    // The upgrade menu opened on the next state's page, and that page's buy button pressed.
    static UpgradePanel OpenAndBuy()
    {
        Game.Run("click UIController.ShowUpgradeMenu", "wait 1");
        // The menu opens on the page of the boat's next state, so the current page's panel is the
        // one that gets bought.
        var panel = UpgradePager.instance.upgradePanelList[UpgradePager.instance.currentPage];
        // Invoking onClick directly bypasses the button's interactable check, so the refusal seen
        // with too little wood comes from the buy handler itself.
        panel.buyButton.onClick.Invoke();
        Game.Wait(1);
        return panel;
    }

    [Fact]
    public void ABoughtUpgradeCountsDownSurvivesARestartAndOpensIntoTheNextBoat()
    {
        Boot(1000, 1000, 0);
        Assert.DoesNotContain("Time left", Host.Screen());
        var panel = OpenAndBuy();
        Assert.Equal(1, UpgradePager.instance.currentPage);
        Assert.Equal(new[] { "200", "80", "0", "10s" }, new[] { panel.woodText.text, panel.coinText.text, panel.hardText.text, panel.timeText.text });
        Assert.False(UpgradePager.instance.upgradePanelList[2].gameObject.activeSelf);
        // 1000 - 200 wood and 1000 - 80 coins.
        Assert.Equal(800, GeneralStats.wood.content);
        Assert.Equal(920, GeneralStats.coins.content);
        Assert.Equal(UIState.Main, UIController.uiState);
        Assert.True(UpgradeController.instance == null);
        Assert.True(GameControl.instance.craftSmoke.smoke.activeSelf);
        Assert.Equal(1, UI.upgradingPanel.alpha);
        Assert.Contains("[label11] Time left", Host.Screen());
        Assert.Contains("[upgradeTimeLeft] " + UI.upgradeTimeLeft.text, Host.Screen());
        Assert.EndsWith("s", UI.upgradeTimeLeft.text);
        Assert.False(UI.openButton.activeSelf);

        // Moving the start back by the full 10 s lets the restarted game find the upgrade
        // finished; the smoke stays until the boat is opened.
        Meta.upgradeStart.SetValue(Meta.upgradeStart.content - 10);
        Game.Boot(Game.SaveDir, Game.CloudFile);
        Assert.True(UI.openButton.activeSelf);
        Assert.Equal("Ready!", UI.upgradeTimeLeft.text);
        Assert.True(GameControl.instance.craftSmoke.smoke.activeSelf);

        // Opening plays an animation first; after it the meta is at state 1 and its start is reset
        // to -1, meaning no upgrade is running.
        Game.Run("click UIController.DoOpen");
        Assert.Equal(UIState.AnimationStatic, UIController.uiState);
        Game.Wait(2);
        Assert.Contains("Level 2 reached!", Host.Screen());
        Assert.Equal(1, Meta.state.content);
        Assert.Equal(-1, Meta.upgradeStart.content);
        Assert.Equal("SeaBoat_1(Clone)", GameControl.instance.boat.name);
        Assert.All(GameControl.instance.boat.slots, s => Assert.NotNull(s.cat));
        Assert.False(GameControl.instance.craftSmoke.smoke.activeSelf);
        Assert.Equal(0, UI.upgradingPanel.alpha);
        Assert.DoesNotContain("Ready!", Host.Screen());
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void TravellingAwayFromAnUpgradingBoatTakesItsPanelDownAndTravellingBackPutsItUp()
    {
        // The raised level and the unlocked island let the map travel to zone 1.
        Game.Play("\"tutorialPhase\": -1, \"level/currentLevel\": 2, \"world/Island/state\": 1, \"wood\": 1000, \"coins\": 1000");
        OpenAndBuy();
        Game.Run("click UIController.MapButton", "wait 1", "click MapController.ChangeZoneButton 1", "wait 5");
        // Travelling puts the island's boat in place, and the sea boat's panel, open button and
        // smoke go away; they come back on the return trip.
        Assert.Equal("IslandBoat_0(Clone)", GameControl.instance.boat.name);
        Assert.Equal(0, UI.upgradingPanel.alpha);
        Assert.False(UI.openButton.activeSelf);
        Assert.False(GameControl.instance.craftSmoke.smoke.activeSelf);

        Game.Run("click UIController.MapButton", "wait 1", "click MapController.ChangeZoneButton 0", "wait 1");
        Assert.Equal(1, UI.upgradingPanel.alpha);
        Assert.True(GameControl.instance.craftSmoke.smoke.activeSelf);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void AnUnaffordableUpgradeIsNotBoughtACancelRefundsItAndShellsFinishItAtOnce()
    {
        // 199 wood is one short of 200, so the buy is refused and nothing is spent.
        Boot(199, 80, 1);
        var panel = OpenAndBuy();
        Assert.False(panel.buyButton.interactable);
        Assert.Equal(Color.red, panel.woodText.color);
        Assert.Equal(-1, Meta.upgradeStart.content);
        Assert.Equal(199, GeneralStats.wood.content);

        // Exactly 200 wood lets the buy go through and leaves 0.
        GeneralStats.AddWood(1);
        Game.Run("back", "wait 1");
        OpenAndBuy();
        Assert.True(Meta.upgradeStart.content > 0);
        Assert.Equal(0, GeneralStats.wood.content);
        // Cancel asks first; CancelNow refunds the full price, 200 wood and 80 coins, and clears
        // the countdown and smoke.
        Game.Run("click UIController.Cancel");
        Assert.True(UI.popup.activeSelf);
        Game.Run("click UIController.CancelNow");
        Assert.False(UI.popup.activeSelf);
        Assert.Equal(-1, Meta.upgradeStart.content);
        Assert.Equal(200, GeneralStats.wood.content);
        Assert.Equal(80, GeneralStats.coins.content);
        Assert.False(GameControl.instance.craftSmoke.smoke.activeSelf);
        Assert.Equal(0, UI.upgradingPanel.alpha);

        OpenAndBuy();
        // Finishing at once spends the single shell, 1 → 0, and completes the upgrade to state 1.
        Game.Run("click UIController.UpgradeNow", "wait 2");
        Assert.Equal(0, GeneralStats.hardCoins.content);
        Assert.Equal(1, Meta.state.content);
        Assert.Equal(-1, Meta.upgradeStart.content);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void WithOnlyTheRightArrowAssignedThePagerStillTurnsPages()
    {
        Boot(0, 0, 0);
        Game.Run("click UIController.ShowUpgradeMenu", "wait 1");
        var pager = UpgradePager.instance;
        // Only the right arrow stays assigned, so page turning must cope with a missing left
        // button.
        pager.leftButton = null;
        // On the page it opens to, the right arrow is hidden; turning back to page 0 gives empty
        // run output and shows the arrow again.
        Assert.False(pager.rightButton.gameObject.activeSelf);
        Assert.Equal("", Game.Run("click UpgradePager.LerpToPreviousPage", "wait 1"));
        Assert.Equal(0, pager.currentPage);
        Assert.True(pager.rightButton.gameObject.activeSelf);
    }
}
