/*
 * Central static store for the game's catalog data and saved progress. Initialize receives the
 * meta lists and the daily system, creates allBoats and indexes relics, cats and skins by the
 * number at the start of each asset name. LoadPrefs must run after that. It builds the saved
 * values, registers most of them with SaveCentral, gives every relic, cat, skin, zone, boat and
 * slot its state prefs, loads levels and the daily system, and sets up the first zone's cat on a
 * new save. The query helpers then read those state prefs to count progress, pick random rewards
 * and format times.
 */
using Firebase.Database;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GeneralStats
{
    /// <summary>
    /// Kept so that LoadPrefs can call the daily system's LoadPrefs once the world and levels
    /// exist.
    /// </summary>
    static DailySystem dailySystem;

    public static MetaList relicMetaList;
    public static MetaList catMetaList;
    public static MetaList skinMetaList;

    /// <summary>
    /// Filled by LoadDict, keyed by the number before the first underscore in each asset name.
    /// Assets whose name does not start with a number get no entry.
    /// </summary>
    public static Dictionary<int, RelicMeta> idRelics;
    public static Dictionary<int, CatMeta> idCats;
    public static Dictionary<int, SkinMeta> idSkins;

    /// <summary>
    /// Created in LoadPrefs. Each one holds an "s" child plus one PrefInt child per dictionary id,
    /// and that child also becomes the meta's state.
    /// </summary>
    static PrefParent relicsPref;
    static PrefParent catsPref;
    static PrefParent skinsPref;

    //World
    static MetaList worldMeta;
    static PrefParent worldPref;
    public static ZoneMeta[] zoneMetas;
    /// <summary>
    /// Every boat of every zone, in zone order then boat order. LoadZone appends to it and nothing
    /// here clears it. RefreshSkinUsage walks it to count slot usage.
    /// </summary>
    public static List<BoatMeta> allBoats;

    //Level
    public static PrefLevel levelPref;
    static MetaList levelMetaList;
    public static LevelMeta[] levelMetas;

    //Stats
    public static PrefInt currentZone;

    public static PrefInt coins;
    public static PrefInt hardCoins;
    public static PrefInt wood;
    public static PrefIntArray bottlesFished;
    public static PrefBoolArray seasonalPopupsShowed;
    public static PrefInt newCycleBottlesFished;
    public static PrefInt xpLeft;
    /// <summary>
    /// A plain field, not backed by a pref, so it is not saved by this class.
    /// </summary>
    public static int bellsLeft;
    public static PrefInt bellsLeftType;

    public static PrefLong lastThrow;

    public static PrefParent bottleSlots;
    public static PrefBool bubbleActivePreference;

    public static PrefBool sharedCoin;
    public static PrefBool firstQuestsReset;

    public static PrefInt fishingLevel;
    /// <summary>
    /// Upper bound for fishingLevel, kept as a constant.
    /// </summary>
    public const int fishingLevelMax = 10;
    public static PrefInt boatUpgradeLevel;
    public static PrefInt lastSkinId;
    public static PrefInt lastPreviewCat;

    public static PrefInt tutorialPhase;
    public static PrefInt openedBottles;
    public static PrefInt catsSaved;
    public static PrefInt timesFished;
    public static PrefBool firstBellOpened;

    public static PrefBoolArray firstsCollectionGachaOpent;
    public static PrefIntArray firstFishedSkins;

    public static PrefBool wasTwitterLiked;
    public static PrefBool wasYoutubeLiked;
    public static PrefBool wasFacebookLiked;
    public static PrefBool wasInstagramLiked;
    public static PrefBool wasHopInstalled;
    public static PrefBool wasRateMade;
    public static PrefLong lastRateShowed;
    public static PrefInt newCatsAndSkins;
    public static PrefBool dontShowAgainHop;
    public static PrefBool dontShowAgainRate;

    /// <summary>
    /// Must be called before LoadPrefs, because LoadPrefs reads the id dictionaries, levelMetaList
    /// and allBoats that are set up here.
    /// </summary>
    public static void Initialize(MetaList _relicMetaList, MetaList _catMetaList, MetaList _skinMetaList, MetaList _worldMeta, MetaList _levelMetaList, DailySystem _dailySystem)
    {
        relicMetaList = _relicMetaList;
        catMetaList = _catMetaList;
        skinMetaList = _skinMetaList;
        worldMeta = _worldMeta;
        levelMetaList = _levelMetaList;
        dailySystem = _dailySystem;

        allBoats = new List<BoatMeta>(50);

        LoadDict();
    }

    /// <summary>
    /// Sends the delta to analytics, adds it to the stored total, saves the result with
    /// SetValue(..., false) and returns it. A negative delta spends. For example, with 100 coins
    /// and a delta of -30, the method stores and returns 70.
    /// </summary>
    public static int AddCoins(int _delta)
    {
        StaticAnalytics.AddCoins(_delta);

        var value = coins.content + _delta;
        coins.SetValue(value, false);

        return value;
    }

    /// <summary>
    /// Same pattern as AddCoins, applied to the hard currency pref.
    /// </summary>
    public static int AddHard(int _delta)
    {
        StaticAnalytics.AddHard(_delta);

        var value = hardCoins.content + _delta;
        hardCoins.SetValue(value, false);

        return value;
    }

    /// <summary>
    /// Same pattern as AddCoins, applied to the wood pref.
    /// </summary>
    public static int AddWood(int _delta)
    {
        StaticAnalytics.AddWood(_delta);

        var value = wood.content + _delta;
        wood.SetValue(value, false);

        return value;
    }

    /// <summary>
    /// Gives each meta an id parsed from its name and an index equal to its position in allMetas.
    /// Later code compares lastSkinId and firstFishedSkins against that index, not the id. For
    /// example, a skin named "12_Cap" at position 3 gets id 12 and index 3.
    /// </summary>
    static void LoadDict()
    {
        //Relic
        idRelics = new Dictionary<int, RelicMeta>(200);
        for (int i = 0; i < relicMetaList.allMetas.Length; i++)
        {
            // An element of another type casts to null, and reading its name then throws.
            var tRelic = relicMetaList.allMetas[i] as RelicMeta;
            string[] names = tRelic.name.Split('_');
            var id = -1;
            // The TryParse guard means a name like "Cap" with no leading number is skipped and
            // keeps its id and index unset. Two assets with the same leading number make
            // Dictionary.Add throw.
            if (Int32.TryParse(names[0], out id))
            {
                idRelics.Add(id, tRelic);
                tRelic.id = id;
                tRelic.index = i;
            }
        }

        //Cat
        idCats = new Dictionary<int, CatMeta>(50);
        for (int i = 0; i < catMetaList.allMetas.Length; i++)
        {
            var tCat = catMetaList.allMetas[i] as CatMeta;
            string[] names = tCat.name.Split('_');
            var id = -1;
            // Same id rule as relics: leading number before the first underscore, with duplicates
            // throwing.
            if (Int32.TryParse(names[0], out id))
            {
                idCats.Add(id, tCat);
                tCat.id = id;
                tCat.index = i;
            }
        }

        //Skin
        idSkins = new Dictionary<int, SkinMeta>(200);
        for (int i = 0; i < skinMetaList.allMetas.Length; i++)
        {
            var tSkin = skinMetaList.allMetas[i] as SkinMeta;
            string[] names = tSkin.name.Split('_');
            var id = -1;
            // Same id rule again, for skins.
            if (Int32.TryParse(names[0], out id))
            {
                idSkins.Add(id, tSkin);
                tSkin.id = id;
                tSkin.index = i;
            }
        }
    }

    public static void LoadPrefs()
    {
        // The no-ads flag is only registered with SaveCentral. No field here keeps it.
        var noAds = new PrefBool("noads", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(noAds);

        currentZone = new PrefInt("currentZone", Pref.MergeType.Local, 0, true);
        SaveCentral.AddPref(currentZone);

        // Starting balances on a new save are 100 coins, 1 hard coin and 175 wood.
        coins = new PrefInt("coins", Pref.MergeType.Greater, 100, true);
        SaveCentral.AddPref(coins);
        hardCoins = new PrefInt("hardCoins", Pref.MergeType.Greater, 1, true);
        SaveCentral.AddPref(hardCoins);
        wood = new PrefInt("wood", Pref.MergeType.Greater, 175, true);
        SaveCentral.AddPref(wood);

        xpLeft = new PrefInt("xpLeft", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(xpLeft);
        bellsLeftType = new PrefInt("bellsLeftType", Pref.MergeType.Greater, -1, true);
        SaveCentral.AddPref(bellsLeftType);

        lastThrow = new PrefLong("lastThrow", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(lastThrow);

        // Eight counters, one per array slot, all starting at 0.
        bottlesFished = new PrefIntArray("bottlesFished", Pref.MergeType.Greater, 0, 8, true);
        SaveCentral.AddPref(bottlesFished);
        // Twelve flags, one per calendar month. GetRandomLockedSkin reads the flag at index Month
        // - 1.
        seasonalPopupsShowed = new PrefBoolArray("seasonalPopupsShowed", Pref.MergeType.Local, false, 12, true);
        newCycleBottlesFished = new PrefInt("newCycleBottlesFished", Pref.MergeType.Lower, 0, true);
        SaveCentral.AddPref(newCycleBottlesFished);

        bubbleActivePreference = new PrefBool("bubbleActivePreference", Pref.MergeType.Local, true, true);
        SaveCentral.AddPref(bubbleActivePreference);

        sharedCoin = new PrefBool("sharedCoin", Pref.MergeType.Local, false, true);
        SaveCentral.AddPref(sharedCoin);

        firstQuestsReset = new PrefBool("firstQuestsReset", Pref.MergeType.Local, false, true);
        SaveCentral.AddPref(firstQuestsReset);

        fishingLevel = new PrefInt("fishingLevel", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(fishingLevel);

        boatUpgradeLevel = new PrefInt("boatUpgradeLevel", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(boatUpgradeLevel);

        // A default of -1 means no previous skin. The skin lookups check for a value of at least 0
        // before indexing with it.
        lastSkinId = new PrefInt("lastSkinId", Pref.MergeType.Greater, -1, true);
        lastPreviewCat = new PrefInt("lastPreviewCat", Pref.MergeType.Greater, -1, true);

        tutorialPhase = new PrefInt("tutorialPhase", Pref.MergeType.Tutorial, 0, true);
        SaveCentral.AddPref(tutorialPhase);

        openedBottles = new PrefInt("openedBottles", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(openedBottles);
        catsSaved = new PrefInt("catsSaved", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(catsSaved);
        timesFished = new PrefInt("timesFished", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(timesFished);
        firstBellOpened = new PrefBool("firstBellOpened", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstBellOpened);

        // Saved tree for bottle slots: an "s" marker plus three child parents named "0", "1" and
        // "2", each holding five values.
        bottleSlots = new PrefParent("bottleSlots", true);
        SaveCentral.AddPref(bottleSlots);

        var bottleSlotsState = new PrefInt("s", Pref.MergeType.Greater, -1, true, bottleSlots.key);
        // A marker still at its default of -1 is set to 1 before it is registered. The relics,
        // cats and skins parents below repeat the same step.
        if (bottleSlotsState.content == -1)
        {
            bottleSlotsState.SetValue(1, false);
        }
        bottleSlots.Register(bottleSlotsState);

        for (int i = 0; i < 3; i++)
        {
            // The child key is the loop number as text, so the slots are "0", "1" and "2".
            var innerSlot = new PrefParent(i.ToString());
            bottleSlots.Register(innerSlot);

            var unlocked = new PrefBool("unlocked", Pref.MergeType.Greater, false, false);
            var source = new PrefInt("source", Pref.MergeType.Greater, 0, false);
            var lvl = new PrefInt("lvl", Pref.MergeType.Greater, 0, false);
            var timeStart = new PrefLong("timeStart", Pref.MergeType.BoatLower, -1, false);
            var temp = new PrefLong("temp", Pref.MergeType.BoatLower, -1, false);

            innerSlot.Register(unlocked);
            innerSlot.Register(source);
            innerSlot.Register(lvl);
            innerSlot.Register(temp);
            innerSlot.Register(timeStart);
        }

        relicsPref = new PrefParent("relics", true);
        SaveCentral.AddPref(relicsPref);

        var relicsState = new PrefInt("s", Pref.MergeType.Greater, -1, true, relicsPref.key);
        if (relicsState.content == -1)
        {
            relicsState.SetValue(1, false);
        }
        relicsPref.Register(relicsState);

        // Each relic id gets a PrefInt named after the id under "relics". It is stored as the
        // meta's state, so every relic query in this class reads it.
        foreach (var item in idRelics)
        {
            var tPref = new PrefInt(item.Key.ToString(), Pref.MergeType.Greater, 0, false, relicsPref.key);
            relicsPref.Register(tPref);
            item.Value.state = tPref;
        }

        catsPref = new PrefParent("cats", true);
        SaveCentral.AddPref(catsPref);

        var catsState = new PrefInt("s", Pref.MergeType.Greater, -1, true, catsPref.key);
        if (catsState.content == -1)
        {
            catsState.SetValue(1, false);
        }
        catsPref.Register(catsState);

        foreach (var item in idCats)
        {
            // Cat states use the IncrementalBoth merge type, unlike relics, which use Greater.
            var tPref = new PrefInt(item.Key.ToString(), Pref.MergeType.IncrementalBoth, 0, false, catsPref.key);
            catsPref.Register(tPref);
            item.Value.state = tPref;
        }

        skinsPref = new PrefParent("skins", true);
        SaveCentral.AddPref(skinsPref);

        var skinsState = new PrefInt("s", Pref.MergeType.Greater, -1, true, skinsPref.key);
        if (skinsState.content == -1)
        {
            skinsState.SetValue(1, false);
        }
        skinsPref.Register(skinsState);

        foreach (var item in idSkins)
        {
            // Skins follow the same per-id state pattern as cats, also with IncrementalBoth.
            var tPref = new PrefInt(item.Key.ToString(), Pref.MergeType.IncrementalBoth, 0, false, skinsPref.key);
            skinsPref.Register(tPref);
            item.Value.state = tPref;
        }

        // These social and rating flags are created but not passed to SaveCentral.AddPref.
        wasFacebookLiked = new PrefBool("wasFacebookLiked", Pref.MergeType.Local, false, false);
        wasTwitterLiked = new PrefBool("wasTwitterLiked", Pref.MergeType.Local, false, false);
        wasYoutubeLiked = new PrefBool("wasYoutubeLiked", Pref.MergeType.Local, false, false);
        wasInstagramLiked = new PrefBool("wasInstagramLiked", Pref.MergeType.Local, false, false);
        wasHopInstalled = new PrefBool("wasHopInstalled", Pref.MergeType.Local, false, false);
        dontShowAgainHop = new PrefBool("dontShowAgainHop", Pref.MergeType.Local, false, false);
        dontShowAgainRate = new PrefBool("dontShowAgainRate", Pref.MergeType.Local, false, false);

        wasRateMade = new PrefBool("wasRateMade", Pref.MergeType.Local, false, false);
        lastRateShowed = new PrefLong("lastRateShowed", Pref.MergeType.Local, 0, false);

        newCatsAndSkins = new PrefInt("newCatsAndSkins", Pref.MergeType.Local, 0, false);

        firstsCollectionGachaOpent = new PrefBoolArray("firstsCollectionGachaOpent", Pref.MergeType.Greater, false, 5, true);
        SaveCentral.AddPref(firstsCollectionGachaOpent);

        // Six entries, each defaulting to -1. GetLockedSkinFromCollection treats entry 5 still
        // being negative as the list not yet being full.
        firstFishedSkins = new PrefIntArray("firstFishedSkins", Pref.MergeType.Greater, -1, 6, false);
        SaveCentral.AddPref(firstFishedSkins);

        // Each level meta is initialized with its list position here. LoadLevels then assigns the
        // same position to its index.
        for (int i = 0; i < levelMetaList.allMetas.Length; i++)
        {
            var tLevel = levelMetaList.allMetas[i] as LevelMeta;
            tLevel.Initialize(i);
        }

        // LoadWorld must run before the first-zone block below, because that block reads
        // zoneMetas.
        LoadWorld();
        LoadLevels();

        dailySystem.LoadPrefs();

        // On a save where the first zone's cat has state 0, this sets the zone state to 0, sets
        // the cat state to 1 and seats the cat in slot 0 of the zone's first boat.
        if (zoneMetas[0].zoneCat.state.content == 0)
        {
            zoneMetas[0].state.SetValue(0, false);
            zoneMetas[0].zoneCat.state.SetValue(1, false);
            zoneMetas[0].boats[0].SetSlotCat(zoneMetas[0].zoneCat.id, 0);
        }

        // Runs last so that the used counts include every loaded slot, as well as the cat seated
        // just above.
        RefreshSkinUsage();
    }

    /// <summary>
    /// The "world" parent holds one child parent per zone. Zones get their index in the order of
    /// worldMeta.allMetas.
    /// </summary>
    static void LoadWorld()
    {
        worldPref = new PrefParent("world", true, global: true);
        SaveCentral.AddPref(worldPref);

        zoneMetas = new ZoneMeta[worldMeta.allMetas.Length];
        for (int i = 0; i < zoneMetas.Length; i++)
        {
            zoneMetas[i] = worldMeta.allMetas[i] as ZoneMeta;
            zoneMetas[i].index = i;
            LoadZone(zoneMetas[i]);
        }
    }
    static void LoadZone(ZoneMeta _zone)
    {
        // The zone's saved subtree is keyed by the zone asset's name.
        var zonePref = new PrefParent(_zone.name, true, global: true);
        worldPref.Register(zonePref);
        _zone.zonePref = zonePref;

        var stateI = new PrefInt("state", Pref.MergeType.Greater, -1, false);
        _zone.zonePref.Register(stateI);
        _zone.state = stateI;

        // At this point state holds the loaded value, which defaults to -1. Only a stored 0 adds
        // the zone cat here.
        if (_zone.state.content == 0)
        {
            _zone.zoneCat.AddUnique();
        }

        for (int i = 0; i < _zone.boats.Length; i++)
        {
            allBoats.Add(_zone.boats[i]);
            // A boat's index counts within its zone, not within allBoats.
            _zone.boats[i].index = i;
            LoadBoat(_zone.boats[i], _zone);
        }
    }
    static void LoadBoat(BoatMeta _boat, ZoneMeta _zone)
    {
        // The boat is initialized with its zone before any of its prefs are attached.
        _boat.Initialize(_zone);

        var boatPref = new PrefParent(_boat.name, true, global: true);
        _zone.zonePref.Register(boatPref);
        _boat.boatPref = boatPref;

        var stateI = new PrefInt("state", Pref.MergeType.Greater, 0, false);
        _boat.boatPref.Register(stateI);
        _boat.state = stateI;

        var equipedStateI = new PrefInt("equipedState", Pref.MergeType.PriorityServer, 0, false);
        _boat.boatPref.Register(equipedStateI);
        _boat.equipedState = equipedStateI;

        var upgradeStart = new PrefLong("upgradeStart", Pref.MergeType.BoatLower, -1, false);
        _boat.boatPref.Register(upgradeStart);
        _boat.upgradeStart = upgradeStart;

        // Every boat gets exactly four slots, whatever the boat meta holds.
        _boat.slots = new SlotMeta[4];

        for (int i = 0; i < _boat.slots.Length; i++)
        {
            _boat.slots[i] = new SlotMeta();
            LoadSlot(i, _boat);
        }

        // A boat state of 3 adds the boat's finalSkin once, through AddUnique.
        if (_boat.state.content == 3)
        {
            _boat.finalSkin.AddUnique();
        }
    }
    static void LoadSlot(int _slotIndex, BoatMeta _boat)
    {
        // Slot subtrees are keyed "slot_0" to "slot_3" under the boat.
        var slotPref = new PrefParent("slot_" + _slotIndex, true, global: true);
        _boat.boatPref.Register(slotPref);
        _boat.slots[_slotIndex].slotPref = slotPref;

        // A value of -1 means no cat. RefreshSkinUsage only counts ids of at least 0 that exist in
        // idCats.
        var catID = new PrefInt("catID", Pref.MergeType.PriorityServer, -1, false);
        slotPref.Register(catID);
        _boat.slots[_slotIndex].catIdPref = catID;

        var skinID = new PrefInt("skinID", Pref.MergeType.PriorityServer, -1, false);
        slotPref.Register(skinID);
        _boat.slots[_slotIndex].skinIdPref = skinID;

        var startTimer = new PrefLong("timerStart", Pref.MergeType.BoatLower, -1, false);
        slotPref.Register(startTimer);
        _boat.slots[_slotIndex].timerStartPref = startTimer;

        var leftTimer = new PrefLong("timerLeft", Pref.MergeType.BoatLower, -1, false);
        slotPref.Register(leftTimer);
        _boat.slots[_slotIndex].timerLeftPref = leftTimer;

        // True only for the slot whose position equals the boat's npcSlot.
        _boat.slots[_slotIndex].npcSlot = _slotIndex == _boat.npcSlot;

        // Refresh runs after all four prefs are attached, so it sees the loaded values.
        _boat.slots[_slotIndex].Refresh();
    }
    static void LoadLevels()
    {
        levelPref = new PrefLevel("level", true);
        SaveCentral.AddPref(levelPref);

        levelMetas = new LevelMeta[levelMetaList.allMetas.Length];
        for (int i = 0; i < levelMetas.Length; i++)
        {
            levelMetas[i] = levelMetaList.allMetas[i] as LevelMeta;
            levelMetas[i].index = i;
        }
    }

    /// <summary>
    /// Clamps the saved level into the table. With 5 levels, a stored 7 gives index 4 and a stored
    /// -1 gives index 0.
    /// </summary>
    public static LevelMeta GetCurrentLevel()
    {
        return levelMetas[Mathf.Clamp(levelPref.currentLevel.content, 0, levelMetas.Length - 1)];
    }

    /// <summary>
    /// Adds the r_xpBase of every level before the clamped current one, then the XP earned in the
    /// current level. For example, at level 2 with bases 100 and 150 and 40 current XP, the result
    /// is 290.
    /// </summary>
    public static int GetTotalXP()
    {
        var total = 0;
        for (int i = 0; i < Mathf.Clamp(levelPref.currentLevel.content, 0, levelMetas.Length - 1); i++)
        {
            total += levelMetas[i].r_xpBase.content;
        }

        total += levelPref.currentXP.content;

        return total;
    }
    /// <summary>
    /// Starts at 1 and adds one for each level up to and including the current one whose reward is
    /// a zone. For example, at level 3 with zone rewards on levels 1 and 3, the result is 3.
    /// </summary>
    public static int GetZonesUnlocked()
    {
        int total = 1;
        for (int i = 0; i < levelMetas.Length; i++)
        {
            if (levelPref.currentLevel.content >= i && levelMetas[i].reward == LevelMeta.RewardType.Zone)
            {
                total++;
            }
        }

        return total;
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, with the fraction truncated.
    /// </summary>
    public static long NowSeconds()
    {
        DateTime dt1970 = new DateTime(
            1970, 1, 1, 0,0,0,0);
        TimeSpan span = DateTime.Now.ToUniversalTime() - dt1970;

        return (long)span.TotalSeconds;
    }

    /// <summary>
    /// Whole days since the Unix epoch in UTC, so the value steps up at UTC midnight.
    /// </summary>
    public static long NowDays()
    {
        DateTime dt1970 = new DateTime(
            1970, 1, 1, 0, 0, 0, 0);
        TimeSpan span = DateTime.Now.ToUniversalTime() - dt1970;

        return (long)span.TotalDays;
    }

    /// <summary>
    /// Splits a number of seconds into days, hours, minutes and seconds, and shows at most two
    /// leading units. Traces: 90061 gives "1d 1h ", 3725 gives "1h 2m ", 125 gives "2m 5s", 3605
    /// gives "1h " and 0 gives "". There is a trailing space unless the string ends with seconds.
    /// </summary>
    public static string TimeLeftToString(long timeLeft)
    {
        int days = (int)timeLeft / 86400;
        int h = (int)(timeLeft % 86400) / 3600;
        int m = (int)(timeLeft % 3600) / 60;
        int s = (int)(timeLeft % 60);
        string time = "" + (days > 0 ? days + "d " : "") + (h > 0 ? h + "h " : "") +
        ((days <= 0 || h <= 0) && (m > 0 && days <= 0) ? m + "m " : "") +
        ((days <= 0 || h <= 0) && (h <= 0 || m <= 0) && (s > 0 && days <= 0 && h <= 0) ? s + "s" : "");

        return time;
    }

    /// <summary>
    /// Gathers the zone's relics with state 0. If none are left, it returns null. If every relic of
    /// the zone is still at state 0, it returns the zone's own zonerelic. Otherwise it picks
    /// uniformly among the remaining state 0 relics.
    /// </summary>
    public static RelicMeta GetRelicFromZone(int zone)
    {
        List<RelicMeta> _relics = new List<RelicMeta>();

        bool zoneCheck = true;

        foreach (var item in idRelics)
        {
            if (item.Value.state.content == 0 && (int)item.Value.zone == zone)
            {
                _relics.Add(item.Value);
            }
            else if ((int)item.Value.zone == zone)
            {
                zoneCheck = false;
            }
        }

        if (_relics.Count == 0)
        {
            return null;
        }

        if (zoneCheck)
        {
            return zoneMetas[zone].zonerelic;
        }

        int r = UnityEngine.Random.Range(0, _relics.Count);

        return _relics[r];
    }

    /// <summary>
    /// A non-negative zone adds the zone cat when its absolute state is below 4 and tutorialPhase
    /// is not 12. Every non-special cat with an absolute state below 4 is then added too. A zone
    /// cat that is not special is therefore listed twice, which doubles its chance. The method
    /// returns null when the list is empty.
    /// </summary>
    public static CatMeta GetRandomCat(int zone)
    {
        List<CatMeta> _cat = new List<CatMeta>(idCats.Values);
        List<CatMeta> _catResult = new List<CatMeta>();

        if (zone >= 0 && Mathf.Abs(zoneMetas[zone].zoneCat.state.content) < 4 && tutorialPhase.content != 12)
        {
            _catResult.Add(zoneMetas[zone].zoneCat);
        }

        foreach (var item in _cat)
        {
            if (Mathf.Abs(item.state.content) < 4 && !item.special)
            {
                _catResult.Add(item);
            }
        }

        if (_catResult.Count == 0)
        {
            return null;
        }

        int r = UnityEngine.Random.Range(0, _catResult.Count);

        return _catResult[r];
    }

    /// <summary>
    /// Returns the first cat, in dictionary order, that has a nonzero state and a positive left
    /// count, or null if there is none.
    /// </summary>
    public static CatMeta GetFreeUnlockedCat()
    {
        List<CatMeta> _cat = new List<CatMeta>(idCats.Values);

        foreach (var item in _cat)
        {
            if (item.state.content != 0 && item.left > 0)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps skins in the collection that pass the state test and are not the last skin shown. With
    /// forceNew the state must be exactly 0; without it, the absolute state must be below 4.
    /// </summary>
    public static SkinMeta GetLockedSkinFromCollection(MetaCategory.Collection collection, bool fishing = false, bool forceNew = false)
    {
        List<SkinMeta> _skin = new List<SkinMeta>(idSkins.Values);
        List<SkinMeta> _skinResult = new List<SkinMeta>();
        foreach (var item in _skin)
        {
            if (item.collection == collection &&
                ((forceNew ? item.state.content == 0 : Mathf.Abs(item.state.content) < 4) &&
                lastSkinId.content != item.index))
            {
                bool fished = false;
                // While fishing, and until the sixth first-fished entry is filled, any skin whose
                // index is stored as a positive entry in firstFishedSkins is excluded.
                if (fishing && firstFishedSkins.prefs[5].content < 0)
                {
                    foreach (var firstsItem in firstFishedSkins.prefs)
                    {
                        if(firstsItem.content > 0 && firstsItem.content == item.index)
                        {
                            fished = true;
                        }
                    }
                }
                if (!fished)
                    _skinResult.Add(item);
            }
        }

        // If nothing qualifies and forceNew is off, the last skin shown is returned when it
        // belongs to this collection and its absolute state is below 4.
        if(_skinResult.Count == 0 && !forceNew && lastSkinId.content >= 0 && ((SkinMeta)skinMetaList.allMetas[lastSkinId.content]).collection == collection && Mathf.Abs(((SkinMeta)skinMetaList.allMetas[lastSkinId.content]).state.content) < 4)
        {
            return ((SkinMeta)skinMetaList.allMetas[lastSkinId.content]);
        }

        if (_skinResult.Count == 0)
        {
            return null;
        }

        int r = UnityEngine.Random.Range(0, _skinResult.Count);

        return _skinResult[r];
    }

    /// <summary>
    /// Picks uniformly among the collection's skins with state 0, or returns null when there are
    /// none.
    /// </summary>
    public static SkinMeta GetNewSkinFromCollection(MetaCategory.Collection collection)
    {
        List<SkinMeta> _skin = new List<SkinMeta>(idSkins.Values);
        List<SkinMeta> _skinResult = new List<SkinMeta>();
        foreach (var item in _skin)
        {
            if (item.collection == collection && item.state.content == 0)
            {
                _skinResult.Add(item);
            }
        }

        if (_skinResult.Count == 0)
        {
            return null;
        }

        int r = UnityEngine.Random.Range(0, _skinResult.Count);

        return _skinResult[r];
    }

    /// <summary>
    /// Draws qty distinct skins without replacement by removing each pick. If qty is larger than
    /// the collection, the returned list is empty.
    /// </summary>
    public static List<SkinMeta> GetRandomSkinsFromCollection(MetaCategory.Collection collection, int qty)
    {
        List<SkinMeta> _allSkinsFromCollection = new List<SkinMeta>(idSkins.Values);
        List<SkinMeta> tempList = new List<SkinMeta>();
        List<SkinMeta> _randomSkins = new List<SkinMeta>();

        foreach (SkinMeta item in _allSkinsFromCollection)
        {
            if (item.collection == collection)
            {
                tempList.Add(item);
            }
        }

        if (qty <= tempList.Count)
        {
            for (int i = 0; i < qty; i++)
            {
                int r = UnityEngine.Random.Range(0, tempList.Count);
                _randomSkins.Add(tempList[r]);
                tempList.RemoveAt(r);
            }
        }

        return _randomSkins;
    }

    /// <summary>
    /// The base weights for collections 0 to 4 are 0.25, 0.25, 0.2, 0.2 and 0.1. Collections with
    /// skins left are eligible, except that during tutorialPhase 7 collections 0, 3 and 4 are
    /// treated as locked.
    /// </summary>
    public static SkinMeta GetRandomLockedSkin(bool fishing = false, bool tryNew = false)
    {
        float[] ratio = new float[5] { .25f, .25f, .2f, .2f, .1f };

        List<MetaCategory.Collection> _unlockCollections = new List<MetaCategory.Collection>();
        List<MetaCategory.Collection> _lockCollections = new List<MetaCategory.Collection>();

        for (int i = 0; i < 5; i++)
        {
            if (SkinsLeftFromCollection((MetaCategory.Collection)i, tryNew) > 0)
            {
                if (tutorialPhase.content != 7 || (i != 4 && i != 0 && i != 3))
                {
                    _unlockCollections.Add((MetaCategory.Collection)i);
                    continue;
                }
            }

            _lockCollections.Add((MetaCategory.Collection)i);
        }

        // When a new-only search finds no eligible collection, it retries once with any unfinished
        // skin.
        if (tryNew && _unlockCollections.Count == 0)
        {
            return GetRandomLockedSkin(fishing, false);
        }

        // Each locked collection's weight is split evenly over the eligible ones. For example, if
        // only collection 4 is locked, its 0.1 adds 0.025 to each of the other four, giving 0.275,
        // 0.275, 0.225 and 0.225.
        foreach (var item in _lockCollections)
        {
            foreach (var unlock in _unlockCollections)
            {
                ratio[(int)unlock] += ratio[(int)item] / _unlockCollections.Count;
            }
        }

        float r = UnityEngine.Random.value;

        int cFinal = (int)MetaCategory.Collection.Kigurumis;
        var found = false;

        float total = 0;

        // Walks the cumulative weights until the roll is covered. The last eligible collection
        // catches any remainder. If no collection is eligible, cFinal stays Kigurumis.
        for (int i = 0; i < _unlockCollections.Count && !found; i++)
        {
            total += ratio[(int)_unlockCollections[i]];
            if (r <= total || i == _unlockCollections.Count - 1)
            {
                cFinal = (int)_unlockCollections[i];
                found = true;
            }
        }

        float rSeasonal = UnityEngine.Random.value;
        // Seasonal skins come in pairs per month at indices (Month - 1) * 2 and that plus one.
        // March, for example, uses 4 and 5. They are considered only when this month's popup flag
        // is set.
        bool seasonalPopupActivated = seasonalPopupsShowed.prefs[DateTime.Now.Month - 1].content;
        if (seasonalPopupActivated)
        {
            float seasonalGoldenRatio = 0;
            // Each seasonal skin adds 0.2 to its chance at state 0, or 0.1 when its absolute state
            // is below 4 and tryNew is off.
            if (GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2].state.content == 0)
            {
                seasonalGoldenRatio += .2f;
            }
            else if (Mathf.Abs(GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2].state.content) < 4 && !tryNew)
            {
                seasonalGoldenRatio += .1f;
            }

            float seasonalSilverRatio = 0;
            if (GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2 + 1].state.content == 0)
            {
                seasonalSilverRatio += .2f;
            }
            else if (Mathf.Abs(GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2 + 1].state.content) < 4 && !tryNew)
            {
                seasonalSilverRatio += .1f;
            }

            // The first skin of the pair wins when the roll is under its own chance and it was not
            // the last skin shown. It also wins when the second skin was the last one shown and
            // the roll is under the combined chance.
            if ((rSeasonal < seasonalGoldenRatio && lastSkinId.content !=
                GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2].index) ||
                (GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2 + 1].index == lastSkinId.content &&
                rSeasonal < seasonalGoldenRatio + seasonalSilverRatio))
            {
                return GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2];
            }
            else if(rSeasonal < seasonalGoldenRatio + seasonalSilverRatio)
            {
                return GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2 + 1];
            }
        }

        // Without a seasonal hit, the method picks from the chosen collection with the fishing
        // filter on and forceNew set to tryNew.
        return GetLockedSkinFromCollection((MetaCategory.Collection)cFinal, true, tryNew);
    }

    /// <summary>
    /// Sums the remaining steps, 4 minus the absolute state, over the eligible skins. For example,
    /// states 0, 2 and 4 give 4 + 2 = 6 normally, and give 4 with newSkins, where only state 0
    /// counts.
    /// </summary>
    public static int SkinsLeftFromCollection(MetaCategory.Collection collection, bool newSkins = false)
    {
        List<SkinMeta> _skin = new List<SkinMeta>(idSkins.Values);
        List<SkinMeta> _skinResult = new List<SkinMeta>();

        int lefts = 0;

        foreach (var item in _skin)
        {
            if (item.collection == collection &&
                (newSkins ? item.state.content == 0 : Mathf.Abs(item.state.content) < 4))
            {
                lefts += (4 - Mathf.Max(Mathf.Abs(item.state.content), 0));
            }
        }

        return lefts;
    }

    /// <summary>
    /// Cats with any nonzero state, in dictionary order.
    /// </summary>
    public static List<CatMeta> UnlockedCats()
    {
        List<CatMeta> _cats = new List<CatMeta>(idCats.Values);
        List<CatMeta> _catsResult = new List<CatMeta>();

        foreach (var item in _cats)
        {
            if (item.state.content != 0)
            {
                _catsResult.Add(item);
            }
        }

        return _catsResult;
    }

    /// <summary>
    /// Cats not flagged special, in dictionary order.
    /// </summary>
    public static List<CatMeta> NormalCats()
    {
        List<CatMeta> _cats = new List<CatMeta>(idCats.Values);
        List<CatMeta> _catsResult = new List<CatMeta>();

        foreach (var item in _cats)
        {
            if (!item.special)
            {
                _catsResult.Add(item);
            }
        }

        return _catsResult;
    }

    /// <summary>
    /// Recomputes the used counters from scratch: every counter is zeroed first, then each boat
    /// slot is counted.
    /// </summary>
    public static void RefreshSkinUsage()
    {
        foreach (var item in idSkins)
        {
            item.Value.used = 0;
        }

        foreach (var item in idCats)
        {
            item.Value.used = 0;
        }

        foreach (var boat in allBoats)
        {
            foreach (var slot in boat.slots)
            {
                // A slot's skin is kept only when its cat id is valid. For example, a slot with
                // catID -1 and skinID 7 has its skinID reset to -1, and skin 7 is not counted.
                if (slot.catIdPref.content >= 0 && idCats.ContainsKey(slot.catIdPref.content))
                {
                    idCats[slot.catIdPref.content].used++;
                }
                else if(slot.skinIdPref.content >= 0)
                {
                    slot.skinIdPref.SetValue(-1, false);
                }

                if (slot.skinIdPref.content >= 0 && idSkins.ContainsKey(slot.skinIdPref.content))
                {
                    idSkins[slot.skinIdPref.content].used++;
                }
            }
        }
    }

    /// <summary>
    /// Counts the zone's relics with state above 0 and divides by the zone's relic total minus one,
    /// times 100. For example, 5 found out of 11 gives 50.
    /// </summary>
    public static float RelicPercentage(int zone)
    {
        float _current = 0;
        float _max = 0;
        foreach (var item in idRelics)
        {
            if (item.Value.state.content > 0 && (int)item.Value.zone == zone)
            {
                _current++;
            }
            if ((int)item.Value.zone == zone)
            {
                _max++;
            }
        }

        return ((_current / (_max - 1)) * 100f);
    }

    /// <summary>
    /// The number of the zone's relics whose state is above 0.
    /// </summary>
    public static int TotalRelics(int zone)
    {
        int _current = 0;
        foreach (var item in idRelics)
        {
            if (item.Value.state.content > 0 && (int)item.Value.zone == zone)
            {
                _current++;
            }
        }

        return _current;
    }

    /// <summary>
    /// Calls Refresh on every slot of every boat in every zone. These are the same slot objects
    /// that LoadSlot created.
    /// </summary>
    public static void RefreshSlots()
    {
        for (int i = 0; i < zoneMetas.Length; i++)
        {
            for (int j = 0; j < zoneMetas[i].boats.Length; j++)
            {
                for (int k = 0; k < zoneMetas[i].boats[j].slots.Length; k++)
                {
                    zoneMetas[i].boats[j].slots[k].Refresh();
                }
            }
        }
    }
}
