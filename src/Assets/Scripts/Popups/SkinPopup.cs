/*
 * Shows one skin on a maniqui taken from SailorPool, with confetti for new skins. PrepareFor must
 * run before display; Back and Collection both return the maniqui and skin to the pool and clear
 * them. Back also informs the tutorial and moves a gacha on, while Collection opens the closet at
 * that skin instead.
 */
using UnityEngine;
using UnityEngine.UI;

// Shows a skin worn by a maniqui: from bottles, bells, the closet, social unlocks. Sibling of CatPopup.
public class SkinPopup : Popup {
    public static SkinPopup instance = null;

    public Text bottomText;
    public Text titleText;
    public Transform catContainer;
    public Canvas canvas;
    public GameObject closetButton;
    public GameObject closetMenu;
    public ParticleSystem confeti;

    SkinMeta meta;
    bool newSkin;
    bool openingGachas;
    bool moreGachas;
    bool forceConfetti;
    int initialSorting;
    Cat cat;
    Skin skin;

    public override void OnPopupReuse() {
        ForceSortingOrder(initialSorting);
        // Leftover confetti is hidden before reuse, and the reset sorting order drops any order
        // forced earlier.
        if (confeti.gameObject.activeSelf) {
            confeti.gameObject.SetActive(false);
        }
        forceConfetti = false;
        base.OnPopupReuse();
    }

    public void ForceSortingOrder(int order) {
        canvas.sortingOrder = order;
    }

    public override void Suscribe() {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    public override void Back() {
        MelvovexAudio.WEvent("button");
        Tutorial.instance.SkinPopupClosed();
        UIController.instance.ClosedMenu();
        ClosetPager.isOnPopup = false;
        // The maniqui and skin go back to the pool and the references are cleared, so a later
        // close does not return them twice.
        SailorPool.ReturnSailor(cat, skin);
        cat = null;
        skin = null;
        if (ClosetPager.instance != null) {
            ClosetPager.instance.isShowingPopup = false;
        }
        active = false;
        gameObject.SetActive(false);
        base.Back();
        // The bell's skin has been seen: the gacha goes on with the next bell, or back to its start.
        if (openingGachas) {
            if (GeneralStats.bellsLeft > 0) {
                GachaController.instance.NextBell();
            } else {
                GachaController.instance.ClosedPopUp();
            }
        }
    }

    void Awake() {
        instance = this;
        canvas.worldCamera = Camera.main;
        initialSorting = canvas.sortingOrder;
    }

    // _openingGachas: the skin came out of a gacha bell. _moreGachas: the bells-left counter is on screen.
    public void PrepareFor(SkinMeta _meta, bool _newSkin, bool _closetButtonActive = false, bool _openingGachas = false, bool _moreGachas = false, bool avoidSfx = false, bool _forceConfetti = false) {
        meta = _meta;
        newSkin = _newSkin;
        openingGachas = _openingGachas;
        moreGachas = _moreGachas;
        // A new skin always gets confetti; otherwise the caller's flag decides.
        forceConfetti = newSkin ? true : _forceConfetti;
        // Once shown, the skin is no longer hidden.
        meta.isHidden = false;
        titleText.text = _meta.GetName();
        bottomText.text = Localization.GetText("skin_collections", (int)_meta.collection);

        cat = SailorPool.GetManiqui();
        skin = SailorPool.GetSkin(_meta);
        cat.SetupSkin(skin);
        cat.transform.SetParent(catContainer);
        // One order above the canvas and on its layer, so the maniqui draws over the popup.
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer(canvas.sortingLayerName);
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;

        Celebrate(confeti, newSkin || forceConfetti, avoidSfx);
        // The button's active state is changed only when it differs.
        if (closetButton.activeSelf != _closetButtonActive) {
            closetButton.SetActive(_closetButtonActive);
        }
    }

    public void Collection() {
        MelvovexAudio.WEvent("button");
        UIController.instance.ClosedMenu();
        UIController.instance.ChangeState(UIState.MenuFullScreen);
        Instantiate(closetMenu);
        // The closet gets the skin and the gacha and confetti flags, so it can carry on from this
        // popup.
        ClosetPager.instance.OnExitSkinPopupMeta(meta, openingGachas, newSkin, forceConfetti);
        ClosetPager.instance.SetInitialPageFor(meta);
        // The bells-left counter is hidden while the closet is open, only when it was shown and
        // bells remain.
        if (moreGachas && GeneralStats.bellsLeft > 0) {
            MoreGachasNumber.instance.gameObject.SetActive(false);
        }
        SailorPool.ReturnSailor(cat, skin);
        cat = null;
        skin = null;
        active = false;
        gameObject.SetActive(false);
        // Calls the base Back directly, skipping this class's Back and so its tutorial and gacha
        // steps.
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
