/*
 * Builds analytics events from game state and sends them through DDNA. A remote switch fetched by
 * RefreshDDNA is stored in the activeDDNA preference, and Initialize starts the SDK only when that
 * preference is true. Each reporting method reads the current level, XP and currency totals from
 * GeneralStats, fills a GameEvent and records it. Spending is also reported as a separate
 * "transaction" event that lists what was received and what was spent. Levels are reported
 * one-based as index + 1, so index 0 is sent as level 1.
 */
using UnityEngine;
using System.Collections.Generic;
using DeltaDNA;

public static class StaticAnalytics_DDNA
{
	public const string ENVIRONMENT_KEY = "YOUR_ENVIRONMENT_KEY";
	public const string COLLECT_URL = "https://collect.analytics.example/collect/api";
	public const string ENGAGE_URL = "https://engage.analytics.example";

	/// <summary>
	/// Created lazily on first access, so the preference is only built when something reads it.
	/// </summary>
	static PrefBool m_activeDDNA = null;
	public static PrefBool activeDDNA { get {if (m_activeDDNA == null) m_activeDDNA = new PrefBool("activeDDNA", Pref.MergeType.Local, true, true); return m_activeDDNA; } }

	public const string check = "https://functions.example/activeANDROID";
	private const float timeOut = 10;

	/// <summary>
	/// Set only after a successful, non-empty response. While it is false, RefreshDDNA may start
	/// another fetch.
	/// </summary>
	public static bool read = false;

	/// <summary>
	/// Holds the host object of a running fetch. A non-null value means a request is in flight and
	/// stops RefreshDDNA from starting a second one.
	/// </summary>
	static CoroutineCaller go;

	/// <summary>
	/// Does nothing once read is set or while a fetch is running; otherwise it creates a
	/// CoroutineCaller host to run the fetch.
	/// </summary>
	public static void RefreshDDNA()
	{
		if (!read)
		{
			if (go == null)
			{
				go = CoroutineCaller.Create ();
				go.StartCoroutine (M_RefreshDDNA ());
			}
		}
	}

	/// <summary>
	/// Polls the request once per frame and gives up after timeOut seconds. On timeout, error or an
	/// empty body nothing is stored and read stays false, so a later call retries. On success, any
	/// body other than "N" turns the feature on.
	/// </summary>
	static System.Collections.IEnumerator M_RefreshDDNA()
	{
		string url = check;

		WWW www = new WWW (url);

		float timer = 0;

		bool failed = false;

		// timer adds up Time.deltaTime, so the limit is measured in game time across frames.
		while (!www.isDone)
		{
			if (timer > timeOut)
			{
				failed = true;
				break;
			}
			timer += Time.deltaTime;
			yield return null;
		}

		if (failed)
		{
			www.Dispose ();

		}
		else
		{
			if (www.error == null && !string.IsNullOrEmpty(www.text))
			{
				read = true;
				activeDDNA.SetValue (www.text != "N", false);
			}
			www.Dispose ();
		}

		// The host object is destroyed and the field cleared in every outcome, so a new
		// RefreshDDNA call can run again.
		Object.Destroy (go.gameObject);
		go = null;
	}

	public static void Initialize()
	{
		// When the stored switch is off, the SDK is not started here.
		if (activeDDNA.content)
		{
			DDNA.Instance.SetLoggingLevel(DeltaDNA.Logger.Level.DEBUG);
			// ClientVersion is taken from Application.version before StartSDK is called.
			DDNA.Instance.ClientVersion = Application.version;	
			DDNA.Instance.StartSDK(ENVIRONMENT_KEY, COLLECT_URL, ENGAGE_URL);
			DDNA.Instance.NewSession();
		}
	}

