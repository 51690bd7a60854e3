/*
 * Covers prefs written to playerprefs.json, relaunches through Game.Boot on the same directories,
 * merging of each Pref.MergeType against a cloud value, remote values read through ServerConfigs
 * providers, and the signed-in id. Sync runs Octahedron.CheckUnlocks, which brings the cloud file
 * up to date. The two-device test uses it so that a second save directory, booted on the same
 * cloud file, receives the first device's progress.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    static void Sync() { Octahedron.CheckUnlocks(GameControl.instance.CheckUnlocks); }

    [Fact]
    public void ProgressIsWrittenToThePrefsFileAndARestartKeepsItOverTheCloudCopy()
    {
        Game.Boot();
        Game.Until(() => UIController.uiState == UIState.Main, 10);
        // Starting from 100 coins, -60 leaves 40, and a tenth of a second is enough for the prefs
        // file to be written.
        GeneralStats.AddCoins(-60);
        GeneralStats.levelPref.currentXP.SetValue(40);
        Game.Wait(0.1f);
        var file = File.ReadAllText(Path.Combine(Game.SaveDir, "playerprefs.json"));
        Assert.Contains("\"coins\": 40", file);
        Assert.Contains("\"level/currentXP\": 40", file);

        // The relaunch keeps the local 40 coins and 40 XP and also writes them to the cloud file.
        Game.Boot(Game.SaveDir, Game.CloudFile);
        Assert.Equal(40, GeneralStats.coins.content);
        Assert.Equal(40, GeneralStats.levelPref.currentXP.content);
        Assert.Contains("\"coins\": 40", File.ReadAllText(Game.CloudFile));
    }

    class Remote : ServerProvider
    {
        /// <summary>
        /// Only levelXP_0 is held by this provider, and it answers 40 for it.
        /// </summary>
        public override bool HasValue(string _key) { return _key == "levelXP_0"; }
        public override int GetInt(string _key, int _default) { return 40; }
    }

    [Fact]
    public void ARemoteValueComesFromTheProviderHoldingItOrFallsBackToItsDefault()
    {
        ServerConfigs.Initialize();
        ServerConfigs.providers.Add(new Remote());
        Assert.Equal(40, new ServerInt("levelXP_0", 150).content);
        // No provider added here holds levelXP_1, so its default of 700 is kept.
        Assert.Equal(700, new ServerInt("levelXP_1", 700).content);
    }

    [Fact]
    public void EachMergeTypeKeepsItsValue()
    {
        Application.persistentDataPath = Game.Temp();
        var G = Pref.MergeType.Greater;
        // merge type, the value both held at the last sync, this device's, the cloud's -> the value kept
        var cases = new (Pref.MergeType, int, int, int, int)[] {
            (G, 5, 7, 9, 9), (G, 5, 5, 3, 3), (G, 5, 3, 5, 3),
            (Pref.MergeType.Lower, 5, 7, 6, 6),
            (Pref.MergeType.BoatLower, 5, -1, 8, 8), (Pref.MergeType.BoatLower, 5, 9, 8, 8),
            (Pref.MergeType.PriorityServer, 5, 7, 9, 9),
            (Pref.MergeType.UploadChanges, 5, 7, 9, 7),
            (Pref.MergeType.Local, 5, 7, 9, 7),
            (Pref.MergeType.Tutorial, 5, 7, 9, 9), (Pref.MergeType.Tutorial, 5, -1, 9, -1),
            (Pref.MergeType.Incremental, 5, 7, 9, 11),
            (Pref.MergeType.IncrementalBoth, 1, -2, 3, -4),
        };
        // For each case, the synced value is set and marked clean as at the last sync, then the
        // local value is set, then the cloud value is merged. With Incremental 5, 7 and 9, the
        // local change of +2 is added to the cloud's 9, giving 11. Greater picks the larger value
        // only when both sides changed; in (G, 5, 3, 5, 3) only the local side changed, so 3 is
        // kept.
        for (int i = 0; i < cases.Length; i++)
        {
            var (merge, synced, local, cloud, kept) = cases[i];
            var p = new PrefInt("p" + i, merge, 0);
            p.SetValue(synced);
            p.SetDirty(false);
            p.SetValue(local);
            p.Merge((long)cloud, SaveCentral.SyncState.Cloud);
            Assert.True(kept == p.content, merge + " kept " + p.content);
            // The pref is left dirty, meaning it still has to be uploaded, exactly when the kept
            // value differs from the cloud's, except for Local, which is not marked dirty.
            Assert.Equal(kept != cloud && merge != Pref.MergeType.Local, p.GetDirty());
        }

        // With the third argument true, the cloud's 3 is taken over the initial 7.
        var joining = new PrefInt("joining", G, 7);
        joining.Merge(3L, SaveCentral.SyncState.Cloud, true);
        Assert.Equal(3, joining.content);

        var level = new PrefLevel("level");
        level.currentLevel.SetValue(2);
        level.currentXP.SetValue(10);
        // Cloud level 1 is behind local level 2, so the whole local level is kept and uploaded, XP
        // included, even though the cloud's XP of 90 is higher.
        level.Merge(new Dictionary<string, object> { { "currentLevel", 1L }, { "currentXP", 90L } }, SaveCentral.SyncState.Cloud);
        var up = new Dictionary<string, object>();
        level.UploadReq(up, "");
        Assert.Equal(2, up["level/currentLevel"]);
        Assert.Equal(10, up["level/currentXP"]);
        // At equal levels the cloud's XP of 20 replaces the local 10, and nothing is left to
        // upload.
        level.Merge(new Dictionary<string, object> { { "currentLevel", 2L }, { "currentXP", 20L } }, SaveCentral.SyncState.Cloud);
        Assert.Equal(20, level.currentXP.content);
        Assert.False(level.GetDirty());
    }

    [Fact]
    public void TwoDevicesSharingACloudCopyGetEachOthersProgress()
    {
        // Two save directories share one cloud file, standing for two devices.
        string a = Game.Temp(), b = Game.Temp(), cloud = Path.Combine(Game.Temp(), "cloud.json");
        Game.Boot(a, cloud);
        Game.Until(() => UIController.uiState == UIState.Main, 10);
        GeneralStats.AddCoins(50);
        GeneralStats.levelPref.currentXP.SetValue(40);
        // Device A syncs 150 coins and 40 XP. The changes below are made after this sync and are
        // not synced.
        Sync();
        // A goes on offline
        GeneralStats.AddCoins(10);
        GeneralStats.levelPref.currentXP.SetValue(60);
        GeneralStats.idCats[1].AddOne();
        GeneralStats.tutorialPhase.SetValue(3);

        Game.Boot(b, cloud);
        Assert.Equal(UIState.Main, UIController.uiState);
        // B boots from the cloud with A's synced state, not with the later unsynced changes.
        Assert.Equal(150, GeneralStats.coins.content);
        Assert.Equal(40, GeneralStats.levelPref.currentXP.content);
        GeneralStats.AddCoins(50);
        GeneralStats.AddWood(-100);
        GeneralStats.levelPref.currentLevel.SetValue(1);
        GeneralStats.levelPref.currentXP.SetValue(0);
        GeneralStats.idCats[1].AddOne();
        GeneralStats.tutorialPhase.SetValue(-1);
        GeneralStats.currentZone.SetValue(1);
        Sync();

        // On A's relaunch the values merge. Coins: 150, plus A's 10, plus B's 50, gives 200. The
        // level and XP follow B's level 1 with 0 XP. Both AddOne calls count, giving a cat state
        // of -2. tutorialPhase is B's -1, and currentZone stays A's 0. totalCoins is 50 + 10 + 50
        // = 110.
        Game.Boot(a, cloud);
        Assert.Equal(200, GeneralStats.coins.content);
        Assert.Equal(75, GeneralStats.wood.content);
        Assert.Equal(1, GeneralStats.levelPref.currentLevel.content);
        Assert.Equal(0, GeneralStats.levelPref.currentXP.content);
        Assert.Equal(-2, GeneralStats.idCats[1].state.content);
        Assert.Equal(-1, GeneralStats.tutorialPhase.content);
        Assert.Equal(0, GeneralStats.currentZone.content);
        Assert.Equal(110, StaticAnalytics.totalCoins.content);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void ASignedInIdOfFourOrMoreCharactersUnlocksTheCloudSkin()
    {
        // A three-character id is stored but unlocks nothing. A four-character id unlocks skin 171
        // and is written to the cloud file.
        Game.Boot();
        Social.deviceAccount = "abc";
        GCenter.Initialize();
        Assert.Equal("abc", Octahedron.gc_id.content);
        Assert.Equal(0, GeneralStats.idSkins[171].state.content);
        Social.deviceAccount = "abcd";
        GCenter.Initialize();
        Assert.NotEqual(0, GeneralStats.idSkins[171].state.content);
        Assert.Contains("\"gc_id\": \"abcd\"", File.ReadAllText(Game.CloudFile));
    }
}
