/*
 * Drives the gacha menu screen, where a pager of two reused `GachaPage` components browses skin
 * collections and a short animated sequence plays for each bell that is bought. Dragging or the
 * next/previous calls move a shared `delta` and swap which page is on screen. Buying runs
 * `OpenBell` once per bell, storing results in `openedSkin` and `newSkin` while
 * `GeneralStats.bellsLeft` counts them. `StartSequence` then moves the per-frame state machine in
 * `Update` through the phases ToTheBox or FromButton, then FromDown, Charge and Explode.
 * `GiveReward` shows a skin popup and parks the bell, and `NextBell` starts the next one until
 * none remain.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

/// <summary>
/// Implements Unity's pointer and drag interfaces, so the event system calls the five handlers
/// below while this component receives raycasts.
/// </summary>
public class GachaController : Interface, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public static GachaController instance;//instancia unica al servicio singleton, para mas informacion: https://unity3d.com/es/learn/tutorials/patterns/singleton?playlist=17141

    [Header("Pager")]
    public GachaPage gachaPageA;//referencia al componente de "Pagina" en nuestro sistema de "Pager"
    public GachaPage gachaPageB;//igual que "gachaPageA" pero para el segundo script que va a poder estar presente en nuestro pager.
    private GachaPage usedGachaPage;//para poder intercambiar los comportamientos de los Pages reutilizamos las referencias de nuestros componentes. "usedGachaPage" va a ser siempre uno de los dos componentes
    private GachaPage unusedGachaPage;//igual que "usedGachaPage" pero para el otro componente en el "pager"
    public List<MetaList> metaCollectionList;//en esta lista vamos a guardar el orden de las collecciones que queremos que salgan
    [Header("Pager Customization")]
    public int startingCollectionIndex;//guarda la primera collecion de nuestra lista

    /// <summary>
    /// Also the world x position of the used page. A drag adds world-space distance to it, and a
    /// page change shifts it by one `collectiondistance`.
    /// </summary>
    private float delta; //animated delta for scrolling.
    /// <summary>
    /// Accumulates only the current drag. Its sign decides which neighbouring collection is
    /// prepared and where the drag ends up.
    /// </summary>
    private float deltaDrag; //instant delta for the drag.


    private int currentCollectionIndex;//apunta a la pagina desde la que lanzamos el scroll o el desplazamiento, sirve para controlar el desplazamiento hacia adelante o hacia atras de la lista
    private bool isDragging;//bool que verifica si estamos draggeando o no. sirve para corregir el comportamiento de nuestros dos elementos en el Pager.


    private List<List<Image>> pageIndicatorsImageSetList;

    /// <summary>
    /// Default prices, one per collection index. `Start` uses them as fallback values for the
    /// server-backed `r_prices`.
    /// </summary>
    public static readonly int[] prices = new int[5] { 100, 200, 300, 400, 500 };
    /// <summary>
    /// All entries start false. `Start` uses them as defaults for `r_priceShells`, which chooses
    /// whether a collection is paid with hard currency instead of coins.
    /// </summary>
    public static readonly bool[] priceShells = new bool[5];

    bool dragged;

    [Header("Other")]
    // ESTO ES DE GACHAS
    public Transform[] bellTransform;
    public SpriteRenderer bellRenderer;
    public SpriteRenderer bellFaceRenderer;
    public Transform[] anchorUp;
    public Transform anchorDown;
    public Transform anchorIdle;
    public Canvas canvas;
    float patusasSpeed;
    /// <summary>
    /// Negative, so the background objects move downward. `Update` divides the current speed by
    /// this value to get a 0–1 stretch factor.
    /// </summary>
    const float patusasMaxSpeed = -20.0f;
    public AnimationCurve travelDown;
    public AnimationCurve travelDownScaleX;
    public AnimationCurve travelDownScaleY;
    public AnimationCurve chargePositionX;
    public AnimationCurve chargeScaleX;
    public AnimationCurve chargeScaleY;
    public AnimationCurve explodeScaleX;
    public AnimationCurve explodeScaleY;
    public Transform[] backgroundPatusas;
    public SpriteRenderer[] backgroundPatusas2;
    public SpriteRenderer background2;
    public Color patusasColor;
    public Color backgroundColor;

    public Image[] currencyIcons;
    public Image[] colorElements;
    public Color[] jobsColors;
    public Color[] cultureColors;
    public Color[] hatsColors;
    public Color[] foodColors;
    public Color[] kigurumiColors;
    public Color[] jobsElementsColors;
    public Color[] cultureElementsColors;
    public Color[] hatsElementsColors;
    public Color[] foodElementsColors;
    public Color[] kigurumiElementsColors;

    public SpriteRenderer gachaSpriteRenderer;

    public GameObject collectionPopup;
    public Transform[] collectionButtons;
    Cat[] collectionCats;
    public MetaList jobsSkinList;
    public MetaList cultureSkinList;
    public MetaList hatsSkinList;
    public MetaList foodSkinList;
    public MetaList kigurumiSkinList;

    /// <summary>
    /// Indexed by `(int)currentCollection`. `Awake` fills it using the index constants below.
    /// </summary>
    MetaList[] skinLists = new MetaList[5];

    public Image veil;
    public Color veilColor;
    public SpriteRenderer[] physicsBells;
    public SpriteRenderer[] physicsBellsFace;
    public GachaPage[] pages;

    /// <summary>
    /// A flat table made of one block of `colorElements.Length` colors per collection, laid out in
    /// collection-index order.
    /// </summary>
    Color[] uiColors;
    /// <summary>
    /// Frame clock for the timed phases. Each phase setup resets it to 0, and `Update` adds
    /// `Time.deltaTime` every frame.
    /// </summary>
    float time = -1;
    /// <summary>
    /// These positions place colors and skin lists, but lookups use `(int)currentCollection`. Each
    /// constant must therefore equal the matching `MetaCategory.Collection` value.
    /// </summary>
    const int jobsIndex = 3;
    const int cultureIndex = 4;
    const int hatsIndex = 0;
    const int foodIndex = 2;
    const int kigurumiIndex = 1;
    int actualBellIndex;
    MetaCategory.Collection currentCollection;

    Cat[] cats = new Cat[15];
    /// <summary>
    /// Sized for the 11 bells of `Buy2`. `OpenBell` writes entry `bellsLeft`, and `GiveReward`
    /// reads entry `actualBellIndex`.
    /// </summary>
    bool[] newSkin = new bool[11];
    SkinMeta[] openedSkin = new SkinMeta[11];
    /// <summary>
    /// Number of bells `ToTheBoxUpdate` animates into the box: 1 after `Buy1`, 11 after `Buy2`.
    /// </summary>
    int bellsBuyed = 11;

    public Transform catPreviewContainer;
    public CoinsController coinsController;


    /// <summary>
    /// Vertical wrap limit for the background objects, set in `Awake` to half a unit above the top
    /// of the view.
    /// </summary>
    private float yLimit;

    /// <summary>
    /// True when the pager is offset to the left, which is the state while heading to the next
    /// collection.
    /// </summary>
    bool isMovingRight
    {
        get
        {
            return delta < 0;
        }
    }

    bool isDeltaMovingRight
    {
        get
        {
            return deltaDrag < 0;
        }
    }

    /// <summary>
    /// Shared by every instance and created only once in `Start`, while still null.
    /// </summary>
    public static ServerInt[] r_prices;
    public static ServerBool[] r_priceShells;
    AnimPhase phase;

    // Use this for initialization
    void Awake()
    {
        instance = this;

        // With 4 color elements, hats (0) fills 0–3, kigurumi (1) 4–7, food (2) 8–11, jobs (3)
        // 12–15 and culture (4) 16–19. Each color array needs at least `colorElements.Length`
        // entries. An extra entry overwrites the next block, and the culture block has no room for
        // one.
        uiColors = new Color[colorElements.Length * 5];
        hatsColors.CopyTo(uiColors, colorElements.Length * hatsIndex);
        kigurumiColors.CopyTo(uiColors, colorElements.Length * kigurumiIndex);
        jobsColors.CopyTo(uiColors, colorElements.Length * jobsIndex);
        foodColors.CopyTo(uiColors, colorElements.Length * foodIndex);
        cultureColors.CopyTo(uiColors, colorElements.Length * cultureIndex);

        skinLists[hatsIndex] = hatsSkinList;
        skinLists[kigurumiIndex] = kigurumiSkinList;
        skinLists[jobsIndex] = jobsSkinList;
        skinLists[foodIndex] = foodSkinList;
        skinLists[cultureIndex] = cultureSkinList;

        // Hides the level and home UI while the gacha screen is open. The last branch of `Back`
        // shows them again.
        UIController.instance.SetLevelVisible(false);
        UIController.instance.SetHomeButtonsVisible(false);

        canvas.worldCamera = Camera.main;

        // `ViewportToWorldPoint(Vector3.one)` is the top-right corner of the main camera, so its y
        // is the top edge of the view.
        yLimit = Camera.main.ViewportToWorldPoint(Vector3.one).y + 0.5f;

        StaticAnalytics.EnteredGachas();
    }

    public float collectiondistance = 7.5f;//la distancia entre collections, es idealmente la misma que el tamaño del componente en scene view

    public override void Suscribe()
    {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    /// <summary>
    /// Does nothing when the collection is unchanged. Otherwise it recolors every non-null color
    /// element from that collection's block of `uiColors` and resets the bell state through
    /// `SetUp`.
    /// </summary>
    void PrepareForCollection(MetaCategory.Collection _collection)
    {
        if (currentCollection != _collection)
        {
            currentCollection = _collection;

            for (int i = 0; i < colorElements.Length; i++)
            {
                Image img = colorElements[i];

                if (img != null)
                {
                    // For collection 3 with 4 elements, element 2 reads `uiColors[2 + 12]`, which
                    // is 14.
                    img.color = uiColors[i + (colorElements.Length * (int)currentCollection)];
                }
            }

            SetUp();
        }
    }

    /// <summary>
    /// Makes the prepared off-screen page the main one without moving it. The references are
    /// swapped, and `delta` shifts by one page width so the new used page keeps its current x.
    /// `SwipeUpdate` then eases it toward 0.
    /// </summary>
    public void LerpToCollection(int collectionIndex, bool right)
    {
        int cachedIndex = collectionIndex;
        // An out-of-range index is clamped, and the swipe sound plays only when no clamping was
        // needed.
        collectionIndex = Mathf.Clamp(collectionIndex, 0, metaCollectionList.Count - 1);

        if (collectionIndex == cachedIndex)
        {
            MelvovexAudio.WEvent("swipe", 0, 1, 1);
        }

        currentCollectionIndex = collectionIndex;


        // Swapping references keeps both `GachaPage` components in use. The page that was shown
        // becomes the spare for the next move.
        GachaPage cachedPage = unusedGachaPage;
        unusedGachaPage = usedGachaPage;
        usedGachaPage = cachedPage;


        // Example: a drag toward the next collection leaves `delta` at -3, so the spare page sits
        // at 4.5. Moving right makes `delta` 4.5, which is where the swapped-in page already is.
        delta += right ? collectiondistance : -collectiondistance;
    }

    public void LerpToPreviousCollection()
    {
        // Works only in the Up phase and when an earlier collection exists. Drags and taps are
        // ignored while bells are animating or the collection popup is open.
        if (phase == AnimPhase.Up && currentCollection > 0)
        {
            // The drag handler may have prepared the spare page already. The flags stop it from
            // being prepared twice, and they are cleared afterwards so the next drag prepares
            // again.
            if (!updatedLeft)
            {
                updatedRight = false;
                updatedLeft = true;
                UpdateUnusedGachaPage(currentCollectionIndex - 1);
            }
            LerpToCollection(currentCollectionIndex - 1, false);
            StaticAnalytics.SeenGachas();
            // The list index is used directly as a collection value, so `metaCollectionList` must
            // follow the enum order.
            PrepareForCollection((MetaCategory.Collection)currentCollectionIndex);
            updatedRight = false;
            updatedLeft = false;
        }
    }
    public void LerpToNextCollection()
    {
        // Compares the current collection rather than `currentCollectionIndex` against the list
        // bounds. The two stay equal only while `PrepareForCollection` follows every index change.
        if (phase == AnimPhase.Up && (int)currentCollection < metaCollectionList.Count - 1)
        {
            if (!updatedRight)
            {
                updatedRight = true; updatedLeft = false;
                UpdateUnusedGachaPage(currentCollectionIndex + 1);
            }
            LerpToCollection(currentCollectionIndex + 1, true);
            StaticAnalytics.SeenGachas();
            PrepareForCollection((MetaCategory.Collection)currentCollectionIndex);
            updatedRight = false;
            updatedLeft = false;
        }
    }

    /// <summary>
    /// Closes one layer per call, innermost first: the skin preview, then the collection popup,
    /// then the whole gacha screen. Outside the Up and Collection phases, a back press does
    /// nothing.
    /// </summary>
    public override void Back()
    {
        if (phase == AnimPhase.Up || phase == AnimPhase.Collection)
        {
            if (previewSkinPopup.activeSelf)
            {
                MelvovexAudio.WEvent("button", 0, 1, 1);
                // Hands the preview mannequin back to the pool and drops the reference, so the
                // next `PreviewSkin` takes a fresh one.
                SailorPool.ReturnCat(previewSkinPopupManequi);
                previewSkinPopupManequi = null;
                previewSkinPopup.SetActive(false);
            }
            else if (collectionPopup.activeSelf)
            {
                MelvovexAudio.WEvent("button", 0, 1, 1);
                phase = AnimPhase.Up;
                collectionPopup.SetActive(false);
                // Restores the sorting order that `CollectionButton` raised to 80 while the popup
                // was shown.
                canvas.sortingOrder = 69;
                for (int i = 0; i < collectionCats.Length; i++)
                {
                    SailorPool.ReturnCat(collectionCats[i]);
                    collectionCats[i] = null;
                }
            }
            else
            {
                // Last layer: restores the menu and level UI, deletes every page's content,
                // destroys this screen and re-enables the current zone.
                MelvovexAudio.WEvent("button", 0, 1, 1);
                MenuController.menuState = MenuState.Hidden;
                UIController.instance.SetLevelVisible(true);
                UIController.instance.SetHomeButtonsVisible(true);
                UIController.instance.ClosedMenu();
                foreach (var p in pages)
                {
                    p.Delete();
                }
                Destroy(gameObject);
                GameControl.instance.currentZone.gameObject.SetActive(true);
                base.Back();
            }
        }
    }

    /// <summary>
    /// Runs after `Awake`, so `uiColors` is already built when colors are applied here.
    /// </summary>
    void Start()
    {
        Suscribe();
        // The server values are created on the first `Start` only. Later gacha screens reuse the
        // same static arrays.
        if (r_prices == null)
        {
            r_prices = new ServerInt[prices.Length];
            r_priceShells = new ServerBool[priceShells.Length];



            for (int i = 0; i < prices.Length; i++)
            {
                // Keys are "gachaPrice_" and "gachaPriceShell_" plus the collection index, with
                // the static defaults as fallbacks.
                r_prices[i] = new ServerInt("gachaPrice_" + i, prices[i], ServerConfigs.ProviderType.Any);
                r_priceShells[i] = new ServerBool("gachaPriceShell_" + i, priceShells[i], ServerConfigs.ProviderType.Any);
            }
        }
        // Page A starts on screen and page B is the spare. `LerpToCollection` swaps these roles
        // after that.
        usedGachaPage = gachaPageA;
        unusedGachaPage = gachaPageB;

        PrepareForCollection(MetaCategory.Collection.Hats);

        // Repeats the coloring, because `PrepareForCollection` returns early when
        // `currentCollection` already equals Hats.
        for (int i = 0; i < colorElements.Length; i++)
        {
            Image img = colorElements[i];

            if (img != null)
            {
                img.color = uiColors[i + (colorElements.Length * (int)currentCollection)];
            }
        }

        // Loads the starting collection into the visible page and the next one into the spare.
        // `UpdateUnusedGachaPage` clamps the index if there is no next collection.
        UpdateUsedGachaPage(startingCollectionIndex);
        UpdateUnusedGachaPage(startingCollectionIndex + 1);


        SetUp();
    }


    // controla el comienzo del drageo
    public void OnBeginDrag(PointerEventData aEventData)
    {
        // Drags count only for pointer ids below 1, which in Unity's input module are the mouse
        // buttons and the first touch. They also require that no bells are pending and the phase
        // is Up. The same test guards `OnDrag` and `OnEndDrag`.
        if (aEventData.pointerId < 1 && GeneralStats.bellsLeft <= 0 && phase == AnimPhase.Up)
        {
            isDragging = false;
            dragged = false; deltaDrag = 0;
        }
    }

    // controla el drag sobre la pantalla, siempre se ejecuta entre el "OnBeginDrag" y el "OnEndDrag". ambas funciones verifican el estado del drag
    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1 && GeneralStats.bellsLeft <= 0 && phase == AnimPhase.Up)
        {
            // Projects the current and previous screen positions to world space, so the page
            // follows the finger in scene units.
            Vector3 current = Camera.main.ScreenToWorldPoint(eventData.position);
            Vector3 last = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);

            delta += (current.x - last.x);
            deltaDrag += (current.x - last.x);
            dragged = true;

            if (!isDragging)
            {
                isDragging = true;

            }

            // Once the drag direction is known, the spare page is loaded with the neighbour on
            // that side. Each direction loads only once, until the drag direction flips.
            if (isDeltaMovingRight && currentCollectionIndex < metaCollectionList.Count - 1 && !updatedRight)
            {
                updatedRight = true; updatedLeft = false;
                UpdateUnusedGachaPage(currentCollectionIndex + 1);
            }
            else if (!isDeltaMovingRight && currentCollectionIndex > 0 && !updatedLeft)
            {
                updatedRight = false; updatedLeft = true;
                UpdateUnusedGachaPage(currentCollectionIndex - 1);
            }
        }
    }

    // controla el final del drag
    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1 && GeneralStats.bellsLeft <= 0 && phase == AnimPhase.Up)
        {
            // A left drag (negative) goes to the next collection. Any other drag, including a net
            // of exactly 0, takes the previous branch when an earlier collection exists.
            if (deltaDrag < 0)
            {
                if (currentCollectionIndex < metaCollectionList.Count - 1)
                {

                    LerpToNextCollection();
                }
            }
            else
            {
                if (currentCollectionIndex > 0)
                {

                    LerpToPreviousCollection();
                }
            }

            isDragging = false;
        }
    }

    // Used in dragging
    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            dragged = false;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {

        }
    }

    // esta funcion actualiza el cambio de la pagina dependiendo de los bools de "isDragging" y "delta" (o "isMovingRight").
    private void SwipeUpdate()
    {
        // When no drag is active, `delta` eases toward 0. At 60 fps, `Time.deltaTime * 10` is
        // about 0.17, so 4.5 becomes about 3.75 in one frame. `Mathf.Lerp` clamps t, so frames of
        // 0.1 s or longer snap `delta` to 0.
        if (!isDragging)
        {
            // este es el "lerp" que transforma el "delta" cuando se suelta el elemento del drag. sirve para que el elemento se deslice con animación en ambos lados
            delta = Mathf.Lerp(delta, 0, Time.deltaTime * 10);
        }

        // este es el comportamiento de nuestro componente principal cuando draggeamos o no
        usedGachaPage.transform.position =
            new Vector3(delta,
            usedGachaPage.transform.position.y,
            0);



        // esta es la logica que controla el desplazamiento sin salirse de los limites de nuestro scroll infinito
        if (currentCollectionIndex > 0 && !isMovingRight || currentCollectionIndex < metaCollectionList.Count - 1 && isMovingRight)
        {

            // A neighbour exists in the direction of travel, so the spare page is placed one
            // `collectiondistance` beyond the used page, on the side it is coming from.
            unusedGachaPage.transform.position =
this.unusedGachaPage.transform.position =
    new Vector3(delta < 0 ?
    delta + collectiondistance : delta - collectiondistance,
    usedGachaPage.transform.position.y,
    0);
        }
        else
        {
            // No neighbour exists that way, so the spare page is parked 30 units to the right of
            // the used page.
            unusedGachaPage.transform.position =
this.unusedGachaPage.transform.position =
    new Vector3(usedGachaPage.transform.position.x + 30,
    usedGachaPage.transform.position.y,
    0);
        }
    }




    /// <summary>
    /// Both page updaters clamp the index to the list and then cast it to a collection value.
    /// </summary>
    public void UpdateUsedGachaPage(int collectionIndex)
    {
        collectionIndex = Mathf.Clamp(collectionIndex, 0, metaCollectionList.Count - 1);
        usedGachaPage.PrepareForCollection((MetaCategory.Collection)collectionIndex);
    }

    public void UpdateUnusedGachaPage(int collectionIndex)
    {
        collectionIndex = Mathf.Clamp(collectionIndex, 0, metaCollectionList.Count - 1);
        unusedGachaPage.PrepareForCollection((MetaCategory.Collection)collectionIndex);
    }

    public void Close()
    {
        Back();
    }

    /// <summary>
    /// Picks one skin for the current collection and records it in the next slot. With `firstFree`,
    /// a new skin is tried first. Otherwise a locked skin is requested, honouring `forceNew`, and
    /// if that returns null the request is repeated without it. Returns whether the skin counts as
    /// new.
    /// </summary>
    bool OpenBell(bool firstFree = false, bool forceNew = false)
    {
        SkinMeta newMeta = null;
        if (firstFree)
        {
            newMeta = GeneralStats.GetNewSkinFromCollection(currentCollection);
        }
        SkinMeta meta = null;
        if (firstFree && newMeta != null)
        {
            meta = newMeta;
        }
        else
        {
            meta = GeneralStats.GetLockedSkinFromCollection(currentCollection, false, forceNew);
            if (meta == null)
            {
                meta = GeneralStats.GetLockedSkinFromCollection(currentCollection, false, false);
            }
        }
        meta.AddOne();
        // A state content of -1 after `AddOne` is what marks the skin as new here. New skins are
        // also flagged hidden.
        newSkin[GeneralStats.bellsLeft] = meta.state.content == -1;
        if (meta.state.content == -1)
        {
            meta.isHidden = true;
        }
        openedSkin[GeneralStats.bellsLeft] = meta;
        DailySystem.QuestEvent(QuestType.OpenBell, 1);
        // Counts stored bells. After the 11 calls from `Buy2`, `bellsLeft` is 11, before the buyer
        // takes one off.
        GeneralStats.bellsLeft++;
        return meta.state.content == -1;
    }

    /// <summary>
    /// Advances to the next stored result. `StartSequence` sees the Down phase and plays it through
    /// FromButton.
    /// </summary>
    public void NextBell()
    {
        GeneralStats.bellsLeft--;
        actualBellIndex++;
        StartSequence();
    }

    public void ClosedPopUp()
    {
        SetUp();
    }

    /// <summary>
    /// Single bell. The first purchase in each collection costs 0 and asks `OpenBell` for a new
    /// skin. After that, the price is `r_prices` in coins, or in hard currency when `r_priceShells`
    /// is set.
    /// </summary>
    public void Buy1()
    {
        // Example: collection already opened, price 100 and shells false give `price` 100 and
        // `priceShell` 0, compared against `GeneralStats.coins`. When shells is true, the same 100
        // goes into `priceShell` and is checked against `hardCoins`.
        int price = GeneralStats.firstsCollectionGachaOpent.prefs[(int)currentCollection].content ? (r_priceShells[(int)currentCollection].content ? 0 : r_prices[(int)currentCollection].content) : 0;
        int priceShell = GeneralStats.firstsCollectionGachaOpent.prefs[(int)currentCollection].content ? (r_priceShells[(int)currentCollection].content ? r_prices[(int)currentCollection].content : 0) : 0;
        if ((r_priceShells[(int)currentCollection].content ? priceShell : price) <= (r_priceShells[(int)currentCollection].content ? GeneralStats.hardCoins.content : GeneralStats.coins.content) && this.phase == AnimPhase.Up)
        {
            if (price > 0 || priceShell > 0)
            {
                StaticAnalytics.BoughtGacha(currentCollection, 1, price, priceShell);
            }
            GeneralStats.firstBellOpened.SetValue(true, false);


            GCenter.CalcPercents(2);
            MelvovexAudio.WEvent("buy", 0, 1, 1);

            // The free flag is read before `SetValue(true)` below, so only this first purchase is
            // free.
            OpenBell(!GeneralStats.firstsCollectionGachaOpent.prefs[(int)currentCollection].content);
            GeneralStats.firstsCollectionGachaOpent.prefs[(int)currentCollection].SetValue(true, false);
            if (r_priceShells[(int)currentCollection].content)
            {
                GeneralStats.AddHard(-priceShell);
            }
            else
            {
                GeneralStats.AddCoins(-price);
            }
            GameControl.instance.AddXP(100);
            UIController.doInterstitial = true;
            UIController.interstitialLocation = "lc8";
            bellsBuyed = 1;
            // `SetUp` left `bellsLeft` at 0 and `OpenBell` raised it to 1. This brings it back to
            // 0, so `GiveReward` shows slot 0 and no further bell follows.
            GeneralStats.bellsLeft--;
            usedGachaPage.CheckFree();

            StartSequence();
        }
        else if (this.phase == AnimPhase.Up)
        {
            // Not enough money: opens the store and registers `SetUp` as a callback to refresh the
            // page afterwards.
            var storeCallback = new UnityEngine.Events.UnityEvent();
            storeCallback.AddListener(instance.SetUp);
            GameControl.instance.OpenStore().callbackList.Add(storeCallback);
        }
    }
    /// <summary>
    /// Eleven bells for ten times the collection price, with no free first purchase.
    /// </summary>
    public void Buy2()
    {
        int price = r_priceShells[(int)currentCollection].content ? 0 : r_prices[(int)currentCollection].content * 10;
        int priceShell = r_priceShells[(int)currentCollection].content ? r_prices[(int)currentCollection].content * 10 : 0;
        if (r_prices[(int)currentCollection].content * 10 <= (r_priceShells[(int)currentCollection].content ? GeneralStats.hardCoins.content : GeneralStats.coins.content) && this.phase == AnimPhase.Up)
        {
            if (price > 0 || priceShell > 0)
            {
                StaticAnalytics.BoughtGacha(currentCollection, 11, price, priceShell);
            }
            GeneralStats.firstBellOpened.SetValue(true, false);
            MelvovexAudio.WEvent("buy", 0, 1, 1);

            bool found = false;
            bool mustBeNew = false;

            // Guarantees at least one new skin: if none of the first ten came out new, the
            // eleventh is requested with `forceNew`.
            for (int i = 0; i < 11; i++)
            {
                if (i == 10 && !found)
                {
                    mustBeNew = true;
                }
                found |= OpenBell(false, mustBeNew);
            }
            if (r_priceShells[(int)currentCollection].content)
            {
                GeneralStats.AddHard(-(r_prices[(int)currentCollection].content * 10));
            }
            else
            {
                GeneralStats.AddCoins(-(r_prices[(int)currentCollection].content * 10));
            }
            GameControl.instance.AddXP(1100);
            // Stores which collection this batch of bells came from.
            GeneralStats.bellsLeftType.SetValue((int)currentCollection, false);
            bellsBuyed = 11;
            // `bellsLeft` goes from 11 to 10. Each `NextBell` lowers it again until the eleventh
            // result is shown with it at 0.
            GeneralStats.bellsLeft--;
            StartSequence();
        }
        else if (this.phase == AnimPhase.Up)
        {
            var storeCallback = new UnityEngine.Events.UnityEvent();
            storeCallback.AddListener(instance.SetUp);
            GameControl.instance.OpenStore().callbackList.Add(storeCallback);
        }
    }
    /// <summary>
    /// Scrolls the background objects every frame, whatever the phase, then runs the update for the
    /// current phase. Wait and Collection have no update.
    /// </summary>
    void Update()
    {
        Vector3 delta = Vector3.up * Time.deltaTime * patusasSpeed;
        // Example: `patusasSpeed` of -10 gives a size of 0.5 and a scale of (0.325, 1.25, 0.5),
        // stretching the objects vertically as they speed up. `Vector3.Lerp` clamps the factor.
        float size = patusasSpeed / patusasMaxSpeed;
        Vector3 scale = Vector3.Lerp(Vector3.one * 0.5f, new Vector3(0.15f, 2, 0.5f), size);
        for (int i = 0; i < backgroundPatusas.Length; i++)
        {
            Transform bg = backgroundPatusas[i];
            // `backgroundPatusas2` must be at least as long as `backgroundPatusas`. Each pair
            // shares the same position and scale.
            Transform bg2 = backgroundPatusas2[i].transform;
            Vector3 position = delta + bg.position;
            // Anything that falls below `-yLimit` jumps up by `2 * yLimit`, so the column scrolls
            // endlessly.
            position.y = position.y < -yLimit ? position.y + (2 * yLimit) : position.y;
            bg.position = position;
            bg.localScale = scale;
            bg2.position = position;
            bg2.localScale = scale;
        }
        time = time + Time.deltaTime;
        switch (phase)
        {
            case AnimPhase.Up:
                SwipeUpdate();
                break;
            case AnimPhase.Down:
                UpDownUpdate();
                break;
            case AnimPhase.ToTheBox:
                ToTheBoxUpdate();
                break;
            case AnimPhase.FromUp:
                FromUpUpdate();
                break;
            case AnimPhase.FromDown:
                FromDownUpdate();
                break;
            case AnimPhase.FromButton:
                FromButtonUpdate();
                break;
            case AnimPhase.Charge:
                ChargeUpdate();
                break;
            case AnimPhase.Explode:
                ExplodeUpdate();
                break;
            default:
                break;
        }
    }

    void LateUpdate()
    {
        // Points 2D gravity along the device's tilt at 9.8 units per second squared, which the
        // physics bells follow. If there is no accelerometer reading, the normalized vector is
        // zero and gravity is off.
        Physics2D.gravity = Input.acceleration.normalized * 9.8f;
    }

    float idleTime;

    /// <summary>
    /// Squash-and-stretch on the first bell. The phase advances 5 radians per second and wraps
    /// below 2π. X and Y swing 1% in opposite directions.
    /// </summary>
    void Idle(float _baseScale)
    {
        idleTime += Time.deltaTime * 5;
        if (idleTime > Mathf.PI * 2)
        {
            idleTime = idleTime % (2 * Mathf.PI);
        }
        float scalingFactor = ((Mathf.Sin(idleTime) + 1) / 2);
        Vector3 newScale = new Vector3(_baseScale * Mathf.Lerp(0.99f, 1.01f, scalingFactor), _baseScale * Mathf.Lerp(1.01f, 0.99f, scalingFactor), _baseScale);
        bellTransform[0].localScale = newScale;
    }

    /// <summary>
    /// Runs 2.6 times faster than `Idle` with a 10% swing, and scales `anchorIdle` rather than the
    /// bell.
    /// </summary>
    void IdleExcited(float _baseScale)
    {
        idleTime += Time.deltaTime * (5 * 2.6f);
        if (idleTime > Mathf.PI * 2)
        {
            idleTime = idleTime % (2 * Mathf.PI);
        }
        float scalingFactor = ((Mathf.Sin(idleTime) + 1) / 2);
        Vector3 newScale = new Vector3(_baseScale * Mathf.Lerp(0.90f, 1.1f, scalingFactor), _baseScale * Mathf.Lerp(1.1f, 0.90f, scalingFactor), _baseScale);
        anchorIdle.localScale = newScale;
    }

    void StartSequence()
    {
        time = 0;
        // Coming from the pager (Up), the bells fly into the box. Any other phase means a stored
        // bell is waiting at `anchorDown`, so it rises from there instead.
        phase = (phase == AnimPhase.Up) ? AnimPhase.ToTheBox : AnimPhase.FromButton;
        UIController.avoidQuestsNotifs = true;
        veil.gameObject.SetActive(true);
        // Turns on the veil fully transparent. While it is active, quest notifications are
        // suppressed until `SetUp`.
        veil.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Returns the screen to browsing. Bells go back to their top anchors, masked in the GUI layer.
    /// The veil and quest suppression are cleared, the bell counters are zeroed and the overlay
    /// backgrounds are made transparent, ready for `FromDownUpdate` to fade them in.
    /// </summary>
    public void SetUp()
    {
        idleTime = 0;
        phase = AnimPhase.Up;


        for (int i = 0; i < bellTransform.Length; i++)
        {
            bellTransform[i].position = anchorUp[i].position;
            bellTransform[i].localScale = anchorUp[i].localScale;
        }

        usedGachaPage.RefreshCoinsButtons();
        bellRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        bellRenderer.sortingLayerName = "GUI";
        bellRenderer.sortingOrder = 78;
        bellFaceRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        bellFaceRenderer.sortingLayerName = "GUI";
        bellFaceRenderer.sortingOrder = 79;

        veil.gameObject.SetActive(false);
        UIController.avoidQuestsNotifs = false;

        GeneralStats.bellsLeft = 0;
        actualBellIndex = 0;
        background2.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, 0);
        var patusasC = new Color(patusasColor.r, patusasColor.g, patusasColor.b, 0);
        for (int i = 0; i < backgroundPatusas2.Length; i++)
        {
            backgroundPatusas2[i].color = patusasC;
        }
        background2.gameObject.SetActive(true);
    }

    public void CollectionButton()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        MelvovexAudio.WEvent("popup", 0, 1, 1);
        phase = AnimPhase.Collection;
        collectionPopup.SetActive(true);
        canvas.sortingOrder = 80;
        // One mannequin slot per skin in the current collection. Buttons beyond that count are
        // hidden, and `Back` returns every mannequin to the pool.
        collectionCats = new Cat[skinLists[(int)currentCollection].allMetas.Length];
        for (int i = 0; i < collectionButtons.Length; i++)
        {
            if (i < skinLists[(int)currentCollection].allMetas.Length)
            {
                if (!collectionButtons[i].gameObject.activeSelf)
                {
                    collectionButtons[i].gameObject.SetActive(true);
                }
                collectionCats[i] = SailorPool.GetManiqui();
                collectionCats[i].transform.SetParent(collectionButtons[i]);
                collectionCats[i].transform.localScale = Vector3.one * 122.3948f;
                collectionCats[i].transform.localPosition = new Vector3(-0.9f, -98.4f, 0);
                collectionCats[i].freezeAnims = true;

                var skin = SailorPool.GetSkin(skinLists[(int)currentCollection].allMetas[i] as SkinMeta);
                collectionCats[i].SetupSkin(skin);
                collectionCats[i].SetupLayer("GUI");
                collectionCats[i].SetupOrder(85);
            }
            else if (collectionButtons[i].gameObject.activeSelf)
            {
                collectionButtons[i].gameObject.SetActive(false);
            }
        }
    }

    public void CloseCollectionButton()
    {
        Back();
    }

    /// <summary>
    /// `cat` is an index into `collectionCats`, so it needs an open collection popup with a
    /// mannequin at that position.
    /// </summary>
    public void PreviewSkin(int cat)
    {
        if (collectionCats[cat].gameObject.activeSelf)
        {
            MelvovexAudio.WEvent("button", 0, 1, 1);
            MelvovexAudio.WEvent("popup", 0, 1, 1);
            previewSkinPopupManequi = SailorPool.GetManiqui();
            previewSkinPopupManequi.transform.SetParent(catPreviewContainer);
            previewSkinPopup.SetActive(true);
            previewSkinPopupManequi.transform.localScale = Vector3.one * 355.6018f;
            previewSkinPopupManequi.transform.localPosition = new Vector3(11, -179, 0);
            previewSkinPopupManequi.freezeAnims = true;
            var skin = SailorPool.GetSkin(skinLists[(int)currentCollection].allMetas[cat] as SkinMeta);
            previewSkinPopupManequi.SetupSkin(skin);
            previewSkinPopupManequi.SetupLayer("Popup");
            previewSkinPopupManequi.SetupOrder(20);
            previewSkinPopupTitle.text = (skinLists[(int)currentCollection].allMetas[cat] as SkinMeta).GetName();
        }
    }

    public void ClosePreviewSkinPopup()
    {
        Back();
    }

    /// <summary>
    /// Puts the bell back at `anchorDown` after a reward. If no bells remain, its position is
    /// doubled, which moves it twice as far from the origin.
    /// </summary>
    void SetupDown()
    {
        idleTime = 0;
        phase = AnimPhase.Down;
        bellTransform[0].position = anchorDown.position;
        if (GeneralStats.bellsLeft <= 0)
        {
            bellTransform[0].position = bellTransform[0].position * 2;
        }
    }

    void UpDownUpdate()
    {
        IdleExcited(anchorDown.transform.localScale.x);
    }

    void FromUpUpdate()
    {
        float normalizedTime = time / 0.75f;
        bellTransform[0].position = new Vector3(0, Mathf.LerpUnclamped(upAnim.position.y, 0, travelDown.Evaluate(normalizedTime)), 0);
        patusasSpeed = Mathf.Lerp(0, patusasMaxSpeed, normalizedTime * 2);
        if (normalizedTime >= 1)
        {
            ChargeSetup();
        }
    }

    public Transform[] boxAnchors;

    /// <summary>
    /// Moves each bought bell from its top anchor to its box anchor, offset by its own delay. X
    /// moves linearly, while Y follows `1 - fallAnim`. `Mathf.Lerp` clamps, so a bell whose delay
    /// has not passed stays at its anchor.
    /// </summary>
    void ToTheBoxUpdate()
    {
        float normalizedTime = time / 0.75f;
        for (int i = 0; i < bellsBuyed; i++)
        {
            bellTransform[i].transform.position = new Vector3(
                Mathf.Lerp(anchorUp[i].transform.position.x, boxAnchors[i].transform.position.x, normalizedTime - delays[i]),
                    Mathf.Lerp(anchorUp[i].transform.position.y, boxAnchors[i].transform.position.y, 1 - fallAnim.Evaluate(normalizedTime - delays[i]))
                , 0);
            bellTransform[i].transform.localRotation = Quaternion.Lerp(anchorUp[i].transform.localRotation, boxAnchors[i].transform.localRotation, normalizedTime - delays[i]);
        }


        // Ends only when the last bought bell finishes. With a delay of 0.5 on that bell, this
        // happens at a normalized time of 1.5, which is 1.125 s.
        if (normalizedTime - delays[bellsBuyed - 1] >= 1)
        {
            FromBoxSetup();
        }
    }

    void FromBoxSetup()
    {
        time = 0;
        phase = AnimPhase.FromDown;
        bellRenderer.maskInteraction = SpriteMaskInteraction.None;
        bellFaceRenderer.maskInteraction = SpriteMaskInteraction.None;
    }

    public AnimationCurve fallAnim;

    public float[] delays;
    public Transform upAnim;
    public float backgroundPatusasDelay;

    /// <summary>
    /// Raises the first bell from the box to the screen centre over 0.75 s. The unclamped lerps let
    /// `travelDown` overshoot.
    /// </summary>
    void FromDownUpdate()
    {
        float normalizedTime = time / 0.75f;
        bellTransform[0].position = new Vector3(0, Mathf.LerpUnclamped(boxAnchors[0].position.y, 0, travelDown.Evaluate(normalizedTime)), 0);
        bellTransform[0].localScale = Vector3.LerpUnclamped(Vector3.one * boxAnchors[0].localScale.x, Vector3.one * upAnim.localScale.x, travelDown.Evaluate(normalizedTime));
        bellTransform[0].localRotation = Quaternion.Lerp(boxAnchors[0].localRotation, upAnim.localRotation, travelDown.Evaluate(normalizedTime));
        // Speeds the background up to full speed over the first half of the rise. `Mathf.Lerp`
        // clamps the doubled time.
        patusasSpeed = Mathf.Lerp(0, patusasMaxSpeed, normalizedTime * 2);
        if (normalizedTime >= backgroundPatusasDelay)
        {
            bellRenderer.sortingOrder = 90;
            bellFaceRenderer.sortingOrder = 91;
            // The overlay alpha goes from 0 at `backgroundPatusasDelay` to 1 at the end. With a
            // delay of 0.6, a normalized time of 0.8 gives an alpha of 0.5.
            var newColor = new Color(patusasColor.r, patusasColor.g, patusasColor.b, ((normalizedTime - backgroundPatusasDelay) / (1 - backgroundPatusasDelay)));
            background2.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, ((normalizedTime - backgroundPatusasDelay) / (1 - backgroundPatusasDelay)));
            for (int i = 0; i < backgroundPatusas2.Length; i++)
            {
                backgroundPatusas2[i].color = newColor;
            }
        }
        if (normalizedTime >= 1)
        {
            ChargeSetup();
        }
    }

    /// <summary>
    /// Same rise as `FromDownUpdate`, but it starts from `anchorDown`, where the previous reward
    /// left the next bell.
    /// </summary>
    void FromButtonUpdate()
    {
        float normalizedTime = time / 0.75f;
        bellTransform[0].position = new Vector3(0, Mathf.LerpUnclamped(anchorDown.position.y, 0, travelDown.Evaluate(normalizedTime)), 0);
        bellTransform[0].localScale = Vector3.LerpUnclamped(Vector3.one * anchorDown.localScale.x, Vector3.one * upAnim.localScale.x, travelDown.Evaluate(normalizedTime));
        bellTransform[0].localRotation = Quaternion.Lerp(anchorDown.localRotation, upAnim.localRotation, travelDown.Evaluate(normalizedTime));
        patusasSpeed = Mathf.Lerp(0, patusasMaxSpeed, normalizedTime * 2);
        if (normalizedTime >= 1)
        {
            ChargeSetup();
        }
    }

    void ChargeSetup()
    {
        time = 0;
        phase = AnimPhase.Charge;
        bellTransform[0].transform.position = Vector3.zero;
        bellTransform[0].localScale = Vector3.one * upAnim.localScale.x;
        MelvovexAudio.WEvent("before_gacha", 0, 1, 1);
    }

    void ChargeUpdate()
    {
        // The charge wobble lasts 0.8 s and is clamped, so it finishes exactly at 1 before the
        // explosion begins.
        float normalizedTime = Mathf.Clamp01(time / 0.8f);
        bellTransform[0].transform.position = Vector3.right * chargePositionX.Evaluate(normalizedTime);
        bellTransform[0].localScale = new Vector3(chargeScaleX.Evaluate(normalizedTime), chargeScaleY.Evaluate(normalizedTime), 1) * upAnim.localScale.x;
        if (normalizedTime >= 1)
        {
            ExplodeSetup();
        }
    }

    void ExplodeSetup()
    {
        time = 0;
        phase = AnimPhase.Explode;
        bellTransform[0].transform.position = Vector3.zero;
        MelvovexAudio.WEvent("open_gacha", 0, 1, 1);
    }

    void ExplodeUpdate()
    {
        // The burst scale runs for 0.1 s. On the first frame that reaches 1, the reward is given.
        float normalizedTime = Mathf.Clamp01(time / 0.1f);
        if (normalizedTime < 1)
        {
            bellTransform[0].localScale = new Vector3(explodeScaleX.Evaluate(normalizedTime), explodeScaleY.Evaluate(normalizedTime), 1) * upAnim.localScale.x;
        }
        else
        {
            GiveReward();
        }
    }

    /// <summary>
    /// Shows the result of bell `actualBellIndex`. The bell is parked at `anchorDown` if more
    /// remain, or at (20, 20, 20) otherwise, and it is lifted into the Popup sorting layer. The
    /// phase ends as Down once `SetupDown` runs, not Wait.
    /// </summary>
    void GiveReward()
    {
        BackStackAndroid.Instance.shouldGoBack = true;
        patusasSpeed = 0;
        phase = AnimPhase.Wait;
        bellTransform[0].transform.position = GeneralStats.bellsLeft > 0 ? anchorDown.position : Vector3.one * 20;
        bellTransform[0].transform.localRotation = anchorDown.localRotation;
        bellTransform[0].transform.localScale = anchorDown.localScale;
        bellRenderer.sortingLayerName = "Popup";
        bellRenderer.sortingOrder = 200;
        bellFaceRenderer.sortingLayerName = "Popup";
        bellFaceRenderer.sortingOrder = 201;

        UIController.instance.flash.Flash();
        UIController.instance.SetLevelVisible(true);

        if (newSkin[actualBellIndex])
        {
            MelvovexAudio.WEvent("open_gacha_wee", 0, 1, 1);
            MelvovexAudio.WEvent("open_gacha_new", 0, 1, 1);
            UIController.instance.queue.Add(() =>
            {
                // The rate popup is queued only for new skins and only when every condition holds.
                // The last prompt plus 86400 must be earlier than `NowSeconds()`, the user has not
                // opted out, `newCatsAndSkins` is at least 5, and the rate entry is still locked.
                if (GeneralStats.lastRateShowed.content + 86400 < GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[(int)Ids.RATE].state.content == Content.Locked)
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
                }
            });
        }
        else
        {
            MelvovexAudio.WEvent("open_gacha_repeat", 0, 1, 1);
        }
        // The skin popup uses the same slot index that `OpenBell` wrote when this bell was bought.
        PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(openedSkin[actualBellIndex], newSkin[actualBellIndex], true, true, true, true, false);
        SetupDown();
    }


    bool updatedRight;
    bool updatedLeft;

    public GameObject previewSkinPopup;
    public Cat previewSkinPopupManequi;
    public Text previewSkinPopupTitle;

    static Action lw;

    /// <summary>
    /// Selects which per-frame update runs. Up allows paging and buying, and Collection marks the
    /// open collection popup.
    /// </summary>
    private enum AnimPhase
    {
        Up,
        Down,
        ToTheBox,
        FromUp,
        FromDown,
        FromButton,
        Charge,
        Explode,
        Wait,
        Collection
    }
}
