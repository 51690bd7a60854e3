/*
 * Shows the menu panel, whose buttons toggle the sub-menus. Each Show method checks the static
 * menuState. When it is Hidden, the method plays the button sound, switches the UIController
 * state, spawns that sub-menu, records menuState, closes this panel through UIController.CloseMenu
 * and sets fromMenu. In any other state it destroys the object tagged for that menu and resets
 * menuState to Hidden. Sub-menus such as MapController set menuState back to Hidden when they
 * close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

/// <summary>
/// One value per sub-menu. Hidden means none is open and is the only state in which a Show method
/// opens anything.
/// </summary>
public enum MenuState
{
    Hidden,
    RelicMenu,
    ClosetMenu,
    GachaMenu,
    StoreMenu,
    QuestMenu,
    MapMenu,
    OptionsMenu,
    GiftsMenu
}

public class MenuController : Interface
{
    public GameObject menuPanel;
    public GameObject mapMenu;
    public GameObject closetMenu;
    public GameObject relicMenu;
    public GameObject gachaMenu;
    public GameObject storeMenu;
    public GameObject questMenu;
    public GameObject optionsMenu;
    public GameObject giftsMenu;

    public GameObject relicsNotification;

    public Transform relicsTransform;

    public Button questsButton;
    public CanvasGroup questCanvasGroup;

    /// <summary>
    /// Static, so it is shared with the sub-menus that reset it. Start also resets it.
    /// </summary>
    public static MenuState menuState = MenuState.Hidden;

    /// <summary>
    /// Set true by each Show method that opens a sub-menu; nothing in this class clears it.
    /// </summary>
    public static bool fromMenu = false;

    public static MenuController instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Pushes this panel onto BackStackAndroid.stack, then runs the base Interface subscription.
    /// </summary>
    public override void Suscribe()
    {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    /// <summary>
    /// Destroys menuPanel rather than this component's own GameObject.
    /// </summary>
    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);
        menuState = MenuState.Hidden;
        UIController.instance.ClosedMenu();
        base.Back();
        Destroy(menuPanel);
    }

    // Use this for initialization
    void Start ()
    {
        // Back Stack
        Suscribe();

        // Clears any state left from an earlier menu so the Show methods are not blocked.
        menuState = MenuState.Hidden;
        // Copies the UIController menu notification so the relics badge matches it.
        relicsNotification.SetActive(UIController.instance.menuNotification.activeSelf);

        // Tutorial phases 0 to 13 inclusive disable the quests button and fade it to half alpha.
        // Phase 14 or a negative phase leaves it enabled.
        if (GeneralStats.tutorialPhase.content >= 0 && GeneralStats.tutorialPhase.content <= 13)
        {
            questsButton.interactable = false;
            questCanvasGroup.alpha = 0.5f;
        }
    }

    private void Update()
    {
        // Same 0.9–1.1 once-a-second pulse as the map buttons, active while the relics badge is
        // shown.
        relicsTransform.localScale = Vector3.one * (relicsNotification.activeSelf ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1f);
    }

    public void CloseMenu()
    {
        Back();
    }

    /// <summary>
    /// The else branch runs for any state other than Hidden. It destroys the object tagged
    /// "RelicMenu" and resets to Hidden.
    /// </summary>
    public void ShowRelicMenu()
    {
        if (menuState == MenuState.Hidden)
        {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            UIController.instance.ChangeState(UIState.MenuFullScreen);

            Instantiate(relicMenu);
            menuState = MenuState.RelicMenu;

            // Se cierra sin destruir el menu
            UIController.instance.CloseMenu();

            fromMenu = true;
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("RelicMenu"));
            menuState = MenuState.Hidden;
        }
    }

    public void ShowClosetMenu()
    {
        if (menuState == MenuState.Hidden)
        {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            UIController.instance.ChangeState(UIState.MenuFullScreen);

            Instantiate(closetMenu);
            menuState = MenuState.ClosetMenu;

            // Se cierra sin destruir el menu
            UIController.instance.CloseMenu();

            fromMenu = true;
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("ClosetMenu"));
            menuState = MenuState.Hidden;
        }
    }

    public void ShowGachaMenu()
    {
        if (menuState == MenuState.Hidden)
        {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            UIController.instance.ChangeState(UIState.MenuFullScreen);

            menuState = MenuState.GachaMenu;

            // Se cierra sin destruir el menu
            UIController.instance.CloseMenu();

            // Hides the current zone before the gacha spawns, and initializes the gacha coin
            // display right after Instantiate.
            GameControl.instance.currentZone.gameObject.SetActive(false);
            GameObject g = Instantiate(gachaMenu);
            GachaController gachaController = g.GetComponent<GachaController>();
            gachaController.coinsController.Initialize();

            fromMenu = true;
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("GachaMenu"));
            menuState = MenuState.Hidden;
        }
    }

    public void ShowStoreMenu()
    {
        if (menuState == MenuState.Hidden)
        {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
            // The store is opened by GameControl.OpenStore rather than from a prefab here, and the
            // UI state is not changed.
            GameControl.instance.OpenStore();
            menuState = MenuState.StoreMenu;

            // Se cierra sin destruir el menu
            UIController.instance.CloseMenu();

            fromMenu = true;
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("StoreMenu"));
            menuState = MenuState.Hidden;
        }
    }

    public void ShowQuestMenu ()
    {
        if (menuState == MenuState.Hidden)
        {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            // Quests use the PopUp UI state, not the full-screen state used by the other menus.
            UIController.instance.ChangeState(UIState.PopUp);
            MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
            Instantiate(questMenu);
            menuState = MenuState.QuestMenu;

            // Se cierra sin destruir el menu
            UIController.instance.CloseMenu();

            fromMenu = true;
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("QuestMenu"));
            menuState = MenuState.Hidden;
        }
    }

    public void ShowMapMenu()
    {
        if (menuState == MenuState.Hidden)
        {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            UIController.instance.ChangeState(UIState.MenuFullScreen);

            Instantiate(mapMenu);
            menuState = MenuState.MapMenu;

            // Se cierra sin destruir el menu
            UIController.instance.CloseMenu();

            fromMenu = true;
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("MapMenu"));
            menuState = MenuState.Hidden;
        }
    }

    public void ShowOptionsMenu()
    {
        if (menuState == MenuState.Hidden)
        {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            UIController.instance.ChangeState(UIState.MenuFullScreen);
            MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
            Instantiate(optionsMenu);
            menuState = MenuState.OptionsMenu;

            // Se cierra sin destruir el menu
            UIController.instance.CloseMenu();

            fromMenu = true;
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("OptionsMenu"));
            menuState = MenuState.Hidden;
        }
    }

    public void ShowGiftsMenu()
    {
        if (menuState == MenuState.Hidden)
        {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            UIController.instance.ChangeState(UIState.MenuFullScreen);
            MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
            Instantiate(giftsMenu);
            menuState = MenuState.GiftsMenu;

            // Se cierra sin destruir el menu
            UIController.instance.CloseMenu();

            fromMenu = true;
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("GiftsMenu"));
            menuState = MenuState.Hidden;
        }
    }
}
