/*
 * Runs a tap-timed fishing minigame for the lead cat and turns each successful catch into a
 * weighted random reward. Update drives a phase machine in ReduceUpdate. A cast moves Prev to
 * Wait, a timed bite opens Bitten, and a tap there starts Reel. In Reel, three taps landed while
 * the moving marker sits inside the sliding bar call Caught, while a tap outside the bar calls
 * Failed. Caught rolls one number against cumulative thresholds for shells, relic, bottle, coins
 * and wood, and its return value picks the relic sequence or one of the finish paths. LateUpdate
 * places the buoy after the phase logic has moved the marker, and the tuning values come from
 * lazily built server floats scaled by fishing level.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class Fishing : Interface {
    /// <summary>
    /// Assigned in Awake so this component can be reached statically.
    /// </summary>
    public static Fishing instance;

    public BoyaFX boyaFX;

    public RectTransform barBackground;
    public RectTransform barMain;
    public RectTransform barToken;
    public RectTransform marker;

    public Image barMainImage;

    public Transform anchor;

    public Transform rod;
    public SpriteRenderer rodRender;

    /// <summary>
    /// Hidden by moving it to (20,20,20) and shown by moving it back to the origin, as ShowMain,
    /// HideAll and ShowAll do.
    /// </summary>
    public Transform canvas;
    public Transform rodTr;

    /// <summary>
    /// Shared static flag. While it is false, the next Update reruns SetupMiniGame. It drops back
    /// to false whenever there is no lead cat, so setup repeats each frame until a lead cat exists.
    /// </summary>
    public static bool ingame = false;

    /// <summary>
    /// Length of the bite window. It is also the upper bound of the random reel retarget interval,
    /// the relic reel duration and the buoy's horizontal offset in BoyaPos.
    /// </summary>
    public const float bittenTime = 1.5f;
    [HideInInspector]
    public List<float> shadowTimes;

    /// <summary>
    /// Bottle timers indexed by how many bottles have been fished in the current zone, with the
    /// index clamped to the last entry. timersSea replaces this table when the current zone is 0.
    /// Past the table end, and outside the first four bottles of a cycle, finalBucle takes over in
    /// rotation.
    /// </summary>
    public static long[] timers = {
        60,
        120,
        180,
        300,
        360,
        540,
        900,
        1800,
        3600,
        7200,
        10800,
        21600,
        43200,
    };
    public static long[] timersSea = {
        3600,
        5,
        30,
        60,
        120,
        180,
        300,
        360,
        540,
        900,
        1800,
        3600,
        7200,
        10800,
        21600,
        43200,
    };
    public static long[] finalBucle = {
        10800,
        21600,
        43200,
    };
    /// <summary>
    /// Caps for the first four bottles of a new cycle, indexed by newCycleBottlesFished. FishBottle
    /// uses the smaller of this value and the table value.
    /// </summary>
    public static long[] dailyTimes = {
        360,
        900,
        2700,
        7200
    };

    public SpriteRenderer relicRend;
    /// <summary>
    /// World x of the marker. It is eased toward the current target on each Reel frame and keeps
    /// its value between rounds.
    /// </summary>
    static public float markerX;

    public EventSystem events;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Bar colours indexed by hits and clamped to the last entry, so the bar changes colour after
    /// each landed tap.
    /// </summary>
    public Color[] colors;

    /// <summary>
    /// Percentages. RelicProbability, ShellsProbability and Caught divide them by 100 to get
    /// chances.
    /// </summary>
    float decayRelic = 0.1f;
    float minRelicProb = 2;
    float maxRelicProb = 5;
    float decayShell = 0.1f;
    float minShellProb = 3;
    float maxShellProb = 6;

    private int hits;

    /// <summary>
    /// Server vars are loaded here as well as in Update so they exist before anything reads them.
    /// </summary>
    private void Awake() {
        instance = this;
        shadowTimes = new List<float>();
        LoadServerVars();
    }
    /// <summary>
    /// The rod goes to the lead cat unless there is no lead cat or the UI is in the Animation
    /// state. In those cases it is parked off the play area.
    /// </summary>
    public void ShowMain() {
        canvas.position = Vector3.one * 20;
        if (GameControl.instance.leadCat != null && UIController.uiState != UIState.Animation) {
            GrabRod();
        } else {
            HideRod();
        }
    }
    public void HideRod() {
        rod.SetParent(transform);
        rod.position = Vector3.one * 20;
    }
    /// <summary>
    /// Identity local transform makes the rod follow the cat. Sorting order is the cat's currentPos
    /// plus 18, so currentPos 3 gives 21.
    /// </summary>
    public void GrabRod() {
        if (GameControl.instance.leadCat != null) {
            rod.SetParent(GameControl.instance.leadCat.transform);
            rod.localPosition = Vector3.zero;
            rod.localScale = Vector3.one;
            rod.localRotation = Quaternion.identity;
            rodRender.sortingOrder = GameControl.instance.leadCat.currentPos + 14 + 5 - 1;
            FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Rest);
        }
    }
    void ShowAll() {
        canvas.position = Vector3.zero;
    }
    public void HideAll() {
        canvas.position = Vector3.one * 20;
        rod.SetParent(transform);
        rod.position = Vector3.one * 20;
    }

    [HideInInspector]
    public float reduceTime;
        
    float reduceCooldown = 0;

    float reduceBarTime;
    float reduceBarTarget;
    float reduceCharge;

    public ReducePhase reducePhase;
    bool startGame;

    /// <summary>
    /// LoadServerVars returns at once after its first run, so calling it every frame only guards
    /// against missing values.
    /// </summary>
    void Update() {
        LoadServerVars();
        if (!ingame) {
            SetupMiniGame();
            ingame = true;
        }
        if (ingame && GameControl.instance.leadCat == null) {
            ingame = false;
        }
        if (ingame) {
            ReduceUpdate();        
        }
    }

    /// <summary>
    /// Stops any bite effect, hides the bar, resets the buoy height, clears the relic sprite and
    /// returns the phase to Prev with nothing pending.
    /// </summary>
    void SetupMiniGame() {
        boyaFX.HaltBitten();
        canvasGroup.alpha = 0;
        BoyaFX.instance.targetBuoyHeight = 0.2f;
        relicRend.sprite = null;
        ReduceInitialize();
    }
    /// <summary>
    /// Works out the timer for a fished bottle and hands it to BottleSlots along with the zone and
    /// level index. Example: zone 0, cycle 0, first bottle of a new cycle gives daily 360 against
    /// table 3600, so the total is 360.
    /// </summary>
    void FishBottle() {
        int cycle = GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].content;
        
        long[]array = GeneralStats.currentZone.content == 0 ?timersSea : timers;
        
        int index = Mathf.Min(cycle, array.Length-1);
        long timer = array[index];

        long total = 0;
        // Within the first four bottles of a new cycle the daily cap wins when it is smaller.
        // Tutorial phase 6 always takes the table value.
        if(GeneralStats.newCycleBottlesFished.content < 4) {
            long daily = dailyTimes[GeneralStats.newCycleBottlesFished.content];
            total = daily >= timer || GeneralStats.tutorialPhase.content == 6 ? timer : daily;
        }
        else {
            if(cycle < array.Length) { 
                total = timer;
            }
            else {
                // With the 13-entry table, cycle 13 gives finalBucle index 0, cycle 14 gives 1,
                // cycle 15 gives 2 (43200), and cycle 16 wraps back to 0.
                int index2 = (cycle - array.Length) % finalBucle.Length;
                total = finalBucle[index2];
            }
        }
        BottleSlots.instance.BottleFished(GeneralStats.currentZone.content, GeneralStats.GetCurrentLevel().index, total);
        OnFished(QuestType.FishBottle, 1);
    }
    /// <summary>
    /// Returns 0.05 when the zone's relic total is at most 5 or at least 18, and 0.02 otherwise.
    /// </summary>
    float RelicProbability(int zone) {
        if(GeneralStats.TotalRelics(zone) <= 5 || GeneralStats.TotalRelics(zone) >= 18) {
            return maxRelicProb / 100;
        }
        return minRelicProb / 100;
    }
    /// <summary>
    /// Decays exponentially from max to min by level index. Index 0 gives (3+3)/100 = 0.06. Index 4
    /// gives normalized 10 and 3·e^-1+3 ≈ 4.10, so 0.041. High levels approach 0.03.
    /// </summary>
    float ShellsProbability() {
        float range = (maxShellProb - minShellProb);
        float normalized = GeneralStats.GetCurrentLevel().index / 40f * 100;
        return Mathf.Clamp01(((range * Mathf.Exp(-decayShell * normalized)) + minShellProb) / 100);
    }
    /// <summary>
    /// Counts the throw, rolls one reward, grants it with its popup and quest event, and returns 1
    /// for a relic, 2 for a bottle and -1 otherwise. Tutorial phases 6, 11, 14 and 19 force fixed
    /// outcomes ahead of the roll.
    /// </summary>
    int Caught() {
        GeneralStats.timesFished.SetValue(GeneralStats.timesFished.content + 1);
        GCenter.CalcPercents(6);
        float rand = UnityEngine.Random.Range(0f, 1f);
        bool freeSlot = BottleSlots.instance.FreeSlot();
        float probShells = DailySystem.ShellQuestActive() ? maxShellProb / 100 : ShellsProbability();
        float relicProb = DailySystem.RelicQuestActive() ? maxRelicProb / 100 : RelicProbability(GeneralStats.currentZone.content);
        float probWood = 0.07f;
        // True when the stored lastThrow lies ahead of now. Without a free slot, the bottle band
        // then loses probWood and the coin band gets only half of it.
        bool wasRecent = GeneralStats.lastThrow.content > GeneralStats.NowSeconds();
        MelvovexAudio.WEvent("fished", 0f, 1f, 1f);
        base.Back();
        // The zone's next relic, or null. Null removes the relic share from the bottle and coin
        // thresholds, so those bands slide down.
        relic = GeneralStats.GetRelicFromZone(GeneralStats.currentZone.content);
        int ret = -1;
        probShell = probShells;
        // These cumulative thresholds mirror the tests below, and each band's chance is the gap
        // from the previous one. Example with a free slot, a relic, shells 0.06 and relic 0.05:
        // shells below 0.06, relic below 0.11, bottle below 0.44, coins below 0.68
        // (0.63+0.03+0.02), and wood for the rest.
        probRelic = relicProb + probShells;
        probBottle = freeSlot ? 0.33f + probShells + (relic != null ? relicProb : 0) : (wasRecent ? 0 : probWood) + probShells + (relic != null ? relicProb : 0);
        probCoins = freeSlot ? 0.63f + minShellProb / 100f + (relic != null ? minRelicProb / 100f: 0) : 0.4f + (wasRecent ? probWood/2: probWood) + minShellProb / 100f + (relic != null ? minRelicProb / 100f : 0);
        randNumber = rand;
        // Builds text giving the roll, then each band's own width with its cumulative threshold in
        // parentheses.
        gui = "Tirada: " + (randNumber * 100).ToString("0.0") + "%\n";
        gui += "Shells: " + (probShell * 100).ToString("0.0") + "% (" + (probShell * 100).ToString("0.0") + "%)\n";
        gui += "Relic: " + ((probRelic - probShell) * 100).ToString("0.00") + "% (" + (probRelic * 100).ToString("0.0") + "%)\n";
        gui += "Bottle: " + ((probBottle - probRelic) * 100).ToString("0.0") + "% (" + (probBottle * 100).ToString("0.0") + "%)\n";
        gui += "Coins: " + ((probCoins - probBottle) * 100).ToString("0.0") + "% (" + (probCoins * 100).ToString("0.0") + "%)\n";
        gui += "Wood: " + ((1 - probCoins) * 100).ToString("0.0") + "% (" + (100f).ToString("0.0") + "%)";
        // Tutorial 14 grants 25 wood with no quest event and leaves ret at -1. Tutorial 19 grants
        // the relic the same way a rolled relic would.
        if(GeneralStats.tutorialPhase.content == 6 || GeneralStats.tutorialPhase.content == 11) {
            FishBottle();
            Tutorial.instance.BottleFished();
            ret = 2;
        }
        else if (GeneralStats.tutorialPhase.content == 14) {
            int qty = 25;
            GeneralStats.AddWood(qty);
            UIController.instance.queue.Insert(0, () => {
                PopupPool.Instance.ReusePopup<FishingPopup>().Wood(qty,0);
            });
            Tutorial.instance.WoodMatsFished();
        }
        else if (GeneralStats.tutorialPhase.content == 19) {
            Tutorial.instance.GotRelic();
            relic.AddOne();
            relicRend.sprite = relic.sprite;
            OnFished(QuestType.FindReliq, 1);
            GameControl.instance.AddXP(40);
            ret = 1;
        }
        else if (rand < probShells) {
            // The integer Random.Range excludes its upper bound. Level index 0 gives Range(1,2),
            // so always 1. Index 38 and above cap at 39, and 39/5 = 7 gives 1..8.
            int cristDrop = UnityEngine.Random.Range(1, Mathf.Min(GeneralStats.GetCurrentLevel().index + 1, 39)/5 + 1 + 1);
            GeneralStats.AddHard(cristDrop);
            OnFished(QuestType.FishShells, cristDrop);
            // Inserting at 0 puts this popup at the head of the UI queue.
            UIController.instance.queue.Insert(0, () => {
                PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(cristDrop, true);
            });
            UIController.doInterstitial = true;
            UIController.interstitialLocation = "lc3";
        }
        else if (rand < (relicProb + probShells) && relic != null) {
            relic.AddOne();
            relicRend.sprite = relic.sprite;
            OnFished(QuestType.FindReliq, 1);
            GameControl.instance.AddXP(40);
            ret = 1;
        }
        else if (rand < (freeSlot ? 0.33f + probShells + (relic != null ? relicProb : 0) : (wasRecent ? 0 : probWood) + probShells + (relic != null ? relicProb : 0))) {
            FishBottle();
            ret = 2;
            UIController.doInterstitial = true;
            UIController.interstitialLocation = "lc4";
        }
        else if (rand < (freeSlot ? 0.63f + minShellProb / 100f + (relic != null ? minRelicProb / 100f : 0) : 0.4f + (wasRecent ? probWood/2: probWood) + minShellProb / 100f + (relic != null ? minRelicProb / 100f : 0))) {
            // Level index 0 gives Range(3,10), so 3..9. Index 20 gives 21/5 = 4 and Range(3,22),
            // so 3..21.
            int coinDrop = UnityEngine.Random.Range(3, 3*(Mathf.Min(GeneralStats.GetCurrentLevel().index + 1, 39)/5) + 1 + 9);
            GeneralStats.AddCoins(coinDrop);
            OnFished(QuestType.FishCoins, coinDrop);
            UIController.instance.queue.Insert(0, () => {
                PopupPool.Instance.ReusePopup<FishingPopup>().Money(coinDrop, true);
            });
            UIController.doInterstitial = true;
            UIController.interstitialLocation = "lc5";
        }
        else {
            // 3..30 wood, since the upper bound is excluded.
            int amt = UnityEngine.Random.Range(3, 31);
            GeneralStats.AddWood(amt);
            OnFished(QuestType.FishWood, amt);
            UIController.instance.queue.Insert(0, () => {
                PopupPool.Instance.ReusePopup<FishingPopup>().Wood(amt,0);
            });
            UIController.doInterstitial = true;
            UIController.interstitialLocation = "lc6";
        }
        // Every call adds 10 XP. Relic outcomes have already added 40 more.
        GameControl.instance.AddXP(10);
        // A relic keeps the rod in place for the relic sequence that follows.
        if(ret != 1)ShowMain();
        return ret;
    }

    void OnFished(QuestType _questType, int _quantity) {
        DailySystem.QuestEvent(_questType, _quantity);
    }

    /// <summary>
    /// A cooldown of -1 lets ClickCatch accept the first tap, and ReduceUpdate does not tick it
    /// down.
    /// </summary>
    void ReduceInitialize() {
        reducePhase = ReducePhase.Prev;
        startGame = false;
        reduceCooldown = -1;
    }

    /// <summary>
    /// Clears the Android back stack and pushes this screen so a back press reaches Back below.
    /// </summary>
    public override void Suscribe() {
        BackStackAndroid.Instance.ClearStack();
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }
    /// <summary>
    /// A back press ends fishing only while waiting for a bite, and not in tutorial phase 3. Every
    /// other phase ignores it.
    /// </summary>
    public override void Back() {
        if(reducePhase == ReducePhase.Wait && GeneralStats.tutorialPhase.content != 3) {
            ShutDown();
            base.Back();
        }
    }
    /// <summary>
    /// Acts only from Prev. startGame makes the next ReduceUpdate enter Wait, which overwrites the
    /// reduceTime set here with a random wait.
    /// </summary>
    public void StartGame() {
        if(reducePhase == ReducePhase.Prev) {
            Suscribe();
            Tutorial.instance.Fishing();
            reduceTime = 2;
            startGame = true;
            FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Waiting);
            MelvovexAudio.WEvent("throw_rod", 0f, 1f, 1f);
            ShowAll();
        }
    }
    /// <summary>
    /// The lead cat's x plus or minus 1.5. A negative lossy x scale, meaning a mirrored rod, puts
    /// the buoy on the left.
    /// </summary>
    float BoyaPos() {
        return rod.lossyScale.x < 0 ? GameControl.instance.leadCat.transform.position.x - bittenTime : GameControl.instance.leadCat.transform.position.x + bittenTime;
    }
    /// <summary>
    /// The 1.25 s timer shakes the bar until 0.75, then ShutDown runs at zero. Fishing level drops
    /// by 2, clamped at 0, so level 1 becomes 0.
    /// </summary>
    void Failed() {
        Tutorial.instance.Failed();
        reducePhase = ReducePhase.Failed;
        MelvovexAudio.WEvent("fishing_end", 0f, 1f, 1f);
        MelvovexAudio.WEvent("reel_miss", 0f, 1f, 1f);
        reduceTime = 1.25f;
        BoyaFX.instance.targetBuoyHeight = 0.2f;
        BoyaFX.instance.SetInWater(false);
        boyaFX.HaltBitten();
        FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Rest);
        GameControl.instance.leadCat.StartExpression(Cat.CatExpressions.Dizzy, 1);
        GeneralStats.fishingLevel.SetValue(Mathf.Clamp(GeneralStats.fishingLevel.content - 2, 0, GeneralStats.fishingLevelMax));
    }
    /// <summary>
    /// Same guard as Back, plus a mouse press this frame.
    /// </summary>
    public void StopGame() {
        if(reducePhase == ReducePhase.Wait && GeneralStats.tutorialPhase.content != 3 && Input.GetMouseButtonDown(0)) {
            ShutDown();
        }
    }
    /// <summary>
    /// Returns everything to Prev. reduceTime -1 leaves no timeout pending, since Prev has no
    /// timeout case.
    /// </summary>
    public void ShutDown() {
        base.Back();
        UIController.instance.StopFishing();
        FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Rest);
        MelvovexAudio.WEvent("fishing_end", 0f, 1f, 1f);
        canvasGroup.alpha = 0;
        reducePhase = ReducePhase.Prev;
        startGame = false;
        reduceTime = -1;
        BoyaFX.instance.targetBuoyHeight = 0.2f;
        BoyaFX.instance.SetInWater(false);
        ShowMain();
        CatExpressionsCentral.instance.exclam.Clear();
        boyaFX.HaltBitten();
    }

    /// <summary>
    /// Mathf.Lerp clamps t to [0,1], so fishing level 10 and above tune like 10. Level 5 gives 0.5,
    /// which puts bar speed midway between 0.7 and 0.9.
    /// </summary>
    float difficulty => GeneralStats.fishingLevel.content/ 10f;

    /// <summary>
    /// Fills shadowTimes with a weighted count of entries. The array has 17 items, so 2 comes up
    /// 6/17 of the time and 5 comes up 1/17. An optional -2 entry adds 2 to reduceTime, which ends
    /// as the total of all durations.
    /// </summary>
    void DecideShadowTimes(bool _addFlee) {
        shadowTimes.Clear();
        reduceTime = 0;
        int[] options = new int[] {
            1,1,1,
            2,2,2,2,2,2,
            3,3,3,3,3,
            4,4,
            5,
        };
        int chosen = options[UnityEngine.Random.Range(0,options.Length)];
        if(_addFlee) {
            shadowTimes.Add(-2);
            reduceTime += 2;
        }
        for(int i = 0; i < chosen; i++) {
            // Float Random.Range includes both ends. The first entry falls in [1,2] and later ones
            // in [0.35,2].
            float val = UnityEngine.Random.Range(i == 0 ? 1 : 0.35f, 2);
            shadowTimes.Add(val);
            reduceTime += val;
        }
    }

    /// <summary>
    /// The buoy counts as in the water in every phase except Prev and Failed.
    /// </summary>
    void ReduceUpdate() {
        BoyaFX.instance.SetInWater(reducePhase != ReducePhase.Prev && reducePhase != ReducePhase.Failed);
        // Returns early so the fresh 1–8 s wait is not reduced this frame.
        if (reducePhase == ReducePhase.Prev && startGame) {
            reducePhase = ReducePhase.Wait;
            reduceTime = UnityEngine.Random.Range(1f, 8f);
            BoyaFX.instance.targetBuoyHeight = 0.2f;
            BoyaFX.instance.SetInWater (true);
            startGame = false;
            return;
        }
        else if(reducePhase == ReducePhase.Bitten) {
            // A tap during the bite starts Reel. The first retarget comes within 0.5–1.5 s, the
            // bar phase starts at 0.5 (the later assignment wins), the width comes from L1, and
            // the hit count resets.
            if(Input.GetMouseButtonDown(0)) {
                Tutorial.instance.Baited();
                reducePhase = ReducePhase.Reel;
                reduceTime = UnityEngine.Random.Range(0.5f, bittenTime);
                reduceBarTarget = UnityEngine.Random.value;
                reduceBarTime = 0;

                MelvovexAudio.WEvent("fishing_start", 0f, 1f, 1f);
                FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Reel);
                canvasGroup.alpha = 1;
                boyaFX.Bitten();
                reduceBarTime = 0.5f;
                reduceCharge = Mathf.Lerp(minL1.content, maxL1.content, difficulty);
                hits = 0;
                reduceCooldown = -1;
                barMainImage.color = colors[0];

                if (GeneralStats.tutorialPhase.content == 4) {
                    QuestNotification.instance.TutorialText(Localization.GetText("tutorial", 2).Replace("{0}", Localization.GetText("tutorial", 3)).Replace("{1}", ColorUtility.ToHtmlStringRGBA(barMainImage.color)));
                }
                return;
            }
        } 
        else if (reducePhase == ReducePhase.Relic) {
            if (Input.GetMouseButtonDown(0)) {
                // The tap counts only once LateUpdate has eased the buoy within 0.1 of the anchor
                // x. Earlier taps are ignored.
                if (Mathf.Abs(boyaFX.transform.localPosition.x - BoyaFX.instance.anchorTr.position.x) < 0.1f) {
                    reducePhase = ReducePhase.RelicReel;
                    FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.RelicReel);
                    reduceTime = bittenTime;
                }
            }
        }
        else if (reducePhase == ReducePhase.Failed) {
            // Failed starts at 1.25, so the bar shakes for the first 0.5 s and then stays centred
            // until ShutDown.
            if (reduceTime > 0.75f) {
                canvasGroup.transform.localPosition = UnityEngine.Random.insideUnitCircle * 20;
            }
            else {
                canvasGroup.transform.localPosition = Vector3.zero;
            }
        }
        // Ticks only while non-negative. Crossing below zero shows the marker again.
        if(reduceCooldown >= 0) {
            reduceCooldown -= Time.deltaTime;
            if(reduceCooldown < 0) {
                marker.gameObject.SetActive(true);
            }
        }

        // World x limits shared by the marker and the bar.
        const float minMPos = -1.86f;
        const float maxMPos = 2.54f;

        if (reducePhase == ReducePhase.Reel) {
            float targetMarkerX = Mathf.Lerp(minMPos, maxMPos, reduceBarTarget);
            // Exponential ease toward the target. The rate is 2·ansiedad per second: 0.6 at
            // difficulty 0 and 1.5 at difficulty 1 with the LoadServerVars values.
            markerX = Mathf.Lerp(markerX, targetMarkerX, Time.deltaTime * 2 * Mathf.Lerp(minAnsiedad.content, maxAnsiedad.content, difficulty));
            marker.transform.position = new Vector3(markerX, marker.transform.position.y, 0);

            // reduceBarTime cycles through [0,2). percent ping-pongs, so 0.4 stays 0.4 and 1.5
            // gives 0.5, moving the bar right and then back.
            reduceBarTime += Time.deltaTime * Mathf.Lerp(minVel.content, maxVel.content, difficulty);
            if(reduceBarTime > 2){
                reduceBarTime -= 2;
            }
            float percent = reduceBarTime < 1? reduceBarTime : 1 - (reduceBarTime - 1);
            // dist is the token's offset from the bar. Insetting the span by dist keeps the hit
            // window inside the limits, and a tap hits when the marker lies within dist of the
            // bar.
            float dist = barToken.position.x - barMain.position.x;
            float actualStart = Mathf.Lerp(-1.86f + dist, 2.54f - dist, percent);
            barMain.transform.position = new Vector3(actualStart, barMain.transform.position.y, 0);
            // Width is 180·charge, giving 180, about 120.6 and 72 for hit stages 0, 1 and 2 with
            // the LoadServerVars values.
            barMain.sizeDelta = new Vector2(Mathf.Lerp(0,180,reduceCharge), barMain.sizeDelta.y);
            
            if(Input.GetMouseButtonDown(0)) {
                if(markerX > actualStart - dist && markerX < actualStart + dist) {
                    ClickCatch();
                }
                else {
                    Failed();
                }
            }
            
            Color fromC;
            fromC = colors[Mathf.Clamp(hits, 0, colors.Length - 1)];
            
            if (GeneralStats.tutorialPhase.content == 4) {
                QuestNotification.instance.TutorialText(Localization.GetText("tutorial", 2).Replace("{0}", Localization.GetText("tutorial", Mathf.Clamp(hits, 0, colors.Length-1) + 3)).Replace("{1}", ColorUtility.ToHtmlStringRGBA(barMainImage.color)));
            }
            barMainImage.color = fromC;
        }
        // Shared countdown. When it reaches zero, the current phase's timeout case runs.
        reduceTime -= Time.deltaTime;
        if (reduceTime <= 0) {
            switch (reducePhase) {
                // Wait timed out, so the fish bites. The buoy dips to 0.1 and the player has
                // bittenTime to tap.
                case ReducePhase.Wait:
                    BoyaFX.instance.targetBuoyHeight = 0.1f;
                    reduceTime = bittenTime;
                    reducePhase = ReducePhase.Bitten;
                    MelvovexAudio.WEvent("bite", 0f, 1f, 1f);
                    FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Bitten);
                    boyaFX.splashParticles.Emit(30);
                    boyaFX.ripples.Emit(3);
                    break;
                // The bite was missed, so play returns to Wait with a fresh 1–8 s wait.
                case ReducePhase.Bitten:
                    BoyaFX.instance.targetBuoyHeight = 0.2f;
                    reduceTime = UnityEngine.Random.Range(1f, 8f);
                    reducePhase = ReducePhase.Wait;
                    MelvovexAudio.WEvent("waiting_miss", 0f, 1f, 1f);
                    FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Failed);
                    break;
                case ReducePhase.Reel:
                    // At difficulty 0 the interval is scaled by 1/0.3 ≈ 3.33, and at difficulty 1
                    // by 1/0.75 ≈ 1.33.
                    reduceTime = UnityEngine.Random.Range(0.5f, bittenTime) * Mathf.Lerp(1f/minAnsiedad.content, 1f/maxAnsiedad.content, difficulty);
                    // Shifting by 0.25–0.75 and wrapping always moves the target at least 0.25
                    // away. For example, 0.9 + 0.5 gives 0.4.
                    reduceBarTarget = (reduceBarTarget + UnityEngine.Random.Range(0.25f, 0.75f)) % 1;
                    break;
                case ReducePhase.Failed:
                    ShutDown();
                    break;
                case ReducePhase.RelicReel:
                    DoRelicPopups();
                    FinishFishingSequence();
                    break;
            }
        }
    }
    /// <summary>
    /// Taps inside the 0.25 s cooldown are ignored. The third landed tap ends the reel.
    /// </summary>
    private void ClickCatch() {
        if (reduceCooldown <= 0) {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            hits++;
            switch (hits) {
                case 1: reduceCharge = Mathf.Lerp(minL2.content, maxL2.content, difficulty); break;
                case 2: reduceCharge = Mathf.Lerp(minL3.content, maxL3.content, difficulty); break;
            }
            // Restarts the bar at a random point of its cycle.
            reduceBarTime = UnityEngine.Random.Range(0f, 2f);
            reduceCooldown = 0.25f;
            if (hits >= 3) {
                Tutorial.instance.Fished();
                int ret = Caught();
                // Fishing level rises by 1, clamped to fishingLevelMax.
                GeneralStats.fishingLevel.SetValue(Mathf.Clamp(GeneralStats.fishingLevel.content + 1, 0, GeneralStats.fishingLevelMax));
                boyaFX.HaltBitten();
                canvasGroup.alpha = 0;
                MelvovexAudio.WEvent("fishing_end", 0f, 1f, 1f);
                // A bottle result takes the delayed finish, which does not call StopFishing.
                if(ret == 1) {
                    StartRelicSequence();
                }
                else if (ret == 2) {
                    FinishFishingSequence(true);
                }
                else {
                    FinishFishingSequence();
                }
            }
        }
    }
    /// <summary>
    /// Clears the relic sprite, shows the inner buoy, returns to Prev and puts the rod back. Only
    /// the non-delayed path calls StopFishing.
    /// </summary>
    private void FinishFishingSequence(bool delayed = false) {
        relicRend.sprite = null;
        BoyaFX.instance.innerBuoy.enabled = true;
        if (!delayed) {
            UIController.instance.StopFishing();
        }
        reducePhase = ReducePhase.Prev;
        BoyaFX.instance.SetInWater(false);
        BoyaFX.instance.targetBuoyHeight = 0.2f;
        FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Rest);
        ShowMain();
    }
    /// <summary>
    /// reduceTime -1 means nothing times out until the relic tap starts RelicReel. Boat slots from
    /// index 1 show the Discover expression, and slot 0 is skipped.
    /// </summary>
    private void StartRelicSequence() {
        BoyaFX.instance.innerBuoy.enabled = false;
        reducePhase = ReducePhase.Relic;
        FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.RelicBitten);
        reduceTime = -1;
        for (int i = 1; i < GameControl.instance.boat.slots.Length; i++) {
            if(GameControl.instance.boat.slots[i].animCat != null) {
                GameControl.instance.boat.slots[i].animCat.StartExpression(Cat.CatExpressions.Discover, -1);
            }
        }
    }
    /// <summary>
    /// Inserting the relic popup at 0 and the skin popup at 1 keeps the skin right after the relic.
    /// The skin is granted only when the zone has no relic left.
    /// </summary>
    private void DoRelicPopups() {
        for (int i = 1; i < GameControl.instance.boat.slots.Length; i++) {
            if (GameControl.instance.boat.slots[i].animCat != null) {
                GameControl.instance.boat.slots[i].animCat.StartExpression(Cat.CatExpressions.Normal, -1);
            }
        }
        UIController.instance.queue.Insert(0, () => {
            MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
            PopupPool.Instance.ReusePopup<RelicPopup>().PrepareForRelic(relic, true, true, false, false);
        });
        if (GeneralStats.GetRelicFromZone(GeneralStats.currentZone.content) == null) {
            GeneralStats.zoneMetas[GeneralStats.currentZone.content].relicSkin.AddOne();
            UIController.instance.queue.Insert(1, () => {
                MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GeneralStats.zoneMetas[GeneralStats.currentZone.content].relicSkin, true, true, false, false, false, false);    
            });
            UIController.instance.queue.Add(()=>{
                // The rate popup is appended last. It shows only if more than 86400 s have passed
                // since it was last shown, it was not dismissed for good, there are at least 5 new
                // cats and skins, and idSkins[172] has state 0.
                if (GeneralStats.lastRateShowed.content + 86400 < GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[172].state.content == 0) {
                    MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                    PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
                }
            });
        }   
        UIController.doInterstitial = true;
        UIController.interstitialLocation = "lc7";
    }

    /// <summary>
    /// Runs after Update. In Reel the buoy's local x copies the marker's world x, and
    /// boyaFX.LateUpdate is called directly so its effects use the new position this frame.
    /// </summary>
    void LateUpdate() {
        if (reducePhase == ReducePhase.Reel) {
            boyaFX.transform.localPosition = new Vector3(marker.transform.position.x, boyaFX.transform.localPosition.y, boyaFX.transform.localPosition.z);
            boyaFX.LateUpdate();
        }
        else if(reducePhase == ReducePhase.Relic || reducePhase == ReducePhase.RelicReel) {
            // Eases toward the anchor at 5·deltaTime per frame, which the relic tap check depends
            // on.
            boyaFX.transform.localPosition = new Vector3(Mathf.Lerp(boyaFX.transform.localPosition.x, BoyaFX.instance.anchorTr.position.x, Time.deltaTime * 5), boyaFX.transform.localPosition.y, boyaFX.transform.localPosition.z);
            boyaFX.LateUpdate();
        }
    }

    /// <summary>
    /// Tuning pairs interpolated by difficulty: Vel sets bar speed, L1–L3 set the bar width per hit
    /// stage, and Ansiedad sets the marker ease rate and the retarget interval.
    /// </summary>
    ServerFloat minVel;
    ServerFloat maxVel;
    ServerFloat minL1;
    ServerFloat maxL1;
    ServerFloat minL2;
    ServerFloat maxL2;
    ServerFloat minL3;
    ServerFloat maxL3;
    ServerFloat minAnsiedad;
    ServerFloat maxAnsiedad;

    /// <summary>
    /// Built once, guarded by minVel being null. Each server float gets a key and a float.
    /// </summary>
    void LoadServerVars() {
        if(minVel == null) {
            minVel = new ServerFloat("fishing_minVel", 0.7f, ServerConfigs.ProviderType.Any);
            maxVel = new ServerFloat("fishing_maxVel", 0.9f, ServerConfigs.ProviderType.Any);
            minL1 = new ServerFloat("fishing_minL1", 1f, ServerConfigs.ProviderType.Any);
            maxL1 = new ServerFloat("fishing_maxL1", 1f, ServerConfigs.ProviderType.Any);
            minL2 = new ServerFloat("fishing_minL2", 0.67f, ServerConfigs.ProviderType.Any);
            maxL2 = new ServerFloat("fishing_maxL2", 0.67f, ServerConfigs.ProviderType.Any);
            minL3 = new ServerFloat("fishing_minL3", 0.4f, ServerConfigs.ProviderType.Any);
            maxL3 = new ServerFloat("fishing_maxL3", 0.4f, ServerConfigs.ProviderType.Any);
            minAnsiedad = new ServerFloat("fishing_minAnsiedad", 0.3f, ServerConfigs.ProviderType.Any);
            maxAnsiedad = new ServerFloat("fishing_maxAnsiedad", 0.75f, ServerConfigs.ProviderType.Any);
        }
    }
    /// <summary>
    /// Draws an IMGUI row with square "-" and "+" buttons as tall as the rect at each end, both
    /// clamped to [_min,_max]. The middle button shows text and value and returns _default. Value
    /// 0.5, step 0.1 and max 0.55 give 0.55 on "+".
    /// </summary>
    float DoSelector(Rect _res, string _text, float _value, float _min, float _max, float _default, float _incr) {
        float ret = _value;
        float bw = _res.height;
        Rect res = new Rect(_res.x, _res.y, bw, bw);
        if (GUI.Button(res, "-")) {
            ret = Mathf.Clamp(ret - _incr, _min, _max);
        }        
        res = new Rect(_res.x + (_res.width - bw), _res.y, bw, bw);
        if (GUI.Button(res, "+")) {
            ret = Mathf.Clamp(ret + _incr, _min, _max);
        }        
        res = new Rect(_res.x + bw, _res.y, _res.width - bw * 2, bw);
        if (GUI.Button(res, _text + "\n" + _value.ToString("0.00"))) {
            ret = _default;
        }
        return ret;
    }
    /// <summary>
    /// Text rebuilt by Caught from the last roll.
    /// </summary>
    string gui = "hola";
    public GUIStyle myStyle; 

    bool panel = false;

    /// <summary>
    /// Cumulative thresholds and the roll from the last Caught call.
    /// </summary>
    float probShell = 0;
    float probRelic = 0;
    float probBottle = 0;
    float probCoins = 0;
    float randNumber = 0;

    /// <summary>
    /// The current zone's relic, picked in Caught and reused by the relic branch and DoRelicPopups.
    /// </summary>
    RelicMeta relic;
}
