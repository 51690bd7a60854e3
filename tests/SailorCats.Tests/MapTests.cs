/*
 * Each test builds a save with Game.Play, types host commands through Game.Run, waits on game time
 * with Game.Until, and then reads the game's statics (GeneralStats, MapController, GameControl).
 * The first test runs as one chain: XP grants, a zone tap, zone switches and a Game.Boot on the
 * same save directory. Its later asserts therefore depend on what the earlier steps wrote to the
 * save. The second test lowers the level before opening the map, so zone 1 is still locked.
 */
using UnityEngine;
using Xunit;

// Level-ups from XP (GameControl.AddXP queues it, UIController.AddXp spends it) and the map's zones. The host lays
// the map's zone polygons out in two columns of four rows from the top: zone 0 is tapped at (300, 1680), zone 1 at
// (780, 1680), zone 2 at (300, 1200).
public class MapTests
{
    static void Boot()
    {
        Game.Play("\"tutorialPhase\": -1, \"firstInit\": 1");
    }

    /// <summary>
    /// Waits up to five seconds for the level popup and checks both titles. It then waits, presses
    /// the popup's button and waits again, so the popup is gone before the caller's next command.
    /// </summary>
    static void LevelPopupShows(string top, string bottom)
    {
        Game.Until(() => LevelPopup.instance != null && LevelPopup.instance.gameObject.activeSelf, 5);
        Assert.Equal(top, LevelPopup.instance.topTitle.text);
        Assert.Equal(bottom, LevelPopup.instance.bottomTitle.text);
        Game.Run("wait 1", "click LevelPopup.Button", "wait 0.5");
    }

    [Fact]
    public void XpPaysCoinsThenUnlocksAZoneThatTheMapTravelsToAndARestartKeeps()
    {
        Boot();
        // 150 XP gives exactly one level-up with a 50-coin reward, so the save starts at 100 coins
        // and ends at 150.
        Game.Run("click GameControl.AddXP 150");
        LevelPopupShows("Level 2 reached!", "50 coins");
        Assert.Equal(150, GeneralStats.coins.content);
        Assert.Equal(UIState.Main, UIController.uiState);

        // 700 more XP reaches level 3, whose reward is zone 1. Its state becomes 1, which the map
        // shows as a new-zone button, while zone 2 keeps a lock that reads Level 5.
        Game.Run("click GameControl.AddXP 700");
        LevelPopupShows("Level 3 reached!", "New zone unlocked!");
        Assert.Equal(1, GeneralStats.zoneMetas[1].state.content);
        var map = MapController.instance;
        Assert.True(map.zoneNewButtons[1].activeSelf);
        Assert.True(map.zoneLockIcons[2].activeSelf);
        Assert.Equal("Level 5", map.zoneLvlTexts[2].text);

        // The tap lands on zone 1 (second column, top row) and travels there. After arrival the
        // zone's state drops from 1 to 0, and the zone's cat fills the first slot of its first
        // boat.
        Game.Run("tap 780 1680", "wait 5");
        Assert.Equal(UIState.Main, UIController.uiState);
        Assert.Equal("Island(Clone)", GameControl.instance.currentZone.name);
        Assert.Equal(0, GeneralStats.zoneMetas[1].state.content);
        Assert.Equal(GeneralStats.zoneMetas[1].zoneCat.id, GeneralStats.zoneMetas[1].boats[0].slots[0].catIdPref.content);
        // Switching to zone 0 and back to zone 1 leaves currentZone at 1, which the restart below
        // must restore.
        Game.Run("click UIController.MapButton", "wait 1", "click MapController.ChangeZoneButton 0", "wait 1");
        Assert.Equal("Sea(Clone)", GameControl.instance.currentZone.name);
        Game.Run("click UIController.MapButton", "wait 1", "click MapController.ChangeZoneButton 1", "wait 1");

        // Only the save directory is passed, so the relaunch gets a new empty cloud file and the
        // zone and boat must come from the local prefs.
        Game.Boot(Game.SaveDir);
        Game.Until(() => UIController.uiState == UIState.Main, 10);
        Assert.Equal(1, GeneralStats.currentZone.content);
        Assert.Equal("Island(Clone)", GameControl.instance.currentZone.name);
        Assert.Equal("IslandBoat_0(Clone)", GameControl.instance.boat.name);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void AZoneStaysLockedOnTheMapUntilItsLevelIsPassed()
    {
        Boot();
        // Level 1 is below the Level 3 that zone 1 needs, so the map shows that zone's lock.
        GeneralStats.levelPref.currentLevel.SetValue(1);
        Game.Run("click UIController.MapButton", "wait 1.5");
        Assert.True(MapController.instance.zoneLockIcons[1].activeSelf);
        Assert.Equal("Level 3", MapController.instance.zoneLvlTexts[1].text);
        // Tapping the locked zone 1 leaves currentZone at 0. Tapping zone 0, the current zone,
        // returns to Main and leaves no map instance.
        Game.Run("tap 780 1680", "wait 1");
        Assert.Equal(0, GeneralStats.currentZone.content);
        Game.Run("tap 300 1680", "wait 3");
        Assert.Equal(UIState.Main, UIController.uiState);
        Assert.True(MapController.instance == null);
    }
}
