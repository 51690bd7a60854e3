/*
 * Fills the relic panel with a relic's name, text and sprite. A found relic is shown lit, with
 * optional confetti and collection button; a locked one is shown black with a fixed text. Back
 * also clears the pager's showing flag. Collection instead passes the relic, its new flag and its
 * confetti choice to a fresh pager and calls only the base Back.
 */
using UnityEngine;
using UnityEngine.UI;

// Shows a relic: just fished, or tapped in the relics pager (found, or locked as a dark silhouette).
public class RelicPopup : Popup {
    public static RelicPopup instance = null;

    public Text bottomText;
    public Text titleText;
    public SpriteRenderer relicRend;
    public Canvas canvas;
    public GameObject collectionButton;
    public GameObject relicMenu;
    public ParticleSystem confeti;

    RelicMeta meta;
    bool newRelic;
    bool forceConfetti;

    public override void Suscribe() {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    public override void Back() {
        MelvovexAudio.WEvent("button");
        UIController.instance.ClosedMenu();
        // The popup also opens outside the pager, so the pager may be absent here.
        if (RelicsPager1.instance != null) {
            RelicsPager1.instance.isShowingPopup = false;
        }
        active = false;
        gameObject.SetActive(false);
        base.Back();
    }

    void Awake() {
        instance = this;
        canvas.worldCamera = Camera.main;
    }

    public void PrepareForRelic(RelicMeta _meta, bool _newRelic, bool _collectionButtonActive, bool avoidSfx, bool _forceConfetti) {
        meta = _meta;
        newRelic = _newRelic;
        // A new relic always celebrates; otherwise the caller decides. For example, new=false with
        // force=true still shows confetti, and Collection passes that flag on.
        forceConfetti = newRelic ? true : _forceConfetti;
        titleText.text = _meta.GetName();
        bottomText.text = _meta.GetDescription();
        relicRend.sprite = _meta.sprite;
        // Reset to white because the locked view tints this same renderer black.
        relicRend.color = Color.white;

        Celebrate(confeti, newRelic || forceConfetti, avoidSfx);
        if (collectionButton.activeSelf != _collectionButtonActive) {
            collectionButton.SetActive(_collectionButtonActive);
        }
    }

    public void PrepareForLockedRelic(RelicMeta _meta) {
        meta = _meta;
        newRelic = false;
        titleText.text = _meta.GetName();
        bottomText.text = Localization.GetText("achievement_cats_skins", 11);
        relicRend.sprite = _meta.sprite;
        relicRend.color = Color.black;
        if (confeti.gameObject.activeSelf) {
            confeti.gameObject.SetActive(false);
        }
        if (collectionButton.activeSelf) {
            collectionButton.SetActive(false);
        }
    }

    // Opens the relics pager; leaving it shows this relic again.
    public void Collection() {
        MelvovexAudio.WEvent("button");
        UIController.instance.ClosedMenu();
        UIController.instance.ChangeState(UIState.MenuFullScreen);
        Instantiate(relicMenu);
        // The instance is read right after Instantiate, which relies on the pager's Awake having
        // set it during instantiation.
        RelicsPager1.instance.OnExitPopupMeta(meta, newRelic, forceConfetti);
        active = false;
        gameObject.SetActive(false);
        // base.Back, not Back, so this class's click sound and pager flag reset are skipped.
        base.Back();
    }

    public void Close() {
        Back();
    }

    public void CloseOutside() {
        if (closeCooldown <= 0f) {
            Back();
        }
    }
}
