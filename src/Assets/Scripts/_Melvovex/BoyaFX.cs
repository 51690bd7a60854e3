using UnityEngine;

public class BoyaFX : MonoBehaviour {
    public static BoyaFX instance;

    public ParticleSystem splashParticles;
    public ParticleSystem ripples;
    public Transform anchorTr;
    public SpriteRenderer innerBuoy;
    [HideInInspector]
    public float targetBuoyHeight = 0.2f;

    void Awake() {
        instance = this;
    }
    public void SetInWater(bool _inWater) {
    }
    public void Bitten() {
    }
    public void HaltBitten() {
    }
    public void LateUpdate() {
    }
}
