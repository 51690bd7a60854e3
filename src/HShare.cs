using UnityEngine;
using System;
using System.Collections;

// Shares a picture of the screen through the device's share sheet (not on this machine: sharing completes at once).
public class HShare : MonoBehaviour {

    public static HShare instance;

    void Awake() {
        instance = this;
    }

    public void PrepareCatPopup(Action _onShared, string _title) {
        StartCoroutine(Share(_onShared));
    }

    /// <summary>
    /// The callback runs after the current frame is rendered, never within PrepareCatPopup.
    /// </summary>
    IEnumerator Share(Action _onShared) {
        yield return new WaitForEndOfFrame();
        _onShared();
    }
}
