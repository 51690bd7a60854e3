/*
 * Shows one reusable reward popup that is refilled in place for each catch: coins, hard currency,
 * wood, a cat or a relic. Each filler method records the popup type, shows only the matching icon
 * by alpha, writes the texts and picks which of the share, nice and get-more buttons are active;
 * the three amount fillers also start a scoreboard animation from their icon. Wood keeps its
 * amount in the static qty, which PubliButton reads after a rewarded ad to grant double wood and
 * queue a new wood popup. Every close path ends in Back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FishingPopup : Popup
{
    public enum Type
    {
        Normal,
        Cat,
        Relic,
        Wood,
        Zone,
    }

    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened popup.
    /// </summary>
    public static FishingPopup instance;
    public SpriteRenderer relicSR;
    public Text bottomText;
    public Text topText;
    public Text titleText;
    public Text numberText;
    public Transform catContainer;
    public Image littleShadow;
    public Image bigShadow;
    /// <summary>
    /// Static so the ad callback in PubliButton can read it. It holds the last wood amount from
    /// Wood, and -1 means nothing is waiting to be doubled. PubliButton resets it to -1 after
    /// granting.
    /// </summary>
    public static int qty = -1;
    public GameObject shareButton;
    public GameObject niceButton;
    public GameObject getMoreButton;
    public Text getMoreButtonText;
    public Image money;
    public Image hardMoney;
    public Image wood;

    public Canvas canvas;
    public CoinsController coinsScoreboard;
    public GameObject mapMenu;
    Type type;
    bool questMenu;
    /// <summary>
    /// Sorting order captured in Awake, so OnPopupReuse can undo any ForceOrder call from an
    /// earlier use.
    /// </summary>
    int initialSorting;
    CatMeta catMeta;
    RelicMeta relicMeta;

    StaticAnalytics.VideoLocation videoLocation;

    public override void OnPopupReuse()
    {
        // Restores the original canvas order before base reuse, in case ForceOrder raised it while
        // the popup was last shown.
        ForceOrder(initialSorting);
        coinsScoreboard.Initialize();
        base.OnPopupReuse();
    }

    void Awake()
    {
        instance = this;
        canvas.worldCamera = Camera.main;
        initialSorting = canvas.sortingOrder;
    }

    public override void Suscribe()
    {
        // Registered before the base subscription so the Android back stack can route a back press
        // to Back.
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    public override void Back()
    {
        // Back plays the sound, tells UIController a menu closed, restarts the coin pool and
        // refreshes StoreBoard when one exists. It then deactivates the object before handing over
        // to base.Back.
        MelvovexAudio.WEvent("button", 0, 1, 1);
        UIController.instance.ClosedMenu();
        CoinPool.instance.RestartPool();
        if (StoreBoard.instance != null)
            StoreBoard.instance.CheckColor();
        gameObject.SetActive(false);
        active = false;
        base.Back();
    }

    public void Close()
    {
        Back();
    }

    public void CloseOutside()
    {
        // closeCooldown comes from the base Popup. An outside tap closes only once it has run down
        // to zero or below, while Close always closes.
        if (closeCooldown <= 0)
            Back();
    }

    public override void Update()
    {
        // Only the active get-more button pulses. PingPong(t*2, 1) rises and falls once per
        // second, and Lerp maps it to 0.9–1.1: at t=0.25 the scale is 1.0, and at t=0.5 it is 1.1.
        getMoreButton.transform.localScale = Vector3.one * (getMoreButton.activeSelf ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2.0f, 1)) : 1);
        base.Update();
    }

    public void ForceOrder(int order)
    {
        canvas.sortingOrder = order;
    }

    public void Relic(RelicMeta meta)
    {
        type = Type.Relic;
        relicMeta = meta;
        // Icons are hidden or shown only through alpha, with RGB kept white, so the three icon
        // objects stay active.
        money.color = new Color(1, 1, 1, 0);
        hardMoney.color = new Color(1, 1, 1, 0);
        wood.color = new Color(1, 1, 1, 0);
        bottomText.text = "replace me plz";
        topText.text = string.Empty;
        titleText.text = meta.name;
        numberText.text = string.Empty;
        // Only alpha changes here and the shadow's own RGB is kept. Amount rewards use the little
        // shadow, while relics and cats use the big one.
        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b, 0);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 1);
        if (!shareButton.activeSelf)
            shareButton.SetActive(true);
        if (niceButton.activeSelf)
            niceButton.SetActive(false);
        if (getMoreButton.activeSelf)
            getMoreButton.SetActive(false);
        relicSR.sprite = meta.sprite;
    }

    /// <summary>
    /// The parameter qty hides the static field, so Money and HardMoney leave the pending wood
    /// amount alone.
    /// </summary>
    public void Money(int qty, bool fished)
    {
        type = Type.Normal;
        money.color = new Color(1, 1, 1, 1);
        hardMoney.color = new Color(1, 1, 1, 0);
        wood.color = new Color(1, 1, 1, 0);
        relicSR.sprite = null;
        bottomText.text = Localization.GetText("fished_popup", 0);
        topText.text = fished ? Localization.GetText("fished_popup", 1) : Localization.GetText("fished_popup", 2);
        titleText.text = Localization.GetText("fished_popup", 3);
        numberText.text = qty.ToString();
        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b, 1);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 0);
        if (shareButton.activeSelf)
            shareButton.SetActive(false);
        if (!niceButton.activeSelf)
            niceButton.SetActive(true);
        if (getMoreButton.activeSelf)
            getMoreButton.SetActive(false);
        coinsScoreboard.StartAnim(1, money.gameObject.transform.position, qty);
    }

    public void HardMoney(int qty, bool fished)
    {
        type = Type.Normal;
        money.color = new Color(1, 1, 1, 0);
        hardMoney.color = new Color(1, 1, 1, 1);
        wood.color = new Color(1, 1, 1, 0);
        relicSR.sprite = null;
        bottomText.text = Localization.GetText("fished_popup", 9);
        titleText.text = Localization.GetText("fished_popup", 4);
        numberText.text = qty.ToString();
        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b, 1);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 0);
        topText.text = fished ? Localization.GetText("fished_popup", 1) : Localization.GetText("fished_popup", 2);
        if (shareButton.activeSelf)
            shareButton.SetActive(false);
        if (!niceButton.activeSelf)
            niceButton.SetActive(true);
        if (getMoreButton.activeSelf)
            getMoreButton.SetActive(false);
        coinsScoreboard.StartAnim(0, hardMoney.gameObject.transform.position, qty);
    }

    public void Wood(int _qty, int popedBy)
    {
        type = Type.Wood;
        // Stored for PubliButton, which doubles this value after a watched ad.
        qty = _qty;
        money.color = new Color(1, 1, 1, 0);
        hardMoney.color = new Color(1, 1, 1, 0);
        wood.color = new Color(1, 1, 1, 1);
        relicSR.sprite = null;
        bottomText.text = Localization.GetText("fished_popup", 5);
        titleText.text = Localization.GetText("fished_popup", 6);
        numberText.text = _qty.ToString();
        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b, 1);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 0);
        // popedBy picks the top text and the buttons. A value outside 0–6 matches no case, so the
        // top text and the button states from the previous use of the popup stay unchanged.
        switch (popedBy)
        {
            case 0:
            case 5:
                topText.text = Localization.GetText("fished_popup", 1);
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);
                if (niceButton.activeSelf)
                    niceButton.SetActive(false);
                // With an ad ready, the get-more button replaces the nice button. The video
                // location is set to WoodFish for 0 or WoodNPC for 5, but only when the button was
                // not already active.
                if (Publi.ready)
                {
                    if (!getMoreButton.activeSelf)
                    {
                        videoLocation = popedBy == 0 ? StaticAnalytics.VideoLocation.WoodFish : StaticAnalytics.VideoLocation.WoodNPC;
                        getMoreButton.SetActive(true);
                    }
                }
                else if (!Publi.ready)
                {
                    if (getMoreButton.activeSelf)
                        getMoreButton.SetActive(false);
                    if (!niceButton.activeSelf)
                        niceButton.SetActive(true);
                }
                // Tutorial phase 16 overrides the ad choice above: the nice button is always shown
                // and get-more is hidden.
                if (GeneralStats.tutorialPhase.content == 16)
                {
                    getMoreButton.SetActive(false);
                    niceButton.SetActive(true);
                }
                break;
            case 2:
                topText.text = Localization.GetText("fished_popup", 2);
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);
                if (Publi.ready)
                {
                    // Unlike cases 0 and 5, this sets the buttons without checking their current
                    // state and leaves videoLocation unchanged.
                    getMoreButton.SetActive(true);
                    niceButton.SetActive(false);
                }
                else
                {
                    if (getMoreButton.activeSelf)
                        getMoreButton.SetActive(false);
                    if (!niceButton.activeSelf)
                        niceButton.SetActive(true);
                }
                break;
            // These values never offer an ad. Only the nice button is shown, which is how the
            // doubled popup queued by PubliButton avoids offering another doubling.
            case 1:
            case 3:
            case 4:
            case 6:
                topText.text = Localization.GetText("fished_popup", 2);
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);
                if (!niceButton.activeSelf)
                    niceButton.SetActive(true);
                if (getMoreButton.activeSelf)
                    getMoreButton.SetActive(false);
                break;
        }
        // The label shows the doubled amount the ad would grant, for example _qty 15 gives "30",
        // which matches qty * 2 in PubliButton.
        getMoreButtonText.text = Localization.GetText("fished_popup", 7).Replace("{0}", "" + (_qty * 2));
        // The static qty is passed here, and it equals _qty after the assignment at the top of
        // this method.
        coinsScoreboard.StartAnim(2, wood.gameObject.transform.position, qty);
    }

    public void Cat(CatMeta _cat)
    {
        type = Type.Cat;
        catMeta = _cat;
        money.color = new Color(1, 1, 1, 0);
        hardMoney.color = new Color(1, 1, 1, 0);
        wood.color = new Color(1, 1, 1, 0);
        relicSR.sprite = null;
        bottomText.text = "he likes mindirinas :3";
        topText.text = string.Empty;
        titleText.text = _cat.name;
        numberText.text = string.Empty;
        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b, 0);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 1);
        if (!shareButton.activeSelf)
            shareButton.SetActive(true);
        if (niceButton.activeSelf)
            niceButton.SetActive(false);
        if (getMoreButton.activeSelf)
            getMoreButton.SetActive(false);
        // The cat comes from SailorPool. It is re-parented under catContainer with order 20 on the
        // "Popup" layer, and its scale and position are reset so it sits at the container origin.
        Cat cat = SailorPool.GetCat(_cat);
        cat.transform.SetParent(catContainer);
        cat.SetupOrder(20);
        cat.SetupLayer("Popup");
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;
    }

    public void NiceButton()
    {
        Close();
    }

    public void ShareButton()
    {
        switch (type)
        {
            case Type.Cat:
                break;
            case Type.Relic:
                break;
        }
    }

    public void PubliButton()
    {
        if (Publi.ready)
        {
            MelvovexAudio.WEvent("button");
            // The delegate runs when the rewarded ad reports completion, and the analytics call
            // receives the amount before doubling.
            Publi.ShowRewardedAd(delegate
            {
                StaticAnalytics.SeenVideo(videoLocation, qty);
                // The qty > 0 check means the reward is granted only while a wood amount is
                // pending. Setting qty to -1 afterwards stops the same amount from being doubled
                // again.
                if (qty > 0)
                {
                    int qtyToSend = qty * 2;
                    GeneralStats.AddWood(qtyToSend);
                    qty = -1;
                    // The new popup goes to the front of the UI queue, so it comes before anything
                    // already waiting. The popup is then closed right after.
                    UIController.instance.queue.Insert(0, delegate
                    {
                        MelvovexAudio.WEvent("popup");
                        // popedBy 1 falls in the no-ad group, so the popup shows the doubled total
                        // with only the nice button.
                        PopupPool.Instance.ReusePopup<FishingPopup>().Wood(qtyToSend, 1);
                    });
                }
                Close();
            });
        }
    }

    public void ForceQuestMenu()
    {
        questMenu = true;
    }
}
