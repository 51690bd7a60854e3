/*
 * Manages one seat on the boat: the sailor or NPC shown there, its pooled speech bubble, and a
 * saved countdown that yields a reward when tapped. Initialize stores the slot meta and index, and
 * the first call also builds the shared reward values. Refresh and SetupCat keep the pooled cat
 * and the bubble in line with the meta. The countdown lives in the meta as a start time plus
 * seconds left: a start of zero or below means it is not running, and the slot is ready once start
 * plus left is at or before now. Update and RefreshNPC keep the bubble text, notification and cat
 * excitement current, and CatPressed pays out and restarts the timer.
 */
using UnityEngine;
using LitJson;

[ExecuteInEditMode]
public class BoatSlot : MonoBehaviour
{
    /// <summary>
    /// Shared by all slots and null until the first Initialize call creates it.
    /// </summary>
    static public ServerFloat r_hardProb = null;

    public int renderOrder;
    public string renderLayer = "Default";
    public float sunk = 10f;
    public bool main;
    public SpriteRenderer rend;
    public Transform bubblePos;

    [HideInInspector]
    public SlotMeta meta;
    public Cat cat;
    public Cat secondaryCat;
    [HideInInspector]
    public bool isShowingCatPreview, isShowingSkinPreview;
    private Bubble bubble;
    private int index;

    /// <summary>
    /// Defaults passed to the ServerInt and ServerFloat values built in InitializeAll.
    /// </summary>
    private const float hardProb = 0.10f;
    private const float woodProb = 0.45f;
    private const int baseWood = 50;
    private const int baseCoin = 100;
    private const int baseHard = 3;

    private static ServerFloat r_woodProb;
    private static ServerInt r_baseWood;
    private static ServerInt r_baseCoin;
    private static ServerInt r_baseHard;
    private static ServerInt r_woodPerLevel;
    private static ServerInt r_coinPerLevel;
    private static ServerInt r_hardPerLevel;

    /// <summary>
    /// Guards InitializeAll so the shared values are built only on the first call, not once per
    /// slot.
    /// </summary>
    private static bool initialised = false;

    public bool scenarioNPC
    {
        get
        {
            return meta != null && meta.npcSlot;
        }
    }
    public Cat animCat
    {
        get
        {
            return cat == null ? secondaryCat : cat;
        }
    }
    /// <summary>
    /// True once the countdown has run out, meaning start plus left is not greater than now.
    /// Example: start 1000 and left 300 give true at now 1300 and false at now 1299.
    /// </summary>
    public bool hasNotification
    {
        get
        {
            return meta != null && meta.timerStartPref != null && meta.timerLeftPref != null && !( meta.timerStartPref.content + meta.timerLeftPref.content > GeneralStats.NowSeconds() );
        }
    }

