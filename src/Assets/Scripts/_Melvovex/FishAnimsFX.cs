/*
 * StartAnim picks a pose and restarts its clock. Each LateUpdate turns the time since then into
 * the rod's z angle. Rest, and any pose the switch does not list, keeps the rod at 0.
 */
using UnityEngine;

// Moves the lead cat's rod (Fishing.rod) for each moment of the fishing.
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

    FishAnimations anim;
    float time;

    void Awake() {
        instance = this;
    }

    public void StartAnim(FishAnimations _anim) {
        anim = _anim;
        time = 0;
    }

    /// <summary>
    /// Runs in LateUpdate, so this angle is written after every Update of the frame.
    /// </summary>
    void LateUpdate() {
        time += Time.deltaTime;
        float angle = 0;
        switch (anim) {
            case FishAnimations.Waiting:
                angle = Mathf.Sin(time * 2) * 3;
                break;
            case FishAnimations.Bitten:
                angle = -10 + Mathf.Sin(time * 30) * 5;
                break;
            case FishAnimations.Reel:
                angle = 10 + Mathf.Sin(time * 20) * 5;
                break;
            case FishAnimations.Failed:
                // Eases from 15 degrees to 0 over half a second, because Lerp clamps its t. A slow
                // wobble is added on top.
                angle = Mathf.Lerp(15, 0, time * 2) + Mathf.Sin(time * 2) * 3;
                break;
            case FishAnimations.RelicBitten:
                angle = -20 + Mathf.Sin(time * 30) * 3;
                break;
            case FishAnimations.RelicReel:
                // Swings from -20 to 30 degrees over Fishing.bittenTime and then stays at 30.
                angle = Mathf.Lerp(-20, 30, time / Fishing.bittenTime);
                break;
        }
        Fishing.instance.rod.localEulerAngles = new Vector3(0, 0, angle);
    }
}
