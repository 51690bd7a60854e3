/*
 * Each test opens the main menu and the options board by typed commands, then checks UI state,
 * live objects, saved options and the scheduled Android notifications. Every test starts from
 * Boot, which writes a fresh save and a cloud file. Tests that call Game.Boot afterwards pass
 * Game.SaveDir and Game.CloudFile, to check what a relaunch keeps. The notification tests set
 * crew-slot timers directly on GeneralStats before toggling or scheduling, because the scheduled
 * ids depend on those timers.
 */
using System.Linq;
using Area730.Notifications;
using UnityEngine;
using Xunit;

public class MenuTests
{
    // A player past the tutorial; extra save keys and the cloud store's content may be given.
    static void Boot(string prefs = "", string cloud = "{}")
    {
        // The prefs text is appended after firstInit, so any extra keys must begin with a comma.
        // The cloud argument defaults to an empty JSON object, which is not null, so Play always
        // writes a cloud file.
        Game.Play("\"tutorialPhase\": -1, \"firstInit\": 1" + prefs, cloud);
    }

    /// <summary>
    /// Only the ids of the scheduled notifications are compared, in the order they were scheduled.
    /// </summary>
    static int[] Scheduled() { return AndroidNotifications.scheduled.Select(n => n.id).ToArray(); }

