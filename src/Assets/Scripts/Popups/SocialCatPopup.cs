/*
 * Shows one fixed skin, greyed, on a maniqui borrowed from SailorPool, with the skin's name and
 * unlock text, and offers to open a link, to stop showing the popup, or to close. Every way out
 * goes through Back. Back hands the maniqui and skin back to the pool and clears both fields, so
 * the popup has to be prepared again before each showing.
 */
using UnityEngine;
using UnityEngine.UI;

// Invites to install Happy Hop, which gives skin 73 and 5 shells.
public class SocialCatPopup : Popup {
    public static SocialCatPopup instance;

    public Canvas canvas;
    public Transform catContainer;
    public Text titleText;
    public Text bottomText;

    Cat cat;
    Skin skin;

    void Awake() {
        instance = this;
        canvas.worldCamera = Camera.main;
    }

    public override void Suscribe() {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    public override void Back() {
        MelvovexAudio.WEvent("button");
        UIController.instance.ClosedMenu();
        // ReturnSkin and ReturnCat both return early on null, so closing a popup that was never
        // prepared hands nothing back.
        SailorPool.ReturnSailor(cat, skin);
        cat = null;
        skin = null;
        gameObject.SetActive(false);
        active = false;
        base.Back();
    }

    public void PrepareForHappyHop() {
        MelvovexAudio.WEvent("popup");
        SkinMeta meta = GeneralStats.idSkins[73];
        titleText.text = meta.GetName();
        bottomText.text = Localization.GetText("achievement_cats_skins", meta.unlockTextId);
        cat = SailorPool.GetManiqui();
        skin = SailorPool.GetSkin(meta);
        cat.SetupSkin(skin);
        cat.transform.SetParent(catContainer);
        // One above the canvas, so the cat draws over the popup's own graphics.
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer(canvas.sortingLayerName);
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;
        // ReturnCat turns the grey tone off again, so the pooled maniqui comes back in normal
        // colours.
        cat.GreyScale(true);
    }

    public void Install() {
        SocialManager.UrlClick("hop");
        Back();
    }

    public void DontShowAgain() {
        // SetValue saves to disk at once by default and marks the value dirty for upload.
        GeneralStats.dontShowAgainHop.SetValue(true);
        Back();
    }

    public void Close() {
        Back();
    }

    public void CloseOutside() {
        // Taps outside close the popup only once the base class's closeCooldown has run out.
        if (closeCooldown <= 0) {
            Back();
        }
    }
}
