/*
 * A popup asking for a rating, with choices to rate now, later or never, which all close it
 * through Back.
 */
using UnityEngine;

// Asks to rate the game, which gives skin 172; at most once a day until rated or refused.
public class RatePopup : Popup {
    public static RatePopup instance;

    public Canvas canvas;
    int initialSorting;

    void Awake() {
        instance = this;
        canvas.worldCamera = Camera.main;
        initialSorting = canvas.sortingOrder;
    }

    public override void OnPopupReuse() {
        ForceSortingOrder(initialSorting);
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
        UIController.instance.ClosedMenu();
        ClosetPager.isOnPopup = false;
        if (ClosetPager.instance != null) {
            ClosetPager.instance.isShowingPopup = false;
        }
        gameObject.SetActive(false);
        active = false;
        base.Back();
    }

    public void Prepare() {
        // Records the time shown, in seconds.
        GeneralStats.lastRateShowed.SetValue(GeneralStats.NowSeconds());
    }

    public void Rate() {
        // Going through SocialManager lets a return to the game count as the rating.
        SocialManager.UrlClick("rate");
        Back();
    }

    public void Later() {
        Back();
    }

    public void Never() {
        GeneralStats.dontShowAgainRate.SetValue(true);
        Back();
    }

    public void CloseOutside() {
        // A click outside closes the popup only once closeCooldown has run out.
        if (closeCooldown <= 0) {
            Back();
        }
    }
}
