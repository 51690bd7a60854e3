/*
 * Runs the daily-quests panel. It mirrors the three quests held in DailySystem into title,
 * description, progress, icon and claim-button widgets. It lets the player claim each quest's
 * reward, open the final chest once all three are claimed, and reroll the quests through a
 * rewarded ad or hard coins. Awake builds the icon lookup and stores the static instance, and
 * Start subscribes to the Android back stack and sets up the reset buttons. Update animates icons,
 * chest and claim buttons every frame and refreshes timers and quests once per second. Closing
 * goes through Back, which destroys the whole quest canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestsBoard : Interface
{
    /// <summary>
    /// Assigned in Awake; holds the most recently awoken board.
    /// </summary>
    public static QuestsBoard instance;

    public Button[] currentQuestsButtons;
    public Quest[] currentQuests;

    public Image timerFillBackgroundImage;
    public Image inactiveTimerFillBackgroundImage;
    public Text timerTimeLeftText;
    public Text inactiveTimerTimeLeftText;
    public Canvas questCanvas;

    public GameObject activeChestTimerGO;
    public GameObject inactiveChestTimerGO;

    [Header("Icons")]

    public GameObject[] quest1Icons = new GameObject[2];
    public GameObject[] quest2Icons = new GameObject[3];
    public GameObject[] quest3Icons = new GameObject[4];

    [Header("Reset texts")]

    public Text instructionText;
    public GameObject openMeTextGO;

    [Header("Reset Buttons")]

    public GameObject resetQuestsButtonGO;
    public Text resetNowText;
    public Text resetQuestText;

    public GameObject resetQuestsHardButtonGO;
    public Text resetNowHardText;
    public Text resetQuestHardText;
    public Text resetHardQuantityText;

    /// <summary>
    /// Three rows, one per quest, indexed by the quest kind in DailySystem.quests, with kind -5
    /// mapped to slot 3.
    /// </summary>
    private GameObject[][] questsIcons;
    public GameObject chest;

    /// <summary>
    /// Slots 0 to 2 are the idle-animated parents of the quest icons; slot 3 belongs to the chest.
    /// </summary>
    public GameObject[] iconsIdlePartents;

    public GelatinaStartFX gelatina;

    /// <summary>
    /// Seconds since the last full refresh in Update; a value above 1 triggers the next one.
    /// </summary>
    private float updateUITimer;
    /// <summary>
    /// Blocks CloseOutside while positive; counts down in Update and is set to 0.5 by Suscribe and
    /// Start.
    /// </summary>
    private float closeCooldown = 1f;

    public Image[] currentQuestsButtonsImage;
    public Material greyScaleMaterial;

    public Image[] currentQuestsIconBackground;
    public Color normalIconBackgroundColor;
    public Color finishedIconBackgroundColor;

    /// <summary>
    /// Chest idle-animation time, fed back into GameControl.Idle each frame.
    /// </summary>
    private float idleTime = 0f;
    private float[] iconIdleTimes = new float[] { 0f, 0f, 0f };

    #region Awake, Start, Update

    private void Awake()
    {
        instance = this;

        questCanvas.worldCamera = Camera.main;

        // 43200 seconds is twelve hours, so this is the elapsed fraction of the twelve-hour window
        // since DailySystem.startTime, clamped to 0..1.
        timerFillBackgroundImage.fillAmount = Mathf.Clamp(((float)GeneralStats.NowSeconds() - (float)DailySystem.startTime.content) / 43200f, 0f, 1f);
        inactiveTimerFillBackgroundImage.fillAmount = Mathf.Clamp(((float)GeneralStats.NowSeconds() - (float)DailySystem.startTime.content) / 43200f, 0f, 1f);
        // Remaining seconds of the window: with startTime 1000 and now 22600, 1000 + 43200 - 22600
        // = 21600 seconds are left.
        timerTimeLeftText.text = GeneralStats.TimeLeftToString((long)Mathf.Ceil(DailySystem.startTime.content + 43200L - GeneralStats.NowSeconds()));
        inactiveTimerTimeLeftText.text = GeneralStats.TimeLeftToString((long)Mathf.Ceil(DailySystem.startTime.content + 43200L - GeneralStats.NowSeconds()));

        updateUITimer = 1f;
        questsIcons = new GameObject[3][] { new GameObject[] { quest1Icons[0], quest1Icons[1] }, new GameObject[] { quest2Icons[0], quest2Icons[1], quest2Icons[2], quest2Icons[3] }, new GameObject[] { quest3Icons[0], quest3Icons[1], quest3Icons[2], quest3Icons[3] } };
        UpdateQuestIcon(0);
        // Runs one Update pass right away; with the timer primed to 1 above, the refresh branch
        // runs as soon as any frame time is added.
        Update();

        questCanvas.worldCamera = Camera.main;

        Tutorial.instance.OpenQuestMenu();
    }

    /// <summary>
    /// Adds the board to the Android back stack and restarts the close cooldown. HardResetQuests
    /// removes the entry before calling Start again, so it is not added twice.
    /// </summary>
    public override void Suscribe()
    {
        BackStackAndroid.stack.Add(this);

        base.Suscribe();

        closeCooldown = 0.5f;
    }

    /// <summary>
    /// Does nothing while tutorialPhase is 22, so the panel cannot be closed at that tutorial step.
    /// </summary>
    public override void Back()
    {
        if (GeneralStats.tutorialPhase.content != 22)
        {
            MelvovexAudio.WEvent("button");

            UIController.instance.ClosedMenu();

            Tutorial.instance.CloseQuests();

            base.Back();

            Destroy(questCanvas.gameObject);
        }
    }

    /// <summary>
    /// HardResetQuests calls this again after a paid reset, so each step here must be safe to
    /// repeat.
    /// </summary>
    void Start()
    {
        Suscribe();

        // The active chest timer shows until the final chest is claimed; after that the inactive
        // one replaces it.
        if (!DailySystem.isFinalRewardReceived.content)
        {
            SetChestActiveTimer(true);
        }
        else
        {
            SetChestActiveTimer(false);
        }

        // Tutorial phases 0 to 23 hide the paid reset; negative phases and phases above 23 count
        // as past the tutorial.
        if (GeneralStats.tutorialPhase.content <= 23 && GeneralStats.tutorialPhase.content >= 0)
        {
            resetQuestsHardButtonGO.SetActive(false);
        }
        else
        {
            UpdateCoinsColor();

            // When all three quests are fully progressed and the chest is claimed,
            // resetNowHardText shows instead of resetQuestHardText.
            if (DailySystem.currentQuests[0].progress >= 1 && DailySystem.currentQuests[1].progress >= 1 && DailySystem.currentQuests[2].progress >= 1 && DailySystem.isFinalRewardReceived.content)
            {
                resetNowHardText.gameObject.SetActive(true);
                resetQuestHardText.gameObject.SetActive(false);
            }
            else
            {
                resetNowHardText.gameObject.SetActive(false);
                resetQuestHardText.gameObject.SetActive(true);
            }

            resetQuestsHardButtonGO.SetActive(true);
            resetHardQuantityText.text = ResetPrice(DailySystem.hardResetTimes.content).ToString();
        }

        // 2 is above the 1-second threshold, so the Update call below refreshes timers and quests
        // at once.
        updateUITimer = 2f;
        closeCooldown = 0.5f;
        Update();
    }

    void Update()
    {
        updateUITimer += Time.deltaTime;

        AnimateCompleteQuestsIcons();
        AnimateFinalRewardChest();

        RewardButtonsBreather();

        if (updateUITimer > 1f)
        {
            updateUITimer = 0f;
            // This fill is the remaining fraction. With half the window elapsed it is 1 - 0.5 =
            // 0.5, and it reaches 0 when the window ends.
            timerFillBackgroundImage.fillAmount = 1 - (Mathf.Clamp01(((float)GeneralStats.NowSeconds() - (float)DailySystem.startTime.content) / 43200f));
            inactiveTimerFillBackgroundImage.fillAmount = 1 - (Mathf.Clamp01(((float)GeneralStats.NowSeconds() - (float)DailySystem.startTime.content) / 43200f));
            timerTimeLeftText.text = GeneralStats.TimeLeftToString((long)Mathf.Ceil(DailySystem.startTime.content + 43200L - GeneralStats.NowSeconds()));
            inactiveTimerTimeLeftText.text = GeneralStats.TimeLeftToString((long)Mathf.Ceil(DailySystem.startTime.content + 43200L - GeneralStats.NowSeconds()));

            // The ad reset is offered only outside tutorial phases 0 to 23, only while resetDone
            // is false, and only while a rewarded ad is ready.
            bool activeResetQuestButton = (GeneralStats.tutorialPhase.content > 23 || GeneralStats.tutorialPhase.content < 0) && !DailySystem.resetDone.content && Publi.ready;

            if (resetQuestsButtonGO.activeSelf != activeResetQuestButton)
            {
                resetQuestsButtonGO.SetActive(activeResetQuestButton);
            }

            // Runs after the button state is settled, because OnQuestProgressUpdated reads
            // resetQuestsButtonGO.activeSelf.
            OnQuestProgressUpdated();
        }

        if (resetQuestsButtonGO.activeSelf)
        {
            // The ad-reset button pulses between scale 0.9 and 1.1 on a one-second cycle when
            // every quest reward and the chest have been claimed.
            if (DailySystem.currentQuests[0].state.content > 0 && DailySystem.currentQuests[1].state.content > 0 && DailySystem.currentQuests[2].state.content > 0 && DailySystem.isFinalRewardReceived.content)
            {
                resetQuestsButtonGO.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1.0f));
            }
            else
            {
                resetQuestsButtonGO.transform.localScale = Vector3.one;
            }
        }

        if (closeCooldown > 0)
        {
            closeCooldown -= Time.deltaTime;
        }
    }

    #endregion

    #region Quests

    /// <summary>
    /// Refreshes a quest when its kind is not -1, or whenever the ad-reset button is hidden. With
    /// the button shown, kind -1 quests keep their current widgets.
    /// </summary>
    public void OnQuestProgressUpdated()
    {
        for (int i = 0; i < 3; i++)
        {
            if (DailySystem.quests[i].content != -1 || !resetQuestsButtonGO.activeSelf)
            {
                UpdateQuestTitle(i);
                UpdateQuestDescription(i);
                UpdateQuestProgress(i);
                UpdateQuestIcon(i);
            }
        }

        UpdateCoinsColor();
    }

    public void UpdateQuestTitle(int level)
    {
        currentQuests[level].titleText.text = DailySystem.currentQuests[level].GetTitle();
    }

    public void UpdateQuestDescription(int level)
    {
        currentQuests[level].descriptionText.text = DailySystem.currentQuests[level].GetDescription();
    }

    public void UpdateQuestProgress(int level)
    {
        currentQuests[level].progressBarText.text = DailySystem.currentQuests[level].currentQuantity.content + "/" + DailySystem.currentQuests[level].targetQuantity;
        // Writes progress back into DailySystem, where Start and AnimateCompleteQuestsIcons read
        // it. With 3 of 5 done, the text is 3/5 and progress is 0.6; 7 of 5 clamps to 1.
        DailySystem.currentQuests[level].progress = Mathf.Clamp((float)DailySystem.currentQuests[level].currentQuantity.content / (float)DailySystem.currentQuests[level].targetQuantity, 0f, 1f);
        currentQuests[level].progressBarImage.fillAmount = DailySystem.currentQuests[level].progress;

        // A quest is finished when its target is reached or its state is 0 or above; state 1 means
        // its reward was claimed in GetRewardOnClick.
        if (DailySystem.currentQuests[level].targetQuantity - DailySystem.currentQuests[level].currentQuantity.content <= 0 || DailySystem.currentQuests[level].state.content > -1)
        {
            currentQuests[level].checkBox.SetActive(true);
            currentQuests[level].progressBar.SetActive(false);

            if (DailySystem.currentQuests[level].state.content == 1)
            {
                UpdateButtons(level, false, 1f, false);

                // Material and background change only when the material differs, so repeated
                // refreshes do not reassign them.
                if (currentQuestsButtonsImage[level].material != greyScaleMaterial)
                {
                    currentQuestsButtonsImage[level].material = greyScaleMaterial;
                    currentQuestsIconBackground[level].color = finishedIconBackgroundColor;
                }
            }
            else
            {
                // A finished, unclaimed quest is moved to state 0 and gets an interactable claim
                // button.
                DailySystem.currentQuests[level].state.SetValue(0, false);
                UpdateButtons(level, true, 1f, true);

                if (currentQuestsButtonsImage[level].material != null)
                {
                    currentQuestsButtonsImage[level].material = null;
                    currentQuestsIconBackground[level].color = normalIconBackgroundColor;
                }
            }
        }
        else
        {
            currentQuests[level].checkBox.SetActive(false);
            currentQuests[level].progressBar.SetActive(true);
            UpdateButtons(level, false, 1f, false);

            if (currentQuestsButtonsImage[level].material != null)
            {
                currentQuestsButtonsImage[level].material = null;
                currentQuestsIconBackground[level].color = normalIconBackgroundColor;
            }
        }
    }

    /// <summary>
    /// Hides the whole row, then shows the icon for the quest kind: kind 2 shows slot 2, and kind
    /// -5 shows slot 3.
    /// </summary>
    private void UpdateQuestIcon(int level)
    {
        for (int i = 0; i < questsIcons[level].GetLength(0); i++)
        {
            if (questsIcons[level][i] != null)
            {
                questsIcons[level][i].SetActive(false);
            }
        }

        questsIcons[level][DailySystem.quests[level].content != -5 ? DailySystem.quests[level].content : 3].SetActive(true);
    }

    /// <summary>
    /// Only the disabled color's alpha is changed; the other button colors keep their values.
    /// </summary>
    private void UpdateButtons(int index, bool interactable, float alphaTarget, bool rewardButtonActiveState)
    {
        currentQuestsButtons[index].interactable = interactable;
        currentQuestsButtons[index].colors = SetColorBlockAlpha(currentQuestsButtons[index].colors, alphaTarget);
        currentQuests[index].rewardButton.gameObject.SetActive(rewardButtonActiveState);
    }

    /// <summary>
    /// Active claim buttons pulse between scale 0.92 and 1.08 on a one-second cycle; inactive ones
    /// stay at scale 1.
    /// </summary>
    private void RewardButtonsBreather()
    {
        for (int i = 0; i < currentQuests.Length; i++)
        {
            currentQuests[i].rewardButton.transform.localScale = currentQuests[i].rewardButton.IsActive() ? Vector3.one * Mathf.Lerp(0.92f, 1.08f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1.0f)) : Vector3.one;
        }
    }

    /// <summary>
    /// ColorBlock is a struct, so the edited copy is returned and the caller has to assign it back
    /// to the button.
    /// </summary>
    private ColorBlock SetColorBlockAlpha(ColorBlock colorBlock, float targetAlpha)
    {
        ColorBlock colorBlockCopy = colorBlock;
        colorBlockCopy.disabledColor = new Color(colorBlockCopy.disabledColor.r, colorBlockCopy.disabledColor.g, colorBlockCopy.disabledColor.b, targetAlpha);
        return colorBlockCopy;
    }
    
    /// <summary>
    /// Completed but unclaimed quests get the idle animation on their parent; every other quest has
    /// its current icon reset to scale 1.
    /// </summary>
    private void AnimateCompleteQuestsIcons()
    {
        for (int i = 0; i < 3; i++)
        {
            if (DailySystem.currentQuests[i].progress >= 1f && DailySystem.currentQuests[i].state.content != 1)
            {
                iconIdleTimes[i] = GameControl.instance.Idle(iconsIdlePartents[i], questsIcons[i][DailySystem.quests[i].content != -5 ? DailySystem.quests[i].content : 3].gameObject.transform.localScale.z, iconIdleTimes[i], 0.98f, 1.05f, 2.5f);
            }
            else
            {
                questsIcons[i][DailySystem.quests[i].content != -5 ? DailySystem.quests[i].content : 3].gameObject.transform.localScale = Vector3.one;
            }
        }
    }
    
    /// <summary>
    /// Animates the chest and shows openMeTextGO only when all three rewards are claimed and the
    /// chest is still closed; otherwise the instruction text shows.
    /// </summary>
    private void AnimateFinalRewardChest()
    {
        bool showNow = true;

        for (int i = 0; i < 3; i++)
        {
            if (DailySystem.currentQuests[i].state.content < 1)
            {
                showNow = false;
            }
        }

        if (showNow && !DailySystem.isFinalRewardReceived.content)
        {
            idleTime = GameControl.instance.Idle(iconsIdlePartents[3], chest.transform.localScale.z, idleTime, 0.98f, 1.05f, 2.5f);
            openMeTextGO.SetActive(true);
            instructionText.gameObject.SetActive(false);
        }
        else
        {
            chest.transform.localScale = Vector3.one;
            openMeTextGO.SetActive(false);
            instructionText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Claims one quest. DailySystem applies the reward, the button is disabled with a
    /// disabled-color alpha of 0.8, and the state becomes 1. XP of 25, 50 or 75 is added for index
    /// 0, 1 or 2; any other index adds none.
    /// </summary>
    public void GetRewardOnClick(int questIndex)
    {
        MelvovexAudio.WEvent("button");

        DailySystem.instance.ApplyRewardQuest(questIndex);

        currentQuestsButtons[questIndex].interactable = false;
        currentQuestsButtons[questIndex].colors = SetColorBlockAlpha(currentQuestsButtons[questIndex].colors, 0.8f);
        currentQuests[questIndex].rewardButton.gameObject.SetActive(false);

        DailySystem.currentQuests[questIndex].state.SetValue(1);

        switch (questIndex)
        {
            case 0:
                GameControl.instance.AddXP(25);
                break;
            case 1:
                GameControl.instance.AddXP(50);
                break;
            case 2:
                GameControl.instance.AddXP(75);
                break;
        }
    }

    public void GetChestRewardOnClick()
    {
        // Same condition as AnimateFinalRewardChest, so clicks before all three claims or after
        // the chest was opened do nothing.
        bool showNow = true;

        for (int i = 0; i < 3; i++)
        {
            if (DailySystem.currentQuests[i].state.content < 1)
            {
                showNow = false;
            }
        }

        if (showNow && !DailySystem.isFinalRewardReceived.content)
        {
            MelvovexAudio.WEvent("button");

            UIController.doInterstitial = true;
            UIController.interstitialLocation = "lc2";
            // A roll below 0.2, about one chest in five, picks finalRewards[1]; otherwise
            // finalRewards[0] is used.
            DailySystem.instance.finalRewards[(Random.Range(0f, 1f) < 0.2f ? 1 : 0)].Apply();
            SetChestActiveTimer(false);
            DailySystem.isFinalRewardReceived.SetValue(true);
            GameControl.instance.AddXP(100);

            // Added to UIController's queue instead of run here. 60*60*24 is one day in seconds,
            // so the rate popup needs a day since it last showed. It also needs no opt-out, at
            // least 5 new cats and skins, and skin 172 in a state below 0.
            UIController.instance.queue.Add(delegate
            {
                if (GeneralStats.lastRateShowed.content + 60 * 60 * 24 < GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[172].state.content < 0)
                {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
                }
            });
        }
    }

    public void SetChestActiveTimer(bool activeChestTimer)
    {
        activeChestTimerGO.SetActive(activeChestTimer);
        inactiveChestTimerGO.SetActive(!activeChestTimer);
    }

    /// <summary>
    /// Only logs a warning when no ad is ready; the reset itself runs in the callback given to
    /// ShowRewardedAd.
    /// </summary>
    public void ResetQuests()
    {
        if (Publi.ready)
        {
            MelvovexAudio.WEvent("button");

            Publi.ShowRewardedAd(delegate
            {
                StaticAnalytics.SeenVideo(StaticAnalytics.VideoLocation.ResetQuest);
                StaticAnalytics.ResetQuests(0);

                DailySystem.isFinalRewardReceived.SetValue(false);

                DailySystem.SetNewQuests();
                DailySystem.ReloadCurrentQuests();

                // Setting resetDone keeps Update from showing the ad-reset button again in this
                // cycle.
                DailySystem.resetDone.SetValue(true);

                for (int i = 0; i < 3; i++)
                {
                    UpdateQuestTitle(i);
                    UpdateQuestDescription(i);
                    UpdateQuestProgress(i);
                }

                resetQuestsButtonGO.SetActive(false);
            });
        }
        else
        {
            Debug.LogWarning("Video not ready yet.");
        }
    }

    public void UpdateCoinsColor()
    {
        if (GeneralStats.hardCoins.content >= ResetPrice(DailySystem.hardResetTimes.content))
        {
            resetHardQuantityText.color = Color.white;
        }
        else
        {
            resetHardQuantityText.color = Color.red;
        }
    }

    /// <summary>
    /// Doubles a base of 10 for each paid reset already made: 0 gives 10, 1 gives 20, 3 gives 80.
    /// </summary>
    private int ResetPrice(int hardResetTimes)
    {
        int result = 10;

        for (int i = 0; i < hardResetTimes; i++)
        {
            result *= 2;
        }

        return result;
    }

    /// <summary>
    /// With enough hard coins, rerolls the quests, deducts the price and raises the reset count,
    /// which doubles the next price.
    /// </summary>
    public void HardResetQuests()
    {
        int price = ResetPrice(DailySystem.hardResetTimes.content);

        if (GeneralStats.hardCoins.content >= price)
        {
            StaticAnalytics.ResetQuests(price);

            MelvovexAudio.WEvent("buy");

            DailySystem.isFinalRewardReceived.SetValue(false);

            DailySystem.SetNewQuests();
            DailySystem.ReloadCurrentQuests();

            for (int i = 0; i < 3; i++)
            {
                UpdateQuestTitle(i);
                UpdateQuestDescription(i);
                UpdateQuestProgress(i);
                UpdateQuestIcon(i);
            }

            GeneralStats.AddHard(-price);
            DailySystem.hardResetTimes.SetValue(DailySystem.hardResetTimes.content + 1);
            // Removed before Start, because Start calls Suscribe, which adds the board to the back
            // stack again.
            BackStackAndroid.stack.Remove(this);
            Start();
        }
        else
        {
            MelvovexAudio.WEvent("button");

            // Without enough coins, the store opens unless one is already open. It is drawn 4
            // sorting orders above the quest canvas, with UpdateCoinsColor in its callback list.
            if (StoreBoard.instance == null)
            {
                UnityEngine.Events.UnityEvent uEvent = new UnityEngine.Events.UnityEvent();

                uEvent.AddListener(UpdateCoinsColor);
                StoreBoard sb = GameControl.instance.OpenStore();
                sb.callbackList.Add(uEvent);
                sb.ForceOrder(questCanvas.sortingOrder + 4);
            }
        }
    }

    #endregion

    public void CloseButton()
    {
        Back();
    }

    /// <summary>
    /// A tap outside is ignored until closeCooldown has run out, which is half a second after Start
    /// or Suscribe.
    /// </summary>
    public void CloseOutside()
    {
        if (closeCooldown <= 0)
        {
            Back();
        }
    }
}
