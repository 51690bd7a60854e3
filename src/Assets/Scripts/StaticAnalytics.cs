/*
 * Keeps play-session timing and coin, hard, wood and ad counters in persisted prefs, and forwards
 * game events to StaticAnalytics_DDNA. Initialize creates the prefs once, starts the DDNA layer,
 * then calls ReturnedApplication. LeftApplication and ReturnedApplication bracket time spent
 * outside the game, and a gap longer than five minutes closes the previous session and starts a
 * new one. Per-session counters are reset at each new session, lifetime totals keep growing, and
 * the two gacha flags make their events report only once. Most other methods pass their arguments
 * straight to the DDNA layer.
 */
using UnityEngine.Purchasing;
using UnityEngine;

public static class StaticAnalytics
{
	public enum ItemType
	{
		Skin,
		Cat,
		Relic,
	}

	public enum TransactionType
	{
		BuyGacha,
		BuyReset,
		BuyBoat,
		BuyBoatAccel,
		ExchangeHard,
		ExchangeWood,
		PurchaseHard,
		BuyBottle,
		BuySlot,
	}

	public enum VideoLocation
	{
		WoodNPC,
		WoodFish,
		ResetQuest
	}

	/// <summary>
	/// These prefs stay null until InitializeVars runs, so the counter methods below need
	/// Initialize or InitializeVars to have been called first.
	/// </summary>
	public static PrefInt session_coins;
	public static PrefInt session_hard;
	public static PrefInt session_wood;
	public static PrefInt session_ads;
	public static PrefInt totalSessions;
	public static PrefInt totalAds;
	public static PrefInt totalCoins;
	public static PrefInt totalWood;
	public static PrefInt totalHard;
	public static PrefLong timePlayed;

    private static PrefBool seenGachas;
	private static PrefBool enteredGachas;

	/// <summary>
	/// lengthSession sums the foreground seconds of the current session, and timerSession stores
	/// the moment of the last leave or return.
	/// </summary>
	private static PrefLong lengthSession;
	private static PrefLong timerSession;
    private static bool initialized = false;

