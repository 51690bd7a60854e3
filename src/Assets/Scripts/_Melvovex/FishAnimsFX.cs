using UnityEngine;

public class FishAnimsFX : MonoBehaviour {
    public static FishAnimsFX instance;

    public enum FishAnimations {
        Rest,
        Waiting,
        Bitten,
        Reel,
        Failed,
        RelicBitten,
        RelicReel
    }

    void Awake() {
        instance = this;
    }
    public void StartAnim(FishAnimations _anim) {
    }
}
