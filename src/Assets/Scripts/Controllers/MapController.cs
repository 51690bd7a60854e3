/*
 * Runs the zone map screen. Awake calls Refresh once, and Update calls it again about once a
 * second. Refresh works out from the current level how many zones are unlocked. It then sets each
 * zone's status icons and lock label, greys out locked zones through MapZoneController.SetBlocked
 * and records which buttons should pulse. Update scales the pulsing buttons each frame. A tap that
 * is not over UI is tested against the outline corners of each unlocked zone, and a hit goes to
 * ChangeZoneButton, which stores the zone, hands off to GameControl and destroys the map. Back
 * closes the map the same way without picking a zone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class MapController : Interface
{
    /// <summary>
    /// Static handle set in Awake, so it points at the most recently awakened map.
    /// </summary>
    public static MapController instance;

    public Canvas canvas;

    [Header("Visual Input")]
    public Material defaultMaterial;
    public Material greyScaleMaterial;
    public Color blockedTint;
    /// <summary>
    /// The per-zone arrays below are indexed by zone number, and Refresh reads each one at every
    /// index below zones.Length, so each must be at least that long.
    /// </summary>
    public MapZoneController[] zones;
    public GameObject[] zoneSlotsButtons;
    public GameObject[] zoneLockIcons;
    public Text[] zoneLvlTexts;
    public GameObject[] zoneNewButtons;
    public Image[] boatIcons;
    public GameObject[] underConstructionButtons;
    public GameObject[] notifIconButtons;
    /// <summary>
    /// Entry i is paired with blinking[i] in Update, and blinking has eight entries.
    /// </summary>
    public Transform[] buttonsScaler;
    public GameObject[] checkIconButtons;
    public GameObject[] upgradeIconButtons;

    /// <summary>
    /// Corner transforms of each zone's outline, read by world x and y. The tap test in Update
    /// treats a point as inside only if it is on or left of every edge, so each outline must be
    /// convex with its corners in counterclockwise order.
    /// </summary>
    public Transform[] zone0;
    public Transform[] zone1;
    public Transform[] zone2;
    public Transform[] zone3;
    public Transform[] zone4;
    public Transform[] zone5;
    public Transform[] zone6;
    public Transform[] zone7;

    /// <summary>
    /// Built in Start in zone0..zone7 order, so list index i is zone i.
    /// </summary>
    private List<Transform[]> zonesBoundaries;

    public Sprite tabla;

    /// <summary>
    /// Refresh runs here so icons and locks are correct on the first frame rather than after the
    /// one-second timer.
    /// </summary>
    public void Awake()
    {
        instance = this;
        canvas.worldCamera = Camera.main;
        Refresh();
    }

    /// <summary>
    /// Pushes this map onto BackStackAndroid.stack, then runs the base Interface subscription.
    /// </summary>
    public override void Suscribe()
    {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    // Use this for initialization
    void Start ()
    {
        // Back Stack
        Suscribe();

        zonesBoundaries = new List<Transform[]>();
        zonesBoundaries.Add(zone0);
        zonesBoundaries.Add(zone1);
        zonesBoundaries.Add(zone2);
        zonesBoundaries.Add(zone3);
        zonesBoundaries.Add(zone4);
        zonesBoundaries.Add(zone5);
        zonesBoundaries.Add(zone6);
        zonesBoundaries.Add(zone7);
    }

    /// <summary>
    /// Raycasts through every UI raycaster at the mouse position, and any hit counts. This keeps a
    /// tap on a map button from also selecting the zone underneath it.
    /// </summary>
    bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    /// <summary>
    /// Accumulates frame time; Update calls Refresh and resets it once it passes one second.
    /// </summary>
    float timer = 0;
    /// <summary>
    /// Per-zone pulse flags, written by Refresh and read by Update.
    /// </summary>
    bool[] blinking = new bool[8];

    // Updated is called every frame
    void Update ()
    {
        timer += Time.deltaTime;
        if (timer > 1f)
        {
            Refresh();
            timer = 0f;
        }

        for (int i = 0; i < buttonsScaler.Length; i++)
        {
            // PingPong of twice the level time runs 0 to 1 and back once per second, mapped to a
            // scale of 0.9–1.1. For example, at 0.25 s PingPong gives 0.5 and the scale is 1.0.
            // Buttons that are not pulsing stay at 1.
            buttonsScaler[i].localScale = Vector3.one * (blinking[i] ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1f);
        }

        if (Input.GetMouseButtonDown(0) && !IsPointerOverUIObject())
        {
            // Zone 0 is always open. One more zone opens for each Zone-reward level meta whose
            // index is below currentLevel.content. With Zone rewards at indices 2 and 7 and a
            // current level of 5, only index 2 counts, giving 2. Refresh counts the same way, so
            // the two must stay in step.
            int availables = 1;
            // Only x and y of this point are used by Sign.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            for (int i = 0; i < GeneralStats.levelMetas.Length; i++)
            {
                if (GeneralStats.levelPref.currentLevel.content > i && GeneralStats.levelMetas[i].reward == LevelMeta.RewardType.Zone)
                {
                    availables++;
                }
            }

            int selectedZone = -1;
            for (int i = 0; i < zonesBoundaries.Count; i++)
            {
                // Locked zones are never tested, so taps on them do nothing.
                if (i >= availables) break;
                bool passed = true;

                for (int j = 0; j < zonesBoundaries[i].Length; j++)
                {
                    // Edge j runs to corner j+1, and the last corner wraps to corner 0. A negative
                    // Sign puts the tap outside that edge.
                    if (Sign(zonesBoundaries[i][j].position, zonesBoundaries[i][(j + 1) % zonesBoundaries[i].Length].position, pos) < 0)
                    {
                        passed = false;
                    }
                }

                if (passed)
                {
                    // If outlines overlap, the highest-numbered matching zone wins.
                    selectedZone = i;
                }
            }

            if (selectedZone >= 0)
            {
                ChangeZoneButton(selectedZone);
            }
        }
    }

    /// <summary>
    /// Returns the 2D cross product of (p1−p3) and (p2−p3), which is positive when p3 lies left of
    /// the line from p1 to p2. With p1=(0,0), p2=(1,0), p3=(0.5,0.5): (−0.5)(−0.5)−(0.5)(−0.5)=0.5.
    /// </summary>
    float Sign(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        return (p1.x - p3.x) * (p2.y - p3.y) - (p2.x - p3.x) * (p1.y - p3.y);
    }

    /// <summary>
    /// Counts unlocked zones the same way as Update. lvls starts with 0 for zone 0 and then adds
    /// i+2 for every Zone-reward meta, unlocked or not, so lvls[k] is the level number shown on
    /// zone k's lock. With Zone rewards at indices 2 and 7, lvls is [0,4,9].
    /// </summary>
    void Refresh ()
    {
        int availables = 1;
        List<int> lvls = new List<int>();
        lvls.Add(0);

        for (int i = 0; i < GeneralStats.levelMetas.Length; i++)
        {
            if (GeneralStats.levelPref.currentLevel.content > i && GeneralStats.levelMetas[i].reward == LevelMeta.RewardType.Zone)
            {
                availables++;
                lvls.Add(i + 2);
            }
            else if (GeneralStats.levelMetas[i].reward == LevelMeta.RewardType.Zone)
            {
                lvls.Add(i + 2);
            }
        }

        for (int i = 0; i < zones.Length; i++)
        {
            bool blocked = true;
            // Cleared every pass, so a pulse lasts only while its state keeps setting it.
            blinking[i] = false;

            if (i < availables)
            {
                blocked = false;

                // Only the first boat of a zone drives its icons.
                BoatMeta boat = GeneralStats.zoneMetas[i].boats[0];

                bool checkForQuests = false;

                // Scans slots 0 to state.content, so slots must hold at least state+1 entries.
                // Slot 0 is skipped; it is the slot ChangeZoneButton fills with the zone cat.
                for (int j = 0; j < boat.state.content + 1; j++)
                {
                    SlotMeta slot = boat.slots[j];
                    if (slot == null) continue;

                    if (j == 0) continue;

                    // A slot counts when it holds an NPC or a cat id found in idCats, and its
                    // timer has run out, meaning start plus remaining time is at or before now.
                    if (slot.npcSlot || (slot.catIdPref.content >= 0 && GeneralStats.idCats.ContainsKey(slot.catIdPref.content)))
                    {
                        if (slot.timerStartPref.content + slot.timerLeftPref.content <= GeneralStats.NowSeconds())
                        {
                            checkForQuests = true;
                            break;
                        }
                    }
                }

                // Zone state 1 means the zone has not been visited yet. Only the pulsing New
                // button shows until ChangeZoneButton resets the state to 0.
                if (GeneralStats.zoneMetas[i].state.content == 1)
                {
                    // New Boat to Unlock
                    if (zoneSlotsButtons[i].activeSelf) zoneSlotsButtons[i].SetActive(false);
                    if (zoneLockIcons[i].activeSelf) zoneLockIcons[i].SetActive(false);

                    if (!zoneNewButtons[i].activeSelf) zoneNewButtons[i].SetActive(true);
                    if (underConstructionButtons[i].activeSelf) underConstructionButtons[i].SetActive(false);
                    if (notifIconButtons[i].activeSelf) notifIconButtons[i].SetActive(false);
                    if (checkIconButtons[i].activeSelf) checkIconButtons[i].SetActive(false);
                    if (upgradeIconButtons[i].activeSelf) upgradeIconButtons[i].SetActive(false);

                    blinking[i] = true;
                }
                else
                {
                    // The icon sprite is picked by the boat's equipped state.
                    boatIcons[i].sprite = boat.icons[boat.equipedState.content];

                    // Boat Upgrading
                    if (boat.upgradeStart.content > 0 && boat.upgradeStart.content + boat.UpgradeTime() > GeneralStats.NowSeconds())
                    {
                        if (!zoneSlotsButtons[i].activeSelf) zoneSlotsButtons[i].SetActive(true);
                        if (zoneLockIcons[i].activeSelf) zoneLockIcons[i].SetActive(false);

                        if (zoneNewButtons[i].activeSelf) zoneNewButtons[i].SetActive(false);
                        if (!underConstructionButtons[i].activeSelf) underConstructionButtons[i].SetActive(true);
                        if (notifIconButtons[i].activeSelf) notifIconButtons[i].SetActive(false);
                        if (checkIconButtons[i].activeSelf) checkIconButtons[i].SetActive(false);
                        if (upgradeIconButtons[i].activeSelf) upgradeIconButtons[i].SetActive(false);
                    }
                    // Play mini anim
                    else if (boat.upgradeStart.content > 0)
                    {
                        if (!zoneSlotsButtons[i].activeSelf) zoneSlotsButtons[i].SetActive(true);
                        if (zoneLockIcons[i].activeSelf) zoneLockIcons[i].SetActive(false);

                        if (zoneNewButtons[i].activeSelf) zoneNewButtons[i].SetActive(false);
                        if (underConstructionButtons[i].activeSelf) underConstructionButtons[i].SetActive(false);
                        if (notifIconButtons[i].activeSelf) notifIconButtons[i].SetActive(false);
                        if (!checkIconButtons[i].activeSelf) checkIconButtons[i].SetActive(true);
                        if (upgradeIconButtons[i].activeSelf) upgradeIconButtons[i].SetActive(false);

                        blinking[i] = true;
                    }
                    else
                    {
                        if (!zoneSlotsButtons[i].activeSelf) zoneSlotsButtons[i].SetActive(true);
                        if (zoneLockIcons[i].activeSelf) zoneLockIcons[i].SetActive(false);

                        if (zoneNewButtons[i].activeSelf) zoneNewButtons[i].SetActive(false);
                        if (underConstructionButtons[i].activeSelf) underConstructionButtons[i].SetActive(false);
                        if (checkIconButtons[i].activeSelf) checkIconButtons[i].SetActive(false);

                        // A ready quest takes priority, so the notification icon hides the upgrade
                        // icon.
                        if (checkForQuests)
                        {
                            if (!notifIconButtons[i].activeSelf) notifIconButtons[i].SetActive(true);
                            if (upgradeIconButtons[i].activeSelf) upgradeIconButtons[i].SetActive(false);

                            blinking[i] = true;
                        }
                        else
                        {
                            if (notifIconButtons[i].activeSelf) notifIconButtons[i].SetActive(false);
                            // The upgrade icon needs state below 3 and enough coins, wood and hard
                            // coins for the current state's costs. The state test comes first, so
                            // the cost arrays are only read at indices 0–2.
                            if (boat.state.content < 3 && boat.r_coinCosts[boat.state.content].content <= GeneralStats.coins.content
                             && boat.r_woodCosts[boat.state.content].content <= GeneralStats.wood.content
                             && boat.r_hardCoinCosts[boat.state.content].content <= GeneralStats.hardCoins.content)
                            {
                                if (!upgradeIconButtons[i].activeSelf) upgradeIconButtons[i].SetActive(true);
                                blinking[i] = true;
                            }
                            else
                            {
                                if (upgradeIconButtons[i].activeSelf) upgradeIconButtons[i].SetActive(false);
                            }
                        }
                    }
                }
            }
            else
            {
                // Fills the {0} placeholder of localized text 0 from "map_canvas" with the zone's
                // required level from lvls.
                zoneLvlTexts[i].text = Localization.GetText("map_canvas", 0).Replace("{0}", "" + lvls[i]); ;

                if (zoneSlotsButtons[i].activeSelf) zoneSlotsButtons[i].SetActive(false);
                if (!zoneLockIcons[i].activeSelf) zoneLockIcons[i].SetActive(true);

                if (zoneNewButtons[i].activeSelf) zoneNewButtons[i].SetActive(false);
                if (underConstructionButtons[i].activeSelf) underConstructionButtons[i].SetActive(false);
                if (notifIconButtons[i].activeSelf) notifIconButtons[i].SetActive(false);
                if (checkIconButtons[i].activeSelf) checkIconButtons[i].SetActive(false);
                if (upgradeIconButtons[i].activeSelf) upgradeIconButtons[i].SetActive(false);
            }

            // Applied to every zone on each pass, so a zone that becomes unlocked loses its grey
            // look at the next refresh.
            zones[i].SetBlocked(blocked);
        }
    }

    /// <summary>
    /// Stores the chosen zone before the first-visit setup and before GameControl.RefreshZone, so
    /// both see the new zone. The mini animation starts last, on GameControl's current zone after
    /// the refresh.
    /// </summary>
    public void ChangeZoneButton(int zone)
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);
        bool shouldAnim = false;

        GeneralStats.currentZone.SetValue(zone);

        // Add new cat
        if (GeneralStats.zoneMetas[zone].state.content == 1)
        {
            // Resetting to 0 first makes the cat setup below run only on the first visit. The zone
            // cat is then placed in slot 0 of the first boat.
            GeneralStats.zoneMetas[zone].state.SetValue(0);
            GeneralStats.zoneMetas[zone].zoneCat.AddUnique();
            GeneralStats.zoneMetas[zone].zoneCat.CleanNew();
            GeneralStats.zoneMetas[zone].boats[0].slots[0].catIdPref.SetValue(GeneralStats.zoneMetas[zone].zoneCat.id);
            GeneralStats.zoneMetas[zone].boats[0].slots[0].Refresh();
            GeneralStats.zoneMetas[zone].zoneCat.Equipped();

            shouldAnim = true;
        }

        // Refresh GameControl
        UIController.instance.ForceNoMenu();
        UIController.instance.ClosedMenu();
        GameControl.instance.RefreshZone(zone);

        // Close Canvas
        MenuController.menuState = MenuState.Hidden;
        // Unity defers Destroy to the end of the frame, so the lines after it still run.
        Destroy(gameObject);

        // Fishing allow to false
        Fishing.ingame = false;

        if (shouldAnim)
        {
            GameControl.instance.currentZone.StartMiniAnim();
        }
    }
    
    /// <summary>
    /// Closes the map without changing zone. Setting menuState to Hidden lets MenuController open a
    /// menu again.
    /// </summary>
    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);
        MenuController.menuState = MenuState.Hidden;
        UIController.instance.ClosedMenu();
        base.Back();
        Destroy(gameObject);
    }

    /// <summary>
    /// Button hook that closes the map through Back.
    /// </summary>
    public void CloseButton ()
    {
        Back();
    }
}
