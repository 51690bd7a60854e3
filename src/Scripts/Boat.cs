/*
 * Ties a boat's slot views to its saved slot metadata and turns mouse clicks on the boat into
 * gameplay actions. Initialize binds each slot to the meta entry with the same index. Refresh and
 * SlotsVisible update the slot views, and the timer methods pass pause and resume on to every
 * slot. Update watches for a left click in the base menu or while playing and picks the nearest
 * ready slot under the cursor. It then starts or stops fishing or collects that slot's reward, and
 * a click on the hull with a main sailor aboard also starts fishing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Boat : MonoBehaviour
{
    public BoatSlot[] slots;
    public BoatMeta meta;
    public Rect[] boatRects;
    public float editOffset;
    public SpecialAnimFX spAnim;
    public float animSpeed = 2;
    /// <summary>
    /// Requires meta.slots to have at least as many entries as slots, since slot i always binds to
    /// meta.slots[i].
    /// </summary>
    public void Initialize(BoatMeta _meta)
    {
        meta = _meta;
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].Initialize(meta.slots[i], i);
        }
    }   
    /// <summary>
    /// Renderers of non-NPC slots are hidden first, and then each slot's Refresh brings in or
    /// returns its pooled cat.
    /// </summary>
    public void Refresh()
    {
        SlotsVisible(false);
        foreach(BoatSlot s in slots)
        {
            s.Refresh();
        }
    }
    public void SlotsVisible(bool _visible)
    {
        foreach(BoatSlot s in slots)
        {
            if( !s.scenarioNPC )
            {
                s.rend.enabled = _visible;
            }
        }
    }
    /// <summary>
    /// Resets only the saved entries whose index has no slot on this boat; with 4 metas and 3
    /// slots, only meta.slots[3] is touched. Its cat and any skin are released, its ids are set to
    /// -1, and a running timer is frozen as BoatSlot.PauseTimer does it.
    /// </summary>
    public void CleanSlotsMetas()
    {
        for(int i=0; i<meta.slots.Length; i++)
        {
            if(i >= slots.Length)
            {
                if(meta.slots[i].cat != null)
                {
                    if(meta.slots[i].skin != null)
                    {
                        meta.slots[i].skin.Removed();
                    }
                    meta.slots[i].cat.Removed();
                }
                meta.slots[i].catIdPref.SetValue(-1, false);
                meta.slots[i].skinIdPref.SetValue(-1, false);
                meta.slots[i].Refresh();
                // A start time above zero means the timer is running, and the remaining time is
                // left minus elapsed, clamped at zero. Example: left 600 and started 100 s ago
                // stores 500 with start -1.
                if(meta.slots[i].timerStartPref.content > 0)
                {
                    long timeLeft = (meta.slots[i].timerLeftPref.content - ( GeneralStats.NowSeconds() - meta.slots[i].timerStartPref.content ));
                    meta.slots[i].timerLeftPref.SetValue(timeLeft > 0 ? timeLeft : 0 , false);
                    meta.slots[i].timerStartPref.SetValue( -1 , false);
                }
            }
        }
    }
    public void PauseSlotTimers()
    {
        for(int i=0; i<slots.Length; i++)
        {
            slots[i].PauseTimer();
        }
    }
    public void ResumeSlotTimers()
    {
        for(int i=0; i<slots.Length; i++)
        {
            slots[i].ResumeTimer();
        }
    }
    /// <summary>
    /// Any raycast hit at the mouse position from the current event system counts as over UI, so
    /// world clicks under menus are ignored.
    /// </summary>
    bool IsPointerOverUIObject() { 
    PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
    eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    List<RaycastResult> results = new List<RaycastResult>();
    EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
    return results.Count > 0;
}
    void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            if(UIController.uiState == UIState.BaseMenu || UIController.uiState == UIState.Playing)
            {
                // Clicks are ignored during an upgrade, while the director's event system object
                // is inactive, or when over UI.
                if(!GameControl.instance.IsUpgrading() && Director.instance.eventSystem.activeSelf && !IsPointerOverUIObject())
                {
                    BoatSlot picking = null;
                    float dist = Mathf.Infinity;
                    // Keeps the slot closest to the click within one world unit whose timer has
                    // finished. Distance is measured from the cat's body for sailors and from the
                    // slot itself for NPC slots.
                    for(int i=0; i<slots.Length; i++)
                    {
                        if(slots[i].cat != null || slots[i].scenarioNPC)
                        {
                            float cdist = 0;
                            if(!slots[i].scenarioNPC)
                            {
                                cdist = Vector2.Distance(slots[i].cat.bodyRend.transform.position, (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition));
                            }
                            else
                            {
                                cdist = Vector2.Distance(slots[i].transform.position, (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition));
                            }
                            if(cdist < dist && cdist < 1 && slots[i].hasNotification)
                            {
                                picking = slots[i];
                                dist = cdist;
                            }
                        }
                    }
                    if(picking != null)
                    {
                        // The main slot starts fishing when that is allowed; otherwise a tap while
                        // playing in the wait phase stops the game. Other slots collect their
                        // reward in the base menu.
                        if(picking.main)
                        {
                            if(UIController.instance.canFish)
                            {
                                UIController.instance.StartFishing();
                                Fishing.instance.StartGame();
                            }
                            else
                            {
                                if(UIController.uiState == UIState.Playing && Fishing.instance.reducePhase == ReducePhase.Wait)
                                {
                                    Fishing.instance.StopGame();
                                }
                            }
                        }
                        else
                        {
                            if(UIController.uiState == UIState.BaseMenu)
                            {
                                picking.CatPressed();
                            }
                            else
                            {
                                if(UIController.uiState == UIState.Playing && Fishing.instance.reducePhase == ReducePhase.Wait)
                                {
                                    Fishing.instance.StopGame();
                                }
                            }
                        }
                    }
                    else
                    {
                        // No ready slot was hit, so fishing starts only if some slot holds a main
                        // sailor and the click's world point lies inside one of boatRects.
                        if(UIController.instance.canFish)
                        {
                            bool gotMain = false;
                            for(int i=0; i<slots.Length; i++)
                            {
                                if(slots[i].cat != null && slots[i].main )
                                {
                                    gotMain = true;
                                    break;
                                }
                            }
                            if(gotMain)
                            {
                                foreach(Rect r in boatRects)
                                {
                                    // ScreenToWorldPoint returns a Vector3 that converts to
                                    // Vector2 for Contains, so z is dropped.
                                    if(r.Contains(Camera.main.ScreenToWorldPoint(Input.mousePosition) ))
                                    {
                                        UIController.instance.StartFishing();
                                        Fishing.instance.StartGame();
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if(UIController.uiState == UIState.Playing && Fishing.instance.reducePhase == ReducePhase.Wait)
                            {
                                Fishing.instance.StopGame();
                            }
                        }
                    }
                }
            }
        }
    }
}