    [Fact]
    public void TheMenuOpensEachEntryBackReturnsToItAndClosingItLeavesTheMainScreen()
    {
        Boot();
        // Each name is turned into MenuController.Show<name>Menu. Opening an entry must leave the
        // Menu state with no live MenuController, and back must bring the menu controller back.
        foreach (var entry in new[] { "Relic", "Closet", "Gacha", "Store", "Quest", "Map", "Options", "Gifts" })
        {
            Game.Run("click UIController.ShowMenu", "click MenuController.Show" + entry + "Menu");
            Assert.NotEqual(UIState.Menu, UIController.uiState);
            Assert.Null(Host.Live(typeof(MenuController)));
            Game.Run("back");
            Assert.Equal(UIState.Menu, UIController.uiState);
            Assert.NotNull(Host.Live(typeof(MenuController)));
        }
        Game.Run("click MenuController.CloseMenu");
        Assert.Equal(UIState.Main, UIController.uiState);
        // On the main screen, back opens the quit popup.
        Game.Run("back");
        Assert.True(QuitPopUp.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void MusicAndNotificationSwitchesTurnOffAndOnAgain()
    {
        Boot();
        Game.Run("click UIController.ShowMenu", "click MenuController.ShowOptionsMenu", "click OptionsBoard.ToggleMusicVolume");
        var board = OptionsBoard.instance;
        Assert.False(Options.musicEnabled.content);
        Assert.True(board.musicSliderButton.offGO.activeSelf);
        // Three seconds of game time let the music volume fall below 0.01 after the switch.
        Game.Wait(3);
        Assert.True(MelvovexAudio.musicVolume < 0.01f);
        Game.Run("click OptionsBoard.ToggleMusicVolume");
        Assert.True(board.musicSliderButton.onGO.activeSelf);

        // A running one-hour timer on slot 1 of zone 0's first boat is what makes reminder 10
        // appear once notifications are switched back on.
        var slot = GeneralStats.zoneMetas[0].boats[0].slots[1];
        slot.timerStartPref.SetValue(GeneralStats.NowSeconds());
        slot.timerLeftPref.SetValue(3600);
        Game.Run("click OptionsBoard.ToggleNotifications");
        Assert.False(Options.notificationsEnabled.content);
        Assert.True(board.notificationsSliderButton.offGO.activeSelf);
        Assert.Empty(Scheduled());
        Game.Run("click OptionsBoard.ToggleNotifications");
        Assert.Contains(10, Scheduled());
    }

    [Fact]
    public void TheSignInToggleSignsInWithTheDeviceAccountAndOutForGood()
    {
        Boot();
        Assert.False(GCenter.logged);
        // The device account is set before the toggle, so signing in shows this name on the board.
        Social.deviceAccount = "player-1234";
        Game.Run("click UIController.ShowMenu", "click MenuController.ShowOptionsMenu", "click OptionsBoard.ToggleGPALog");
        Assert.True(OptionsBoard.instance.GPASliderButton.onGO.activeSelf);
        Assert.Equal("player-1234", OptionsBoard.instance.gamecenterText.text);
        Game.Run("click OptionsBoard.ToggleGPALog");
        Assert.False(Options.connected.content);
        Assert.True(OptionsBoard.instance.GPASliderButton.offGO.activeSelf);
        // After signing out, a relaunch on the same save and cloud leaves GCenter not ready.
        Game.Boot(Game.SaveDir, Game.CloudFile);
        Assert.False(GCenter.ready);
    }

    [Fact]
    public void TheLanguageArrowsSwitchEveryTextToSpanishAndBackAndTheChoiceIsKept()
    {
        Boot();
        Game.Run("click UIController.ShowMenu", "click MenuController.ShowOptionsMenu");
        Assert.Contains("[languageSelectedLocalizedText] English", Host.Screen());
        Game.Run("click OptionsBoard.LerpToNextLanguage");
        Assert.Contains("[languageSelectedLocalizedText] Español", Host.Screen());
        Assert.Contains("[label0] Jugar", Host.Screen());
        Assert.Equal(1, OptionsBoard.instance.languageSelectedLocalizedText.id);
        // The chosen language is stored, so the relaunch still shows the Spanish label.
        Game.Boot(Game.SaveDir, Game.CloudFile);
        Assert.Contains("[label0] Jugar", Host.Screen());
        Game.Run("click UIController.ShowMenu", "click MenuController.ShowOptionsMenu", "click OptionsBoard.LerpToPreviousLanguage");
        Assert.Contains("[label0] Play", Host.Screen());
        // A capitalized LocalizedText wraps the first letter in a size-130 tag. Entry 0 of the
        // languages table is English.
        var capitalized = new GameObject().AddComponent<UnityEngine.UI.Text>().gameObject.AddComponent<LocalizedText>();
        capitalized.index = "languages";
        capitalized.id = 0;
        capitalized.capitalized = true;
        capitalized.Refresh();
        Assert.Equal("<size=130>E</size>nglish", capitalized.text.text);
    }

    [Fact]
    public void RemindersAreScheduledForTheQuestResetCrewSlotsBottlesAndTheBoatUnderConstructionAndNoneWhenOff()
    {
        // Level 2 and an Island state of 1 open zone 1, and its first boat gets an upgrade start
        // as well.
        Boot(", \"level/currentLevel\": 2, \"world/Island/state\": 1");
        long now = GeneralStats.NowSeconds();
        GeneralStats.zoneMetas[1].boats[0].upgradeStart.SetValue(now);
        var boat = GeneralStats.zoneMetas[0].boats[0];
        boat.slots[1].timerStartPref.SetValue(now);
        boat.slots[1].timerLeftPref.SetValue(3600);
        // The slot timer, the fished bottle and both boat upgrades together give ids 10, 50, 80
        // and 81. Id 5 is excluded from the exact match because whether the quest-reset reminder
        // is scheduled depends on the clock.
        boat.state.SetValue(1);
        boat.upgradeStart.SetValue(now);
        BottleSlots.instance.BottleFished(0, 0, 3600);
        GameControl.instance.DoNotifications();
        Assert.Equal(new[] { 10, 50, 80, 81 }, Scheduled().Where(id => id != 5));
        if (System.DateTime.Now.Minute < 59) Assert.Contains(5, Scheduled()); // the quest reset at 12:00 and 24:00
        // The last reminder scheduled takes its title from entry 6 of the notifications table.
        Assert.Equal(Localization.GetText("notifications", 6), AndroidNotifications.scheduled.Last().title);

        // This relaunch turns notifications off, and one second of play schedules nothing.
        Boot(", \"notificationsEnabled\": 0");
        Game.Wait(1);
        Assert.Empty(Scheduled());
    }

    [Fact]
    public void AGiftCodeFromTheCloudIsRedeemedOnceAndOtherCodesShowTheirError()
    {
        // The cloud store holds a single code worth 500 coins and 5 hard coins. Both the empty
        // entry and the unknown code get the same not-valid message.
        Boot("", "{\"codes\": {\"SAILOR\": {\"coins\": 500, \"hard\": 5}}}");
        Game.Run("click UIController.ShowMenu", "click MenuController.ShowGiftsMenu");
        Game.Run("type", "click Code.Continue");
        Assert.Equal("This code is not valid.", Code.instance.message.text);
        Game.Run("type nope", "click Code.Continue");
        Assert.Equal("This code is not valid.", Code.instance.message.text);
        // The padding spaces and lower case still match SAILOR. Coins go from 100 to 600 and hard
        // coins from 1 to 6, the Code screen closes, and a popup shows 500.
        Game.Run("type  sailor ", "click Code.Continue");
        Assert.Equal(600, GeneralStats.coins.content);
        Assert.Equal(6, GeneralStats.hardCoins.content);
        Assert.Null(Host.Live(typeof(Code)));
        Assert.Contains("[numberText] 500", Host.Screen());

        // The two NiceButton clicks clear the reward popup before the gifts menu is opened again.
        Game.Run("click FishingPopup.NiceButton", "click FishingPopup.NiceButton", "click UIController.ShowMenu", "click MenuController.ShowGiftsMenu");
        Game.Run("type SAILOR", "click Code.Continue");
        Assert.Equal("This code has already been used.", Code.instance.message.text);
        // Without a connection, an unknown code gets the connection message instead of not-valid,
        // and the coins stay at 600.
        Application.internetReachability = NetworkReachability.NotReachable;
        Game.Run("type OTHER", "click Code.Continue");
        Assert.Equal("No connection. Try again later.", Code.instance.message.text);
        Assert.Equal(600, GeneralStats.coins.content);
    }
}
