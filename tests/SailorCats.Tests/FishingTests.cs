/*
 * Plays the fishing loop on the main screen by tapping the boat at (828, 1190). One tap casts, a
 * tap after the bite hooks, and in the Reel phase each tap is judged by where the moving marker is
 * against the bar. Hook and Tap wait on the live Fishing state with Game.Until instead of fixed
 * delays. Tap seeds the random draw just before the tap that decides the catch, so the asserted
 * reward follows from that seed. The last test loads a save whose crew slot 1 holds cat 1 with its
 * timer run out.
 */
using System;
using UnityEngine;
using Xunit;

// Fishing from the boat (Boat, Fishing, BoyaFX) and the crew slots' rewards (BoatSlot).
public class FishingTests
{
    // A save past the tutorial, on the main screen.
    static void Boot(string prefs = "\"tutorialPhase\": -1")
    {
        Game.Play(prefs);
    }

    const string Boat = "tap 828 1190";

    static ReducePhase Phase { get { return Fishing.instance.reducePhase; } }

    // Cast, wait for the bite and hook it.
    static void Hook()
    {
        Game.Run(Boat);
        Assert.Equal(UIState.Playing, UIController.uiState);
        // Until polls the phase, with a limit of 9, until the fish bites.
        Game.Until(() => Phase == ReducePhase.Bitten, 9);
        Game.Run(Boat);
        Assert.Equal(ReducePhase.Reel, Phase);
    }

    // A tap with the marker well inside the bar (half-width 0.45) or well outside it; the catch is drawn under the seed.
    static void Tap(bool inside, int seed = 1)
    {
        // The gap between the marker and the bar centre must be under 0.2 (inside the 0.45
        // half-width) or over 0.8 (outside it).
        Game.Until(() => Mathf.Abs(Fishing.markerX - Fishing.instance.barMain.position.x) is float off && (inside ? off < 0.2f : off > 0.8f), 10);
        UnityEngine.Random.InitState(seed);
        Game.Run(Boat, "wait 0.3");
    }

    [Fact]
    public void ACastHookedAndReeledInWithThreeHitsCatchesCoins()
    {
        Boot();
        Hook();
        Tap(true);
        Tap(true);
        Assert.Equal(ReducePhase.Reel, Phase);
        Tap(true, 6);
        Assert.Equal(ReducePhase.Prev, Phase);
        // Three hits end the reel; with seed 6 the catch is coins, 3 to 9 on top of the 100 this
        // save holds, as the failed catch below keeps.
        Assert.InRange(GeneralStats.coins.content, 103, 109);
        Assert.Equal(1, GeneralStats.fishingLevel.content);
        Game.Wait(2);
        Assert.Equal(UIState.PopUp, UIController.uiState);
        Assert.Equal("Coins", FishingPopup.instance.titleText.text);
        Assert.Contains("[coinsText] " + GeneralStats.coins.content, Host.Screen());
        Game.Run("click FishingPopup.Close");
        Assert.Equal(UIState.Main, UIController.uiState);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void ARelicIsReeledOnlyOnceTheBuoyIsBackAtTheLine()
    {
        Boot();
        Hook();
        Tap(true);
        Tap(true);
        // Seed 35 on the third hit gives a relic. A tap while the buoy is still coming back is
        // ignored, and one after 1.5 s starts RelicReel.
        Tap(true, 35);
        Assert.Equal(ReducePhase.Relic, Phase);
        Game.Run(Boat);
        Assert.Equal(ReducePhase.Relic, Phase);
        Game.Wait(1.5f);
        Game.Run(Boat);
        Assert.Equal(ReducePhase.RelicReel, Phase);
        Game.Wait(2);
        Assert.True(RelicPopup.instance.gameObject.activeSelf);
        Assert.Equal(1, GeneralStats.TotalRelics(0));
        Assert.Equal(UIState.PopUp, UIController.uiState);
    }

    [Fact]
    public void ATapOutsideTheBarLosesTheFishAndTwoFishingLevels()
    {
        Boot();
        // A miss drops fishing level 5 to 3 and pays nothing; after 1.5 s the boat is back at
        // rest.
        GeneralStats.fishingLevel.SetValue(5);
        Hook();
        Tap(false);
        Assert.Equal(ReducePhase.Failed, Phase);
        Assert.Equal(3, GeneralStats.fishingLevel.content);
        Game.Wait(1.5f);
        Assert.Equal(ReducePhase.Prev, Phase);
        Assert.Equal(UIState.Main, UIController.uiState);
        Assert.Equal(100, GeneralStats.coins.content);
    }

    [Fact]
    public void AMissedBiteWaitsAgainAndATapWhileWaitingCancelsTheCast()
    {
        Boot();
        Game.Run(Boat);
        Game.Until(() => Phase == ReducePhase.Bitten, 9);
        // Letting bittenTime pass without a tap returns to Wait, and a tap then cancels the cast.
        Game.Wait(Fishing.bittenTime + 0.1f);
        Assert.Equal(ReducePhase.Wait, Phase);
        Game.Run(Boat);
        Assert.Equal(ReducePhase.Prev, Phase);
        Assert.Equal(UIState.Main, UIController.uiState);
    }

    [Fact]
    public void AReadyCrewCatPaysItsRewardAndRestartsItsTimer()
    {
        long now = GeneralStats.NowSeconds();
        // The slot's timer started 30000 s ago with 21600 s to run, so the reward is due and the
        // slot shows its notification.
        Boot("\"tutorialPhase\": -1, \"cats/1\": 1, \"world/Sea/SeaBoat/slot_1/catID\": 1, \"world/Sea/SeaBoat/slot_1/timerStart\": \"" + (now - 30000) + "\", \"world/Sea/SeaBoat/slot_1/timerLeft\": \"21600\"");
        var slot = GameControl.instance.boat.slots[1];
        Assert.True(slot.hasNotification);
        UnityEngine.Random.InitState(6);
        // Tapping the slot at (502, 960) with seed 6 pays 100 coins and restarts the timer at full
        // length from about now.
        Game.Run("tap 502 960", "wait 1");
        Assert.Equal(200, GeneralStats.coins.content);
        Assert.Equal("Coins", FishingPopup.instance.titleText.text);
        Assert.Equal(21600, slot.meta.timerLeftPref.content);
        Assert.InRange(slot.meta.timerStartPref.content, now, now + 60);
        Assert.False(slot.hasNotification);
        // With nothing due, the same tap casts instead: the phase becomes Wait and the coins stay
        // at 200.
        Game.Run("click FishingPopup.Close", "wait 1", "tap 502 960");
        Assert.Equal(200, GeneralStats.coins.content);
        Assert.Equal(ReducePhase.Wait, Phase);
    }
}