    public void Initialize(SlotMeta _meta, int _index)
    {
        meta = _meta;
        index = _index;
        InitializeAll();
    }
    /// <summary>
    /// CatPressed reads these statics, so at least one Initialize call must run before any reward
    /// is paid.
    /// </summary>
    static void InitializeAll()
    {
        if(!initialised)
        {
            r_baseWood = new ServerInt("bottle_basewood", baseWood, ServerConfigs.ProviderType.Any);
            r_baseCoin = new ServerInt("bottle_basecoin", baseCoin, ServerConfigs.ProviderType.Any);
            r_baseHard = new ServerInt("bottle_basehard", baseHard, ServerConfigs.ProviderType.Any);
            r_woodProb = new ServerFloat("bottle_probwood", woodProb, ServerConfigs.ProviderType.Any);
            r_hardProb = new ServerFloat("bottle_probhard", hardProb, ServerConfigs.ProviderType.Any);
            initialised = true;
        }
    }
    void Start()
    {
        if(cat != null)
        {
            SettleCatTransform(cat);
        }
    }
    /// <summary>
    /// Covers three cases. With no sailor in the meta and no NPC, any shown cat goes back to the
    /// pool. Otherwise a shown cat whose meta differs is swapped for a pooled one, and a non-main
    /// slot with a sailor or NPC then gets a bubble and a timer.
    /// </summary>
    public void Refresh()
    {
        if(meta.cat == null && !scenarioNPC)
        {
            if(cat!=null)
            {
                SailorPool.ReturnCat(cat);
                cat = null;
            }
        }
        else
        {
            if(!scenarioNPC)
            {
                if(cat == null || cat.meta != meta.cat)
                {
                    if(cat!=null)
                    {
                        SailorPool.ReturnCat(cat);
                        cat = null;
                    }
                    cat = SailorPool.GetCat(meta.cat);
                    cat.freezeAnims = false;
                    SettleCatTransform(cat);
                }
            }
            if(!main)
            {
                if(meta.cat != null || scenarioNPC)
                {
                    if(bubble == null)
                    {
                        bubble = BubblePool.instance.GetBubble();
                        bubble.gameObject.transform.SetParent(bubblePos);
                        bubble.transform.localPosition = Vector3.zero;
                        bubble.transform.localRotation = Quaternion.identity;
                        bubble.transform.localScale = Vector3.one;
                        // If the bubble text ends up mirrored in world space, its local x scale is
                        // negated so it reads left to right; otherwise the scale is kept.
                        bubble.text.transform.localScale = bubble.text.transform.lossyScale.x < 0 ? new Vector3(-bubble.text.transform.localScale.x, bubble.text.transform.localScale.y, bubble.text.transform.localScale.z) : new Vector3(bubble.text.transform.localScale.x, bubble.text.transform.localScale.y, bubble.text.transform.localScale.z);
                        // The bubble starts hidden in either edit mode, or when bubbles are
                        // switched off and nothing is ready.
                        if(UIController.uiState == UIState.Editing || UIController.uiState == UIState.EditingBoat || (!GeneralStats.bubbleActivePreference.content && !hasNotification))
                        {
                            bubble.canvas.enabled = false;
                        }
                    }
                    // A negative seconds-left means no timer was ever set, so a fresh duration is
                    // assigned and started now.
                    if(meta.timerLeftPref != null && meta.timerLeftPref.content < 0 )
                    {
                        SetNewSlotsTimes();
                        meta.timerStartPref.SetValue(GeneralStats.NowSeconds(), false);
                    }
                    RefreshNPC();
                }
            }
        }
        if(cat != null)
        {
            cat.Refresh(this);
        }
    }
    /// <summary>
    /// Parents the cat to this slot with an identity local transform, then applies the slot's sort
    /// order, layer, sink level and skin.
    /// </summary>
    public void SettleCatTransform(Cat _cat)
    {
        if(_cat != null)
        {
            _cat.transform.SetParent(transform);
            _cat.transform.localPosition = Vector3.zero;
            _cat.transform.localRotation = Quaternion.identity;
            _cat.transform.localScale = Vector3.one;
            _cat.SetupOrder(renderOrder, this);
            _cat.SetupLayer(renderLayer);
            _cat.SunkLevel(sunk);
            if(_cat.skin != null)
            {
                _cat.SetupSkin(_cat.skin, this);
            }
        }
    }
    /// <summary>
    /// Unlike Refresh, this also starts the timer whenever its start is zero or below, which
    /// resumes a paused countdown.
    /// </summary>
    public void SetupCat(Cat _cat)
    {
        cat = _cat;
        if(_cat != null)
        {
            SettleCatTransform(cat);
            if(cat.skin != null)
            {
                cat.SetupSkin(cat.skin, this);
            }
            if(meta != null && !main)
            {
                if(bubble == null)
                {
                    bubble = BubblePool.instance.GetBubble();
                    bubble.gameObject.transform.SetParent(bubblePos);
                    bubble.transform.localPosition = Vector3.zero;
                    bubble.transform.localRotation = Quaternion.identity;
                    bubble.transform.localScale = Vector3.one;
                    bubble.text.transform.localScale = bubble.text.transform.lossyScale.x < 0 ? new Vector3(-bubble.text.transform.localScale.x, bubble.text.transform.localScale.y, bubble.text.transform.localScale.z) : new Vector3(bubble.text.transform.localScale.x, bubble.text.transform.localScale.y, bubble.text.transform.localScale.z);
                    if(UIController.uiState == UIState.Editing || UIController.uiState == UIState.EditingBoat || !hasNotification)
                    {
                        bubble.canvas.enabled = false;
                    }
                }
                if(meta.timerLeftPref != null && meta.timerLeftPref.content < 0 )
                {
                    SetNewSlotsTimes();
                }
                if(meta.timerStartPref != null && meta.timerStartPref.content <= 0)
                {
                    meta.timerStartPref.SetValue(GeneralStats.NowSeconds(), false);
                }
                UpdateTimer();
            }
        }
    }

    /// <summary>
    /// Makes the slot ready at once, because a start 60 s ago plus 1 s left ends 59 s in the past.
    /// </summary>
    public void ForceFished()
    {
        meta.timerLeftPref.SetValue( 1, false);
        meta.timerStartPref.SetValue(GeneralStats.NowSeconds() - 60, false);
    }
    
