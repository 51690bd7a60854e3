using UnityEngine;
using UnityEngine.UI;

// Blocks the input (and Android back) while the game waits for an answer.
public class Veil : MonoBehaviour {

    public static Veil instance;
    public Image veilImage;
    float timer;

    void Awake() {
        instance = this;
        veilImage.enabled = false;
    }

    public void ActiveVeilWithTimer(float _time) {
        veilImage.enabled = true;
        timer = _time;
    }

    public void DisableVeil() {
        veilImage.enabled = false;
        timer = 0;
    }

    void Update() {
        // A timer of zero or less never counts down, so the veil stays until DisableVeil is
        // called.
        if (timer > 0) {
            timer -= Time.deltaTime;
            if (timer <= 0) {
                DisableVeil();
            }
        }
    }
}