	/// <summary>
	/// Reports the ending session's length and per-session totals, then opens a new DDNA session.
	/// _length is cast from long to int.
	/// </summary>
	public static void NewSession(long _length)
	{
		GameEvent e = new GameEvent("session")
			.AddParam ("playerLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam ("userLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam ("userXP", GeneralStats.GetTotalXP())
			.AddParam("sessionLength", (int)_length)
			.AddParam ("sessionCount", StaticAnalytics.totalSessions.content)
			.AddParam ("sessionCoins", StaticAnalytics.session_coins.content)
			.AddParam ("sessionHard", StaticAnalytics.session_hard.content)
			.AddParam ("sessionWood", StaticAnalytics.session_wood.content)
			.AddParam ("adCount", StaticAnalytics.session_ads.content)
			.AddParam ("sessionAds", StaticAnalytics.session_ads.content);
		
		// The session event is recorded before NewSession is called.
		DDNA.Instance.RecordEvent(e);
		DDNA.Instance.NewSession();
	}

	public static void AdSeen(StaticAnalytics.VideoLocation _location, int _wood = 0)
	{
		// Locations the switch does not list keep this default.
		string location = "ResetQuest";
		bool wood = false;
		switch (_location)
		{
		case StaticAnalytics.VideoLocation.ResetQuest:
			{
				location = "ResetQuest";
				break;
			}
		case StaticAnalytics.VideoLocation.WoodFish:
			{
				location = "WoodFish";
				wood = true;
				break;
			}
		case StaticAnalytics.VideoLocation.WoodNPC:
			{
				location = "WoodNPC";
				wood = true;
				break;
			}
		}
		GameEvent video = new GameEvent ("videoSeen")
			.AddParam ("playerLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("userXP", GeneralStats.GetTotalXP())
			.AddParam ("videoLocation", location);

		GameEvent ad = new GameEvent("adShow")
			.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP())
			.AddParam("adProvider", "IronSource")
			.AddParam("adSdkVersion", IronSource.pluginVersion ())
			.AddParam("adProviderVersion", IronSource.pluginVersion ())
			.AddParam("adStatus", "OK")
			.AddParam("adType", "video")
			.AddParam("adPoint", location);
		// Only the wood locations (WoodFish, WoodNPC) carry woodAmount. It is added to the video
		// event before that event is recorded.
		if (wood)
		{
			video.AddParam ("woodAmount", _wood);
		}
		// Each ad view gives two events: videoSeen, and a generic adShow with adType video.
		DDNA.Instance.RecordEvent(video);
		DDNA.Instance.RecordEvent(ad);
	}

	/// <summary>
	/// Reports an interstitial as an adShow event and passes the location string through unchanged.
	/// </summary>
	public static void InterstitialSeen(string _location)
	{
		GameEvent ad = new GameEvent("adShow")
			.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP())
			.AddParam("adProvider", "IronSource")
			.AddParam("adSdkVersion", IronSource.pluginVersion ())
			.AddParam("adProviderVersion", IronSource.pluginVersion ())
			.AddParam("adStatus", "OK")
			.AddParam("adType", "interstitial")
			.AddParam("adPoint", _location);
		DDNA.Instance.RecordEvent(ad);
	}
	
