using UnityEngine;

public class RelicPopup : Popup {
    public static RelicPopup instance = null;

    void Awake() {
        instance = this;
    }
    public void PrepareForRelic(RelicMeta _meta, bool _newRelic, bool _closetButtonActive, bool avoidSfx = false, bool _forceConfetti = false) {
    }
    public void PrepareForLockedRelic(RelicMeta _meta) {
    }
}
