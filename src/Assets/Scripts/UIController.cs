/*
 * Drives the main HUD as a state machine. A static UI state and a stack of pushed states decide,
 * each frame, which canvas groups fade and whether fishing, popups and notifications may run.
 * Update fades panels, takes one entry per frame from the notification queue and from the popup
 * queue (through PopupRoutine), refreshes badge flags about once a second and animates the flagged
 * buttons. Menus are opened by instantiating prefabs and pushing a state with ChangeState, and
 * ClosedMenu pops that state, returning to Main when the stack empties. The upgrade region times
 * the boat upgrade from upgradeStart and UpgradeTime, prices skipping it in shells and, in Open,
 * applies the finished upgrade.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIController : Interface
{
    //Meta
    //States
    public static UIState uiState
    {
        get
        {
            return m_uiState;
        }
        set
        {
            // Setting the state also gates Octahedron: it is allowed only in Main, and Check runs
            // on every assignment of Main, even when the state was already Main.
            m_uiState = value;
            Octahedron.allowed = value == UIState.Main;
            if (Octahedron.allowed)
                Octahedron.Check();
        }
    }
    public bool canFish
    {
        // Fishing needs Main, an expired fishCooldown (DoEnterMain sets it to 0.1 s) and neither
        // the GoToLvl4 nor the BoatUpgradeIris tutorial phase.
        get { return uiState == UIState.Main && fishCooldown <= 0 && GeneralStats.tutorialPhase.content != (int)TutorialPhase.GoToLvl4 && GeneralStats.tutorialPhase.content != (int)TutorialPhase.BoatUpgradeIris; }
    }
    /// <summary>
    /// Start calls DoEnterMain, which does not assign the state, so it stays PreGame until
    /// EnterMain or another setter runs.
    /// </summary>
    private static UIState m_uiState = UIState.PreGame;
    /// <summary>
    /// Passed to StaticAnalytics.SeenInterstitial when PopupRoutine manages to show an
    /// interstitial.
    /// </summary>
    public static string interstitialLocation = "lc1";

    //UI Elements
    public static UIController instance;
    public GameObject mainMenu;
    public GameObject editMenu;
    /// <summary>
    /// Instantiated under this transform by ShowUpgradeMenu, paired with the EditingBoat state.
    /// </summary>
    public GameObject upgradeMenu; //ubicacion absurda, ya que hace referencia a la barca y no solo a la ui. Y la editMenu es para los gatos
    public GameObject mapMenu;
    public GameObject questMenu;
    /// <summary>
    /// Holds the spawned main menu so that CloseMenu can destroy it. ClosedMenu recreates it when
    /// popping returns to Menu and no MenuController exists.
    /// </summary>
    GameObject auxMainMenu; // Para contene el Instantiate del Menu inicial

    /// <summary>
    /// Faded out in Playing, Animation, AnimationStatic and MenuFullScreen, and also whenever
    /// MenuFullScreen is anywhere on the stack, even below other states.
    /// </summary>
    public CanvasGroup canvasGroup; // Para los botones
    public CanvasGroup lowerHUD;
    public CanvasGroup upperHUD;
    public CanvasGroup levelHUD;
    public CanvasGroup quickAccessHUD;
    public CanvasGroup questButtonHUD;
    public FlashFX flash;

    public Image veil; // Desvanecidos de las cajas de dialogo
    /// <summary>
    /// Cancel-confirmation popup opened by Cancel. Whether it is active decides what Back does and
    /// whether UpgradeUpdate refreshes its timer and bar.
    /// </summary>
    public GameObject popup;
    public Text popupTimeLeft;
    public Transform popupTimeBar;
    public Image popupShipIcon;
    [HideInInspector]
    public bool upgradeNowButtonShouldBreathe;
    /// <summary>
    /// While true, notificationQueue keeps its entries and none is run.
    /// </summary>
    public bool delayedNotifications;
    /// <summary>
    /// Set elsewhere. PopupRoutine then calls CheckCatNotif, which clears the flag, when no queued
    /// popup is waiting.
    /// </summary>
    public static bool checkCatNotif;

    //Stack
    List<UIState> stateStack;

    //Misc;
    public List<Action> notificationQueue = new List<Action>();
    /// <summary>
    /// Popup actions run by PopupRoutine, one per Main frame, oldest first. AddXp, Open,
    /// PurchasedPopUp and ShowLevelPopup append here.
    /// </summary>
    public List<Action> queue = new List<Action>();
    public const float outsideCooldownTime = 0.5f;
    float refreshQuestsTimer;
    bool hideAll;
    /// <summary>
    /// Counted down by Update. canFish stays false until it reaches zero or below.
    /// </summary>
    float fishCooldown;
    bool delayedPopups;
    /// <summary>
    /// Counted down only in Main, so a delay set by DelayPopUps pauses while a menu or fishing is
    /// active.
    /// </summary>
    float delayedPopupsTimer;
    /// <summary>
    /// Records that the "under_construction_start" event was sent, so start and end or fade events
    /// are not sent twice in a row.
    /// </summary>
    public static bool constructionSoundActive;
    public static bool avoidQuestsNotifs;
    float refreshUpdate;
    float refreshNotifications;
    /// <summary>
    /// One-shot request, cleared by PopupRoutine whether or not the interstitial was shown.
    /// </summary>
    public static bool doInterstitial;

    //Animated Notifications
    public GameObject mapNotification, questNotification, upgradeNotification, catEditorNotification, menuNotification;
    public Transform mapButtonTransform, questsButtonTransform, catEditorTransform, menuTransform;
    public AnimationCurve shakeAnim;
    /// <summary>
    /// Wrapped into [0,1) each frame and used as the time input of shakeAnim.
    /// </summary>
    float animTime;
    public Transform upgradeTransform;
    /// <summary>
    /// Set by RefreshMenuNotifications to the upgrade-affordable result; it makes upgradeTransform
    /// pulse.
    /// </summary>
    bool upgradeBlink;

    //Upgrade
    public Text levelText;
    public Image levelBar;
    bool upgradeActive;
    public CanvasGroup upgradingPanel;
    public Text upgradeTimeLeft;
    public Image upgradeTimeBar;
    public Text upgradeNowText;
    public Color redTextColor;
    public GameObject popupCoinsCurrency;
    public GameObject popupShellsCurrency;
    public GameObject cancelButton;
    public GameObject upgradeNowButton;
    public GameObject openButton;
    public Button openButton2;
    public Text timeLeftText;
    public Image clock;

    public GameObject storeGO;
    /// <summary>
    /// Set from other code and consumed by the next Update, which shows a shells purchase popup for
    /// buyedPopupQty and clears the flag.
    /// </summary>
    internal bool buyedPopup;
    internal int buyedPopupQty;

    #region Awake and co
    void Awake()
    {
        // Assigned in Awake so that other components can reach the static instance in their own
        // Start. Start here also relies on it through the Suscribe and Initialize calls.
        instance = this;
    }
    public void Start()
    {
        // Registers with the back stack first, then builds the state stack and the upgrade panel.
        // Initialize reads GameControl.instance.boat, so GameControl must be ready by this Start.
        Suscribe();
        Initialize();
        DoEnterMain();
    }
    #endregion

    #region Update and her friends
    void Update()
    {
        //Botoneras
        if (fishCooldown > 0)
            fishCooldown -= Time.deltaTime;

        // The fade rate of 50 per second takes about 0.02 s to reach zero. At 60 fps the delta is
        // about 0.0167, so alpha drops about 0.83 per frame and is gone in two frames.
        if (uiState == UIState.Playing || uiState == UIState.Animation || uiState == UIState.AnimationStatic || uiState == UIState.MenuFullScreen || stateStack.Contains(UIState.MenuFullScreen))
        {
            if (canvasGroup.alpha > 0)
                canvasGroup.alpha -= Time.deltaTime * 50;
            if (canvasGroup.blocksRaycasts)
            {
                canvasGroup.blocksRaycasts = false;
                canvasGroup.interactable = false;
            }
            if (BottleSlots.instance != null)
            {
                CanvasGroup bottles = BottleSlots.instance.canvasGroup;
                if (bottles.alpha > 0)
                    bottles.alpha -= Time.deltaTime * 50;
                if (bottles.blocksRaycasts)
                {
                    bottles.blocksRaycasts = false;
                    bottles.interactable = false;
                }
            }
        }
        else
        {
            if (canvasGroup.alpha < 1)
                canvasGroup.alpha += Time.deltaTime * 50;
            if (!canvasGroup.blocksRaycasts)
            {
                canvasGroup.blocksRaycasts = true;
                canvasGroup.interactable = true;
            }

            // Bottles come back only when no upgrade is running and neither SocialCatPopup nor
            // RatePopup is visible. Both popup instances are dereferenced here, so they must exist
            // while the HUD is outside the fade-out states.
            if (BottleSlots.instance != null && !GameControl.instance.IsUpgrading() && !SocialCatPopup.instance.gameObject.activeSelf && !RatePopup.instance.gameObject.activeSelf)
            {
                CanvasGroup bottles = BottleSlots.instance.canvasGroup;
                if (bottles.alpha < 1)
                    bottles.alpha += Time.deltaTime * 50;
                if (!bottles.blocksRaycasts)
                {
                    bottles.blocksRaycasts = true;
                    bottles.interactable = true;
                }
            }
            else if (SocialCatPopup.instance.gameObject.activeSelf || RatePopup.instance.gameObject.activeSelf)
            {
                if (BottleSlots.instance != null)
                {
                    CanvasGroup bottles = BottleSlots.instance.canvasGroup;
                    if (bottles.alpha > 0)
                        bottles.alpha -= Time.deltaTime * 50;
                    if (bottles.blocksRaycasts)
                    {
                        bottles.blocksRaycasts = false;
                        bottles.interactable = false;
                    }
                }
            }
        }
        //Notifications
        if (!avoidQuestsNotifs && uiState != UIState.Animation && uiState != UIState.Fade && uiState != UIState.AnimationStatic)
        {
            if (notificationQueue.Count > 0 && !delayedNotifications)
            {
                // Outside Playing this always passes. While playing, it blocks only during the
                // RelicReel and Relic reduce phases.
                if (uiState != UIState.Playing || (uiState == UIState.Playing && (Fishing.instance.reducePhase != ReducePhase.RelicReel && Fishing.instance.reducePhase != ReducePhase.Relic)))
                {
                    // The action runs before RemoveAt(0). Anything the action appends goes to the
                    // end, so index 0 is still the entry that just ran.
                    notificationQueue[0]();
                    notificationQueue.RemoveAt(0);
                    MelvovexAudio.WEvent("mission_notif");
                }
            }
        }
        if (uiState == UIState.Main)
        {
            // Popups and XP are processed only in Main. PopupRoutine itself also sets the state to
            // Main before it runs a queued action.
            PopupRoutine();
            //delays
            if (delayedPopups)
            {
                delayedPopupsTimer -= Time.deltaTime;
                if (delayedPopupsTimer < 0)
                {
                    delayedPopups = false;
                }
            }
        }
        // Otros hud
        if (uiState == UIState.Editing || uiState == UIState.EditingBoat)
        {
            // In both editing states the quick-access bar fades out at 10 per second, about 0.1 s,
            // and it returns at 50 per second.
            if (quickAccessHUD.alpha > 0)
                quickAccessHUD.alpha -= Time.deltaTime * 10;
            if (quickAccessHUD.blocksRaycasts)
            {
                quickAccessHUD.blocksRaycasts = false;
                quickAccessHUD.interactable = false;
            }
        }
        else
        {

            if (quickAccessHUD.alpha < 1)
                quickAccessHUD.alpha += Time.deltaTime * 50;
            if (!quickAccessHUD.blocksRaycasts)
            {
                quickAccessHUD.blocksRaycasts = true;
                quickAccessHUD.interactable = true;
            }
        }
        //Upgrade
        if (upgradeActive)
        {
            // UpgradeUpdate is throttled to about once per second. The breathe flag below is
            // recomputed every frame, but only while the timer is still running, so after
            // completion it keeps its last value.
            refreshUpdate += Time.deltaTime;
            if (refreshUpdate > 1)
            {
                UpgradeUpdate();
                refreshUpdate = 0;
            }
            long now = GeneralStats.NowSeconds();
            long start = GameControl.instance.boat.meta.upgradeStart.content;
            long time = GameControl.instance.boat.meta.UpgradeTime();
            if (start + time > now)
            {
                if (GeneralStats.hardCoins.content >= PriceForTime(time, now - start))
                    upgradeNowButtonShouldBreathe = true;
                else
                    upgradeNowButtonShouldBreathe = false;
            }
        }
        // The daily quest check runs about every second in every UI state.
        refreshQuestsTimer += Time.deltaTime;
        if (refreshQuestsTimer > 1)
        {
            refreshQuestsTimer = 0;
            DailySystem.SetNewStartTimeAndCheckIfMustUpdateQuests();
        }
        //Notifications
        refreshNotifications += Time.deltaTime;
        // The timer keeps growing outside Main, so the first Main frame after a menu closes
        // refreshes the badges at once.
        if (refreshNotifications > 1 && uiState == UIState.Main)
        {
            refreshNotifications = 0;
            RefreshMenuNotifications();
        }

        //Notification anims
        upgradeTransform.localScale = Vector3.one * (upgradeBlink ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1.0f)) : 1f);
        openButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1.0f));
        menuTransform.localScale = Vector3.one * (menuNotification.activeSelf ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1.0f)) : 1f);
        animTime += Time.deltaTime;
        animTime = animTime % 1f;
        if (mapNotification.activeSelf)
        {
            // shakeAnim gives a z rotation in degrees for the current point in the one-second
            // cycle.
            mapButtonTransform.localEulerAngles = new Vector3(0f, 0f, 1f) * shakeAnim.Evaluate(animTime);
        }
        if (questNotification.activeSelf)
        {
            questsButtonTransform.localEulerAngles = new Vector3(0f, 0f, 1f) * shakeAnim.Evaluate(animTime);
        }
        catEditorTransform.transform.localScale = catEditorNotification.activeSelf ? Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1.0f)) : Vector3.one;

        //stuff
        if (buyedPopup)
        {
            // The true argument selects the shells branch of PurchasedPopUp.
            PurchasedPopUp(true, buyedPopupQty);
            buyedPopup = false;
        }
        //Cat speedfix
        foreach (BoatSlot item in GameControl.instance.boat.slots)
        {
            // Every frame, each cat on a non-scenario slot has freezeAnims turned back off.
            if (!item.scenarioNPC)
            {
                if (item.cat != null)
                {
                    if (item.cat.freezeAnims)
                        item.cat.freezeAnims = false;
                }
            }
        }
    }

    /// <summary>
    /// Only one branch runs per call, in priority order: queued popup, then cat badge check, then
    /// pending XP, then interstitial. A level-up popup queued by AddXp therefore shows before the
    /// next step of XP is applied.
    /// </summary>
    public void PopupRoutine()
    {
        if (queue.Count > 0 && !delayedPopups && !Tutorial.veilActive)
        {
            // The event system is enabled and the state is forced to Main before the action, so
            // popups opened by it start from Main.
            Director.instance.eventSystem.SetActive(true);
            uiState = UIState.Main;
            queue[0]();
            queue.RemoveAt(0);
        }
        else if (checkCatNotif)
            CheckCatNotif();
        else if (GeneralStats.xpLeft.content > 0 && !delayedPopups && !Tutorial.veilActive)
        {
            Director.instance.eventSystem.SetActive(true);
            uiState = UIState.Main;
            // AddXp applies at most one level per call and returns the overflow, which is saved
            // back. Example: 300 pending, 50 of 200 XP on the current level. The first call levels
            // up, queues a popup and stores 150. The popup shows on the next frame, and the frame
            // after that applies the remaining 150.
            GeneralStats.xpLeft.SetValue(AddXp(GeneralStats.xpLeft.content));
        }
        else if (doInterstitial)
        {
            if (Publi.ShowInterstitial())
            {
                StaticAnalytics.SeenInterstitial(interstitialLocation);
            }
            doInterstitial = false;
        }
    }

    /// <summary>
    /// Recomputes the map, quest and upgrade badges from saved data. Only the map and quest badges
    /// reset their button rotation when toggled.
    /// </summary>
    void RefreshMenuNotifications()
    {
        //Map
        bool exist = false;
        for (int i = 0; i < GeneralStats.zoneMetas.Length && !exist; i++)
        {
            ZoneMeta zone = GeneralStats.zoneMetas[i];
            if (zone.state.content > -1 && GameControl.instance.loadedZone != zone)
            {
                // For each unlocked zone (state above -1) other than the loaded one, the map badge
                // shows when the boat's upgrade timer has finished. It also shows when no upgrade
                // has started, the boat is below state 3, and coins, wood and hard coins each
                // cover the cost for its current state.
                if (zone.boats[0].upgradeStart.content > 0 && zone.boats[0].upgradeStart.content + zone.boats[0].UpgradeTime() <= GeneralStats.NowSeconds())
                {
                    exist = true;
                }
                else if (zone.boats[0].upgradeStart.content <= 0 && zone.boats[0].state.content < 3 && zone.boats[0].r_coinCosts[zone.boats[0].state.content].content <= GeneralStats.coins.content && zone.boats[0].r_woodCosts[zone.boats[0].state.content].content <= GeneralStats.wood.content && zone.boats[0].r_hardCoinCosts[zone.boats[0].state.content].content <= GeneralStats.hardCoins.content)
                {
                    exist = true;
                }
                else if (zone.state.content == 1)
                {
                    // A zone in state 1 also raises the map badge.
                    exist = true;
                }
                else
                {
                    //Cats
                    for (int j = 0; j < zone.boats[0].state.content + 1 && !exist; j++)
                    {
                        // Slots 0 through the boat state are checked, with slot 0 skipped. For
                        // example, boat state 2 checks slots 1 and 2. A slot counts when it is an
                        // NPC slot or holds a known cat id, and its timer has started and already
                        // ended.
                        SlotMeta slot = zone.boats[0].slots[j];
                        if (j != 0)
                        {
                            if ((slot.npcSlot || (slot.catIdPref.content >= 0 && GeneralStats.idCats.ContainsKey(slot.catIdPref.content))) && slot.timerStartPref.content > 0 && slot.timerStartPref.content + slot.timerLeftPref.content <= GeneralStats.NowSeconds())
                            {
                                exist = true;
                            }
                        }
                    }
                }
            }
        }
        if (mapNotification.activeSelf != exist)
        {
            mapNotification.SetActive(exist);
            mapButtonTransform.localEulerAngles = Vector3.one;
        }
        //Quests
        exist = false;
        bool completedAll = true;
        for (int i = 0; i < 3 && !exist; i++)
        {
            // completedAll survives only if all three quests have a non-negative state and the
            // final reward flag is false. In that case the badge shows even when no single quest
            // triggered it.
            if (DailySystem.currentQuests[i].state.content < 0 || DailySystem.isFinalRewardReceived.content)
            {
                completedAll = false;
            }
            // A single quest raises the badge when its target is reached or its state is above -1,
            // unless its state is exactly 1. currentQuests must hold at least three entries.
            if (DailySystem.currentQuests[i].targetQuantity - DailySystem.currentQuests[i].currentQuantity.content <= 0 || DailySystem.currentQuests[i].state.content > -1)
            {
                if (DailySystem.currentQuests[i].state.content != 1)
                {
                    exist = true;
                }
            }
        }
        if (completedAll)
            exist = true;
        if (questNotification.activeSelf != exist)
        {
            questNotification.SetActive(exist);
            questsButtonTransform.localEulerAngles = Vector3.one;
        }
        //Boat Upgrade
        exist = false;
        // The upgrade badge shows for the current boat below state 3 when all three costs for its
        // state are affordable. upgradeTimeLeft has no part in this check.
        if (GameControl.instance.boat.meta.state.content < 3)
        {
            BoatMeta boat = GameControl.instance.boat.meta;
            if (boat.r_coinCosts[boat.state.content].content <= GeneralStats.coins.content && boat.r_woodCosts[boat.state.content].content <= GeneralStats.wood.content && boat.r_hardCoinCosts[boat.state.content].content <= GeneralStats.hardCoins.content)
            {
                exist = true;
            }
        }
        if (upgradeNotification.activeSelf != exist)
        {
            upgradeNotification.SetActive(exist);
        }
        upgradeBlink = exist;
    }

    /// <summary>
    /// The cat editor badge shows when any cat meta or skin meta has a negative state. The flag is
    /// cleared first, so one request leads to one scan.
    /// </summary>
    public void CheckCatNotif()
    {
        //Cats
        checkCatNotif = false;
        bool exist = false;
        for (int i = 0; i < GeneralStats.catMetaList.allMetas.Length && !exist; i++)
        {
            CatMeta meta = GeneralStats.catMetaList.allMetas[i] as CatMeta;
            if (meta.state.content < 0)
            {
                exist = true;
            }
        }
        //Skins
        for (int i = 0; i < GeneralStats.skinMetaList.allMetas.Length && !exist; i++)
        {
            SkinMeta meta = GeneralStats.skinMetaList.allMetas[i] as SkinMeta;
            if (meta.state.content < 0)
            {
                exist = true;
            }
        }
        if (catEditorNotification.activeSelf != exist)
        {
            catEditorNotification.SetActive(exist);
            catEditorTransform.localEulerAngles = Vector3.one;
        }
    }

    /// <summary>
    /// The menu badge shows when any relic meta has state 2.
    /// </summary>
    public void CheckMenuNotif()
    {

        bool exist = false;
        for (int i = 0; i < GeneralStats.relicMetaList.allMetas.Length && !exist; i++)
        {
            RelicMeta meta = GeneralStats.relicMetaList.allMetas[i] as RelicMeta;
            if (meta.state.content == 2)
            {
                exist = true;
            }
        }
        if (menuNotification.activeSelf != exist)
        {
            menuNotification.SetActive(exist);
        }
    }

    /// <summary>
    /// The timer only counts in Main. Queued popups and pending XP wait until it runs out, while
    /// the cat check and the interstitial are not held back.
    /// </summary>
    public void DelayPopUps(float time)
    {
        delayedPopups = true;
        delayedPopupsTimer = time;
    }

    #endregion

    #region Functions
    public void EnterMain()
    {
        uiState = UIState.Main;
        DoEnterMain();
    }
    /// <summary>
    /// Does the Main entry work without assigning the state, which is why Start can call it while
    /// the state is still PreGame.
    /// </summary>
    public void DoEnterMain()
    {
        BackStackAndroid.Instance.shouldGoBack = true;
        // Keeps canFish false for the first 0.1 s after entering Main.
        fishCooldown = 0.1f;
        RefreshMenuNotifications();
        BottleSlots.instance.UpdateBuyNowSlotButtons();
        BubblePool.instance.Show(false);
        // If an upgrade is running, the construction sound restarts here, unless it is already
        // marked active.
        if (GameControl.instance.IsUpgrading() && !constructionSoundActive)
        {
            MelvovexAudio.WEvent("under_construction_start");
            constructionSoundActive = true;
        }
    }
    public void StartFishing()
    {
        BubblePool.instance.Hide();
        uiState = UIState.Playing;
        BackStackAndroid.Instance.shouldGoBack = true;
    }
    public void EnterAnim()
    {
        BubblePool.instance.Hide();
        // Android back handling is off for the map animation. EnterAnimStatic leaves the flag as
        // it is.
        BackStackAndroid.Instance.shouldGoBack = false;
        uiState = UIState.Animation;
        MelvovexAudio.WEvent("map_animation");
    }
    public void EnterAnimStatic()
    {
        BubblePool.instance.Hide();
        uiState = UIState.AnimationStatic;
    }
    public void StopFishing()
    {
        BackStackAndroid.Instance.shouldGoBack = true;
        EnterMain();
    }

    public void Refresh()
    {
        int level = GeneralStats.levelPref.currentLevel.content;
        // The saved level is zero-based, so index 4 displays as "5".
        levelText.text = (level + 1).ToString();
        float animPercent = 0;
        if (GeneralStats.levelPref != null)
        {
            animPercent = Mathf.Clamp01((float)GeneralStats.levelPref.currentXP.content / (float)GeneralStats.levelMetas[level].r_xpBase.content);
        }
        // The fill is current XP over the level's r_xpBase, clamped to 0..1. For example, 150 of
        // 200 gives 0.75. At the last level the bar is shown full.
        levelBar.fillAmount = level + 1 != GeneralStats.levelMetas.Length ? animPercent : 1;
    }
    public void ShowMenu()
    {
        // Opens only from Main and outside the UpgradeBoat and OpenSkinTab tutorial phases, then
        // pushes Menu onto the stack.
        if (uiState == UIState.Main && GeneralStats.tutorialPhase.content != (int)TutorialPhase.UpgradeBoat && GeneralStats.tutorialPhase.content != (int)TutorialPhase.OpenSkinTab)
        {
            MelvovexAudio.WEvent("button");
            MelvovexAudio.WEvent("popup");
            auxMainMenu = Instantiate(mainMenu, gameObject.transform);
            instance.ChangeState(UIState.Menu);
        }
    }
    public void ShowUpgradeMenu()
    {
        if (uiState == UIState.Main && GeneralStats.tutorialPhase.content != (int)TutorialPhase.UpgradeBoat)
        {
            MelvovexAudio.WEvent("button");
            MelvovexAudio.WEvent("swipe");
            Tutorial.instance.EnterUpgradeMenu();
            BubblePool.instance.Hide();
            Fishing.instance.HideAll(); // Oculta el resto de cosas de juego, para que no se confunda
            Instantiate(upgradeMenu, gameObject.transform);
            instance.ChangeState(UIState.EditingBoat);
            SetHomeButtonsVisible(false);
            if (BottleSlots.instance != null)
            {
                // The editor bottle group is hidden at once with no fade, because Update only
                // fades the other bottle group.
                CanvasGroup bottles = BottleSlots.instance.canvasGroupEditor;
                bottles.alpha = 0;
                if (bottles.blocksRaycasts)
                {
                    bottles.blocksRaycasts = false;
                    bottles.interactable = false;
                }
            }
        }
    }
    public void CloseMenu()
    {
        // Only removes the menu from the back stack and destroys it. The Menu entry on stateStack
        // is left for ClosedMenu or ForceNoMenu to remove.
        BackStackAndroid.stack.Remove(MenuController.instance);
        Destroy(auxMainMenu);
    }
    public void ShowEditMenu()
    {
        if (uiState == UIState.Main && GeneralStats.tutorialPhase.content != (int)TutorialPhase.OpenSkinTab)
        {
            MelvovexAudio.WEvent("button");
            MelvovexAudio.WEvent("swipe");
            Tutorial.instance.OpenEditMenu();
            BubblePool.instance.Hide();
            Fishing.instance.HideAll(); // Oculta el resto de cosas de juego, para que no se confunda
            Instantiate(editMenu, gameObject.transform);
            // The current state must be Main, which keeps a second editor from opening while one
            // is up.
            ChangeState(UIState.Editing);
            SetHomeButtonsVisible(false);
            upperHUD.alpha = 0;
            upperHUD.blocksRaycasts = false;
            upperHUD.interactable = false;
            if (BottleSlots.instance != null)
            {
                CanvasGroup bottles = BottleSlots.instance.canvasGroupEditor;
                bottles.alpha = 0;
                if (bottles.blocksRaycasts)
                {
                    bottles.blocksRaycasts = false;
                    bottles.interactable = false;
                }
            }
        }
    }
    public void SetLevelVisible(bool _mode)
    {
        // blocksRaycasts serves as the record of current visibility, so repeated calls with the
        // same mode change nothing.
        if (levelHUD.blocksRaycasts != _mode)
        {
            levelHUD.alpha = _mode ? 1 : 0;
            levelHUD.blocksRaycasts = _mode;
            levelHUD.interactable = _mode;
        }
    }
    public void SetHomeButtonsVisible(bool _mode)
    {

        bool visible = _mode;
        // While an upgrade is stored (upgradeStart above 0), the home buttons, editor bottles and
        // quest button stay hidden whatever _mode asks.
        if (GameControl.instance.boat.meta.upgradeStart.content > 0)
        {
            visible = false;
        }

        if (lowerHUD.blocksRaycasts != visible)
        {
            lowerHUD.alpha = visible ? 1 : 0;
            lowerHUD.blocksRaycasts = visible;
            lowerHUD.interactable = visible;
        }
        if (BottleSlots.instance != null)
        {
            CanvasGroup bottles = BottleSlots.instance.canvasGroupEditor;
            bottles.alpha = visible ? 1 : 0;
            if (bottles.blocksRaycasts != visible)
            {
                bottles.blocksRaycasts = visible;
                bottles.interactable = visible;
            }
        }

        questButtonHUD.alpha = visible ? 1 : 0;
        if (questButtonHUD.blocksRaycasts != visible)
        {
            questButtonHUD.blocksRaycasts = visible;
            questButtonHUD.interactable = visible;
        }
    }
    public void PurchasedPopUp(bool shells, int qty)
    {
        if (!shells)
        {
            // StoreBoard exists only on the map. Without it, the popup is queued and appears on
            // the next Main frame through PopupRoutine.
            if (StoreBoard.instance == null)
            {
                instance.queue.Add(
                () =>
                {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<FishingPopup>().Money(qty,false);
                });
            }
            else
            {
                //solo existe StoreBoard en el mapa. caso extra de que te compres la pesca al abrir el popup
                MelvovexAudio.WEvent("popup");
                FishingPopup popup = PopupPool.Instance.ReusePopup<FishingPopup>();
                // With the store board open, the popup is shown at once, three sorting orders
                // above the board's canvas so it draws on top.
                popup.ForceOrder(StoreBoard.instance.canvas.sortingOrder + 3);
                popup.Money(qty,false);
            }
        }
        else
        {
            if (StoreBoard.instance == null)
            {
                instance.queue.Add(
                () =>
                {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(qty,false);
                });
            }
            else
            {
                //solo existe StoreBoard en el mapa. caso extra de que te compres la pesca al abrir el popup
                MelvovexAudio.WEvent("popup");
                FishingPopup popup = PopupPool.Instance.ReusePopup<FishingPopup>();
                popup.ForceOrder(StoreBoard.instance.canvas.sortingOrder + 3);
                popup.HardMoney(qty,false);
            }
        }
    }
    #endregion
    #region States
    //El inicializador de los estados
    public void Initialize()
    {
        // Refreshes the level HUD first. The stack is created only once, so calling this again
        // keeps pushed states. The upgrade panel is restored without the end animation when the
        // save shows an upgrade in progress.
        Refresh();
        if (stateStack == null)
        {
            stateStack = new List<UIState>();
        }
        CheckCatNotif();
        CheckMenuNotif();
        UpgradeActive(GameControl.instance.boat.meta.upgradeStart.content > 0, false);
    }
    #region Level Management
    /// <summary>
    /// Applies XP up to the end of the current level and returns any overflow. At the last level it
    /// returns 0 and the XP is dropped. Example: 150 of 200 XP plus 120 reaches the next level with
    /// 0 XP and returns 70.
    /// </summary>
    int AddXp(int xp)
    {
        LevelMeta prev = GeneralStats.GetCurrentLevel();
        int prevXp = GeneralStats.levelPref.currentXP.content;
        int xpLeft = 0;
        int xpAdded = xp;
        bool up = false;
        if (prev.index + 1 == GeneralStats.levelMetas.Length)
        {
            return 0;
        }
        if (prevXp + xp >= prev.r_xpBase.content)
        {
            xpLeft = (xp + prevXp) - prev.r_xpBase.content;
            xpAdded = prev.r_xpBase.content - prevXp;
            GeneralStats.levelPref.currentLevel.SetValue(GeneralStats.levelPref.currentLevel.content + 1);
            GeneralStats.levelPref.currentXP.SetValue(0);
            up = true;
        }
        else
        {
            GeneralStats.levelPref.currentXP.SetValue(GeneralStats.levelPref.currentXP.content + xpAdded);
        }
        LevelMeta actual = GeneralStats.GetCurrentLevel();
        if (up)
        {
            int level = GeneralStats.levelPref.currentLevel.content;
            // Coin reward uses the new zero-based level, capped at 39 and integer-divided by 10.
            // Level 25 gives 50*(2+1) = 150, and any level of 39 or more gives 200.
            int x = 50 * (((Mathf.Min(level, 39)) / 10) + 1);
            // Analytics receives 0 when the level reward was a zone rather than coins.
            StaticAnalytics.LevelUp(prev.reward == LevelMeta.RewardType.Zone ? 0 : x);
            if (prev.reward == LevelMeta.RewardType.Zone)
            {
                Tutorial.instance.LvlUp();
                // The newest unlocked zone is moved to state 1 only if it is still locked
                // (negative), so an existing zone state is kept.
                if (GeneralStats.zoneMetas[GeneralStats.GetZonesUnlocked() - 1].state.content < 0)
                {
                    GeneralStats.zoneMetas[GeneralStats.GetZonesUnlocked() - 1].state.SetValue(1);
                }
                queue.Add(() =>
                {
                    MelvovexAudio.WEvent("popup");
                    // prev.index is zero-based and the new level is one higher, so +2 gives the
                    // one-based number shown to the player.
                    PopupPool.Instance.ReusePopup<LevelPopup>().Zone(prev.index + 2);
                });
                GCenter.CalcPercents(3);
            }
            else
            {
                float randomY = UnityEngine.Random.Range(0f, 1f);
                GeneralStats.AddCoins(x);
                ShowLevelPopup(0, prev.index + 2, x);
            }

            // Fires when reaching displayed level 6, only if HappyHop is not installed and not
            // dismissed, and only after the tutorial is done or off.
            if (level + 1 == 6 && !GeneralStats.wasHopInstalled.content && !GeneralStats.dontShowAgainHop.content)
            {
                if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0)
                {
                    instance.queue.Add(() =>
                    {
                        PopupPool.Instance.ReusePopup<SocialCatPopup>().PrepareForHappyHop();
                    });
                }
            }
            if (level + 1 == 7)
            {
                // Seasonal flags are indexed by month 0 to 11. The flag is set when the popup is
                // queued, so it counts as shown for the month even before it appears.
                if (!GeneralStats.seasonalPopupsShowed.prefs[DateTime.Now.Month - 1].content)
                {
                    if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0)
                    {
                        GeneralStats.seasonalPopupsShowed.prefs[DateTime.Now.Month - 1].SetValue(true);
                        instance.queue.Add(() =>
                        {
                            MelvovexAudio.WEvent("popup");
                            PopupPool.Instance.ReusePopup<SeasonPopup>().PrepareForSeason();
                        });
                    }
                }

            }

            GCenter.CalcPercents(7);
        }
        Refresh();
        return xpLeft;
    }
    /// <summary>
    /// Queues a level popup for the currency reward rather than showing it, so it waits for Main
    /// and any delay.
    /// </summary>
    void ShowLevelPopup(int currency, int level, int quantity)
    {
        queue.Add(() =>
        {
            MelvovexAudio.WEvent("popup");
            PopupPool.Instance.ReusePopup<LevelPopup>().Currency(currency, level, quantity);
        });
    }
    #endregion
    public void HideEditMenu()
    {
        // Acts only in the editing states. It pops the editor's state and restores the home
        // buttons and the upper HUD that ShowEditMenu hid.
        if (uiState == UIState.Editing || uiState == UIState.EditingBoat)
        {
            Fishing.instance.ShowMain();
            instance.ClosedMenu();
            SetHomeButtonsVisible(true);
            upperHUD.alpha = 1;
            upperHUD.blocksRaycasts = true;
            upperHUD.interactable = true;
        }
    }
    public void ForceNoMenu()
    {
        // List.Remove drops only the first Menu entry and does not change uiState.
        stateStack.Remove(UIState.Menu);
    }
    public void ClosedMenu()
    {
        // Pops the top state. An empty stack returns to Main through EnterMain. Otherwise the
        // previous state is set again through the setter, which reapplies the Octahedron gate.
        if (stateStack.Count > 0)
        {
            stateStack.RemoveAt(stateStack.Count - 1);
            if (stateStack.Count == 0)
            {
                EnterMain();
            }
            else
            {
                uiState = stateStack[stateStack.Count - 1];
                if (uiState == UIState.Menu && MenuController.instance == null)
                {
                    auxMainMenu = Instantiate(mainMenu, gameObject.transform);
                }
            }
        }
        // Runs whether or not anything was popped.
        BottleSlots.instance.CheckParpadeo();
    }
    public void ChangeState(UIState state)
    {
        // Pushes without checking for duplicates, so every ChangeState needs a matching
        // ClosedMenu.
        stateStack.Add(state);
        uiState = state;
        // Leaving Main during an upgrade fades the construction sound fast and marks it inactive,
        // so DoEnterMain can start it again on return.
        if (state != UIState.Main && GameControl.instance.IsUpgrading() && constructionSoundActive)
        {
            constructionSoundActive = false;
            MelvovexAudio.WEvent("under_construction_fade_fast");
        }
    }
    #endregion
    #region Upgrade
    void UpgradeButtonsState(bool _ready)
    {
        // Not ready shows Cancel and Upgrade Now, ready shows Open. The OpenBoat tutorial phase
        // hides Cancel in both cases.
        cancelButton.SetActive(!_ready);
        if (GeneralStats.tutorialPhase.content == (int)TutorialPhase.OpenBoat)
        {
            cancelButton.SetActive(false);
        }
        upgradeNowButton.SetActive(!_ready);
        openButton.SetActive(_ready);
        openButton2.enabled = _ready;
    }
    public void UpgradeActive(bool _mode, bool _nicely)
    {
        // Activating reads the timer once to set the buttons, clock and text alpha, then
        // UpgradeUpdate fills in the numbers.
        upgradeActive = _mode;
        if (upgradeActive)
        {
            long now = GeneralStats.NowSeconds();
            long start = GameControl.instance.boat.meta.upgradeStart.content;
            long time = GameControl.instance.boat.meta.UpgradeTime();
            upgradingPanel.alpha = 1;
            upgradingPanel.interactable = true;
            upgradingPanel.blocksRaycasts = true;
            UpgradeButtonsState((start + time <= now));
            clock.color = start + time <= now ? new Color(1, 1, 1, 0) : Color.white;
            timeLeftText.color = start + time <= now ? new Color(timeLeftText.color.r, timeLeftText.color.g, timeLeftText.color.b, 0) : new Color(timeLeftText.color.r, timeLeftText.color.g, timeLeftText.color.b, 1);
            UpgradeUpdate();
            GameControl.instance.craftSmoke.Appear();
            SetHomeButtonsVisible(false);
            if (!constructionSoundActive)
            {
                MelvovexAudio.WEvent("under_construction_start");
                constructionSoundActive = true;
            }

        }
        else
        {

            upgradingPanel.alpha = 0;
            upgradingPanel.interactable = false;
            upgradingPanel.blocksRaycasts = false;
            instance.SetHomeButtonsVisible(true);
            if (_nicely)
            {
                // The nice end moves the state to AnimationStatic for the smoke end animation.
                // This method does not return to Main itself.
                uiState = UIState.AnimationStatic;
                GameControl.instance.craftSmoke.MakeEnd();
                if (constructionSoundActive)
                {
                    MelvovexAudio.WEvent("under_construction_end_fade");
                    constructionSoundActive = false;
                }
            }
            else
            {
                // The abrupt end, used by Initialize and CancelNow, removes the smoke at once and
                // sends the plain end event.
                GameControl.instance.craftSmoke.Disappear();
                if (constructionSoundActive)
                {
                    constructionSoundActive = false;
                    MelvovexAudio.WEvent("under_construction_end");
                }
            }
        }
    }
    public void UpdateUpgradeIfUpgrading()
    {
        if (GameControl.instance.IsUpgrading())
        {
            UpgradeUpdate();
        }
    }
    /// <summary>
    /// Shows progress as elapsed over total time. Example: 900 s into a 3600 s upgrade gives a bar
    /// scale of 0.25 and 2700 s left. Once start + time is reached, it closes the cancel popup and
    /// switches to the ready layout.
    /// </summary>
    public void UpgradeUpdate()
    {
        long now = GeneralStats.NowSeconds();
        long start = GameControl.instance.boat.meta.upgradeStart.content;
        long time = GameControl.instance.boat.meta.UpgradeTime();
        if (start + time > now)
        {
            upgradeTimeLeft.text = GeneralStats.TimeLeftToString((start + time) - now);
            upgradeTimeBar.transform.localScale = new Vector3((float)(now - start) / (float)(time), upgradeTimeBar.transform.localScale.y, upgradeTimeBar.transform.localScale.z);
            upgradeNowText.text = PriceForTime(time, now - start).ToString();
            upgradeNowText.color = CheckPriceForTime(time, now - start) ? Color.white : redTextColor;
            // PriceCurrencyIsCoins always returns false, so the shells icon is shown and the coins
            // icon hidden.
            bool coinsCurrency = PriceCurrencyIsCoins(time, now - start);
            if (coinsCurrency != popupCoinsCurrency.activeSelf)
                popupCoinsCurrency.SetActive(coinsCurrency);
            if (!coinsCurrency != popupShellsCurrency.activeSelf)
                popupShellsCurrency.SetActive(!coinsCurrency);
            if (popup.activeSelf)
            {
                popupTimeLeft.text = GeneralStats.TimeLeftToString((start + time) - now);
                popupTimeBar.localScale = new Vector3((float)(now - start) / (float)(time), popupTimeBar.transform.localScale.y, popupTimeBar.transform.localScale.z);
            }
        }
        else
        {
            if (popup.activeSelf)
                popup.SetActive(false);
            upgradeTimeLeft.text = Localization.GetText("interface", 12);
            upgradeTimeBar.transform.localScale = new Vector3(1, upgradeTimeBar.transform.localScale.y, upgradeTimeBar.transform.localScale.z);
            UpgradeButtonsState(true);
            clock.color = new Color(1, 1, 1, 0);
            timeLeftText.color = new Color(timeLeftText.color.r, timeLeftText.color.g, timeLeftText.color.b, 0);
        }
    }
    public void DoOpen()
    {
        // Records a free completion: bought false, price 0, and the state being reached (current
        // state + 1).
        StaticAnalytics.BoatUpgrade((RelicMeta.Zone)GameControl.instance.loadedZone.index, GameControl.instance.boat.meta.state.content + 1, false, 0);
        Open();
    }
    public void Open(bool bought = false, int _price = 0)
    {
        Tutorial.instance.OpenBoat();
        MelvovexAudio.WEvent("open_boat");
        // upgradeStart is reset before UpgradeActive below, otherwise SetHomeButtonsVisible(true)
        // there would still see an upgrade and keep the buttons hidden.
        GameControl.instance.boat.meta.upgradeStart.SetValue(-1);
        GameControl.instance.boat.meta.state.SetValue(GameControl.instance.boat.meta.state.content + 1);
        // The new state is also equipped immediately.
        GameControl.instance.boat.meta.equipedState.SetValue(GameControl.instance.boat.meta.state.content);
        // Reaching state 3 unlocks the final skin and queues its popup. It then queues a rate
        // prompt that checks its conditions only when shown: over 86400 s (one day) since the last
        // one, not dismissed, at least 5 new cats or skins, and the RATE skin still locked.
        if (GameControl.instance.boat.meta.state.content == 3)
        {
            GameControl.instance.boat.meta.finalSkin.AddUnique();
            instance.queue.Add(
                () =>
                {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GameControl.instance.boat.meta.finalSkin, true, true);
                }
            );
            instance.queue.Add(() =>
            {
                if (GeneralStats.lastRateShowed.content + 86400 < GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[(int)Ids.RATE].state.content == Content.Locked)
                {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
                }
            });
        }
        DailySystem.QuestEvent(QuestType.UpgradeShip, 1);
        UpgradeActive(false, true);
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            BoatSlot slot = GameControl.instance.boat.slots[i];
            if (!slot.scenarioNPC)
            {
                // Each non-scenario slot without a cat gets a free unlocked cat if one exists.
                // Otherwise a random cat is added with AddOne and placed there. Occupied slots
                // keep their cat.
                CatMeta meta = GeneralStats.GetFreeUnlockedCat();
                //SetCat
                if (slot.cat == null && meta != null)
                {
                    GameControl.instance.SetCat(SailorPool.GetCat(meta), i);
                    slot.cat.freezeAnims = false;
                }
                else if (slot.cat == null)
                {
                    meta = GeneralStats.GetRandomCat(-1);
                    meta.AddOne();
                    // A cat whose state is still -1 after AddOne queues the same rate-prompt check
                    // as the final upgrade.
                    if (meta.state.content == -1)
                    {
                        instance.queue.Add(() =>
                        {
                            if (GeneralStats.lastRateShowed.content + 86400 < GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[(int)Ids.RATE].state.content == Content.Locked)
                            {
                                MelvovexAudio.WEvent("popup");
                                PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
                            }
                        });
                    }
                    GameControl.instance.SetCat(SailorPool.GetCat(meta), i);
                    slot.cat.freezeAnims = false;
                }
            }
            // The last slot is forced to fished, whether or not it is a scenario slot.
            if (i == GameControl.instance.boat.slots.Length - 1)
            {
                slot.ForceFished();
            }
        }
        // XP depends on the state just completed: reaching state 1 gives 250, state 2 gives 500,
        // state 3 gives 1000.
        switch (GameControl.instance.boat.meta.state.content - 1)
        {
            case 0: GameControl.instance.AddXP(250); break;
            case 1: GameControl.instance.AddXP(500); break;
            case 2: GameControl.instance.AddXP(1000); break;
        }
        GameControl.instance.boat.ResumeSlotTimers();
    }
    public void UpgradeNow()
    {
        long now = GeneralStats.NowSeconds();
        long start = GameControl.instance.boat.meta.upgradeStart.content;
        long time = GameControl.instance.boat.meta.UpgradeTime();
        // now is read once, so the price checked, logged, paid and passed to Open is the same
        // value.
        if (CheckPriceForTime(time, now - start))
        {
            MelvovexAudio.WEvent("buy");
            int price = PriceForTime(time, now - start);
            StaticAnalytics.BoatUpgrade((RelicMeta.Zone)GameControl.instance.loadedZone.index, GameControl.instance.boat.meta.state.content + 1, true, price);
            PayPriceForTime(time, now - start);
            Open(true, price);
        }
        else
        {
            // Without enough shells, the store opens full screen on top, hiding the HUD until its
            // state is popped.
            instance.ChangeState(UIState.MenuFullScreen);
            Instantiate(storeGO);
        }
    }
    public void Cancel()
    {
        // Cancel is blocked during the OpenBoat tutorial phase. Otherwise it re-registers on the
        // back stack so Back closes the popup, and shows the icon of the next state, so icons must
        // have an entry at state + 1.
        if (GeneralStats.tutorialPhase.content != (int)TutorialPhase.OpenBoat)
        {
            MelvovexAudio.WEvent("button");
            Suscribe();
            MelvovexAudio.WEvent("popup");
            popup.SetActive(true);
            popupShipIcon.sprite = GameControl.instance.boat.meta.icons[GameControl.instance.boat.meta.state.content + 1];
            UpgradeUpdate();
        }
    }

    public override void Suscribe()
    {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    public override void Back()
    {
        // With the cancel popup open, Back only closes it. Otherwise Back asks to quit.
        if (popup.activeSelf)
        {
            MelvovexAudio.WEvent("button");
            popup.SetActive(false);
            base.Back();
        }
        else
        {
            MelvovexAudio.WEvent("button");
            BackStackAndroid.Instance.OpenQuitPopUp();
        }
    }

    public void CancelNow()
    {
        // Refunds the full cost of the current state's upgrade in wood, coins and hard coins.
        int wood = GameControl.instance.boat.meta.r_woodCosts[GameControl.instance.boat.meta.state.content].content;
        int coin = GameControl.instance.boat.meta.r_coinCosts[GameControl.instance.boat.meta.state.content].content;
        int hard = GameControl.instance.boat.meta.r_hardCoinCosts[GameControl.instance.boat.meta.state.content].content;
        MelvovexAudio.WEvent("button");
        GeneralStats.AddWood(wood);
        GeneralStats.AddCoins(coin);
        GeneralStats.AddHard(hard);
        GameControl.instance.boat.ResumeSlotTimers();
        // upgradeStart is cleared before UpgradeActive so that the home buttons can reappear.
        GameControl.instance.boat.meta.upgradeStart.SetValue(-1);
        UpgradeActive(false, false);
        popup.SetActive(false);
    }
    public void DontCancel()
    {
        Back();
    }

    static int GetShellsPrice(long totalTime, long elapsedTime)
    {
        // Remaining seconds minus 60 are divided by 60 twice in long arithmetic, so the hours are
        // already truncated before CeilToInt. Example: 5400 s left gives (5340/3600 = 1) + 1 = 2.
        // Boat level 7 gives a multiplier of 2*(8/5)+1 = 3, for a price of 6. Under 60 s left, the
        // quotient truncates to 0, so the price is one multiplier. The multiplier peaks at 15 from
        // level 38 upward.
        return (1 + Mathf.CeilToInt((totalTime - elapsedTime - (long)1 * 60) / 60 / 60)) * (2 * (Mathf.Min(GeneralStats.boatUpgradeLevel.content + 1, 39) / 5) + 1);
    }

    public static bool CheckPriceForTime(long totalTime, long elapsedTime)
    {
        // Shares the formula with PriceForTime and PayPriceForTime, so for the same arguments the
        // displayed, checked and charged prices match.
        int price = GetShellsPrice(totalTime, elapsedTime);
        return price <= GeneralStats.hardCoins.content;
    }

    public static bool PriceCurrencyIsCoins(long totalTime, long elapsedTime)
    {
        return false;
    }
    public static int PriceForTime(long totalTime, long elapsedTime)
    {
        int price = GetShellsPrice(totalTime, elapsedTime);
        return price;
    }


    public static int PayPriceForTime(long totalTime, long elapsedTime)
    {
        int price = GetShellsPrice(totalTime, elapsedTime);
        // Deducts through AddHard with a negative amount and returns what was charged.
        // Affordability is not checked here.
        GeneralStats.AddHard(-price);
        return price;
    }
    public void MapButton()
    {
        if (uiState == UIState.Main)
        {
            // The state is pushed before the map is instantiated, so the HUD starts fading out on
            // the next frame.
            instance.ChangeState(UIState.MenuFullScreen);
            MelvovexAudio.WEvent("button");
            Instantiate(mapMenu);
        }
    }
    public void QuestButton()
    {
        if (uiState == UIState.Main)
        {
            MelvovexAudio.WEvent("popup");
            // Quests use the PopUp state, which keeps the main buttons visible. The menu is not
            // parented to this transform.
            instance.ChangeState(UIState.PopUp);
            MelvovexAudio.WEvent("button");
            Instantiate(questMenu);
        }
    }
    #endregion
}