    public static void InitializeVars()
	{
		// All prefs are created in one block, so checking one of them is enough to keep a second
		// call from rebuilding them.
		if (lengthSession == null)
		{
			lengthSession = new PrefLong("analytics_lengthSession", Pref.MergeType.Local, 0);

			timerSession = new PrefLong("analytics_timerSession", Pref.MergeType.Local, 0);

			session_coins = new PrefInt("analytics_session_coins", Pref.MergeType.Local, 0);
			session_wood = new PrefInt("analytics_session_wood", Pref.MergeType.Local, 0);
			session_hard = new PrefInt("analytics_session_hard", Pref.MergeType.Local, 0);
			session_ads = new PrefInt("analytics_session_ads", Pref.MergeType.Local, 0);

			// Only the lifetime totals and the gacha flags go to SaveCentral; the session timers
			// and session counters are not added there.
			totalSessions = new PrefInt("analytics_totalSessions", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalSessions);

			timePlayed = new PrefLong("analytics_timePlayed", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(timePlayed);

			totalCoins = new PrefInt("analytics_totalCoins", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalCoins);
			totalWood = new PrefInt("analytics_totalWood", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalWood);
			totalHard = new PrefInt("analytics_totalHard", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalHard);

			totalAds = new PrefInt("analytics_totalAds", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalAds);

			seenGachas = new PrefBool("analytics_seenGachas", Pref.MergeType.Greater, false);
			SaveCentral.AddPref(seenGachas);
			enteredGachas = new PrefBool("analytics_enteredGachas", Pref.MergeType.Greater, false);
			SaveCentral.AddPref(enteredGachas);
		}
	}
	
	public static void Initialize()
	{
        if (!initialized)
        {
            InitializeVars();

            StaticAnalytics_DDNA.Initialize();

            // initialized must be set before ReturnedApplication, because that method does nothing
            // while the flag is false.
            initialized = true;
            ReturnedApplication();
        }
    }

    public static void LeftApplication()
    {
        if (initialized)
        {
            long time = GeneralStats.NowSeconds();

            // Adds the time since the last return; for example, returning at 1000 and leaving at
            // 1300 adds 300 seconds, and timerSession becomes 1300.
            lengthSession.SetValue(lengthSession.content + (time - timerSession.content));

            timerSession.SetValue(time);
        }
    }

    public static void ReturnedApplication()
    {
        if (initialized)
        {

            long time = GeneralStats.NowSeconds();

            // The gap is measured from the last leave. For example, leaving at 1300 and returning
            // at 1700 gives 400 seconds, which is over 300, so a new session starts. Returning at
            // 1500 gives 200, so the session continues and lengthSession is kept. On a first run
            // timerSession is 0, so the gap is always large.
            if ((time - timerSession.content) > 60 * 5)
            {
                // With no earlier session there is nothing to add to timePlayed or report.
                if (totalSessions.content > 0)
                {
                    timePlayed.SetValue(timePlayed.content + lengthSession.content);

                    StaticAnalytics_DDNA.NewSession(lengthSession.content);
                }

                totalSessions.SetValue(totalSessions.content + 1);

                lengthSession.SetValue(0);

                session_coins.SetValue(0);
                session_hard.SetValue(0);
                session_wood.SetValue(0);
                session_ads.SetValue(0);
            }

            // Restarts the stamp at the moment of return, so the next LeftApplication counts only
            // foreground time.
            timerSession.SetValue(GeneralStats.NowSeconds());
        }
    }


    public static void SeenGachas()
	{
		if (!seenGachas.content)
		{
			seenGachas.SetValue(true);
            
			StaticAnalytics_DDNA.SeenGacha();
		}
	}

	public static void EnteredGachas()
	{
		if (!enteredGachas.content)
		{
			enteredGachas.SetValue(true);

			long length = GeneralStats.NowSeconds();

			// Includes the unfinished current stretch; for example, timePlayed 5000, lengthSession
			// 200, timerSession 1000 and now 1100 give 5300.
			length = lengthSession.content + (length - timerSession.content);
			
			length = timePlayed.content + length;

			StaticAnalytics_DDNA.EnterGacha(length, totalSessions.content);
		}
	}

	/// <summary>
	/// The session and lifetime counters change by the same delta.
	/// </summary>
	public static void AddCoins(int _delta)
	{
		session_coins.SetValue(session_coins.content + _delta);
		totalCoins.SetValue(totalCoins.content + _delta);
	}

	public static void AddHard(int _delta)
	{
		session_hard.SetValue(session_hard.content + _delta);
		totalHard.SetValue(totalHard.content + _delta);
	}

	public static void AddWood(int _delta)
	{
		session_wood.SetValue(session_wood.content + _delta);
		totalWood.SetValue(totalWood.content + _delta);
	}
	
	public static void SeenVideo(VideoLocation _location, int _wood = 0)
	{
		// Each video adds one to both ad counters before the event is reported.
		session_ads.SetValue(session_ads.content + 1);
		totalAds.SetValue(totalAds.content + 1);
		
		StaticAnalytics_DDNA.AdSeen(_location, _wood);
	}

	public static void SeenInterstitial(string _location)
	{
		StaticAnalytics_DDNA.InterstitialSeen(_location);
	}
	
	public static void GetNewSkin(int _id)
	{
		StaticAnalytics_DDNA.GetNewSkin(_id);
	}
	
	public static void Share(ItemType _type, int _id, bool _rewarded)
	{
		StaticAnalytics_DDNA.Share(_type, _id, _rewarded);
	}
	
	public static void BoughtGacha(MetaCategory.Collection _category, int _quantity, int _priceCoins, int _priceHard)
	{
		StaticAnalytics_DDNA.BoughtGacha(_category, _quantity, _priceCoins, _priceHard);
	}
	
	public static void BoatUpgrade(RelicMeta.Zone _zone, int _level, bool _accelerated, int _price = 0)
	{
		StaticAnalytics_DDNA.BoatUpgrade(_zone, _level, _accelerated, _price);
	}
	
	public static void ResetQuests(int _hardPrice)
	{
		StaticAnalytics_DDNA.ResetQuests(_hardPrice);
	}

	public static void EnterGacha(int _hardPrice)
	{
		// Goes through the flag check, so only the first entry is reported.
		EnteredGachas();
	}
	
	public static void BoughtBottle(RelicMeta.Zone _zone, int _secondsLeft, int _price)
	{
		StaticAnalytics_DDNA.BoughtBottle(_zone, _secondsLeft, _price);
	}

	public static void LevelUp(int _coins)
	{
		StaticAnalytics_DDNA.LevelUp(_coins);
	}

	public static void ChangeWood(int _wood, int _coins)
	{
		StaticAnalytics_DDNA.ChangeWood(_wood, _coins);
	}
	
	public static void ChangeHard(int _hard, int _coins)
	{
		StaticAnalytics_DDNA.ChangeHard(_hard, _coins);
	}

	public static void PurchaseHard(int _hard, PurchaseEventArgs e)
	{
		string realPrice = e.purchasedProduct.metadata.localizedPriceString;
		string price = string.Empty;

		// Keeps only the ASCII digits, so "$4.99" becomes "499" and is reported as 499; the
		// currency symbol and the separator are dropped.
		for (int i = 0; i < realPrice.Length; i++)
		{
			if (realPrice[i] >= '0' && realPrice[i] <= '9')
			{
				price += realPrice[i];
			}
		}

		int number = 0;

		// If no digits are found, or the digits are too long for an int, TryParse fails and number
		// stays 0.
		int.TryParse(price, out number);

		StaticAnalytics_DDNA.PurchaseHard(_hard, e.purchasedProduct.metadata.isoCurrencyCode, number);
	}

	public static string TransactionToString(TransactionType _type)
	{
		// Both exchange types map to the same string, and any value not listed falls through to
		// "unknown".
		switch (_type)
		{
			case TransactionType.BuyGacha:
				return "buy_gacha";
			case TransactionType.BuyReset:
				return "buy_reset";
			case TransactionType.BuyBoat:
				return "buy_boat";
			case TransactionType.BuyBoatAccel:
				return "buy_boat_accel";
			case TransactionType.ExchangeHard:
				return "exchange_coins";
			case TransactionType.ExchangeWood:
				return "exchange_coins";
			case TransactionType.PurchaseHard:
				return "pruchase";
			case TransactionType.BuyBottle:
				return "buy_bottle";
			case TransactionType.BuySlot:
				return "buy_slot";
		}

		return "unknown";
	}

	public static void Transaction()
	{
	}
}
