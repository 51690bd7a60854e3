using UnityEngine;
using UnityEngine.UI;

public class OptionsBoard : Interface {
    public static OptionsBoard instance;
    // Used to read Options infos
    public Canvas canvas;
    // Used by the option board buttons
    public GameObject optionsCanvas;
    public GameObject creditsCanvas;
    // UI elements
    public SliderButton sfxSliderButton;
    public SliderButton musicSliderButton;
    public SliderButton notificationsSliderButton;
    public SliderButton GPASliderButton;
    public LocalizedText languageSelectedLocalizedText;
    // Information
    public Text idText;
    public Text versionText; // Set by the program
    public Text gamecenterText;
    // Var
    Popup popup;
    public static bool facebookFlag;
    public static bool instagramFlag;
    public static bool twitterFlag;
    public static bool youtubeFlag;
    public static bool rateFlag;
    /// <summary>
    /// Suscribe, called from Start, sets this to 0.5. Taps outside in that first half second are
    /// ignored.
    /// </summary>
    float closeCooldown = 1;

    void Awake() {
        instance = this;
    }
    public override void Suscribe() {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
        closeCooldown = 0.5f;
    }
    public override void Back() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        UIController.instance.ClosedMenu();
        base.Back();
        // Removes the whole options canvas, after ClosedMenu and the back stack step.
        Destroy(optionsCanvas.gameObject);
    }
    public void Update() {
        if (closeCooldown > 0)
            closeCooldown -= Time.deltaTime;
        // These flags are static and handled one per frame, in the order facebook, twitter,
        // youtube, instagram, rate. Any others wait for later frames. Each one closes the previous
        // open popup, so only one skin popup is open at a time.
        if (facebookFlag) {
            if (popup != null && popup.gameObject.activeSelf) {
                popup.Back();
            }
            facebookFlag = false;
            SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
            // 150 above the board's sorting order, so the popup draws over it.
            p.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150);
            MelvovexAudio.WEvent("popup");
            p.PrepareFor(GeneralStats.idSkins[(int)Ids.FACEBOOK], true, false, false, false, true, false);
            popup = p;
        } else if (twitterFlag) {
            if (popup != null && popup.gameObject.activeSelf) {
                popup.Back();
            }
            twitterFlag = false;
            MelvovexAudio.WEvent("popup");
            SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
            p.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150);
            p.PrepareFor(GeneralStats.idSkins[(int)Ids.TWITTER], true, false, false, false, true, false);
            popup = p;
        } else if (youtubeFlag) {
            if (popup != null && popup.gameObject.activeSelf) {
                popup.Back();
            }
            youtubeFlag = false;
            MelvovexAudio.WEvent("popup");
            SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
            p.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150);
            p.PrepareFor(GeneralStats.idSkins[(int)Ids.YOUTUBE], true, false, false, false, true, false);
            popup = p;
        } else if (instagramFlag) {
            if (popup != null && popup.gameObject.activeSelf) {
                popup.Back();
            }
            instagramFlag = false;
            MelvovexAudio.WEvent("popup");
            SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
            p.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150);
            p.PrepareFor(GeneralStats.idSkins[(int)Ids.INSTAGRAM], true, false, false, false, true, false);
            popup = p;
        } else if (rateFlag) {
            if (popup != null && popup.gameObject.activeSelf) {
                popup.Back();
            }
            rateFlag = false;
            MelvovexAudio.WEvent("popup");
            SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
            p.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150);
            p.PrepareFor(GeneralStats.idSkins[(int)Ids.RATE], true, false, false, false, true, false);
            popup = p;
        }
    }
    public void CloseOutside() {
        if (closeCooldown <= 0)
            Back();
    }

    void Start() {
        Suscribe();
        // The board is filled after it joins the back stack.
        UpdateOptionsBoard();
    }
    public void UpdateOptionsBoard() {
        // Empty unless signed in.
        gamecenterText.text = Options.GameCenterId();
        UpdateSFXSliderButton();
        UpdateMusicSliderButton();
        UpdateNotificationsSliderButton();
        UpdateLanguageSelected();
        UpdateGPASliderButton();

        FillVersionText();
        FillIDText();
    }
    void UpdateSFXSliderButton() {
        if (Options.sfxEnabled.content) {
            sfxSliderButton.SwitchOnButton();
        } else {
            sfxSliderButton.SwitchOffButton();
        }
    }
    void UpdateMusicSliderButton() {
        if (Options.musicEnabled.content) {
            musicSliderButton.SwitchOnButton();
        } else {
            musicSliderButton.SwitchOffButton();
        }
    }
    void UpdateNotificationsSliderButton() {
        if (Options.notificationsEnabled.content) {
            notificationsSliderButton.SwitchOnButton();
        } else {
            notificationsSliderButton.SwitchOffButton();
        }
    }
    void UpdateLanguageSelected() {
        // Same fallback as Options: -1 shows the device language.
        languageSelectedLocalizedText.id = Options.language.content != -1 ? Options.language.content : Localization.GetLang();
        Localization.Initialize();
        LocalizedText.RefreshAll();
    }
    void UpdateGPASliderButton() {
        if (GCenter.ready && GCenter.logged) {
            GPASliderButton.SwitchOnButton();
        } else {
            GPASliderButton.SwitchOffButton();
        }
    }

    // ---------- Button Methods ---------- //
    // Must correlate the functions to its button functionality

    // SFX Button
    public void ToggleSFXVolume() {
        // SOM DE TOGGLE
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        Options.instance.ToggleSFXVolume();
    }
    // Music Button
    public void ToggleMusicVolume() {
        // SOM DE TOGGLE
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        Options.instance.ToggleMusicVolume();
    }
    // Notifications Button
    public void ToggleNotifications() {
        // SOM DE TOGGLE
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        Options.instance.ToggleNotifications();
    }
    // Language Button
    public void LerpToNextLanguage() {
        // SWEEP
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        Options.instance.NextLanguage();
        // After a step the language is never -1, so the id is set straight from it.
        languageSelectedLocalizedText.id = Options.language.content;
        Localization.Initialize();
        LocalizedText.RefreshAll();
    }
    public void LerpToPreviousLanguage() {
        // SWEEP
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        Options.instance.PreviousLanguage();
        languageSelectedLocalizedText.id = Options.language.content;
        Localization.Initialize();
        LocalizedText.RefreshAll();
    }
    // GPA Log Button
    public void ToggleGPALog() {
        // SOM DE TOGGLE
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        Options.instance.ToggleGPALog();
    }

    // More Apps Button
    public void OpenMoreGamesURL() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        Options.OpenMoreGamesURL();
    }
    public void OpenRanking() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        Options.ShowRankings();
    }
    public void RateApp() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        // Locked: the rate popup shows instead of the link. Unlocked: the link opens.
        if (GeneralStats.idSkins[(int)Ids.RATE].state.content == Content.Locked) { // Locked
            MelvovexAudio.WEvent("popup");
            popup = PopupPool.Instance.ReusePopup<RatePopup>();
            (popup as RatePopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as RatePopup).Prepare();
        } else {
            ExternalWebPlayerInteraction("rate");
        }
    }
    public void LikeTwitter() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        // Locked: the cat popup shows the skin instead of opening the link.
        if (GeneralStats.idSkins[(int)Ids.TWITTER].state.content == Content.Locked) { // Cat's hat locked
            MelvovexAudio.WEvent("popup"); // DING!
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[(int)Ids.TWITTER], true);
        } else {
            ExternalWebPlayerInteraction("twitter");
        }
    }
    public void LikeFacebook() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        if (GeneralStats.idSkins[(int)Ids.FACEBOOK].state.content == Content.Locked) { // Cat's hat locked
            MelvovexAudio.WEvent("popup"); // DING!
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[(int)Ids.FACEBOOK], true);
        } else {
            ExternalWebPlayerInteraction("facebook");
        }
    }
    public void LikeInstagram() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        if (GeneralStats.idSkins[(int)Ids.INSTAGRAM].state.content == Content.Locked) { // Cat's hat locked
            MelvovexAudio.WEvent("popup"); // DING!
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[(int)Ids.INSTAGRAM], true);
        } else {
            ExternalWebPlayerInteraction("instagram");
        }
    }

    /// <summary>
    /// Static: it shows no popup, only the link.
    /// </summary>
    public static void LikeWeb() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        ExternalWebPlayerInteraction("web");
    }
    // Used in the options
    public void OptionsLikeTwitter() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        if (GeneralStats.idSkins[(int)Ids.TWITTER].state.content == Content.Locked) { // Cat's hat locked
            MelvovexAudio.WEvent("popup"); // DING!
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[(int)Ids.TWITTER], true);
        } else {
            ExternalWebPlayerInteraction("twitter");
        }
    }
    // Used in the options
    public void OptionsLikeFacebook() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        if (GeneralStats.idSkins[(int)Ids.FACEBOOK].state.content == Content.Locked) { // Cat's hat locked
            MelvovexAudio.WEvent("popup"); // DING!
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[(int)Ids.FACEBOOK], true);
        } else {
            ExternalWebPlayerInteraction("facebook");
        }
    }
    // Used in the options
    public void OptionsLikeInstagram() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        if (GeneralStats.idSkins[(int)Ids.INSTAGRAM].state.content == Content.Locked) { // Cat's hat locked
            MelvovexAudio.WEvent("popup"); // DING!
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[(int)Ids.INSTAGRAM], true);
        } else {
            ExternalWebPlayerInteraction("instagram");
        }
    }
    // Used in the options
    public void OptionsLikeWeb() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        ExternalWebPlayerInteraction("web");
    }


    public static void ExternalWebPlayerInteraction(string likeURL) {
        // Without a network nothing happens and no message is shown.
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            SocialManager.UrlClick(likeURL);
        }
    }
    public void OpenCredits() {
        // SFX DE UM CLIQUE, OU UM CLIQUE CONFIRMAÇÃO, DEPENDENDO DO POP-UP?
        MelvovexAudio.WEvent("button"); // UM CLIQUE
        // While the credits show, the boat sits at (50, 50, 1) and the zone is hidden. The options
        // canvas is hidden, not destroyed, and the credits keep a reference to this object.
        GameControl.instance.boat.gameObject.transform.position = new Vector3(50, 50, 1);
        GameControl.instance.currentZone.gameObject.SetActive(false);
        GameObject creditsBoardCanvas = Instantiate(creditsCanvas);
        creditsBoardCanvas.GetComponent<CreditsBoard>().optionsCanvas = gameObject;
        optionsCanvas.SetActive(false);
        // While upgrading, the craft smoke is dismissed too.
        if (GameControl.instance.IsUpgrading()) {
            GameControl.instance.craftSmoke.Disappear();
        }
    }

    public void FillVersionText() {
        versionText.text = Options.ApplicationVersion();
    }
    // Version label: the tenth press opens the diagnostics overlay
    public void VersionButton() {
        Testling.active--;
    }
    public void FillIDText() {
        idText.text = Options.ControlString();
    }
    public void CloseButton() {
        Back();
    }
}
