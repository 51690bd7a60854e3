/*
 * Checks the bottle slots end to end. Each test starts the game from a save given as prefs, fishes
 * bottles straight through BottleSlots.BottleFished and drives the screens with Game.Run commands
 * (taps, clicks, back, waits). It then reads slot state, popup texts and GeneralStats prefs. Age
 * edits a slot's stored start time so a timer runs out without real waiting. Game.Boot on the same
 * save and cloud file restarts the game, showing the slot state was stored. Random.InitState just
 * before an opening fixes which reward is drawn, so each asserted popup follows from its seed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The bottle slots (BottleSlots): a fished bottle waits out its timer, opens into a cat, a treasure or a skin.
public class BottleTests
{
    // A save past the tutorial, on the main screen.
    static void Boot()
    {
        Game.Play("\"tutorialPhase\": -1");
    }

    static BottleSlots Slots { get { return BottleSlots.instance; } }

    // The slot's start moved back through the game's own prefs, as if the time had passed.
    static void Age(int slot, long seconds)
    {
        // Slot prefs are keyed by the slot index as a string. Moving timeStart back by more than
        // the bottle's timer, e.g. 400 s for a 360 s bottle, leaves it ready.
        var start = (PrefLong)((PrefParent)GeneralStats.bottleSlots.prefs[slot.ToString()]).prefs["timeStart"];
        start.SetValue(start.content - seconds);
    }

    // The reveal in the zone, picked with a tap; then the reward's popup.
    static void Pick()
    {
        // The opened bottle's reward is revealed in the current zone, which sets waitingPick; the
        // test waits for it (limit 10) before tapping.
        Game.Until(() => GameControl.instance.currentZone.waitingPick, 10);
        Game.Run("tap 540 700", "wait 1");
    }

    [Fact]
    public void AFishedBottleWaitsItsTimeInASlotAndOpensAfterARestart()
    {
        Boot();
        Slots.BottleFished(0, 0, 360);
        Assert.Equal(BottleSlots.State.TimeLeftPopup, Slots.state);
        // 360 s reads as 6m, or as 5m 5Xs once a second has ticked between fishing and reading, so
        // both forms are allowed.
        Assert.Matches("^(6m |5m 5.s)$", Slots.popupTimeText.text);
        Game.Run("back");
        Assert.Equal(UIState.Main, UIController.uiState);
        Assert.Equal(1, GeneralStats.newCycleBottlesFished.content);
        Age(0, 400);
        // After the restart the slot reads Ready! at once, so the aged start time came back from
        // the save.
        Game.Boot(Game.SaveDir, Game.CloudFile);
        Assert.Equal("Ready!", Slots.timeText[0].text);
        // With seed 4 this opening draws a skin, as the SkinPopup checks below require.
        Random.InitState(4);
        Game.Run("click BottleSlots.SlotButton 0");
        Assert.Equal(-1, Slots.TimeLeftSlot(0));
        Pick();
        Assert.True(SkinPopup.instance.gameObject.activeSelf);
        Assert.Equal(1, GeneralStats.openedBottles.content);
        Game.Run("click SkinPopup.Close");
        Assert.False(SkinPopup.instance.gameObject.activeSelf);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void OpeningNowCostsShellsForTheTimeLeftOrOpensTheStoreWhenShort()
    {
        Boot();
        // A 3700 s bottle costs 2 shells to open now. The save has 1 shell, so the click opens the
        // store, takes nothing and leaves the timer running.
        Slots.BottleFished(0, 0, 3700);
        Assert.Equal("2", Slots.popupBuyText.text);
        Game.Run("click BottleSlots.OpenNowNormalPopup");
        Assert.NotNull(StoreBoard.instance);
        Assert.Equal(1, GeneralStats.hardCoins.content);
        Assert.True(Slots.TimeLeftSlot(0) > 0);
        Game.Run("click StoreBoard.CloseButton", "wait 1");
        // 1 + 4 = 5 shells, so paying 2 leaves 3; seed 1 makes the reward coins, ending at 150.
        GeneralStats.AddHard(4);
        Random.InitState(1);
        Game.Run("click BottleSlots.OpenNowNormalPopup");
        Assert.Equal(3, GeneralStats.hardCoins.content);
        Assert.Equal(-1, Slots.TimeLeftSlot(0));
        Pick();
        Assert.Equal(150, GeneralStats.coins.content);
        Assert.Equal("Coins", FishingPopup.instance.titleText.text);
    }

    [Fact]
    public void WithNoFreeSlotANewBottleIsSwappedForAReadyOneOrThrownAway()
    {
        Boot();
        Slots.BottleFished(0, 0, 360);
        Game.Run("back");
        Age(0, 400);
        Game.Wait(1.5f);
        Slots.BottleFished(0, 0, 900);
        Assert.Equal(BottleSlots.State.NoSpacePopup, Slots.state);
        // With no free slot, tapping the ready slot swaps: seed 35 opens the old bottle as a cat.
        // The new bottle takes slot 0 with its 900 s timer; 890 to 900 allows for elapsed time.
        Random.InitState(35);
        Game.Run("click BottleSlots.SlotButton 0");
        Assert.InRange(Slots.TimeLeftSlot(0), 890, 900);
        Pick();
        Assert.True(CatPopup.instance.gameObject.activeSelf);
        Assert.Equal(1, GeneralStats.catsSaved.content);
        for (int i = 0; i < 4 && UIController.uiState != UIState.Main; i++) Game.Run("back", "wait 0.7");
        Slots.BottleFished(0, 0, 2700);
        Assert.Equal(BottleSlots.State.NoSpacePopup, Slots.state);
        // Throwing the third bottle (2700 s) keeps the slot's 900 s bottle and sets lastThrow
        // about two to three minutes ahead of now.
        Game.Run("click BottleSlots.ThrowButton");
        Assert.Equal(BottleSlots.State.Normal, Slots.state);
        Assert.InRange(GeneralStats.lastThrow.content - GeneralStats.NowSeconds(), 118, 180);
        Assert.InRange(Slots.TimeLeftSlot(0), 880, 900);
    }

    [Fact]
    public void ALockedSlotIsBoughtWithShells()
    {
        Boot();
        // Slot 1 starts locked at 40 shells: 1 + 40 = 41, so buying it leaves 1 and frees a slot,
        // which the second of two bottles then fills.
        Game.Run("click BottleSlots.SlotButton 1");
        Assert.Equal(BottleSlots.State.BuySlotPopup, Slots.state);
        Assert.Equal("40", Slots.popupUnlockPrice.text);
        GeneralStats.AddHard(40);
        Game.Run("click BottleSlots.OpenNowNormalPopup");
        Assert.Equal(1, GeneralStats.hardCoins.content);
        Assert.True(Slots.FreeSlot());
        Slots.BottleFished(0, 0, 360);
        Slots.BottleFished(0, 0, 900);
        Assert.Equal(BottleSlots.State.TimeLeftPopup, Slots.state);
        Assert.InRange(Slots.TimeLeftSlot(1), 890, 900);
    }

    [Fact]
    public void InTheTutorialsSkinPhaseABottleGivesOneCopyOfANewSkin()
    {
        Game.Play("\"tutorialPhase\": 14, \"firstInit\": 1");
        Slots.BottleFished(0, 0, 360);
        Game.Run("back");
        Age(0, 400);
        Game.Run("wait 1", "click BottleSlots.SlotButton 0");
        Pick();
        Assert.True(SkinPopup.instance.gameObject.activeSelf);
        // Exactly one skin's state ends non-zero, and it is -1.
        Assert.Equal(new[] { -1 }, GeneralStats.idSkins.Values.Select(s => s.state.content).Where(c => c != 0));
    }

    [Fact]
    public void TheFirstSixFishedSkinsAreAllDifferentAndTheLastSkinComesAgainWhenNoOtherIsLeft()
    {
        Boot();
        var hats = GeneralStats.idSkins.Values.Where(s => s.collection == MetaCategory.Collection.Hats).Select(s => s.index).ToArray();
        // Hats 1 to 5 are recorded as the first fished skins; twenty seeded draws with the second
        // argument true must never return any of them.
        for (int i = 0; i < 5; i++) GeneralStats.firstFishedSkins.prefs[i].SetValue(hats[i + 1]);
        Random.InitState(1);
        for (int i = 0; i < 20; i++)
            Assert.DoesNotContain(GeneralStats.GetLockedSkinFromCollection(MetaCategory.Collection.Hats, true).index, hats.Skip(1).Take(5));

        var kigurumis = GeneralStats.idSkins.Values.Where(s => s.collection == MetaCategory.Collection.Kigurumis).ToArray();
        // Every kigurumi is at state 4 except the first, which is at 1 and recorded as lastSkinId,
        // so the draw must give back that same object.
        foreach (var k in kigurumis) k.state.SetValue(4);
        kigurumis[0].state.SetValue(1);
        GeneralStats.lastSkinId.SetValue(kigurumis[0].index);
        Assert.Same(kigurumis[0], GeneralStats.GetLockedSkinFromCollection(MetaCategory.Collection.Kigurumis));
    }
}
