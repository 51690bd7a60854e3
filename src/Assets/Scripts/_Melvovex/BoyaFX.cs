using UnityEngine;

// The buoy: lands where the line is cast (anchorTr), floats bobbing at targetBuoyHeight over the water line,
// shakes while a fish fights (Bitten..HaltBitten) and leaves the screen when out of the water.
// Fishing moves its x while reeling and calls LateUpdate after.
public class BoyaFX : MonoBehaviour {
    public static BoyaFX instance;

    public ParticleSystem splashParticles;
    public ParticleSystem ripples;
    public Transform anchorTr;
    public SpriteRenderer innerBuoy;
    [HideInInspector]
    public float targetBuoyHeight = 0.2f;

    float buoyHeight;
    float waterY;
    bool inWater;
    bool bitten;

    void Awake() {
        instance = this;
    }

    public void SetInWater(bool _inWater) {
        if (_inWater && !inWater) {
            waterY = anchorTr.position.y;
            buoyHeight = targetBuoyHeight;
            transform.localPosition = new Vector3(anchorTr.position.x, waterY + buoyHeight, transform.localPosition.z);
        }
        inWater = _inWater;
    }

    public void Bitten() {
        bitten = true;
    }

    public void HaltBitten() {
        bitten = false;
    }

    void Update() {
        buoyHeight = Mathf.Lerp(buoyHeight, targetBuoyHeight, Time.deltaTime * 10);
    }

    public void LateUpdate() {
        if (!inWater) {
            transform.position = Vector3.one * 20;
            return;
        }
        float y = waterY + buoyHeight + Mathf.Sin(Time.time * 3) * 0.02f;
        if (bitten) {
            y += Mathf.Sin(Time.time * 40) * 0.03f;
        }
        transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
    }
}
