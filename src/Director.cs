/*
 * Boots the game from one scene object. Start wires a save-merge handler, hands the level and item
 * lists to GeneralStats, then brings up saving, analytics, config, services, game control,
 * localization and audio in a fixed order before marking initialized. On a first launch it plays
 * an intro animation with gameplay objects switched off. Otherwise, with no Curtain present and
 * the UI still in PreGame, it starts the game directly.
 */
using UnityEngine;
using MelvovexExtensions;

public class Director : MonoBehaviour {
	
	//-- Levels ----------------------------------------------------------------
	public MetaList relicList, catList, skinList;
	public MetaList world;
	public MetaList levelList;
    public DailySystem dailySystem;

	//-- Anim variables --------------------------------------------------------
	public static bool initialized = false;
	public GameObject eventSystem;
	public MonoBehaviour[] disableAnim;
	public GameObject[] disableAnimObjects;
	PrefBool firstInit;
	
	public GameObject anim;

	//-- Instance --------------------------------------------------------------
    public static Director instance;

    void Awake() {
        Input.multiTouchEnabled = false;

        if (Curtain.instance == null) {
            StaticAnalytics_DDNA.RefreshDDNA();
        }
    }
	
	void Start() {

        instance = this;
        //-- Get the save ----------------------------------------------------------
        SaveCentral.onMerge += (state) => {

            if (Purchases.instance != null) {
                Purchases.instance.Recheck();
            }

            GeneralStats.RefreshSkinUsage();
            GeneralStats.RefreshSlots();

            // Notifies the tutorial only when the merged phase differs from the last phase it saw.
            if (Tutorial.lastPhase != GeneralStats.tutorialPhase.content && Tutorial.instance != null) {
                Tutorial.instance.PhaseChanged();
            }

            if (BottleSlots.instance != null) {
                BottleSlots.instance.Initialize();
            }

            Options.RefreshOptionsStatic();

            // The zone is redrawn only for cloud merges while the zone screen is showing.
            if (state == SaveCentral.SyncState.Cloud && UIController.uiState == UIState.Zone) {
                GameControl.instance.RefreshZone(GeneralStats.currentZone.content, true);
            }
        };

        //Create the general stats object
        GeneralStats.Initialize(relicList, catList, skinList, world, levelList, dailySystem);

        SaveCentral.Initialize();
        StaticAnalytics.Initialize();

		// Added to SaveCentral so the first-launch flag is saved and merged with the other prefs;
		// it starts false.
		firstInit = new PrefBool("firstInit", Pref.MergeType.Greater, false);
		SaveCentral.AddPref(firstInit);

		ServerConfigs.Initialize();

        if (Options.connected.content) {
            GCenter.Initialize();
        }

        Octahedron.Initialize();

        Publi.Initialize();

		GameControl.instance.Initialize();
        Localization.Initialize();

        // Music volume is either full (1) or muted (0), taken from the option.
        MelvovexAudio.musicVolume = Options.musicEnabled.content ?  1 : 0;
        MelvovexAudio.WEvent("app_start");

        initialized = true;

		GameControl.instance.DoNotifications();

        Tutorial.instance.Initialize();
        
        // After the unlock check, the social popup is queued only for players whose next level
        // number is at least 6 (index 5 or more), who have neither installed nor dismissed it, and
        // whose tutorial phase is Final or later, or negative.
        Octahedron.CheckUnlocks(delegate {
            GameControl.instance.CheckUnlocks();

            if (!GeneralStats.wasHopInstalled.content && !GeneralStats.dontShowAgainHop.content && GeneralStats.GetCurrentLevel().index + 1 >= 6) {
                if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0) {
                    UIController.instance.queue.Add(delegate {
                        PopupPool.Instance.ReusePopup<SocialCatPopup>().PrepareForHappyHop();
                    });
                }
            }
        });

		// First launch only: switch the UI to the intro state, disable gameplay, spawn the intro
		// prefab and save the flag so later launches skip this.
		if(!firstInit.content) {
			UIController.uiState = UIState.IntroFX;
			SetupAnim(false);
			Instantiate(anim);
			firstInit.SetValue(true, false);
		}

		// Cleared on every launch, so anim cannot be instantiated again after Start.
		anim = null;

        // On a first launch uiState is IntroFX, so this is skipped and StartGame must be called
        // from elsewhere.
        if (Curtain.instance == null && UIController.uiState == UIState.PreGame)
        {
            StartGame();
        }

    }

	/// <summary>
	/// Enables input through the event system and moves the UI to the main state.
	/// </summary>
	public void StartGame() {
		
		eventSystem.SetActive(true);
		UIController.uiState = UIState.Main;
	}

	/// <summary>
	/// Turns the listed behaviours, objects, current zone and boat on or off together; false hides
	/// gameplay during the intro.
	/// </summary>
	public void SetupAnim(bool _mode) {
		
		for(int i = 0; i < disableAnim.Length; i++) {
			disableAnim[i].enabled = _mode;
		}
		for(int i = 0; i < disableAnimObjects.Length; i++) {
            disableAnimObjects[i].SetActive(_mode);
        }

		GameControl.instance.currentZone.gameObject.SetActive(_mode);
		GameControl.instance.boat.gameObject.SetActive(_mode);
        
    }

    void Update() {
        // Reapplied every frame, keeping the frame cap at 60.
        Application.targetFrameRate = 60;
    }

    void OnApplicationFocus(bool status) {
        // Losing focus records that the player left the app.
        if (!status) {
            SocialManager.leftApp = true;
        }
    }
}
