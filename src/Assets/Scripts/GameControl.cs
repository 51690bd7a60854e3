/*
 * Runs the main scene: it holds the current zone backdrop, the boat and its cat slots, and routes
 * focus changes, per-frame updates and reward checks for the rest of the game through one static
 * instance. Initialize builds the first zone through RefreshZone, which loads the zone prefab and
 * then calls ChangeBoat to replace the boat; the slot methods then seat, swap, skin and preview
 * cats on that boat. CheckUnlocks runs at startup, after each Octahedron action ends and on focus
 * regain, and grants each pending reward skin either into an open closet, onto an options flag or
 * as a queued popup. Update and LateUpdate drive bubble timing, music fading and where the boat
 * and zone sit on screen for each UI state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GameControl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts can reach this object only once Awake has run.
    /// </summary>
    public static GameControl instance;

    [HideInInspector]
    public Boat boat;
    [HideInInspector]
    public GameObject background;
    [HideInInspector]
    public ZoneMeta loadedZone;
    [HideInInspector]
    public ZoneMeta loadedBoatZone;
    [HideInInspector]
    public Zone currentZone;
    public Fishing fishing;
    public CraftSmokeFX craftSmoke;
    public GameObject maniquiPrefab;
    public SkinMeta[] seasonalSkins;
    /// <summary>
    /// Seconds left on a forced bubble display; -1 or 0 means none is running, and Update counts it
    /// down only while it is positive.
    /// </summary>
    public static float forceBubblesTimer = -1;

    /// <summary>
    /// Time of the last focus loss, in the units of GeneralStats.NowSeconds, compared against 150
    /// when focus returns.
    /// </summary>
    private long focusLostTime;

    private GameObject bottleSlots;
    //Pools
    private BubblePool bubblePool;
    

    public GameObject storeMenu;

    /// <summary>
    /// The cat in slot 0 counts as the lead; ChangeBoat uses it to decide whether the fishing rod
    /// is shown.
    /// </summary>
    public Cat leadCat {
        get {
            if (boat != null && boat.slots[0] != null) {
                return boat.slots[0].cat;
            } else {
                return null;
            }
        }
    }

    public BoatSlot mainSlot {
        get {
            if (boat != null && boat.slots[0] != null) {
                return boat.slots[0];
            } else {
                return null;
            }
        }
    }

    public void Awake() {

        instance = this;

    }

    /// <summary>
    /// Unity calls this on both focus gain and loss; notifications are rebuilt either way once
    /// Director is initialized. The else branch runs whenever focus is false or Director is not
    /// initialized, so in both cases it stamps the loss time. Example: focus lost at 1000 and
    /// regained at 1200 gives 200 &gt; 150, so the Octahedron check runs first and calls
    /// CheckUnlocks back; at 1100 the difference is 100 and CheckUnlocks runs directly.
    /// </summary>
    void OnApplicationFocus(bool focus) {

        if (Director.initialized) {
            DoNotifications();
        }

        if (focus && Director.initialized) {
            if (GeneralStats.NowSeconds() - focusLostTime > 150) {
                Octahedron.CheckUnlocks(CheckUnlocks);
            } else {
                CheckUnlocks();
            }
        } else {
            focusLostTime = GeneralStats.NowSeconds();
        }
    }

    /// <summary>
    /// Each block grants its skin only while that skin's state is 0 and its condition flag is set.
    /// The result is shown in the first place that fits: an open closet page is refreshed and its
    /// static flag set; otherwise a visible options board gets a flag; otherwise, with the tutorial
    /// phase at or past Final or negative, a popup is queued on UIController. If none of these
    /// applies, the skin is still added but nothing is shown.
    /// </summary>
    public void CheckUnlocks() {
        if (GeneralStats.wasFacebookLiked.content && GeneralStats.idSkins[170].state.content == 0) {
            SkinMeta skin = GeneralStats.idSkins[170];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null) {
                
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.facebookFlag = true;
            } else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf) {
                OptionsBoard.facebookFlag = true;
            } else if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0) {
                // Queued rather than shown at once, so the popup waits its turn in the UI queue.
                Action onEnd = delegate () {

                    MelvovexAudio.WEvent("popup");

                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GeneralStats.idSkins[170], true, true, false, false, false, false);
                };

                
                UIController.instance.queue.Add(onEnd);
            }
        }

        if (GeneralStats.wasTwitterLiked.content && GeneralStats.idSkins[169].state.content == 0) {
            SkinMeta skin = GeneralStats.idSkins[169];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null) {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.twitterFlag = true;
            } else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf) {
                OptionsBoard.twitterFlag = true;
            } else if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0) {
                Action onEnd = delegate () {

                    MelvovexAudio.WEvent("popup");

                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GeneralStats.idSkins[169], true, true, false, false, false, false);
                };


                UIController.instance.queue.Add(onEnd);
            }
        }

        if (GeneralStats.wasYoutubeLiked.content && GeneralStats.idSkins[173].state.content == 0) {
            SkinMeta skin = GeneralStats.idSkins[173];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null) {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.youtubeFlag = true;
            } else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf) {
                OptionsBoard.youtubeFlag = true;
            } else if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0) {
                Action onEnd = delegate () {

                    MelvovexAudio.WEvent("popup");

                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GeneralStats.idSkins[173], true, true, false, false, false, false);
                };


                UIController.instance.queue.Add(onEnd);
            }
        }

        if (GeneralStats.wasInstagramLiked.content && GeneralStats.idSkins[168].state.content == 0) {
            SkinMeta skin = GeneralStats.idSkins[168];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null) {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.instagramFlag = true;
            } else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf) {
                OptionsBoard.instagramFlag = true;
            } else if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0) {
                Action onEnd = delegate () {

                    MelvovexAudio.WEvent("popup");

                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GeneralStats.idSkins[168], true, true, false, false, false, false);
                };


                UIController.instance.queue.Add(onEnd);
            }
        }

        // This block needs an Octahedron.gc_id of at least four characters. Unlike the others, it
        // has no options-board or popup path, only the closet refresh.
        if (GeneralStats.idSkins[171].state.content == 0 && !string.IsNullOrEmpty(Octahedron.gc_id.content) && Octahedron.gc_id.content.Length >= 4) {
            SkinMeta skin = GeneralStats.idSkins[171];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null) {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.cloudFlag = true;

            }
        }

        // GeneralStats.wasHopInstalled adds 5 hard currency in every branch, besides the skin.
        // With the closet open, only the currency popup is queued. After the tutorial, both the
        // skin popup and the currency popup are queued, in that order. During the tutorial, the
        // currency is added without any popup.
        if (GeneralStats.wasHopInstalled.content && GeneralStats.idSkins[73].state.content == 0) {
            SkinMeta skin = GeneralStats.idSkins[73];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null) {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.hopFlag = true;

                GeneralStats.AddHard(5);

                if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0) {
                    Action onEnd = delegate () {

                        MelvovexAudio.WEvent("popup");

                        PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(5, false);
                    };

                    UIController.instance.queue.Add(onEnd);
                }

            } else if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0) {

                GeneralStats.AddHard(5);
                Action onEnd = delegate () {

                    MelvovexAudio.WEvent("popup");

                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false, false, false, false);
                };
                UIController.instance.queue.Add(onEnd);

                Action onEnd2 = delegate () {

                    MelvovexAudio.WEvent("popup");

                    PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(5, false);
                };

                UIController.instance.queue.Add(onEnd2);

            } else {
                GeneralStats.AddHard(5);
            }
            
        }

        if (GeneralStats.wasRateMade.content && GeneralStats.idSkins[172].state.content == 0) {
            SkinMeta skin = GeneralStats.idSkins[172];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null) {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.rateFlag = true;
            } else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf) {
                OptionsBoard.rateFlag = true;
            } else if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0) {
                Action onEnd = delegate () {

                    MelvovexAudio.WEvent("popup");

                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GeneralStats.idSkins[172], true, true, false, false, false, false);
                };


                UIController.instance.queue.Add(onEnd);
            }
        }

    }

    /// <summary>
    /// Clears and cancels everything before rescheduling, so repeated focus changes do not stack
    /// notifications; with notifications disabled, it only clears.
    /// </summary>
    public void DoNotifications() {
        NotificationsManager.ClearAll();
        NotificationsManager.CancelAll();

        if (Options.notificationsEnabled.content) {
            NotificationsManager.SetNotifications();
        }
    }

    /// <summary>
    /// Runs after other updates so these positions override any set during the frame. In the
    /// editor, the boat and zone follow the editor container, clamped to 0..20. For example,
    /// editOffset 5 with the container at y 18 gives 23, which clamps to 20. In full-screen menus
    /// only the boat is moved out to (50,50,50), and the normal menu puts both back at the origin.
    /// </summary>
    void LateUpdate() {
        if (EditorController.instance != null && boat.editOffset > 0) {

            float y = Mathf.Clamp(boat.editOffset + EditorController.instance.container.position.y, 0, 20);

            boat.transform.position = Vector3.up * y;
            currentZone.transform.position = Vector3.up * y;

        } else if (UIController.uiState == UIState.MenuFullScreen) {

            boat.transform.position = Vector3.one*50f;

        } else if(UIController.uiState == UIState.Menu) {

            boat.transform.position = Vector3.zero;
            currentZone.transform.position = Vector3.zero;
        }
    }

    /// <summary>
    /// The bubble timer hides the time bubble once, on the frame it crosses from positive to zero
    /// or below. Octahedron.Check and ServerConfigs.TryConnect are polled every frame while the UI
    /// is in the Menu state.
    /// </summary>
    public void Update() {

        SailorPool.Update();

        if (forceBubblesTimer > 0) {
            forceBubblesTimer -= Time.deltaTime;
            if (forceBubblesTimer <= 0) {
                BubblePool.instance.HideTimeBubble();
            }
        }

        if (UIController.uiState == UIState.Menu) {
            Octahedron.Check();


            ServerConfigs.TryConnect();

        }

        // Eases music toward full volume, or toward silence while music is off or an ad is
        // playing. At 60 fps the factor is about 0.042, so each frame closes about 4% of the
        // remaining gap.
        MelvovexAudio.musicVolume = Mathf.Lerp(MelvovexAudio.musicVolume, (Options.musicEnabled.content && !Publi.onVideo && !Publi.onInterstitial ? 1 : 0), Time.deltaTime * 2.5f);
        
        NotificationsManager.Update(Time.deltaTime);
    }

    /// <summary>
    /// SailorPool is set up before RefreshZone builds the first zone and boat. Each call adds
    /// another handler to Octahedron.actionEnd, which clears the cloud-check veil when needed and
    /// reruns CheckUnlocks.
    /// </summary>
    public void Initialize() {
        SailorPool.Initialize(transform, maniquiPrefab);

        RefreshZone(GeneralStats.currentZone.content);

        BottleSlots.instance.Initialize();

        Octahedron.actionEnd += (success) => {

            if (CatPopup.checkingCloud) {
                CatPopup.checkingCloud = false;
                Veil.instance.DisableVeil();
            }

        

            CheckUnlocks();
        };

        CheckUnlocks();

        // The flag is cleared before the coin is awarded, so one set flag yields a single coin and
        // popup.
        if (GeneralStats.sharedCoin.content) {
            GeneralStats.sharedCoin.SetValue(false);

            GeneralStats.AddHard(1);

            Action onEnd = delegate () {

                MelvovexAudio.WEvent("popup");

                PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(1, false);
            };

            UIController.instance.queue.Add(onEnd);

        }

        // Index + 1 >= 7 means the level index is at least 6. The month gives a slot 0..11 in
        // seasonalPopupsShowed, and it is marked before the popup is queued so that slot's popup
        // is not queued again. During the tutorial nothing is marked, so the popup can still come
        // later.
        if (GeneralStats.GetCurrentLevel().index + 1 >= 7) {

            if (!GeneralStats.seasonalPopupsShowed.prefs[DateTime.Now.Month - 1].content) {
                if (GeneralStats.tutorialPhase.content >= (int)TutorialPhase.Final || GeneralStats.tutorialPhase.content < 0) {

                    GeneralStats.seasonalPopupsShowed.prefs[DateTime.Now.Month - 1].SetValue(true);

                    Action onEnd = delegate () {

                        MelvovexAudio.WEvent("popup");

                        PopupPool.Instance.ReusePopup<SeasonPopup>().PrepareForSeason();
                    };

                    UIController.instance.queue.Add(onEnd);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds only when no zone is loaded, the index differs or _force is set, so calling it
    /// again with the current zone does nothing. The bubble pool prefab is created once and only
    /// reset afterwards. The old backdrop is destroyed before the prefab named after the zone meta
    /// is loaded from Resources/Zones. Then the zone's first boat is rebuilt in its saved equipped
    /// state.
    /// </summary>
    public void RefreshZone(int _newZone, bool _force = false) {

        if (loadedZone == null || loadedZone.index != _newZone || _force) {
            loadedZone = GeneralStats.zoneMetas[_newZone];

            if (bubblePool == null) bubblePool = Instantiate(Resources.Load("Proto/BubblePool") as GameObject).GetComponent<BubblePool>();

            bubblePool.ResetPool();

            if (background != null) Destroy(background);
            background = Instantiate(Resources.Load("Zones/" + loadedZone.name)) as GameObject;

            currentZone = background.GetComponent<Zone>();

            background.transform.position = Vector3.zero;

            loadedBoatZone = loadedZone;

            BoatMeta bMeta = loadedBoatZone.boats[0];

            ChangeBoat(bMeta, bMeta.equipedState.content);

            // Skipped before the game starts, when UIController may not exist or not be ready for
            // the upgrade display.
            if (UIController.instance != null && UIController.uiState != UIState.PreGame) {
                UIController.instance.UpgradeActive(IsUpgrading(), false);
            }

            fishing.ShowMain();
        }
        
    }

    /// <summary>
    /// Before the old boat is destroyed, each seated cat goes back to SailorPool and its slot
    /// reference is cleared. The new prefab is chosen by _meta.BoatFileName(_state) under
    /// Resources/Boats, then initialized and refreshed. The rod is grabbed only if slot 0 ends up
    /// with a cat.
    /// </summary>
    public void ChangeBoat(BoatMeta _meta, int _state) {

        fishing.HideRod();

        BubblePool.instance.ResetPool();

        if (boat != null) {
            for (int i = 0; i < boat.slots.Length; i++) {
                BoatSlot bSlot = boat.slots[i];

                if (bSlot.cat != null) {

                    SailorPool.ReturnCat( bSlot.cat);
                    bSlot.cat = null;
                }
            }

            Destroy(boat.gameObject);
        }


        boat = Instantiate( Resources.Load("Boats/" + _meta.BoatFileName(_state)) as GameObject).GetComponent<Boat>();


        boat.transform.position = Vector3.zero;
        boat.Initialize(_meta);
        boat.Refresh();

        if (leadCat != null) {
            fishing.GrabRod();
        } else {
            fishing.HideRod();
        }
    }

    /// <summary>
    /// Any positive upgradeStart value counts as an upgrade in progress.
    /// </summary>
    public bool IsUpgrading() {
        return boat.meta.upgradeStart.content > 0;
    }

    /// <summary>
    /// If the slot is occupied, the old cat is deleted and its skin is kept, then moved onto the
    /// new cat after SetupCat. The slot is saved last so the stored sailor includes the new cat.
    /// </summary>
    public void SetCat(Cat _cat, int _slotIndex) {
        Skin skinToReSkin = null;

        if (boat.slots[_slotIndex].cat != null) {
            skinToReSkin = boat.slots[_slotIndex].DeleteCat(true);
        }

        boat.slots[_slotIndex].SetupCat(_cat);
        _cat.meta.Equipped();

        if(skinToReSkin != null) { _cat.SetupSkin(skinToReSkin, boat.slots[_slotIndex]); }

        boat.slots[_slotIndex].SaveSailor();
    }

    /// <summary>
    /// Previews only: the candidate is placed in the slot, the current cat is hidden and its skin
    /// is fitted to the candidate. CancelCatPreview restores the hidden cat.
    /// </summary>
    public void SetCatPreview(Cat _cat, int _slotIndex) {

        boat.slots[_slotIndex].SettleCatTransform(_cat);
        
        if (boat.slots[_slotIndex].cat != null) {
            boat.slots[_slotIndex].HideCat();

            if(boat.slots[_slotIndex].cat.skin != null) {
                boat.slots[_slotIndex].cat.skin.SetupCat(_cat);
            }
        }
    }

    public void SwapCatsPreview(int i, int j) {

        SwapCatPreview(boat.slots[i].cat, j);
        SwapCatPreview(boat.slots[j].cat, i);
    }

    /// <summary>
    /// cat2 is read before SwapCat rewrites slot j, otherwise slot i would receive slot j's new
    /// occupant. When one side is empty, the occupied side's slot is unbound first.
    /// </summary>
    public void SwapCats(int i, int j) {

        Cat cat2 = boat.slots[j].cat;

        if(boat.slots[j].cat == null) {
            boat.slots[i].UnbindCat();
        }

        if(boat.slots[i].cat == null) {
            boat.slots[j].UnbindCat();
        }

        SwapCat(boat.slots[i].cat, j);
        SwapCat(cat2, i);
    }

    /// <summary>
    /// A null cat is skipped, so previewing a swap with an empty slot moves only the other cat.
    /// </summary>
    public void SwapCatPreview(Cat _cat, int _slotIndex) {
        if (_cat != null) {
            boat.slots[_slotIndex].SettleCatTransform(_cat);

            if (_cat.skin != null) {
                _cat.SetupSkin(_cat.skin, null);
            }
        }
    }

    void SwapCat(Cat _cat, int _slotIndex) {
        boat.slots[_slotIndex].SetupCat(_cat);
        boat.slots[_slotIndex].SaveSailor();
    }
    
    /// <summary>
    /// The skin id is recorded on the zone's first boat meta for this slot, then the previous skin
    /// is removed before the new one is set up. SetSkinPreview does the setup without either step.
    /// </summary>
    public void SetSkin(Skin _skin, int _slotIndex) {
        loadedZone.boats[0].SetSlotSkin(_skin.meta.id, _slotIndex);

        boat.slots[_slotIndex].DeletePreviousSkin();
        boat.slots[_slotIndex].SetupSkin(_skin);
    }

    public void SetSkinPreview(Skin _skin, int _slotIndex) {
        boat.slots[_slotIndex].SetupSkin(_skin);
    }

    public void CancelSkinPreview(int _slotIndex) {
        boat.slots[_slotIndex].CancelSkinPreview();
    }

    public void CancelCatPreview(int _slotIndex) {
        if(boat.slots[_slotIndex].cat != null) {
            boat.slots[_slotIndex].RestoreCat();
        }
    }

    public void DeleteCatFromSlot(int _slotIndex) {
        boat.slots[_slotIndex].DeleteCat(false);
    }

    /// <summary>
    /// Loads the prefab named after the meta from Resources/Cats and attaches the meta; the caller
    /// owns the new object.
    /// </summary>
    public Cat InstantiateCat(CatMeta _catMeta) {
        Cat cat = Instantiate(Resources.Load("Cats/" + _catMeta.name) as GameObject).GetComponent<Cat>();
        cat.meta = _catMeta;
        return cat;
    }

    public Skin InstantiateSkin(SkinMeta _skinMeta) {
        Skin skin = Instantiate(Resources.Load("Skins/" + _skinMeta.name) as GameObject).GetComponent<Skin>();
        skin.meta = _skinMeta;
        return skin;
    }

    /// <summary>
    /// No bounds are applied; a negative amount lowers xpLeft.
    /// </summary>
    public void AddXP(int xp) {
        GeneralStats.xpLeft.SetValue(GeneralStats.xpLeft.content + xp);
    }

    /// <summary>
    /// Only forces bubbles for 3 seconds when the player's bubble preference is off; with it on
    /// they already show.
    /// </summary>
    public void ForceBubbles() {
        if (!GeneralStats.bubbleActivePreference.content) {
            forceBubblesTimer = 3f;
        }
    }

    /// <summary>
    /// A running forced display is cut short without touching the saved preference; otherwise the
    /// preference is flipped and the bubbles are shown or hidden to match.
    /// </summary>
    public void ToggleBubbles() {

        if(forceBubblesTimer > 0 && !GeneralStats.bubbleActivePreference.content) {
            BubblePool.instance.HideTimeBubble();
            forceBubblesTimer = 0;
        } else {
            GeneralStats.bubbleActivePreference.SetValue(!GeneralStats.bubbleActivePreference.content);

            if (GeneralStats.bubbleActivePreference.content) {
                BubblePool.instance.Show();
            } else {
                BubblePool.instance.HideTimeBubble();
            }

        }

    }

    /// <summary>
    /// The UI state changes to PopUp before the store is created. The board is returned so the
    /// caller can set it up further.
    /// </summary>
    public StoreBoard OpenStore() {

        MelvovexAudio.WEvent("popup");
        UIController.instance.ChangeState(UIState.PopUp);

        StoreBoard storeBoard = Instantiate(storeMenu).GetComponent<StoreBoard>();

        storeBoard.coinsController.Initialize();

        return storeBoard;
    }

    #region ANIMATIONS

    
    /// <summary>
    /// Setting the Fade state right away holds the UI while the 1.5 second flash runs. The zone is
    /// refreshed without force inside the callback, so the current zone is not reloaded before its
    /// animation starts.
    /// </summary>
    public void StartBottleAnimation(int _rewardType, int _extraInfo, int _zone) {

        UIController.uiState = UIState.Fade;

        UIController.instance.flash.Fade(1.5f, delegate() {

            UIController.instance.EnterAnim();
            fishing.HideRod();

            RefreshZone(_zone);
            currentZone.StartAnim(_rewardType, _extraInfo);
        });
    }
    
    /// <summary>
    /// Returns the advanced phase, which the caller must store and pass back on the next frame. The
    /// phase wraps at 2π, and sin(5t) has period 2π/5, so the wrap causes no jump. When sin is 1,
    /// lerper is 1, giving width _baseScale*minScale and height _baseScale*maxScale. This is a
    /// squash-and-stretch with z fixed at _baseScale.
    /// </summary>
    public float Idle(GameObject GO, float _baseScale, float idleTime, float minScale, float maxScale, float speed) {

        idleTime += Time.deltaTime * speed;

        if(idleTime > Mathf.PI * 2f) {
            idleTime %= (Mathf.PI * 2f);
        }

        float lerper = (Mathf.Sin(idleTime * 5f)+1)/2f;

        Vector3 newS = new Vector3( _baseScale * Mathf.Lerp(maxScale, minScale, lerper), _baseScale * Mathf.Lerp(minScale, maxScale, lerper), _baseScale);
        GO.transform.localScale = newS;

        return idleTime;

    }

    #endregion
}