    public void SaveSailor()
    {
        meta.SetSailor(cat);
    }
    /// <summary>
    /// Moves the cat to world point (50, 50, 50) without detaching it; RestoreCat settles it back
    /// into the slot.
    /// </summary>
    public void HideCat()
    {
        cat.transform.position = Vector3.one * 50f;
    }
    public void RestoreCat()
    {
        if(cat != null)
        {
            SettleCatTransform(cat);
            if(cat.skin != null)
            {
                cat.SetupSkin(cat.skin, this);
            }
        }
    }
    /// <summary>
    /// Pauses a running timer and parks the bubble under its pool object. The reference is cleared,
    /// so the next Refresh or SetupCat fetches a bubble again.
    /// </summary>
    public void UnbindCat()
    {
        if(meta.timerStartPref.content > 0 )
        {
            PauseTimer();
        }
        if(bubble != null)
        {
            bubble.active = false;
            bubble.transform.SetParent(bubble.pool.transform);
            bubble.transform.position = new Vector3(-30, -30, 0);
            bubble = null;
        }
    }
    /// <summary>
    /// Freezes the remaining seconds into left and marks the timer paused with start -1. Example:
    /// left 21600, started at 1000 and now 4600 stores 18000; an overrun stores 0.
    /// </summary>
    public void PauseTimer()
    {
        if(meta.timerStartPref.content > 0 )
        {
            long timeLeft = (meta.timerLeftPref.content - ( GeneralStats.NowSeconds() - meta.timerStartPref.content ));
            meta.timerLeftPref.SetValue(timeLeft > 0 ? timeLeft : 0 , false);
            meta.timerStartPref.SetValue( -1 , false);
        }
    }
    /// <summary>
    /// Restarts only a paused timer that still has time left, so a paused timer at zero stays
    /// paused.
    /// </summary>
    public void ResumeTimer()
    {
        if(meta.timerStartPref.content <= 0 && meta.timerLeftPref.content > 0)
        {
            meta.timerStartPref.SetValue(GeneralStats.NowSeconds(), false);
        }
    }
    /// <summary>
    /// Clears the saved cat and, unless sparing, the saved skin, then returns the cat to the pool
    /// and unbinds the bubble. With _spareSkin the skin is folded and handed back to the caller
    /// instead of being removed.
    /// </summary>
    public Skin DeleteCat(bool _spareSkin = false)
    {
        Skin spared = null;

        if(meta.catIdPref.content >= 0)
        {
            GeneralStats.idCats[meta.catIdPref.content].Removed();
            meta.catIdPref.SetValue(-1, false);
        }

        if(_spareSkin && cat.skin != null)
        {
            spared = cat.skin;
            cat.skin.Fold();
        }
        else
        {
            if(meta.skinIdPref.content >= 0)
            {
                GeneralStats.idSkins[meta.skinIdPref.content].Removed();
                meta.skinIdPref.SetValue(-1, false);
            }
            DeleteSkin();
        }

        meta.Refresh();

        if(cat != null)
        {
            SailorPool.ReturnCat(cat);
            cat = null;
        }
        UnbindCat();
        return spared;
    }

