/*
 * Walks one save through the tutorial by driving taps, clicks, drags and waits, asserting the
 * phase number after each group of commands through Step. Fish plays the casting minigame until
 * the catch settles. The walk reboots from the same save halfway through to check the phase it
 * resumes at.
 */
using UnityEngine;
using Xunit;

// The first-launch tutorial (Tutorial, phases 2 to 25, then -1), walked through the game's own calls. Bottle and
// upgrade timers run on the device clock: the walk moves their start back instead of waiting.
public class TutorialTests
{
    /// <summary>
    /// Reads the saved tutorial phase, the value every Step checks.
    /// </summary>
    static int Phase { get { return GeneralStats.tutorialPhase.content; } }

    // Cast, hook at the bite, three taps with the marker in the bar; a relic is pulled in once the buoy is over it.
    static void Fish()
    {
        Game.Run("tap 828 1190");
        Game.Until(() => Fishing.instance.reducePhase == ReducePhase.Bitten, 10);
        Game.Run("tap 100 100");
        while (Fishing.instance.reducePhase == ReducePhase.Reel)
        {
            // Each pass waits until the marker is within 0.2 of the bar's x position, or the phase
            // has left Reel, then taps and pauses 0.3 s.
            Game.Until(() => Fishing.instance.reducePhase != ReducePhase.Reel || Mathf.Abs(Fishing.markerX - Fishing.instance.barMain.position.x) < 0.2f, 10);
            if (Fishing.instance.reducePhase == ReducePhase.Reel) Game.Run("tap 100 100", "wait 0.3");
        }
        // A relic catch ends in its own phase and needs another tap after 2 s before the catch
        // settles.
        if (Fishing.instance.reducePhase == ReducePhase.Relic) Game.Run("wait 2", "tap 100 100");
        Game.Wait(3);
    }

    /// <summary>
    /// Runs the commands, then fails the test unless the tutorial has reached the given phase.
    /// </summary>
    static void Step(int phase, params string[] commands)
    {
        Game.Run(commands);
        Assert.Equal(phase, Phase);
    }

    [Fact]
    public void AFirstLaunchIsWalkedFromTheFirstCastToTheZoneLevelUpAndResumesAfterARestart()
    {
        Game.Boot();
        // Seeding the random generator makes the catches repeatable, so the same walk reaches the
        // same phases; the reboot below reseeds with 2.
        UnityEngine.Random.InitState(1);
        Game.Until(() => UIController.uiState == UIState.Main, 10);
        Assert.Equal(2, Phase);
        Assert.Contains("Tap the water to cast your line!", Host.Screen());
        Fish();
        Assert.Equal(6, Phase);
        Assert.DoesNotContain("[descriptionText]", Host.Screen()); // the hint faded out
        Step(7, "click BottleSlots.OpenNowNormalPopup", "wait 6", "tap 540 960", "wait 1");
        Assert.Equal(0, GeneralStats.hardCoins.content);
        Step(8, "click SkinPopup.Close");
        Assert.True(Tutorial.instance.phase7Hand.activeSelf);
        Step(9, "click UIController.ShowEditMenu", "wait 1", "back");
        Step(10, "drag NestedScroller -600 0", "wait 1", "drag NestedScroller 552 384 180 864");
        Step(11, "click EditorController.Close", "wait 1");
        Fish();
        Assert.Equal(12, Phase);
        // Moves the first bottle slot's start back by 10 so the bottle is ready to open without
        // waiting.
        var start = (PrefLong)((PrefParent)GeneralStats.bottleSlots.prefs["0"]).prefs["timeStart"];
        start.SetValue(start.content - 10);
        Step(13, "wait 2", "click BottleSlots.SlotButton 0", "wait 6", "tap 540 960", "wait 1");
        Step(14, "click CatPopup.Close", "wait 1", "click LevelPopup.Button", "wait 1");
        Fish();
        Step(16, "click FishingPopup.NiceButton", "wait 1");
        Assert.False(UIController.instance.canFish);
        Step(17, "click UIController.ShowUpgradeMenu", "wait 1", "back", "wait 1");
        Assert.True(UpgradeController.instance != null);

        // Rebooting after reaching phase 17 resumes at 16, so the upgrade menu step is walked
        // again.
        Game.Boot(Game.SaveDir, Game.CloudFile);
        UnityEngine.Random.InitState(2);
        Assert.Equal(16, Phase);
        Game.Until(() => Tutorial.instance.phase16Hand.activeSelf, 2);
        Step(17, "click UIController.ShowUpgradeMenu", "wait 1");
        Step(18, "click UpgradePanel.Buy", "wait 1");
        Assert.False(UIController.instance.cancelButton.activeSelf);
        var meta = GameControl.instance.boat.meta;
        meta.upgradeStart.SetValue(meta.upgradeStart.content - 10);
        Step(19, "wait 1", "click UIController.DoOpen", "wait 3");
        Fish();
        Step(20, "click RelicPopup.Close", "wait 1");
        Step(22, "click UIController.QuestButton", "wait 1");
        Step(23, "click QuestsBoard.GetRewardOnClick 1", "click FishingPopup.NiceButton");
        Step(24, "click QuestsBoard.CloseButton", "wait 1");
        Step(25, "wait 4");
        // 300 XP brings the level-up that ends the tutorial at -1 and sets the next zone's state
        // to 1.
        GameControl.instance.AddXP(300);
        Game.Wait(3);
        Assert.Equal(-1, Phase);
        Assert.Equal(1, GeneralStats.zoneMetas[1].state.content);
        Assert.Equal(0, Debug.exceptions);
    }
}
