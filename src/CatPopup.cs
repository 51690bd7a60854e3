/*
 * Shows one cat or skin in a popup. A newly obtained or owned cat gets confetti, sounds and a
 * share button, while a locked cat or skin gets its unlock condition in the bottom text. Each use
 * starts with PrepareForCat, PrepareForLockedCat or PrepareForLockedSkin, which borrow a Cat (and
 * for skins a Skin) from SailorPool and parent it under catContainer. Back or Collection return
 * them and clear the references. OnPopupReuse restores what the Prepare methods hid or resized.
 * Share hides the visible share elements and hands off to HShare, whose callback ShareCallback
 * pays the pending coin and restores those elements.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CatPopup : Popup {
    /// <summary>
    /// Assigned in Awake, so it points at the last CatPopup to wake.
    /// </summary>
    public static CatPopup instance = null;

    public Text bottomText;
    public Text titleText;
    public Transform catContainer;
    public Canvas canvas;
    public CoinsController coinsScore;
    public GameObject shell;
    public Transform shareButtonTranform;
    public GameObject closetButton;
    public GameObject shareButton;
    public Button hopCheckButton;
    public Text hopCheckButtonText;
    public Button socialButton;
    public Text socialButtonText;
    public Image socialButtonIconImage;
    public Image socialButtonBaseImage;
    public Sprite[] socialButtonIconSprites;
    public Color[] socialButtonBackgorundColors;
    public CatMeta lockedCat;
    public GameObject closetMenu;
    public GameObject[] shareElements;
    /// <summary>
    /// Exactly those shareElements that Share turned off, so ShareCallback re-enables only them and
    /// not elements that were already hidden; created on the first Share.
    /// </summary>
    List<GameObject> shareElementsDisabled;
    
    CatMeta meta;
    /// <summary>
    /// True while the shown cat is new and not yet shared; drives the share button pulse in Update
    /// and the coin flag set in Share.
    /// </summary>
    bool newCat;
    bool closetButtonActive;
    /// <summary>
    /// Canvas sorting order captured in Awake and restored by OnPopupReuse, undoing any
    /// ForceSortingOrder call.
    /// </summary>
    int initialSorting;
    /// <summary>
    /// Borrowed from SailorPool by a Prepare method and returned in Back or Collection; null
    /// between uses.
    /// </summary>
    Cat cat;
    Skin skin;
    /// <summary>
    /// True for every new cat, and for an old cat only when the caller forces it; passed on to
    /// ClosetPager in Collection.
    /// </summary>
    bool forceConfetti;

    /// <summary>
    /// Raised when the Cloud check button is pressed; nothing in this class lowers it.
    /// </summary>
    public static bool checkingCloud;
    public ParticleSystem confeti;

    /// <summary>
    /// Undoes the Prepare methods' changes before the popup is shown again: sorting order, coin
    /// counter, shell, confetti, forceConfetti, share button, and the default bottom text box
    /// (134.64 high), which is the same layout PrepareForLockedSkin uses with blockSizeResize.
    /// </summary>
    public override void OnPopupReuse() {
        ForceSortingOrder(initialSorting);
        coinsScore.Initialize();
        if (!shell.activeSelf) {
            shell.SetActive(true);
        }
        if (!coinsScore.gameObject.activeSelf) {
            coinsScore.gameObject.SetActive(true);
        }

        if (confeti.gameObject.activeSelf) {
            confeti.gameObject.SetActive(false);
        }

        forceConfetti = false;

        bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -267.7f);
        bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 134.64f);

        shareButton.SetActive(true);

        base.OnPopupReuse();
    }

    public void ForceSortingOrder(int order) {
        canvas.sortingOrder = order;
    }

    public override void Suscribe() {
        // Registers this popup in BackStackAndroid.stack before the base subscription runs.
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    /// <summary>
    /// Plays the button sound, notifies Tutorial and UIController, resets the coin pool, then
    /// returns cat and skin to SailorPool and nulls them so no stale reference to pooled objects
    /// remains before the popup is hidden.
    /// </summary>
    public override void Back() {
        MelvovexAudio.WEvent("button");
        Tutorial.instance.CatPopupClosed();
        UIController.instance.ClosedMenu();
        CoinPool.instance.RestartPool();
        ClosetPager.isOnPopup = false;
        SailorPool.ReturnSailor(cat, skin);
        cat = null;
        skin = null;
        if (ClosetPager.instance != null) {
            ClosetPager.instance.isShowingPopup = false;
        }
        active = false;
        gameObject.SetActive(false);
        base.Back();
    }

    void Awake() {
        instance = this;
        // The canvas renders through the main camera, and its starting sorting order is kept for
        // OnPopupReuse.
        canvas.worldCamera = Camera.main;
        initialSorting = canvas.sortingOrder;
    }

    public override void Update() {
        // A new cat makes the share button pulse between 0.9 and 1.1: PingPong of time×2 runs
        // 0→1→0 each second, e.g. 0.25 s gives 0.5 and scale 1.0; otherwise the scale stays 1.
        shareButtonTranform.localScale = (Vector3.one * (newCat ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1f));
        base.Update();
    }

    /// <summary>
    /// Shows a locked skin on a mannequin cat with the unlock rule in the bottom text, chosen by
    /// collection and achievement type. With blockSizeResize the text box keeps the default 134.64
    /// height; otherwise it is lower and 192.14 high. Both action buttons are hidden first, so only
    /// the branch for this skin's type can show one.
    /// </summary>
    public void PrepareForLockedSkin(SkinMeta _meta, bool blockSizeResize = false) {
        if (blockSizeResize) {
            bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -267.7f);
            bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 134.64f);
        } else {
            bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -277.44f);
            bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 192.14f);
        }
        if (hopCheckButton.gameObject.transform.parent.gameObject.activeSelf) {
            hopCheckButton.gameObject.transform.parent.gameObject.SetActive(false);
        }
        if (socialButton.gameObject.transform.parent.gameObject.activeSelf) {
            socialButton.gameObject.transform.parent.gameObject.SetActive(false);
        }

        // Mannequin and skin both come from SailorPool and go back together in Back or Collection.
        cat = SailorPool.GetManiqui();
        skin = SailorPool.GetSkin(_meta);
        cat.SetupSkin(skin);
        cat.transform.SetParent(catContainer);
        // One sorting order above the canvas so the cat draws over the popup.
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer(canvas.sortingLayerName);
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;
        // Only Special collection skins get per-achievement text; any other collection gets a
        // generic text naming its collection, and the cat is locked.
        if (_meta.collection == MetaCategory.Collection.Special) {
            if (_meta.achievementType == SkinMeta.Achievement.FindRelics) {
                bottomText.text = Localization.GetText("achievement_cats_skins", 1).Replace("{0}", Localization.GetText("zones", _meta.unlockTextId));
                cat.SetLocked();
            } else if (_meta.achievementType == SkinMeta.Achievement.UpgradeBoat) {
                bottomText.text = Localization.GetText("achievement_cats_skins", 2).Replace("{0}", Localization.GetText("boat_names", _meta.unlockTextId));
                cat.SetLocked();
            } else if (_meta.achievementType == SkinMeta.Achievement.Other) {
                bottomText.text = Localization.GetText("achievement_cats_skins", _meta.unlockTextId);
                cat.SetLocked();
            } else if (_meta.achievementType == SkinMeta.Achievement.InstallHappyHop) {
                bottomText.text = Localization.GetText("achievement_cats_skins", _meta.unlockTextId);
                // Listeners are removed before adding, so reusing the popup does not stack several
                // CheckUnlocks calls on one click.
                hopCheckButton.onClick.RemoveAllListeners();
                hopCheckButton.onClick.AddListener(() => {
                    GameControl.instance.CheckUnlocks();
                });
                hopCheckButton.gameObject.transform.parent.gameObject.SetActive(true);
                cat.GreyScale(true);        
            } else if (_meta.achievementType == SkinMeta.Achievement.Seasonal) {
                // During the skin's month the cat is only greyed; in other months it is locked.
                // DateTime.Month is 1–12, so the months text is read at month−1, e.g. month 1
                // reads entry 0.
                if (System.DateTime.Now.Month == _meta.month) {
                    cat.GreyScale(true);
                } else {
                    cat.SetLocked();
                }
                bottomText.text = Localization.GetText("achievement_cats_skins", 15).Replace("{0}", Localization.GetText("months", _meta.month - 1));
            } else if (_meta.achievementType == SkinMeta.Achievement.VisitRRSS) {
                bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -267.7f);
                bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 150f);
                bottomText.text = Localization.GetText("achievement_cats_skins", _meta.unlockTextId);
                // The social button appears only when some network is reachable, but its look and
                // listener are set either way.
                if(Application.internetReachability != NetworkReachability.NotReachable) {
                    socialButton.gameObject.transform.parent.gameObject.SetActive(true);
                }
                cat.GreyScale(true);
                SetupSocialButton(_meta.id, _meta);
            } else if (_meta.achievementType == SkinMeta.Achievement.Cloud) {
                bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -267.7f);
                bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 150f);
                bottomText.text = Localization.GetText("achievement_cats_skins", _meta.unlockTextId);

                // As with the social button, the check button shows only with a reachable network;
                // the cat stays greyed instead of locked.
                if(Application.internetReachability != NetworkReachability.NotReachable) {
                    hopCheckButton.gameObject.transform.parent.gameObject.SetActive(true);
                }
                cat.GreyScale(true);
                hopCheckButton.onClick.RemoveAllListeners();
                hopCheckButton.onClick.AddListener(() => {
                    // Raises checkingCloud and shows a veil with a 10 second timer before
                    // rechecking unlocks; if idSkins[171] is still locked afterwards and GCenter
                    // is not ready or not logged in, GCenter is initialized again.
                    checkingCloud = true;
                    Veil.instance.ActiveVeilWithTimer(10f);
                    GameControl.instance.CheckUnlocks();
                    if (GeneralStats.idSkins[171].state.content == Content.Locked) {
                        //Si no lo tenemos, debemos reconectar
                        if (!GCenter.ready || !GCenter.logged) {
                            GCenter.Initialize();
                        }
                    }
                });
            }
        } else {
            bottomText.text = Localization.GetText("achievement_cats_skins", 13).Replace("{0}", Localization.GetText("skin_collections", (int)_meta.collection));
            cat.SetLocked();
        }
        // Locked skins never offer closet, share or the coin counter.
        titleText.text = _meta.GetName();
        if (closetButton.activeSelf) {
            closetButton.SetActive(false);
        }
        if (shareButton.activeSelf) {
            shareButton.SetActive(false);
        }
        coinsScore.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows a locked cat with the lower, 192.14 high text box and the "Popup" sorting layer.
    /// Non-special cats get a generic text. For special cats only UnlockZone and Other set a text
    /// and lock the cat. Closet, share, check, social buttons and the coin counter are all hidden.
    /// </summary>
    public void PrepareForLockedCat(CatMeta _meta) {
        this.meta = _meta;
        socialButton.gameObject.transform.parent.gameObject.SetActive(false);
        bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -277.44f);
        bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 192.14f);
        titleText.text = _meta.GetName();
        cat = SailorPool.GetCat(_meta);
        cat.transform.SetParent(catContainer);
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer("Popup");
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;
        if (_meta.special) {
            if (_meta.achievementType == CatMeta.Achievement.UnlockZone) {
                bottomText.text = Localization.GetText("achievement_cats_skins", 0).Replace("{0}", Localization.GetText("zones", meta.unlockTextId));
                cat.SetLocked();
            } else if (_meta.achievementType == CatMeta.Achievement.Other) {
                bottomText.text = Localization.GetText("achievement_cats_skins", meta.unlockTextId);
                cat.SetLocked();
            }
        } else {
            bottomText.text = Localization.GetText("achievement_cats_skins", 12);
            cat.SetLocked();
        }
        if (closetButton.activeSelf) {
            closetButton.SetActive(false);
        }
        if (shareButton.activeSelf) {
            shareButton.SetActive(false);
        }
        if (hopCheckButton.gameObject.transform.parent.gameObject.activeSelf) {
            hopCheckButton.gameObject.transform.parent.gameObject.SetActive(false);
        }

        if (socialButton.gameObject.transform.parent.gameObject.activeSelf) {
            socialButton.gameObject.transform.parent.gameObject.SetActive(false);
        }

        coinsScore.gameObject.SetActive(false);
    }
     
    /// <summary>
    /// Sets icon, background colour, label and link from the skin's unlockTextId. Ids 8, 9, 10 and
    /// 19 are handled; any other id only logs a warning, leaving the button with no listener and
    /// its previous look.
    /// </summary>
    private void SetupSocialButton(int id, SkinMeta skinMeta) {
        socialButton.onClick.RemoveAllListeners();

        switch (skinMeta.unlockTextId) {
            case 8: //ID de instagram
                socialButtonIconImage.sprite = socialButtonIconSprites[0];
                socialButtonBaseImage.color = socialButtonBackgorundColors[0];
                socialButtonText.text = Localization.GetText("achievement_cats_skins", 17);

                socialButton.onClick.AddListener(() => {
                    MelvovexAudio.WEvent("button");
                    SocialManager.UrlClick("instagram");
                });
                break;
            case 9: //ID de facebook
                socialButtonIconImage.sprite = socialButtonIconSprites[1];
                socialButtonBaseImage.color = socialButtonBackgorundColors[1];
                socialButtonText.text = Localization.GetText("achievement_cats_skins", 16);

                socialButton.onClick.AddListener(() => {
                    MelvovexAudio.WEvent("button");
                    SocialManager.UrlClick("facebook");
                });
                break;
            case 10: //ID de twitter
                socialButtonIconImage.sprite = socialButtonIconSprites[2];
                socialButtonBaseImage.color = socialButtonBackgorundColors[2];
                socialButtonText.text = Localization.GetText("achievement_cats_skins", 17);

                socialButton.onClick.AddListener(() => {
                    MelvovexAudio.WEvent("button");
                    SocialManager.UrlClick("twitter");
                });
                break;
            case 19: //ID de Youtube
                socialButtonIconImage.sprite = socialButtonIconSprites[4];
                socialButtonBaseImage.color = socialButtonBackgorundColors[4];
                socialButtonText.text = Localization.GetText("achievement_cats_skins", 18);

                socialButton.onClick.AddListener(() => {
                    MelvovexAudio.WEvent("button");
                    SocialManager.UrlClick("youtube");
                });
                break;
            default:
                Debug.LogWarning("Couldn't find social URL reference.");
                break;
        }
    }
    /// <summary>
    /// Shows an obtained cat. A new cat always gets confetti and the opening sounds; an old cat
    /// gets confetti only with _forceConfetti and otherwise the repeat sound. avoidSfx mutes
    /// either. For a cat that is not new, the shell and coin counter are hidden.
    /// </summary>
    public void PrepareForCat(CatMeta _meta, bool _newCat, bool _closetButtonActive, bool avoidSfx = false, bool _forceConfetti = false) {

        this.meta = _meta;
        this.newCat = _newCat;
        this.closetButtonActive = _closetButtonActive;
        forceConfetti = newCat ? true : _forceConfetti;
        bottomText.text = (_meta.GetDescription());
        titleText.text = (_meta.GetName());
        cat = SailorPool.GetCat(_meta);
        cat.transform.SetParent(catContainer);
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer(canvas.sortingLayerName);
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;
        cat.StartExpression(Cat.CatExpressions.Normal, -1f);
        // Clears any freeze left from an earlier share so the cat animates.
        cat.freezeAnims = false;

        if (!newCat) {
            shell.SetActive(false);
            coinsScore.gameObject.SetActive(false);
        }
        if (newCat || forceConfetti) {
            confeti.gameObject.SetActive(true);
            if (!avoidSfx) {
                MelvovexAudio.WEvent("open_gacha");
                MelvovexAudio.WEvent("open_gacha_wee");
                MelvovexAudio.WEvent("open_gacha_new");
            }
        } else {
            if (!avoidSfx) {
                MelvovexAudio.WEvent("open_gacha_repeat");
            }
            if (confeti.gameObject.activeSelf) {
                confeti.gameObject.SetActive(false);
            }
        }
        // The closet button is toggled only when its state differs from the requested one.
        if (closetButton.activeSelf != closetButtonActive) {
            closetButton.SetActive(closetButtonActive);
        }
        if (socialButton.gameObject.transform.parent.gameObject.activeSelf) {
            socialButton.gameObject.transform.parent.gameObject.SetActive(false);
        }

        if (hopCheckButton.gameObject.transform.parent.gameObject.activeSelf) {
            hopCheckButton.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The first share of a new cat sets sharedCoin so ShareCallback pays out; clearing newCat also
    /// stops the pulse in Update.
    /// </summary>
    public void Share() {
        MelvovexAudio.WEvent("button");
        if (newCat) {
            GeneralStats.sharedCoin.SetValue(true, false);
            newCat = false;
        }
        if (shareElementsDisabled == null) {
            shareElementsDisabled = new List<GameObject>();
        } else {
            shareElementsDisabled.Clear();
        }

        for (int i = 0; i < shareElements.Length; i++) {
            GameObject go = shareElements[i];
            if (go.activeSelf) {
                go.SetActive(false);
                shareElementsDisabled.Add(go);
            }
        }

        // Resets scale and expression and runs one Cat.Update so that state is applied before
        // HShare.PrepareCatPopup is called.
        cat.transform.localScale = Vector3.one;
        cat.CleanExpression();
        cat.Update();
        StaticAnalytics.Share(StaticAnalytics.ItemType.Cat, meta.id, GeneralStats.sharedCoin.content);
        HShare.instance.PrepareCatPopup(ShareCallback, meta.GetName());
    }

    /// <summary>
    /// Completion callback given to HShare. If sharedCoin is set, it adds 1 hard currency, animates
    /// a coin from the shell, hides the shell and clears the flag, so a second share pays nothing.
    /// It then unfreezes the cat and re-enables only what Share hid.
    /// </summary>
    public void ShareCallback() {
        if (GeneralStats.sharedCoin.content) {
            GeneralStats.AddHard(1);
            coinsScore.StartAnim(0, shell.transform.position, 1);
            shell.SetActive(false);
            GeneralStats.sharedCoin.SetValue(false, false);
        }
        cat.freezeAnims = false;
        foreach (GameObject go in shareElementsDisabled) {
            go.SetActive(true);
        }
        shareElementsDisabled.Clear();
    }

    /// <summary>
    /// Leaves for the closet instead of just closing. It uses ClosetPager.instance right after
    /// instantiating closetMenu, so that instance must be set by then. It does the same pool
    /// cleanup as Back but calls base.Back directly, skipping the Tutorial notice and ClosetPager
    /// flags.
    /// </summary>
    public void Collection() {
        MelvovexAudio.WEvent("button");
        UIController.instance.ClosedMenu();
        UIController.instance.ChangeState(UIState.MenuFullScreen);
        Instantiate(closetMenu);
        ClosetPager.instance.OnExitCatPopupMeta(meta, newCat, forceConfetti);
        ClosetPager.instance.SetInitialPageFor(meta);
        CoinPool.instance.RestartPool();
        SailorPool.ReturnSailor(cat, skin);
        cat = null;
        skin = null;
        active = false;
        gameObject.SetActive(false);
        base.Back();
    }

    public void Close() {
        Back();
    }

    public void CloseOutside() {
        // Taps outside close the popup only once closeCooldown has reached zero.
        if (closeCooldown <= 0f) {
            Back();
        }
    }
}
