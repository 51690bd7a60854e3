// The start: what the Unity editor's scenes, prefabs and assets give the game, built from the game's own
// components with blank placeholders, and the game data read from src/Data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the init and main scenes and every requested prefab as plain GameObjects when asked. It
/// creates the game's components, fills each serialized field from scene.json or with a blank
/// placeholder, then applies the hand layout in arrange. Start must run first, because filling
/// reads sceneValues and assets, which LoadAssets sets.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The game's assembly: only fields declared by its types are filled, and type names from data
    /// files and prefab paths are resolved in it.
    /// </summary>
    static readonly Assembly game = typeof(Director).Assembly;

    // The objects of scene "main", in the order their Start runs (Director first, UIController before BackStackAndroid).
    static readonly Type[] mainScene = {
        typeof(Director), typeof(Options), typeof(SocialManager), typeof(Purchases), typeof(HShare), typeof(GameControl), typeof(Fishing), typeof(UIController), typeof(BackStackAndroid),
        typeof(BottleSlots), typeof(Tutorial), typeof(CoinPool), typeof(CoinsController), typeof(PopupPool), typeof(Veil),
        typeof(QuestNotification), typeof(CatExpressionsCentral), typeof(BoyaFX), typeof(FishAnimsFX), typeof(HeightmapProcessorFX), typeof(Testling),
    };

    // Prefab fields: the component the code fetches from what it instantiates.
    static readonly Dictionary<string, Type> prefabFields = new Dictionary<string, Type> {
        { "mainMenu", typeof(MenuController) }, { "editMenu", typeof(EditorController) }, { "upgradeMenu", typeof(UpgradeController) },
        { "mapMenu", typeof(MapController) }, { "questMenu", typeof(QuestsBoard) }, { "storeMenu", typeof(StoreBoard) },
        { "storeGO", typeof(StoreBoard) }, { "closetMenu", typeof(ClosetPager) }, { "relicMenu", typeof(RelicsPager1) },
        { "gachaMenu", typeof(GachaController) }, { "optionsMenu", typeof(OptionsBoard) }, { "giftsMenu", typeof(Code) },
        { "creditsCanvas", typeof(CreditsBoard) }, { "maniquiPrefab", typeof(Cat) }, { "anim", typeof(IntroAnim) },
    };

    // Arrays the code indexes at fixed positions: their length; other arrays get DefaultLength placeholders.
    static readonly Dictionary<string, int> arrayLengths = new Dictionary<string, int> {
        { "BoatMeta.icons", 4 }, { "BottleSlots.bottleSprites", 8 }, { "QuestsBoard.quest1Icons", 2 }, { "QuestsBoard.quest2Icons", 4 }, { "QuestsBoard.quest3Icons", 4 },
        { "CatPopup.socialButtonIconSprites", 5 }, { "CatPopup.socialButtonBackgorundColors", 5 },
        { "GachaController.bellTransform", 11 }, { "GachaController.anchorUp", 11 }, { "GachaController.boxAnchors", 11 }, { "GachaController.delays", 11 },
        { "MapController.zones", 8 }, { "MapController.zoneSlotsButtons", 8 }, { "MapController.zoneLockIcons", 8 }, { "MapController.zoneLvlTexts", 8 }, { "MapController.zoneNewButtons", 8 }, { "MapController.boatIcons", 8 }, { "MapController.underConstructionButtons", 8 }, { "MapController.notifIconButtons", 8 }, { "MapController.buttonsScaler", 8 }, { "MapController.checkIconButtons", 8 }, { "MapController.upgradeIconButtons", 8 },
    };
    /// <summary>
    /// Used when an array field is neither listed in arrayLengths nor already holding a length, for
    /// example a null array field.
    /// </summary>
    const int DefaultLength = 4;

    // Resources folders holding prefabs, and the component each holds.
    static readonly Dictionary<string, Type> resourceFolders = new Dictionary<string, Type> {
        { "Zones", typeof(Zone) }, { "Boats", typeof(Boat) }, { "Cats", typeof(Cat) }, { "Skins", typeof(Skin) },
    };

    // What the scene's designer set by hand beyond the data files, by component type (run after its placeholders).
    static readonly Dictionary<Type, Action<Component>> arrange = new Dictionary<Type, Action<Component>> {
        { typeof(Boat), c => {
            var b = (Boat)c;
            // Spaces the slots 1.2 apart from x = 1 leftwards: slot 0 at 1, slot 1 at -0.2, slot 2
            // at -1.4.
            b.slots[0].main = true;
            for (int i = 0; i < b.slots.Length; i++) b.slots[i].transform.localPosition = new Vector3(1 - 1.2f * i, 0, 0);
        } },
        { typeof(Fishing), c => {
            var f = (Fishing)c;
            // Parenting with worldPositionStays false keeps the token's local offset of 0.45 along
            // the bar rather than its world position.
            f.barToken.SetParent(f.barMain, false);
            f.barToken.localPosition = new Vector3(0.45f, 0, 0);
            f.colors = new[] { new Color(1, 0.4f, 0.2f), new Color(1, 0.85f, 0.2f), new Color(0.3f, 0.9f, 0.3f) };
        } },
        { typeof(BoyaFX), c => {
            var t = ((BoyaFX)c).anchorTr;
            // Detached to the scene root so the anchor's world position no longer follows the
            // BoyaFX object.
            t.SetParent(null);
            t.position = new Vector3(2.5f, -1, 0);
        } },
        { typeof(BottleSlots), c => {
            var b = (BottleSlots)c;
            // Every popup text, image and button goes under the popup's own transform, so
            // deactivating the popup hides them with it.
            Under(b.popup.transform, b.popupTimeText, b.popupBuyText, b.popupUnlockPrice, b.popupText, b.popupTitle, b.popupItem,
                b.popupTimeBar, b.popupBackground, b.popupTimeGO.transform, b.popupTimeBarGO.transform, b.popupCloseButton.transform,
                b.popupCoinsCurrency.transform, b.popupShellsCurrency.transform, b.throwButton.transform, b.popupBuyNowButton.transform,
                b.popupUnlockNowButton.transform);
            // Only the first three entries of these arrays are reparented; any further placeholder
            // entries stay where FillFields put them.
            for (int i = 0; i < 3; i++)
            {
                b.timeText[i].transform.SetParent(b.timeGO[i].transform, false);
                b.buyNowButtonsText[i].transform.SetParent(b.buyNowButtons[i].transform, false);
                b.unlockNowButtonsText[i].transform.SetParent(b.unlockNowButtons[i].transform, false);
            }
        } },
        { typeof(CatPopup), c => {
            var p = (CatPopup)c;
            // Each button is moved under its own named child of the popup rather than directly
            // under the popup.
            p.hopCheckButton.transform.SetParent(Child("hopCheck", c.gameObject).transform, false);
            p.socialButton.transform.SetParent(Child("social", c.gameObject).transform, false);
        } },
        { typeof(MenuController), c => ((MenuController)c).menuPanel = c.gameObject },
        { typeof(OptionsBoard), c => {
            var o = (OptionsBoard)c;
            o.optionsCanvas = c.gameObject;
            // The localized text gets a Text on its own object, and is set to entry 0 of the
            // "languages" table.
            o.languageSelectedLocalizedText.gameObject.AddComponent<UnityEngine.UI.Text>();
            o.languageSelectedLocalizedText.index = "languages";
            o.languageSelectedLocalizedText.id = 0;
        } },
        // Texts under what hides them: the upgrade panel's canvas group, the cancel popup, the banner's canvas group.
        { typeof(UIController), c => {
            var u = (UIController)c;
            // The time-left and upgrade-now texts hang under the upgrading panel, and the popup's
            // time-left text under its popup, so each hides with its parent.
            Under(u.upgradingPanel.transform, u.upgradeTimeLeft, u.upgradeNowText);
            Under(u.popup.transform, u.popupTimeLeft);
        } },
        { typeof(QuestNotification), c => {
            var q = (QuestNotification)c;
            // Under the canvas group, the texts and icon fade with the group's alpha.
            Under(q.canvasGroup.transform, q.descriptionText, q.quantityText, q.completeIcon.transform);
        } },
        { typeof(QuestsBoard), c => ((QuestsBoard)c).questCanvas = c.gameObject.AddComponent<Canvas>() },
        { typeof(EditorController), c => {
            var e = (EditorController)c;
            // Both page fillers are set up the same way; only the second one shows skin cells.
            var fillers = new[] { e.editPager.usedPageFillerEdit, e.editPager.unusedPageFillerEdit };
            fillers[1].scrollerCellType = ScrollerCellType.Skin;
            foreach (var f in fillers)
            {
                f.transform.SetParent(Child("page", e.container.gameObject).transform, false);
                // Eight cells in two rows of four: x runs -1.875, -0.625, 0.625, 1.875; cells 0 to
                // 3 sit at y -0.5 and cells 4 to 7 at y -1.5.
                for (int i = 0; i < 8; i++) f.itemTransformList.Add(Cell(f.gameObject, i, new Vector3(1.25f * (i % 4) - 1.875f, i < 4 ? -0.5f : -1.5f, 0)));
            }
            // The nested scroller is wired to the pager and both fillers, which must already
            // exist, so this runs after FillFields has filled editPager.
            var n = c.gameObject.AddComponent<NestedScroller>();
            n.editPager = e.editPager;
            n.pageFillerA = fillers[0];
            n.pageFillerB = fillers[1];
            e.trash.transform.localPosition = new Vector3(2f, -3.5f, -9);
            // The trash object gets a Trash component, which is handed to the new CatScroller.
            c.gameObject.AddComponent<CatScroller>().trash = e.trash.gameObject.AddComponent<Trash>();
        } },
        { typeof(ClosetPager), c => {
            var p = (ClosetPager)c;
            p.closetCanvas = c.gameObject;
            c.gameObject.AddComponent<Canvas>();
            foreach (var f in new[] { p.pageFillerClosetA, p.pageFillerClosetB })
            {
                f.transform.SetParent(Child("page", c.gameObject).transform, false);
                // Twelve cells per page filler, three rows of four laid out by GridPosition.
                for (int i = 0; i < 12; i++) f.itemTransformList.Add(Cell(f.gameObject, i, GridPosition(i)));
            }
        } },
        { typeof(RelicsPager1), c => {
            var p = (RelicsPager1)c;
            p.relicsCanvas = c.gameObject;
            // Eight zone UI objects, zoneUI0 to zoneUI7, created under the dynamic UI container.
            for (int i = 0; i < 8; i++) p.dynamicUIPrefabs.Add(Child("zoneUI" + i, p.dynamicUIContainer.gameObject));
            foreach (var f in new[] { p.pageFillerRelicA, p.pageFillerRelicB })
            {
                f.transform.SetParent(Child("page", c.gameObject).transform, false);
                for (int i = 0; i < 5; i++)
                {
                    // Five relic slots per filler, each a SpriteRenderer placed on the grid's
                    // first row and the first cell of the second.
                    var r = Child("relic" + i, f.gameObject).AddComponent<SpriteRenderer>();
                    r.transform.localPosition = GridPosition(i);
                    f.itemTransformList.Add(r);
                }
            }
        } },
        { typeof(GachaController), c => {
            var g = (GachaController)c;
            g.pages = new[] { g.gachaPageA, g.gachaPageB };
            var n = Child("moreGachasNumber", c.gameObject);
            // The counter is filled with inPrefab true, so its own component fields get fresh
            // placeholders instead of the scene's shared objects.
            Fill(n.AddComponent<MoreGachasNumber>(), n, true);
        } },
        { typeof(MapController), c => {
            var m = (MapController)c;
            // Each zone is given a reference back to this controller.
            foreach (var z in m.zones) z.mapController = m;
            // The zones' shapes: squares in two columns of four rows.
            var shapes = new[] { m.zone0, m.zone1, m.zone2, m.zone3, m.zone4, m.zone5, m.zone6, m.zone7 };
            // Corners go around each square: zone 0 has (-2.5, 2.5), (0, 2.5), (0, 5), (-2.5, 5),
            // zone 1 is the same shifted right by 2.5, and each pair of zones moves down by 2.5,
            // so zone 7 spans x 0 to 2.5 and y -5 to -2.5.
            for (int i = 0; i < 8; i++)
                for (int j = 0; j < 4; j++)
                    shapes[i][j].position = new Vector3(2.5f * (i % 2 - 1 + (j == 1 || j == 2 ? 1 : 0)), 5 - 2.5f * (i / 2 + (j < 2 ? 1 : 0)), 0);
        } },
        { typeof(UpgradeController), c => {
            // The pager and its content are RectTransform children, because the ScrollRect's
            // content must be a RectTransform for the cast below.
            var p = Child("pager", ((UpgradeController)c).container.gameObject, true);
            p.AddComponent<UnityEngine.UI.Image>();
            p.AddComponent<UnityEngine.UI.ScrollRect>().content = (RectTransform)Child("pages", p, true).transform;
            // The ScrollRect and its content are added before Fill, because Fill runs the
            // UpgradePager entry, which looks up the ScrollRect's content.
            Fill(p.AddComponent<UpgradePager>(), p, true);
        } },
        { typeof(UpgradePager), c => {
            var p = (UpgradePager)c;
            // Four tabs, each with a page button whose Image also serves as the selection image, a
            // level text, a lock, and an upgrade panel placed on its own page under the scroll
            // content.
            for (int i = 0; i < 4; i++)
            {
                var tab = Child("tab" + i, p.gameObject, true);
                p.pageButtonsGO.Add(((Component)Placeholder(typeof(UnityEngine.UI.Image), "pageButton", tab, true)).gameObject);
                p.pageSelectionImages.Add(p.pageButtonsGO[i].GetComponent<UnityEngine.UI.Image>());
                p.levelTextList.Add((UnityEngine.UI.Text)Placeholder(typeof(UnityEngine.UI.Text), "levelText", tab, true));
                p.locksList.Add(Child("lock", tab));
                var page = Child("page" + i, p.GetComponent<UnityEngine.UI.ScrollRect>().content.gameObject, true);
                p.upgradePanelList.Add((UpgradePanel)Placeholder(typeof(UpgradePanel), "panel", page, true));
            }
        } },
    };

    static void Under(Transform parent, params Component[] children)
    {
        // Reparented with worldPositionStays false, so each child keeps its local position under
        // the new parent.
        foreach (var c in children) c.transform.SetParent(parent, false);
    }

    // A page's cell at a position; the pages' items in rows of four from the top left.
    static ScrollerCell Cell(GameObject page, int i, Vector3 position)
    {
        // Built as a prefab placeholder, so a cell of a game type has its own fields filled with
        // fresh objects.
        var cell = (ScrollerCell)Placeholder(typeof(ScrollerCell), "cell" + i, page, true);
        cell.transform.localPosition = position;
        return cell;
    }
    /// <summary>
    /// Rows of four from the top left, 1.25 apart: i = 5 gives (-0.625, 0.75); i = 11 gives (1.875,
    /// -0.5).
    /// </summary>
    static Vector3 GridPosition(int i) { return new Vector3(1.25f * (i % 4) - 1.875f, 2f - 1.25f * (i / 4), 0); }

    /// <summary>
    /// Folder of the data JSON files, next to the running program.
    /// </summary>
    public static string DataDir = Path.Combine(AppContext.BaseDirectory, "Data");
    /// <summary>
    /// Data assets by their JSON key; FromJson resolves ScriptableObject references through it.
    /// </summary>
    static Dictionary<string, ScriptableObject> assets;
    /// <summary>
    /// Values from scene.json, keyed "DeclaringType.field".
    /// </summary>
    static Dictionary<string, JsonElement> sceneValues;
    /// <summary>
    /// Cache of built prefabs by resource path, so each path is built only once.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// The single instance of each main-scene type, shared by every non-prefab field of that type.
    /// </summary>
    static readonly Dictionary<Type, Component> sceneObjects = new Dictionary<Type, Component>();

    /// <summary>Registers the scenes and prefabs, and loads scene "init" (which loads "main").</summary>
    public static void Start()
    {
        // Clearing the caches lets a second Start rebuild everything, instead of returning objects
        // from a previous run.
        prefabs.Clear();
        sceneObjects.Clear();
        // Loaded before any scene is built, because FillFields reads sceneValues, which stays null
        // until this runs.
        LoadAssets();
        // Resource loads are routed to Prefab, which builds the requested object on demand.
        Resources.prefabs = Prefab;
        SceneManager.builders["init"] = BuildInit;
        SceneManager.builders["main"] = BuildMain;
        // The builders must be registered before this load, since loading "init" runs BuildInit.
        SceneManager.LoadScene("init");
    }

    static void BuildInit()
    {
        // Tagged MainCamera, so Camera.main finds it; the popups set their canvases' worldCamera
        // from it.
        var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        var curtain = new GameObject("Curtain").AddComponent<Curtain>();
        Fill(curtain, curtain.gameObject, false);
        var entry = new GameObject("InitEntry").AddComponent<InitEntry>();
        // Set before Fill, which fills only fields still null, so the entry keeps this curtain
        // rather than getting a blank one.
        entry.curtain = curtain;
        Fill(entry, entry.gameObject, false);
    }

    static void BuildMain()
    {
        var events = new GameObject("EventSystem", typeof(EventSystem));
        // Created inactive and handed to the Director, which can turn it on later.
        events.SetActive(false);
        // Every main-scene component is created before any is filled, so a field of one of these
        // types resolves to the shared instance rather than a new placeholder.
        foreach (var type in mainScene) sceneObjects[type] = new GameObject(type.Name).AddComponent(type);
        ((Director)sceneObjects[typeof(Director)]).eventSystem = events;
        var hud = new GameObject("HUD labels");
        // Twelve labels for entries 0 to 11 of the "interface" table; after filling, labels 8 to
        // 11 are moved onto the upgrading panel.
        for (int i = 0; i < 12; i++)
        {
            var label = new GameObject("label" + i, typeof(RectTransform), typeof(UnityEngine.UI.Text), typeof(LocalizedText));
            label.transform.SetParent(hud.transform, false);
            var text = label.GetComponent<LocalizedText>();
            text.index = "interface";
            text.id = i;
        }
        // Filling runs over a copy of the values, so adding objects during Fill cannot disturb the
        // loop.
        foreach (var c in sceneObjects.Values.ToArray()) Fill(c, c.gameObject, false);
        // Close, Cancel, Upgrade now, Time left: on the upgrade panel.
        var panel = ((UIController)sceneObjects[typeof(UIController)]).upgradingPanel.transform;
        while (hud.transform.childCount > 8) hud.transform.GetChild(8).SetParent(panel, false);
    }

    static GameObject Prefab(string path)
    {
        GameObject prefab;
        // A cached prefab is returned before any new object is made.
        if (prefabs.TryGetValue(path, out prefab)) return prefab;
        var parts = path.Split('/');
        Type type;
        // A folder listed in resourceFolders gives the component type, so "Boats/x" gets a Boat;
        // otherwise the last path segment names the type, as in "Prefabs/mainMenu/MenuController".
        if (!resourceFolders.TryGetValue(parts[0], out type)) type = game.GetType(parts[parts.Length - 1]);
        // Cached before filling, so a field that asks for the same path while this prefab is being
        // filled gets this object instead of starting a new one.
        prefabs[path] = prefab = new GameObject(parts[parts.Length - 1]);
        EngineLoop.MakePrefab(prefab);
        // Filled as a prefab, so its fields never point at the main scene's shared objects.
        Fill(prefab.AddComponent(type), prefab, true);
        return prefab;
    }

    // Every serialized field still null gets a blank placeholder of its type.
    static readonly List<Type> filling = new List<Type>();
    /// <summary>
    /// Filled fields come first and arrange runs after, so the layout code can use the
    /// placeholders.
    /// </summary>
    static void Fill(Component c, GameObject owner, bool inPrefab)
    {
        // The type stays on the filling stack while its fields are filled, so Placeholder returns
        // null for it instead of recursing; the finally pops it even if filling throws.
        filling.Add(c.GetType());
        try { FillFields(c, owner, inPrefab); }
        finally { filling.RemoveAt(filling.Count - 1); }
        Action<Component> a;
        if (arrange.TryGetValue(c.GetType(), out a)) a(c);
    }

    static void FillFields(Component c, GameObject owner, bool inPrefab)
    {
        // Walks from the concrete type up through its game base classes; DeclaredOnly visits each
        // field once, and the walk stops at the engine's base types.
        for (var t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only fields the engine would serialize are considered: public or marked
                // SerializeField, and neither NonSerialized nor readonly.
                if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                if (f.GetCustomAttribute<HideInInspector>() != null) continue; // set by the code, not in the scene
                JsonElement json;
                // A scene.json value wins over any placeholder; the key uses the declaring type,
                // so a base-class field is keyed by the base class's name.
                if (sceneValues.TryGetValue(t.Name + "." + f.Name, out json)) { f.SetValue(c, FromJson(json, f.FieldType)); continue; }
                string key = t.Name + "." + f.Name;
                var current = f.GetValue(c) as Array;
                // An array is rebuilt when it is null, has a fixed length listed, or has a null
                // first element; a non-empty array whose first element is set is kept as it is.
                if (f.FieldType.IsArray && (current == null || arrayLengths.ContainsKey(key) || current.Length > 0 && current.GetValue(0) == null))
                    f.SetValue(c, Array(f.FieldType.GetElementType(), key, current, owner, inPrefab));
                else if (f.GetValue(c) == null)
                {
                    var value = Placeholder(f.FieldType, f.Name, owner, inPrefab);
                    // A null placeholder, for example for an abstract type, Cat or Skin, leaves
                    // the field null.
                    if (value != null) f.SetValue(c, value);
                }
            }
    }

    static Array Array(Type element, string key, Array current, GameObject owner, bool inPrefab)
    {
        int length;
        // Length comes from arrayLengths, else from the existing array, else DefaultLength:
        // "MapController.zones" gets 8, an unlisted array of 3 stays at 3, and a null one gets 4.
        if (!arrayLengths.TryGetValue(key, out length)) length = current != null ? current.Length : DefaultLength;
        // ScriptableObject arrays always become empty, since placeholders for those types would be
        // null.
        if (typeof(ScriptableObject).IsAssignableFrom(element)) length = 0;
        var array = System.Array.CreateInstance(element, length);
        // Elements are named after the key plus their index, for example "MapController.zones0".
        for (int i = 0; i < length; i++) array.SetValue(Placeholder(element, key + i, owner, inPrefab), i);
        return array;
    }

    static object Placeholder(Type type, string name, GameObject owner, bool inPrefab)
    {
        if (type == typeof(GameObject))
        {
            Type prefabType;
            // A known prefab field gets a built prefab, for example "mainMenu" gets
            // "Prefabs/mainMenu/MenuController".
            if (prefabFields.TryGetValue(name, out prefabType)) return Prefab("Prefabs/" + name + "/" + prefabType.Name);
            var go = Child(name, owner);
            // Any name containing "popup", in any case, starts inactive.
            if (name.ToLower().Contains("popup")) go.SetActive(false);
            return go;
        }
        // A transform field gets a new child's transform, with a RectTransform when the field asks
        // for one.
        if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(name, owner, type == typeof(RectTransform)).transform;
        if (typeof(Component).IsAssignableFrom(type))
        {
            // The sailors (Cat, Skin) come from SailorPool at run time.
            Component found;
            // Outside prefabs, a main-scene type resolves to its shared instance.
            if (!inPrefab && sceneObjects.TryGetValue(type, out found)) return found;
            // Null when no component can or should be made here, including a type already being
            // filled higher up.
            if (type.IsAbstract || type == typeof(Cat) || type == typeof(Skin) || filling.Contains(type)) return null;
            // UI graphics get a RectTransform child.
            var child = Child(name, owner, typeof(UnityEngine.UI.Graphic).IsAssignableFrom(type));
            var c = child.AddComponent(type);
            // Only game components are filled in turn; engine components keep their defaults.
            if (type.Assembly == game) Fill(c, child, inPrefab);
            return c;
        }
        if (type == typeof(Sprite) || type == typeof(Material) || type == typeof(Font) || type == typeof(Mesh) || type == typeof(Texture))
            return Activator.CreateInstance(type);
        // A straight curve from (0, 0) to (1, 1) with slope 1 at both ends.
        if (type == typeof(AnimationCurve)) return new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        if (type == typeof(string)) return "";
        // Plain serializable classes with a parameterless constructor get a new instance; other
        // types are left null.
        if (type.IsClass && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null)
            return Activator.CreateInstance(type);
        return null;
    }

    static GameObject Child(string name, GameObject owner, bool rect = false)
    {
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Parented with worldPositionStays false, so the child sits at its owner's origin.
        go.transform.SetParent(owner.transform, false);
        return go;
    }

    // src/Data: every asset by name, then their fields; scene.json holds the values the scene gives to components.
    static void LoadAssets()
    {
        assets = new Dictionary<string, ScriptableObject>();
        var docs = new List<KeyValuePair<ScriptableObject, JsonElement>>();
        sceneValues = new Dictionary<string, JsonElement>();
        // Files are read in name order.
        foreach (var file in Directory.GetFiles(DataDir, "*.json").OrderBy(f => f))
        {
            var root = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            foreach (var p in root.EnumerateObject())
            {
                // scene.json entries are kept whole for FillFields rather than turned into assets.
                if (Path.GetFileName(file) == "scene.json") { sceneValues[p.Name] = p.Value; continue; }
                // Each other top-level entry is one asset whose "$type" names a game type; an
                // unknown name throws here.
                var so = ScriptableObject.CreateInstance(game.GetType(p.Value.GetProperty("$type").GetString(), true));
                so.name = p.Name;
                assets[p.Name] = so;
                docs.Add(new KeyValuePair<ScriptableObject, JsonElement>(so, p.Value));
            }
        }
        // Fields are set only after all assets exist, so a reference by name resolves whatever
        // file or order defines its target.
        foreach (var d in docs) SetFields(d.Key, d.Value);
    }

    static void SetFields(object target, JsonElement json)
    {
        foreach (var p in json.EnumerateObject())
        {
            // The type marker is not a field.
            if (p.Name == "$type") continue;
            // Non-public fields are set too, but only those declared on or inherited as visible by
            // the target's own type.
            var f = target.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            f.SetValue(target, FromJson(p.Value, f.FieldType));
        }
        // Public serialized arrays still null afterwards get their listed length or zero, so
        // "BoatMeta.icons" gets four blank entries while an unlisted array becomes empty.
        foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            if (f.FieldType.IsArray && f.GetValue(target) == null && !f.IsNotSerialized)
            {
                int length;
                if (!arrayLengths.TryGetValue(target.GetType().Name + "." + f.Name, out length)) length = 0;
                var array = System.Array.CreateInstance(f.FieldType.GetElementType(), length);
                for (int i = 0; i < length; i++) array.SetValue(Placeholder(f.FieldType.GetElementType(), f.Name, null, true), i);
                f.SetValue(target, array);
            }
    }

    static object FromJson(JsonElement json, Type type)
    {
        if (type.IsArray)
        {
            // JSON arrays map to arrays of the exact item count, each item converted by the
            // element type.
            var items = json.EnumerateArray().ToArray();
            var array = System.Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++) array.SetValue(FromJson(items[i], type.GetElementType()), i);
            return array;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(type);
            foreach (var item in json.EnumerateArray()) list.Add(FromJson(item, type.GetGenericArguments()[0]));
            return list;
        }
        // Asset references are stored as the asset's name, so this check comes before the object
        // case.
        if (typeof(ScriptableObject).IsAssignableFrom(type)) return assets[json.GetString()];
        // Enums are written by member name.
        if (type.IsEnum) return Enum.Parse(type, json.GetString());
        if (json.ValueKind == JsonValueKind.Object)
        {
            // A JSON object for any other type becomes a new instance whose fields are set by
            // SetFields, recursively.
            var o = Activator.CreateInstance(type);
            SetFields(o, json);
            return o;
        }
        // Everything else, such as numbers, strings and booleans, goes to the standard JSON
        // deserializer.
        return json.Deserialize(type);
    }
}
