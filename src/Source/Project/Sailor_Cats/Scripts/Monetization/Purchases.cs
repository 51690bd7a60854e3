using UnityEngine;

// Billing: shell packs and no-ads.
public class Purchases : MonoBehaviour {

    public static Purchases instance;
    public static bool noads;

    void Awake() {
        instance = this;
    }

    public void Recheck() {
    }

    public void Buy(int _pack) {
    }

    public void BuyNoAds() {
    }
}