    public void SetupSkin(Skin _skin)
    {
        cat.SetupSkin(_skin, this);
    }
    public void DeletePreviousSkin()
    {
        if(cat != null)
        {
            cat.DeletePreviousSkin();
        }
    }
    public void DeleteSkin()
    {
        if(cat != null)
        {
            cat.DeleteSkin();
        }
    }
    public void CancelSkinPreview()
    {
        if(cat != null)
        {
            cat.CancelSkinPreview();
        }
    }
    /// <summary>
    /// The duration depends on slot position: 21600, 43200 and 79200 seconds for indexes 1 to 3,
    /// and 0 for index 0 or any other index. The start is set to -1, so callers must start the
    /// timer themselves, as Refresh and CatPressed do with now.
    /// </summary>
    private void SetNewSlotsTimes()
    {
        if(meta.timerLeftPref != null && meta.timerStartPref != null)
        {
            long timeLeft = 0;
            switch(index)
            {
                case 0: break;
                case 1: timeLeft = 21600; break;
                case 2: timeLeft = 43200; break;
                case 3: timeLeft = 79200; break;
            }
            meta.timerLeftPref.SetValue(timeLeft, false);
            meta.timerStartPref.SetValue(-1, false);
        }
    }
    private float timer;
    /// <summary>
    /// UpdateTimer runs about once per second through the accumulated frame time, while RefreshNPC
    /// still runs every frame.
    /// </summary>
    void Update()
    {
        if(bubble != null && !main)
        {
            if(timer >= 1)
            {
                UpdateTimer();
                timer = 0;
            }
            timer += Time.deltaTime;
        }
        RefreshNPC();
    }
    /// <summary>
    /// Acts only on a timer that is running and has a value.
    /// </summary>
    void UpdateTimer()
    {
        if(meta.timerStartPref.content > 0 && meta.timerLeftPref.content >= 0)
        {
            RefreshNPC();
        }
    }
    void RefreshNPC()
    {
        if(bubble == null)
        {
            return;
        }
        // The countdown bubble shows only while waiting and when bubbles are not hidden. It also
        // needs the bubble preference or a positive force timer.
        bool bubbleActive = !hasNotification && !BubblePool.hideBubbles && (GeneralStats.bubbleActivePreference.content || GameControl.forceBubblesTimer > 0);
        // The canvas stays visible for slots with a sailor or NPC unless every bubble is hidden.
        bool state = !BubblePool.hideAll && (scenarioNPC || (meta != null && meta.cat != null));
        if(state)
        {
            if(bubbleActive)
            {
                long secondsLeft = ((meta.timerStartPref.content + meta.timerLeftPref.content) - GeneralStats.NowSeconds());
                // currentText caches the last seconds value shown, so the label string is rebuilt
                // only when that value changes.
                if(bubble.currentText != secondsLeft)
                {
                    bubble.text.text = GeneralStats.TimeLeftToString(secondsLeft);
                    bubble.currentText = secondsLeft;
                }
            }
            bubble.notification.alpha = hasNotification ? 1 : 0;
            bubble.notificationActive = hasNotification;
            if(bubble.bubble.gameObject.activeSelf != bubbleActive)
            {
                bubble.bubble.gameObject.SetActive(bubbleActive);
            }
        }
        if(bubble.canvas.enabled != state)
        {
            bubble.canvas.enabled = state;
        }
        // The cat, or secondaryCat when no cat is set, looks excited only on a non-main slot in
        // the base menu while its reward is ready.
        if(animCat != null)
        {
            if(!main && UIController.uiState == UIState.BaseMenu)
            {
                animCat.ExcitedMode(hasNotification);
            }
            else
            {
                animCat.ExcitedMode( false );
            }
        }
    }
    /// <summary>
    /// Pays out only when the timer has a value and has run out; tapping a slot that is still
    /// waiting toggles bubbles instead.
    /// </summary>
    public void CatPressed()
    {
        if(meta.cat != null || scenarioNPC){
            if(meta.timerLeftPref.content >= 0)
            {
                if(meta.timerStartPref.content + meta.timerLeftPref.content <= GeneralStats.NowSeconds() )
                {
                    // One roll picks the reward against cumulative thresholds. With the defaults
                    // 0.10 and 0.45, a roll below 0.10 gives hard currency (10%), below 0.45 gives
                    // wood (35%), and anything else gives coins (55%).
                    float val = Random.Range(0, 1f);
                    if(val < r_hardProb.content)
                    {
                        int qty = r_baseHard.content;
                        GeneralStats.AddHard(qty);
                        // The popup is queued as a delegate on the UI controller rather than shown
                        // at once.
                        UIController.instance.queue.Add(delegate(){
                            MelvovexAudio.WEvent("popup",0,1,1);
                            PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(qty, true);
                        });
                    }
                    else
                        if(val < r_woodProb.content)
                        {
                            int qty = r_baseWood.content;
                            GeneralStats.AddWood(qty);
                            UIController.instance.queue.Add(delegate(){
                                MelvovexAudio.WEvent("popup",0,1,1);
                                PopupPool.Instance.ReusePopup<FishingPopup>().Wood(qty, 5);
                            });
                        }
                        else
                        {
                            int qty = r_baseCoin.content;
                            GeneralStats.AddCoins(qty);
                            UIController.instance.queue.Add(delegate(){
                                MelvovexAudio.WEvent("popup",0,1,1);
                                PopupPool.Instance.ReusePopup<FishingPopup>().Money(qty, true);
                            });
                        }

                    // Extra XP depends on position: 25, 50 or 100 for indexes 1 to 3, and none for
                    // index 0.
                    switch(index)
                    {
                        case 1:
                            GameControl.instance.AddXP(25);
                            break;
                        case 2:
                            GameControl.instance.AddXP(50);
                            break;
                        case 3:
                            GameControl.instance.AddXP(100);
                            break;
                    }

                    // A new duration is set and started immediately, so the reward cycle repeats.
                    SetNewSlotsTimes();
                    meta.timerStartPref.SetValue(GeneralStats.NowSeconds(), false);
                    GameControl.instance.ForceBubbles();
                    RefreshNPC();
                }
                else
                {
                    GameControl.instance.ToggleBubbles();
                }
            }
        }
    }
}
