/*
 * Keeps three on-screen resource counters (coins, hard coins, wood) in step with GeneralStats, and
 * plays a collect animation that flies pooled coin sprites to a counter icon. Outside an
 * animation, Update copies any changed GeneralStats value into its field and label each frame.
 * StartAnim first syncs through Initialize, then subtracts the incoming amount from the shown
 * total and pauses syncing. Update then spawns coins at the pool's cadence, moves them along
 * curves and adds each coin's share back as it lands, resuming syncing once all have landed.
 * CoinsButton opens the store and hands it refresh callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

/// <summary>
/// Event data pairing a quest type with a quantity.
/// </summary>
public class QuestEventArgs : EventArgs
{
    public QuestType QuestEventType { get; set; }
    public int TriggeredQuantity { get; set; }
}

public class CoinsController : MonoBehaviour {

	/// <summary>
	/// Shown integer totals. The float copies below build up fractional per-coin shares during an
	/// animation, and the integers are taken from them by truncation.
	/// </summary>
	int coins;
	int hardCoins;
	int wood;

	float coinsf;
	float hardCoinsf;
	float woodf;

	public Text coinsText;
	public Text hardCoinsText;
	public Text woodText;
	public GameObject storeMenu;
	public UnityEvent myEvent;
	public Transform[] coinsTransform;

	/// <summary>
	/// While true, Update runs the coin animation instead of copying values from GeneralStats.
	/// </summary>
	bool blockCoinsRefresh = false;

	public void StartAnim(int _coinType, Vector3 _origin, int _qty){
		Initialize ();
		coinType = _coinType;
		qty = _qty;
		origin = _origin;

		blockCoinsRefresh = true;
		coinValue = 1;
		// The pool caps how many sprites fly, so larger amounts are split and each coin carries a
		// fractional share. For example, qty 50 with maxCoins 20 gives coinValue 2.5 over 20
		// coins, which still add up to 50.
		if (qty > CoinPool.instance.maxCoins) {
			coinValue = (float)qty / CoinPool.instance.maxCoins;
			qty = CoinPool.instance.maxCoins;
		}
		// A negative timer makes the first coin spawn on the next Update.
		cadenceTimer = -1;
		coinsFinished = 0;
		coinsLeft = qty;

		// Removing the amount up front lets the label count back up to the real total as coins
		// land; in the example above, (int)(2.5 * 20) subtracts 50.
		if (blockCoinsRefresh) {
			switch (coinType) {
			case 0:
				hardCoins -= (int)(coinValue * qty);
				hardCoinsf = hardCoins;
				hardCoinsText.text = hardCoins.ToString ();
				break;
			case 1:
				coins -= (int)(coinValue * qty);
				coinsf = coins;
				coinsText.text = coins.ToString ();
				break;
			case 2:
				wood -= (int)(coinValue * qty);
				woodf = wood;
				woodText.text = wood.ToString ();
				break;
			}
		}
	}

	int coinType;
	int qty;
	int coinsLeft;
	int coinsFinished;
	Vector3 origin;
	float coinValue;

	float cadenceTimer;

	void Awake(){
		coinsText.text = coins.ToString ();
		hardCoinsText.text = hardCoins.ToString ();
		woodText.text = wood.ToString ();
	}

	/// <summary>
	/// Copies GeneralStats values into the fields and labels, rewriting a label only when its value
	/// changed; does nothing while GeneralStats.coins is null.
	/// </summary>
	public void Initialize(){
		if (GeneralStats.coins != null) {
			if (coins != GeneralStats.coins.content) {
				coins = GeneralStats.coins.content;
				coinsText.text = coins.ToString ();
			}
			if (hardCoins != GeneralStats.hardCoins.content) {
				hardCoins = GeneralStats.hardCoins.content;
				hardCoinsText.text = hardCoins.ToString ();
			}
			if (wood != GeneralStats.wood.content) {
				wood = GeneralStats.wood.content;
				woodText.text = wood.ToString ();
			}
		}
	}

	void Update () {
		// Syncing happens only when no animation is running and the UI is not in the Fade state.
		if (!blockCoinsRefresh && UIController.uiState != UIState.Fade) {
			if (coins != GeneralStats.coins.content) {
				coins = GeneralStats.coins.content;
				coinsText.text = coins.ToString ();
			}
			if (hardCoins != GeneralStats.hardCoins.content) {
				hardCoins = GeneralStats.hardCoins.content;
				hardCoinsText.text = hardCoins.ToString ();
			}
			if (wood != GeneralStats.wood.content) {
				wood = GeneralStats.wood.content;
				woodText.text = wood.ToString ();
			}
		}
		else {
			cadenceTimer -= Time.deltaTime;
			// Spawns at most one coin per frame, spaced by the pool's cadence, until qty coins
			// have been released.
			if (cadenceTimer < 0 && coinsLeft > 0) {
				CoinPool.instance.NewCoin (coinType, UnityEngine.Random.Range (1f, -1f), origin);
				cadenceTimer = CoinPool.instance.cadence;
				coinsLeft--;
			}

			if (coinsFinished < qty) {
				bool didRemove = false;
				foreach (Coin c in CoinPool.instance.GetActiveCoins()) {
					// The coin's time is remapped by speedChange to move it from its origin toward
					// the target icon, then offset sideways by orthogonalDeviation times its
					// randomizer, which bends the path.
					c.instance.transform.position = Vector3.Lerp(c.origin, coinsTransform[coinType].position, CoinPool.instance.speedChange.Evaluate(c.time));
					c.instance.transform.position += new Vector3(c.origin.y - coinsTransform[coinType].position.y, -(c.origin.x - coinsTransform[coinType].position.x), 1).normalized * CoinPool.instance.orthogonalDeviation.Evaluate(CoinPool.instance.speedChange.Evaluate(c.time)) * c.randomizer;
					// A coin lands once its time passes 1. It goes back to the pool, and its share
					// is added to the float total, which is truncated for the label.
					if (c.time > 1f) {
						CoinPool.instance.DeactivateCoin (c);
						coinsFinished++;
						didRemove = true;
						switch (coinType){
						case 0:
							hardCoinsf += coinValue;
							hardCoins = (int)hardCoinsf;
							hardCoinsText.text = hardCoins.ToString ();
							MelvovexAudio.WEvent("collect_material_shells");
							break;
						case 1:
							coinsf += coinValue;
							coins = (int)coinsf;
							coinsText.text = coins.ToString ();
							MelvovexAudio.WEvent("collect_material_coins");
							break;
						case 2:
							woodf += coinValue;
							wood = (int)woodf;
							woodText.text = wood.ToString ();
							MelvovexAudio.WEvent("collect_material");
							break;
						}
						// Pops the icon's parent to 1.2 scale; the loop at the end of Update eases
						// it back to 1.
						coinsTransform [coinType].parent.localScale = Vector3.one * 1.2f;
					}
					c.time += Time.deltaTime * CoinPool.instance.speed;
				}
				// CleanList runs after the loop rather than inside it, and only when a coin was
				// deactivated this frame.
				if (didRemove)
					CoinPool.instance.CleanList ();
			}
			else {
				// Every coin has landed, so syncing with GeneralStats resumes.
				blockCoinsRefresh = false;
			}
		}
		for (int i = 0; i < coinsTransform.Length; i++) {
			coinsTransform [i].parent.localScale = Vector3.Lerp (coinsTransform [i].parent.localScale, Vector3.one, Time.deltaTime * 10);
		}
	}

	public void CoinsButton(){
		// The store opens only from the Idle UI state and not in tutorial phases 17 or 6.
		if(UIController.uiState == UIState.Idle && GeneralStats.tutorialPhase.content != 17 && GeneralStats.tutorialPhase.content != 6){
			StoreBoard store = GameControl.instance.OpenStore();
			MelvovexAudio.WEvent ("button");
			if (GachaController.instance != null) {
				// Each available panel's refresh is wrapped in a UnityEvent and added to the
				// store's callbackList, with myEvent added last.
				UnityEvent gachaEvent = new UnityEvent ();
				gachaEvent.AddListener (GachaController.instance.SetUp);
				store.callbackList.Add (gachaEvent);
			}
			if (QuestsBoard.instance != null) {
				UnityEvent questsEvent = new UnityEvent ();
				questsEvent.AddListener (QuestsBoard.instance.UpdateCoinsColor);
				store.callbackList.Add (questsEvent);
			}
			if (UpgradePager.instance != null) {
				UnityEvent upgradeEvent = new UnityEvent ();
				upgradeEvent.AddListener (UpgradePager.instance.UpdateUpgradePanels);
				store.callbackList.Add (upgradeEvent);
			}
			store.callbackList.Add (myEvent);
		}
	}
}
