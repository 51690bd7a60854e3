/*
 * Recycles sprite objects for coins drawn on the Popup layer at sorting order 1500. NewCoin reuses
 * the first inactive Coin or creates a new GameObject under this pool, then adds it to
 * activeCoins. DeactivateCoin and RestartPool park coins at (30, 30). CleanList drops inactive
 * coins from activeCoins, and GetActiveCoins hands out that live list, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinPool : MonoBehaviour {
    public static CoinPool instance = null;
    public Sprite[] coinTypeSprites;
    public float coinScale;
    public float randomOriginRadius;
    public AnimationCurve orthogonalDeviation;
    public AnimationCurve speedChange;
    public float speed;
    public float cadence;
    public int maxCoins;
    List<Coin> pool;
    List<Coin> activeCoins;
    List<Coin> toClear;

    void Awake() {
        instance = this;
        pool = new List<Coin>();
        activeCoins = new List<Coin>();
        toClear = new List<Coin>();
    }

    public void NewCoin(int type, float randomizer, Vector3 origin) {

        Coin coin = null;
        foreach (Coin o in pool) {
            if (!o.active) {
                coin = o;
                break;
            }
        }
        if (coin == null) {
            coin = new Coin();
            coin.instance = new GameObject();
            coin.instance.transform.SetParent(gameObject.transform);
            coin.spriteRenderer = coin.instance.AddComponent<SpriteRenderer>() as SpriteRenderer;
            coin.spriteRenderer.sortingLayerName = "Popup";
            coin.spriteRenderer.sortingOrder = 1500;
            coin.instance.transform.position = new Vector3(30f, 30f);
            coin.instance.transform.localScale = new Vector3(coinScale, coinScale, coinScale);
            pool.Add(coin);
        }
        coin.spriteRenderer.sprite = coinTypeSprites[type];
        coin.time = 0f;
        coin.active = true;
        coin.randomizer = randomizer;
        // Each axis is jittered within ±randomOriginRadius and z is raised by 1, e.g. radius 0.5
        // and origin (2, 3, 0) give x in 1.5–2.5, y in 2.5–3.5 and z 1.
        coin.origin = origin + new Vector3(Random.Range(-randomOriginRadius, randomOriginRadius), Random.Range(-randomOriginRadius, randomOriginRadius), 1f);
        activeCoins.Add(coin);
    }

    public void RestartPool() {
        activeCoins.Clear();
        foreach (Coin o in pool) {
            o.active = false;
            o.instance.transform.position = new Vector3(30f, 30f);
        }
    }

    public void DeactivateCoin(Coin coin) {
        coin.active = false;
        coin.instance.transform.position = new Vector3(30f, 30f);
    }

    /// <summary>
    /// Two passes because removing from activeCoins while enumerating it would throw.
    /// </summary>
    public void CleanList() {
        toClear.Clear();
        foreach (Coin coin in activeCoins) {
            if (!coin.active) {
                toClear.Add(coin);
            }
        }
        foreach (Coin coin in toClear) {
            activeCoins.Remove(coin);
        }
    }

    public List<Coin> GetActiveCoins() {
        return activeCoins;
    }
}


public class Coin {
    public int type;
    public SpriteRenderer spriteRenderer;
    public float time;
    public bool active;
    public float randomizer;
    public GameObject instance;
    public Vector3 origin;
}