	public static void Share(StaticAnalytics.ItemType _type, int _id, bool _rewarded)
	{
		// Item types the switch does not list are reported as "Cat".
		string itemType = "Cat";
		switch (_type)
		{
		case StaticAnalytics.ItemType.Cat:
			{
				itemType = "Cat";
				break;
			}
		case StaticAnalytics.ItemType.Skin:
			{
				itemType = "Skin";
				break;
			}
		case StaticAnalytics.ItemType.Relic:
			{
				itemType = "Relic";
				break;
			}
		}

		GameEvent e = new GameEvent ("share")
			.AddParam ("objectId", _id)
			.AddParam ("playerLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("rewarded", _rewarded)
			.AddParam ("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("userXP", GeneralStats.GetTotalXP())
			.AddParam ("objectType", itemType);

		DDNA.Instance.RecordEvent(e);
	}

	public static void BoughtGacha(MetaCategory.Collection _category, int _quantity, int _priceCoins, int _priceHard)
	{
		// Unlisted collections fall back to "Hats". The name also forms the product id, so Food
		// gives "gacha_Food".
		string category = "Hats";
		switch (_category)
		{
		case MetaCategory.Collection.Hats:
			{
				category = "Hats";
				break;
			}
		case MetaCategory.Collection.Food:
			{
				category = "Food";
				break;
			}
		case MetaCategory.Collection.Civilizations:
			{
				category = "Civilizations";
				break;
			}
		case MetaCategory.Collection.Kigurumis:
			{
				category = "Kigurumis";
				break;
			}
		case MetaCategory.Collection.Jobs:
			{
				category = "Jobs";
				break;
			}
		case MetaCategory.Collection.Special:
			{
				category = "Special";
				break;
			}
		}
		GameEvent e = new GameEvent ("boughtGacha")
			.AddParam ("gachaQuantity", _quantity)
			.AddParam ("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("userXP", GeneralStats.GetTotalXP())
			.AddParam ("playerLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("skinCollection", category);
		// productsSpent always lists both a coin and a premium amount, taken straight from the two
		// price arguments.
		GameEvent transaction = new GameEvent("transaction")
			.AddParam("transactionName", StaticAnalytics.TransactionToString(StaticAnalytics.TransactionType.BuyGacha))
			.AddParam("currentCoins", GeneralStats.coins.content)
			.AddParam("currentHard", GeneralStats.hardCoins.content)
			.AddParam("currentWood", GeneralStats.wood.content)
			.AddParam("productsReceived", new Product().AddItem("gacha_" + category, "gacha", _quantity))
			.AddParam("productsSpent", new Product()
				.AddVirtualCurrency("coins", "GRIND", _priceCoins)
				.AddVirtualCurrency("hard", "PREMIUM", _priceHard))
			.AddParam("transactionType", "PURCHASE")
			.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP());
		// The transaction is recorded before the boughtGacha event.
		DDNA.Instance.RecordEvent(transaction);
		DDNA.Instance.RecordEvent(e);
	}

	public static void ResetQuests(int _hardPrice)
	{
		// Reads three quest slots by index, so DailySystem must hold at least three. A quest
		// counts as completed when its state is above zero.
		GameEvent e = new GameEvent ("resetQuests")
			.AddParam ("playerLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("userXP", GeneralStats.GetTotalXP())
			.AddParam ("quest1", DailySystem.quests[0].content)
			.AddParam ("quest2", DailySystem.quests[1].content)
			.AddParam ("quest3", DailySystem.quests[2].content)
			.AddParam ("quest1completed", DailySystem.currentQuests[0].state.content > 0)
			.AddParam ("quest2completed", DailySystem.currentQuests[1].state.content > 0)
			.AddParam ("quest3completed", DailySystem.currentQuests[2].state.content > 0)
			.AddParam ("hardAmount", _hardPrice);
		// A reset costing 0 or less sends no transaction event, only resetQuests.
		if (_hardPrice > 0)
		{
			GameEvent resetPaid = new GameEvent("transaction")
				.AddParam("transactionName", StaticAnalytics.TransactionToString(StaticAnalytics.TransactionType.BuyReset))
				.AddParam("currentCoins", GeneralStats.coins.content)
				.AddParam("currentHard", GeneralStats.hardCoins.content)
				.AddParam("currentWood", GeneralStats.wood.content)
				.AddParam("productsReceived", new Product().AddItem("resetQuests", "resetQuests", 1))
				.AddParam("productsSpent", new Product()
					.AddVirtualCurrency("hard", "PREMIUM", _hardPrice))
				.AddParam("transactionType", "PURCHASE")
				.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
				.AddParam("userXP", GeneralStats.GetTotalXP());
			DDNA.Instance.RecordEvent(resetPaid);
		}

		DDNA.Instance.RecordEvent(e);
	}

	/// <summary>
	/// Reports a boat upgrade with the level of all eight zone boats, a coin-and-wood transaction
	/// and, when accelerated, a premium transaction for _price.
	/// </summary>
	public static void BoatUpgrade(RelicMeta.Zone _zone, int _level, bool _accelerated, int _price = 0)
	{
		string realZone = ZoneToString(_zone);

		GameEvent boat = new GameEvent ("boatUpgrade")
			.AddParam ("playerLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam ("zone", realZone)
			.AddParam ("userLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam ("userXP", GeneralStats.GetTotalXP())
			.AddParam ("boatLevel", _level)
			.AddParam ("boatLevel_sea", GeneralStats.zoneMetas[0].state.content)
			.AddParam ("boatLevel_island", GeneralStats.zoneMetas[1].state.content)
			.AddParam ("boatLevel_japan", GeneralStats.zoneMetas[2].state.content)
			.AddParam ("boatLevel_swamp", GeneralStats.zoneMetas[3].state.content)
			.AddParam ("boatLevel_sand", GeneralStats.zoneMetas[4].state.content)
			.AddParam ("boatLevel_ice", GeneralStats.zoneMetas[5].state.content)
			.AddParam ("boatLevel_volcano", GeneralStats.zoneMetas[6].state.content)
			.AddParam ("boatLevel_sky", GeneralStats.zoneMetas[7].state.content)
			.AddParam("accelerated", _accelerated);
		// Costs are read at index _level - 1, so _level must be at least 1. For example, level 3
		// in Japan reads r_coinCosts[2] of allBoats[(int)Zone.Japan].
		GameEvent upgrade = new GameEvent("transaction")
			.AddParam("transactionName", StaticAnalytics.TransactionToString(StaticAnalytics.TransactionType.BuyBoat))
			.AddParam("currentCoins", GeneralStats.coins.content)
			.AddParam("currentHard", GeneralStats.hardCoins.content)
			.AddParam("currentWood", GeneralStats.wood.content)
			.AddParam("productsReceived", new Product().AddItem("boat_" + realZone + "_" + _level, "boat", 1))
			.AddParam("productsSpent", new Product()
				.AddVirtualCurrency("coins", "GRIND", GeneralStats.allBoats[(int)_zone].r_coinCosts[_level - 1].content)
				.AddVirtualCurrency("wood", "GRIND", GeneralStats.allBoats[(int)_zone].r_woodCosts[_level - 1].content))
			.AddParam("transactionType", "PURCHASE")
			.AddParam("userLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP());
		// _price is used only here. The acceleration event is recorded ahead of the boat and
		// upgrade events.
		if (_accelerated)
		{
			GameEvent acceleration = new GameEvent("transaction")
				.AddParam("transactionName", StaticAnalytics.TransactionToString(StaticAnalytics.TransactionType.BuyBoatAccel))
				.AddParam("currentCoins", GeneralStats.coins.content)
				.AddParam("currentHard", GeneralStats.hardCoins.content)
				.AddParam("currentWood", GeneralStats.wood.content)
				.AddParam("productsReceived", new Product().AddItem("boatAcc_" + realZone + "_" + _level, "boat", 1))
				.AddParam("productsSpent", new Product()
					.AddVirtualCurrency("hard", "PREMIUM", _price))
				.AddParam("transactionType", "PURCHASE")
				.AddParam("userLevel", GeneralStats.GetCurrentLevel ().index + 1)
				.AddParam("userXP", GeneralStats.GetTotalXP());
			DDNA.Instance.RecordEvent(acceleration);
		}
		DDNA.Instance.RecordEvent(boat);
		DDNA.Instance.RecordEvent(upgrade);
	}

	/// <summary>
	/// Maps a zone to its reporting name; unlisted values fall back to "Sea".
	/// </summary>
	static string ZoneToString(RelicMeta.Zone _zone)
	{
		string realZone = "Sea";
		switch (_zone)
		{
		case RelicMeta.Zone.Sea:
			{
				realZone = "Sea";
				break;
			}
		case RelicMeta.Zone.Island:
			{
				realZone = "Island";
				break;
			}
		case RelicMeta.Zone.Japan:
			{
				realZone = "Japan";
				break;
			}
		case RelicMeta.Zone.Swamp:
			{
				realZone = "Swamp";
				break;
			}
		case RelicMeta.Zone.Sand:
			{
				realZone = "Sand";
				break;
			}
		case RelicMeta.Zone.Ice:
			{
				realZone = "Ice";
				break;
			}
		case RelicMeta.Zone.Volcano:
			{
				realZone = "Volcano";
				break;
			}
		case RelicMeta.Zone.Sky:
			{
				realZone = "Sky";
				break;
			}
		}

		return realZone;
	}

	public static void BoughtBottle(RelicMeta.Zone _zone, int _secondsLeft, int _price)
	{
		string realZone = ZoneToString(_zone);

		// Both events carry the same price; the bottle event names it hardAmount and sends
		// _secondsLeft as bottleTime.
		GameEvent bottle = new GameEvent ("boughtBottle")
			.AddParam ("playerLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam ("zone", realZone)
			.AddParam ("userLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam ("userXP", GeneralStats.GetTotalXP())
			.AddParam ("hardAmount", _price)
			.AddParam ("bottleTime", _secondsLeft);
		GameEvent transaction = new GameEvent("transaction")
			.AddParam("transactionName", StaticAnalytics.TransactionToString(StaticAnalytics.TransactionType.BuyBottle))
			.AddParam("currentCoins", GeneralStats.coins.content)
			.AddParam("currentHard", GeneralStats.hardCoins.content)
			.AddParam("currentWood", GeneralStats.wood.content)
			.AddParam("productsReceived", new Product().AddItem("bottle_" + realZone, "bottle", 1))
			.AddParam("productsSpent", new Product()
				.AddVirtualCurrency("hard", "PREMIUM", _price))
			.AddParam("transactionType", "PURCHASE")
			.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP());
		DDNA.Instance.RecordEvent(bottle);
		DDNA.Instance.RecordEvent(transaction);
	}

	/// <summary>
	/// Sends two events: lvlUp, with boat levels and lifetime totals, and levelUp, whose reward
	/// names the level. For example, index 4 gives "level_5" with _coins coins.
	/// </summary>
	public static void LevelUp(int _coins)
	{
		GameEvent e = new GameEvent("lvlUp")
			.AddParam("playerLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam("userLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP())
			.AddParam("boatLevel_sea", GeneralStats.zoneMetas[0].state.content)
			.AddParam("boatLevel_island", GeneralStats.zoneMetas[1].state.content)
			.AddParam("boatLevel_japan", GeneralStats.zoneMetas[2].state.content)
			.AddParam("boatLevel_swamp", GeneralStats.zoneMetas[3].state.content)
			.AddParam("boatLevel_sand", GeneralStats.zoneMetas[4].state.content)
			.AddParam("boatLevel_ice", GeneralStats.zoneMetas[5].state.content)
			.AddParam("boatLevel_volcano", GeneralStats.zoneMetas[6].state.content)
			.AddParam("boatLevel_sky", GeneralStats.zoneMetas[7].state.content)
			.AddParam("totalCoins", StaticAnalytics.totalCoins.content)
			.AddParam("totalWood", StaticAnalytics.totalWood.content)
			.AddParam("totalHard", StaticAnalytics.totalHard.content)
			.AddParam("sessionCount", StaticAnalytics.totalSessions.content);
		// lvlUp is recorded before levelUp is built.
		DDNA.Instance.RecordEvent(e);
		GameEvent levelE = new GameEvent("levelUp")
			.AddParam("levelUpName", (GeneralStats.GetCurrentLevel().index + 1).ToString())
			.AddParam("userLevel", GeneralStats.GetCurrentLevel ().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP())
			.AddParam("reward", new Product()
				.AddParam("rewardName", "level_" + (GeneralStats.GetCurrentLevel().index + 1))
				.AddParam("rewardProducts", new Product()
					.AddVirtualCurrency("coins", "GRIND", _coins)));
		DDNA.Instance.RecordEvent(levelE);
	}

	/// <summary>
	/// Exchanges are typed TRADE. Here hard currency is spent for coins; ChangeWood spends wood for
	/// coins.
	/// </summary>
	public static void ChangeHard(int _hard, int _coins)
	{
		GameEvent e = new GameEvent("transaction")
			.AddParam("transactionName", StaticAnalytics.TransactionToString(StaticAnalytics.TransactionType.ExchangeHard))
			.AddParam("currentCoins", GeneralStats.coins.content)
			.AddParam("currentHard", GeneralStats.hardCoins.content)
			.AddParam("currentWood", GeneralStats.wood.content)
			.AddParam("productsReceived", new Product()
				.AddVirtualCurrency("coins", "GRIND", _coins))
			.AddParam("productsSpent", new Product()
				.AddVirtualCurrency("hard", "PREMIUM", _hard))
			.AddParam("transactionType", "TRADE")
			.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP());
		DDNA.Instance.RecordEvent(e);
	}

	/// <summary>
	/// Both values come from the caller; _time is cast from long to int.
	/// </summary>
	public static void EnterGacha(long _time, int _sessions)
	{
		GameEvent e = new GameEvent("enterGacha")
			.AddParam ("playedTime", (int)_time)
			.AddParam ("sessionCount", _sessions)
			.AddParam ("playerLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam ("userXP", GeneralStats.GetTotalXP());
		DDNA.Instance.RecordEvent(e);
	}

	public static void ChangeWood(int _wood, int _coins)
	{
		GameEvent e = new GameEvent("transaction")
			.AddParam("transactionName", StaticAnalytics.TransactionToString(StaticAnalytics.TransactionType.ExchangeWood))
			.AddParam("currentCoins", GeneralStats.coins.content)
			.AddParam("currentHard", GeneralStats.hardCoins.content)
			.AddParam("currentWood", GeneralStats.wood.content)
			.AddParam("productsReceived", new Product()
				.AddVirtualCurrency("coins", "GRIND", _coins))
			.AddParam("productsSpent", new Product()
				.AddVirtualCurrency("wood", "GRIND", _wood))
			.AddParam("transactionType", "TRADE")
			.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP());
		DDNA.Instance.RecordEvent(e);
	}

	/// <summary>
	/// The spent side is real money: _value in _currency, set through SetRealCurrency.
	/// </summary>
	public static void PurchaseHard(int _hard, string _currency, int _value)
	{
		GameEvent e = new GameEvent("transaction")
			.AddParam("transactionName", StaticAnalytics.TransactionToString(StaticAnalytics.TransactionType.PurchaseHard))
			.AddParam("currentCoins", GeneralStats.coins.content)
			.AddParam("currentHard", GeneralStats.hardCoins.content)
			.AddParam("currentWood", GeneralStats.wood.content)
			.AddParam("productsReceived", new Product()
				.AddVirtualCurrency("hard", "PREMIUM", _hard))
			.AddParam("productsSpent", new Product()
				.SetRealCurrency(_currency, _value))
			.AddParam("transactionType", "PURCHASE")
			.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP());
		DDNA.Instance.RecordEvent(e);
	}

	/// <summary>
	/// Carries only the level and XP.
	/// </summary>
	public static void SeenGacha()
	{
		GameEvent e = new GameEvent("seenGacha")
			.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
			.AddParam("userXP", GeneralStats.GetTotalXP());
		DDNA.Instance.RecordEvent(e);
	}

	/// <summary>
	/// Counts owned skins, starting at 1 and skipping six listed ids. It reports firstSkins while
	/// the count is at most 10 and firstSkin when it is exactly 1.
	/// </summary>
	public static void GetNewSkin(int _skin)
	{
		int count = 1;
		// For example, with two unlisted skins in a non-zero state, count ends at 3, so only
		// firstSkins is sent.
		foreach(KeyValuePair<int, SkinMeta> k in GeneralStats.idSkins)
		{
			if (k.Key == 168 || k.Key == 169 || k.Key == 170 || k.Key == 171 || k.Key == 172 || k.Key == 73)
			{
				continue;
			}
			else
			{
				if (k.Value.state.content != 0)
				{
					count++;
				}
			}
		}
		// A listed id returns without any event, but only after the counting loop has already run.
		if (_skin == 168 || _skin == 169 || _skin == 170 || _skin == 171 || _skin == 172 || _skin == 73)
		{
			return;
		}
		else
		{
			if (count <= 10)
			{
				// The three has- flags read ids 73, 171 and 172 directly, so those keys must exist
				// in idSkins.
				GameEvent e = new GameEvent("firstSkins")
					.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
					.AddParam("userXP", GeneralStats.GetTotalXP())
					.AddParam("skin_count", count)
					.AddParam("skin_id", _skin)
					.AddParam("hasAlpacorn", GeneralStats.idSkins[73].state.content != 0)
					.AddParam("hasCloud", GeneralStats.idSkins[171].state.content != 0)
					.AddParam("hasRate", GeneralStats.idSkins[172].state.content != 0);
				DDNA.Instance.RecordEvent(e);
			}
			if (count == 1)
			{
				GameEvent e = new GameEvent("firstSkin")
					.AddParam("userLevel", GeneralStats.GetCurrentLevel().index + 1)
					.AddParam("userXP", GeneralStats.GetTotalXP())
					.AddParam("skin_id", _skin)
					.AddParam("hasAlpacorn", GeneralStats.idSkins[73].state.content != 0)
					.AddParam("hasCloud", GeneralStats.idSkins[171].state.content != 0)
					.AddParam("hasRate", GeneralStats.idSkins[172].state.content != 0);
				DDNA.Instance.RecordEvent(e);
			}
		}
	}
}
