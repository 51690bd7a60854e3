/*
 * Runs a swipeable closet menu whose pages come from a list of meta lists, and opens item popups
 * from it. Two PageFillerCostume objects take turns: one shows the current page at x = delta, and
 * the other holds a neighbouring page placed one pageDistance away. LerpToPage swaps their roles,
 * so a page turn refills only one of them. Drag handlers add to delta, Update eases delta back to
 * zero and positions both fillers each frame, and clicks hit-test the current filler's items. Back
 * replays any popup queued through the OnExit methods, then returns pooled sailors and destroys
 * the canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ClosetPager : Interface, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler
{
    //Singleton
    [HideInInspector]
    public static ClosetPager instance;
    /// <summary>
    /// Holds the latest instance in the static field; a second ClosetPager replaces the first.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }
    //Instance
    [Header("Pager")]
    public float fastSwipeThresholdTime = 0.3f;
    /// <summary>
    /// Threshold in screen units paired with fastSwipeThresholdTime; neither value is read anywhere
    /// in this class.
    /// </summary>
    public int fastSwipeThresholdDistance = 100;
    public GameObject closetCanvas;
    /// <summary>
    /// The two fillers alternate between the used (current page) and unused (neighbour page) roles,
    /// starting with A as used.
    /// </summary>
    public PageFillerCostume pageFillerClosetA;
    public PageFillerCostume pageFillerClosetB;
    /// <summary>
    /// Not read here; Update uses a fixed factor of 10 for easing instead.
    /// </summary>
    public float decelerationRate = 10f;
    /// <summary>
    /// World-space distance between the current page and its neighbour; LerpToPage shifts delta by
    /// this amount on each turn.
    /// </summary>
    public float pageDistance = 7.5f;

    /// <summary>
    /// A negative delta means the content has moved left, so the next page is shown on the right.
    /// </summary>
    private bool isMovingRight { get { return (delta < 0f); } }
    /// <summary>
    /// Same test as isMovingRight but on the drag-only total, which ignores the easing that Update
    /// applies to delta.
    /// </summary>
    private bool isDeltaMovingRight { get { return (deltaDrag < 0f); } }

    [Header("Pager Customization")]
    public int startingPage;

    [Header("Pager navigation")]
    public SpriteRenderer[] rightButtonRends;
    public SpriteRenderer[] leftButtonRends;
    public Button rightButton;
    public Button leftButton;

    [Header("Page Selection (Optional)")]
    public Color selectedColor;
    public Color normalColor;
    public List<Transform> pageIndicators;

    /// <summary>
    /// Each entry is one page; the page count and every clamp in this class come from
    /// metaPages.Count.
    /// </summary>
    public List<MetaList> metaPages;

    void Start()
    {
        // Registers on the Android back stack so the hardware back key reaches Back.
        Suscribe();
        initialBoatPosition = GameControl.instance.boat.gameObject.transform.position;
        // Moves the boat 50 units left while the closet is open; Back later restores the position
        // stored on the previous line.
        GameControl.instance.boat.gameObject.transform.position = new Vector3(GameControl.instance.boat.gameObject.transform.position.x - 50f, GameControl.instance.boat.gameObject.transform.position.y, GameControl.instance.boat.gameObject.transform.position.z);
        UIController.uiState = UIState.MenuFullScreen;

        usedPageFillerCloset = pageFillerClosetA;
        unusedPageFillerCloset = pageFillerClosetB;

        pageIndicatorsImageSetList = new List<List<Image>>();

        // Sailors are drawn one sorting order above the closet canvas so they appear over it;
        // ForceOrder keeps this offset.
        pageFillerClosetA.catOrder = closetCanvas.GetComponent<Canvas>().sortingOrder + 1;
        pageFillerClosetB.catOrder = closetCanvas.GetComponent<Canvas>().sortingOrder + 1;

        // The indicator list is created just above because InitializePager caches into it first.
        InitializePager();
        CheckNavigationButtons();
    }

    /// <summary>
    /// Current horizontal offset of the used page; drags change it and Update eases it toward zero.
    /// </summary>
    private float delta;
    /// <summary>
    /// Sum of movement in the current drag only, reset in OnBeginDrag; its sign picks the page-turn
    /// direction.
    /// </summary>
    private float deltaDrag;
    [HideInInspector]
    public PageFillerCostume usedPageFillerCloset;
    [HideInInspector]
    public PageFillerCostume unusedPageFillerCloset;
    private int currentPage = 0;

    [HideInInspector]
    public bool isShowingPopup;
    private bool isDragging = false;

    private Vector2 pointerTapOffset = new Vector2(0f, 0f);

    private List<List<Image>> pageIndicatorsImageSetList;

    [HideInInspector]
    private SkinMeta onExitSkinPopupMeta;
    private CatMeta onExitCatPopupMeta;
    private bool onExitForceConfetti;
    /// <summary>
    /// These flags are stored beside the queued metas and passed to the popups that Back opens.
    /// </summary>
    private bool newCatPopup;
    private bool openingGachas;
    private bool newSkinPopup;

    public override void Suscribe()
    {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    /// <summary>
    /// Steps run in order: sound, base Back, boat and UI restore, queued popups, counter, then
    /// sailor return. The canvas is destroyed last, after the popups have been prepared.
    /// </summary>
    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);
        base.Back();

        GameControl.instance.boat.gameObject.transform.position = initialBoatPosition; 
        UIController.instance.ClosedMenu();
        // The world position is restored first and then the local position is set to zero, so the
        // boat ends at its parent's origin.
        GameControl.instance.boat.gameObject.transform.localPosition = new Vector2(0f, 0f);

        if (onExitSkinPopupMeta != null)
        {
            PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(onExitSkinPopupMeta, newSkinPopup, true, openingGachas, openingGachas, true, onExitForceConfetti);
        }
        if (onExitCatPopupMeta != null)
        {
            PopupPool.Instance.ReusePopup<CatPopup>().PrepareForCat(onExitCatPopupMeta, newCatPopup, true, true, onExitForceConfetti);
        }
        if (GachaController.instance != null)
        {
            // The extra-gachas counter is shown only while a GachaController exists and bells
            // remain.
            if (GeneralStats.bellsLeft > 0)
            {
                MoreGachasNumber.instance.gameObject.SetActive(true);
            }
        }

        // Each sailor in both fillers goes back to SailorPool, and the slot's references are
        // cleared so the filler no longer holds pooled objects.
        foreach (var t in usedPageFillerCloset.itemTransformList)
        {
            SailorPool.ReturnSailor(t.itemCat, t.itemSkin);
            t.itemCat = null;
            t.itemSkin = null;
        }
        foreach (var t in unusedPageFillerCloset.itemTransformList)
        {
            SailorPool.ReturnSailor(t.itemCat, t.itemSkin);
            t.itemCat = null;
            t.itemSkin = null;
        }

        Destroy(closetCanvas);
    }

    /// <summary>
    /// Moves the closet canvas to a new sorting order and layer, and carries the sailors and extra
    /// renderers with it.
    /// </summary>
    public void ForceOrder(int order, int layer)
    {
        Canvas canvas = closetCanvas.GetComponent<Canvas>();
        int oldOrder = canvas.sortingOrder;
        // Assigns the main camera when the canvas has no world camera.
        if (canvas.worldCamera == null)
        {
            canvas.worldCamera = Camera.main;
        }
        canvas.sortingOrder = order;
        canvas.sortingLayerID = layer;
        pageFillerClosetA.catOrder = canvas.sortingOrder + 1;
        pageFillerClosetA.layer = canvas.sortingLayerName;
        pageFillerClosetB.catOrder = canvas.sortingOrder + 1;
        pageFillerClosetB.layer = canvas.sortingLayerName;
        foreach (var r in extraRenders)
        {
            // Keeps each renderer's offset from the canvas order. Example: a renderer at 12 with
            // the canvas at 10, moved to order 20, ends at 12 - 10 + 20 = 22.
            r.sortingOrder = r.sortingOrder - oldOrder + order;
            r.sortingLayerID = layer;
        }
    }

    public SpriteRenderer[] extraRenders;
    private Vector3 initialBoatPosition;

    /// <summary>
    /// Raycasts all UI under the mouse position and returns true if any hit object is tagged
    /// CloseButton, so a click on close does not also select an item.
    /// </summary>
    bool IsPointerOverCloseButton()
    {
        PointerEventData pointer = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        pointer.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        var results = new List<RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointer, results);
        foreach (var result in results)
        {
            if (result.gameObject.tag == "CloseButton")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Set by OnDrag and cleared when a drag begins or ends, so the click that ends a drag does not
    /// open a popup.
    /// </summary>
    private bool dragged = false;

    /// <summary>
    /// Set from outside this class; Update consumes at most one of them per frame, in the order
    /// listed in its else-if chain.
    /// </summary>
    public static bool cloudFlag, facebookFlag, instagramFlag, twitterFlag, youtubeFlag, hopFlag, rateFlag;
    /// <summary>
    /// Blocks the static-flag popups while true. It is set true whenever one of them opens and is
    /// never cleared in this class.
    /// </summary>
    public static bool isOnPopup = false;

    private Popup popup;

    void Update()
    {
        // Eases delta toward zero by a fraction of deltaTime * 10 per frame, but only while no
        // drag is active.
        if (!isDragging) delta = Mathf.Lerp(delta, 0f, Time.deltaTime * 10f);
        usedPageFillerCloset.transform.parent.position = new Vector3(delta, 0f, 0f);
        // Places the unused filler next to the used one only when a neighbour page exists on the
        // side being revealed.
        if ((currentPage > 0 && !isMovingRight) || (currentPage < metaPages.Count - 1 && isMovingRight))
        {
            // Example: with delta = -2 and pageDistance = 7.5 the next page sits at 5.5, on the
            // right; with delta = 2 the previous page sits at -5.5.
            unusedPageFillerCloset.transform.parent.position = new Vector3((delta < 0f) ? delta + pageDistance : delta - pageDistance, 0f, 0f);
        }
        else
        {
            // With no neighbour on that side, the unused filler is parked 30 units right of the
            // used filler.
            unusedPageFillerCloset.transform.parent.position = new Vector3(usedPageFillerCloset.transform.position.x + 30f, 0f, 0f);
        }
        if (!isOnPopup)
        {
            if (cloudFlag)
            {
                // Each branch closes a popup that is still showing before reusing the pool for the
                // new one.
                if (popup != null)
                {
                    if (popup.gameObject.activeSelf)
                    {
                        popup.Back();
                    }
                }
                isOnPopup = true;
                cloudFlag = false;
                MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
                // The popup goes 150 sorting orders above the closet canvas, so it draws over the
                // canvas and its sailors.
                p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                p.PrepareFor(GeneralStats.idSkins[171], true, false);
                popup = p;
            }
            else if (facebookFlag)
            {
                if (popup != null)
                {
                    if (popup.gameObject.activeSelf)
                    {
                        popup.Back();
                    }
                }
                isOnPopup = true;
                facebookFlag = false;
                MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
                p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                p.PrepareFor(GeneralStats.idSkins[(int)Ids.FACEBOOK], true, false);
                popup = p;
            }
            else if (twitterFlag)
            {
                if (popup != null)
                {
                    if (popup.gameObject.activeSelf)
                    {
                        popup.Back();
                    }
                }
                isOnPopup = true;
                twitterFlag = false;
                MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
                p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                p.PrepareFor(GeneralStats.idSkins[(int)Ids.TWITTER], true, false);
                popup = p;
            }
            else if (youtubeFlag)
            {
                if (popup != null)
                {
                    if (popup.gameObject.activeSelf)
                    {
                        popup.Back();
                    }
                }
                isOnPopup = true;
                youtubeFlag = false;
                MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
                p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                p.PrepareFor(GeneralStats.idSkins[(int)Ids.YOUTUBE], true, false);
                popup = p;
            }
            else if (instagramFlag)
            {
                if (popup != null)
                {
                    if (popup.gameObject.activeSelf)
                    {
                        popup.Back();
                    }
                }
                isOnPopup = true;
                instagramFlag = false;
                MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
                p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                p.PrepareFor(GeneralStats.idSkins[(int)Ids.INSTAGRAM], true, false);
                popup = p;
            }
            else if (hopFlag)
            {
                if (popup != null)
                {
                    if (popup.gameObject.activeSelf)
                    {
                        popup.Back();
                    }
                }
                isOnPopup = true;
                hopFlag = false;
                MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
                p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                p.PrepareFor(GeneralStats.idSkins[73], true, false);
                popup = p;
            }
            else if (rateFlag)
            {
                if (popup != null)
                {
                    if (popup.gameObject.activeSelf)
                    {
                        popup.Back();
                    }
                }
                isOnPopup = true;
                rateFlag = false;
                MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
                p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                p.PrepareFor(GeneralStats.idSkins[(int)Ids.RATE], true, false);
                popup = p;
            }
        }
    }

    /// <summary>
    /// Both update methods point a filler at a page's meta list and rebuild it; pageIndex is not
    /// clamped, so it must be inside metaPages.
    /// </summary>
    public void UpdateUsedPageFiller(int pageIndex)
    {
        usedPageFillerCloset.metaList = metaPages[pageIndex];
        usedPageFillerCloset.UpdatePage();
    }

    public void UpdateUnusedPageFiller(int pageIndex)
    {
        unusedPageFillerCloset.metaList = metaPages[pageIndex];
        unusedPageFillerCloset.UpdatePage();
    }

    /// <summary>
    /// Called once from Start: caches the indicators, selects startingPage, fills the used filler
    /// with it and preloads the next page when there is one.
    /// </summary>
    void InitializePager()
    {
        CachePageIndicatorsImageSets();

        SetCurrentPage(startingPage);
        SetPageSelectionImagesColor(startingPage);

        UpdateUsedPageFiller(startingPage);
        if (startingPage + 1 < metaPages.Count)
        {
            UpdateUnusedPageFiller(startingPage + 1);
        }
    }

    /// <summary>
    /// Clamps into 0 .. metaPages.Count - 1. With an empty metaPages the upper bound is -1, and
    /// currentPage ends at -1.
    /// </summary>
    void SetCurrentPage(int pageIndex)
    {
        pageIndex = Mathf.Clamp(pageIndex, 0, metaPages.Count - 1);
        currentPage = pageIndex;
    }

    /// <summary>
    /// Builds one image list per indicator group, one entry per child. SetPageSelectionImagesColor
    /// indexes this cache by the live child count, so children must not change after caching.
    /// </summary>
    void CachePageIndicatorsImageSets()
    {
        pageIndicatorsImageSetList.Clear();
        for (int i = 0; i < pageIndicators.Count; i++)
        {
            pageIndicatorsImageSetList.Add(new List<Image>());
            for (int j = 0; j < pageIndicators[i].childCount; j++)
            {
                Image indicatorImage = pageIndicators[i].GetChild(j).GetComponent<Image>();
                pageIndicatorsImageSetList[i].Add(indicatorImage);
            }
        }
    }

    void SetPageSelectionImagesColor(int selectedPageIndex)
    {
        for (int i = 0; i < pageIndicators.Count; i++)
        {
            for (int j = 0; j < pageIndicators[i].childCount; j++)
            {
                // Child j of each group stands for page j, so only the child at the selected index
                // gets selectedColor.
                pageIndicatorsImageSetList[i][j].color = (j == selectedPageIndex) ? selectedColor : normalColor;
            }
        }
    }

    /// <summary>
    /// Sets startingPage to the last page whose metas contain meta. It affects the pager only if
    /// called before Start, because startingPage is read only in InitializePager.
    /// </summary>
    public void SetInitialPageFor(Meta meta)
    {
        for (int i = 0; i < metaPages.Count; i++)
        {
            for (int j = 0; j < metaPages[i].allMetas.Length; j++)
            {
                if (meta.Equals(metaPages[i].allMetas[j]))
                {
                    startingPage = i;
                }
            }
        }
    }

    /// <summary>
    /// Stores what Back needs to reopen a skin popup after the closet closes; a later call
    /// overwrites the earlier one.
    /// </summary>
    public void OnExitSkinPopupMeta(SkinMeta meta, bool _openingGachas, bool newSkin, bool forceConfetti)
    {
        openingGachas = _openingGachas;
        newSkinPopup = newSkin;
        onExitSkinPopupMeta = meta;
        onExitForceConfetti = forceConfetti;
    }

    /// <summary>
    /// Like OnExitSkinPopupMeta, but for a cat; both share onExitForceConfetti, so the later call
    /// sets it.
    /// </summary>
    public void OnExitCatPopupMeta(CatMeta meta, bool newCat, bool forceConfetti)
    {
        newCatPopup = newCat;
        onExitCatPopupMeta = meta;
        onExitForceConfetti = forceConfetti;
    }

    /// <summary>
    /// Turns to pageIndex, clamped to the valid range; the swipe sound plays only when no clamping
    /// was needed.
    /// </summary>
    public void LerpToPage(int pageIndex, bool right)
    {
        var pageIndexBeforeClamp = pageIndex;
        pageIndex = Mathf.Clamp(pageIndex, 0, metaPages.Count - 1);
        if (pageIndexBeforeClamp == pageIndex)
        {
            MelvovexAudio.WEvent("swipe", 0f, 1f, 1f);
        }
        currentPage = pageIndex;

        // Swaps roles so the filler that already showed the neighbour page becomes the current
        // one, and the old page becomes the neighbour.
        PageFillerCostume temp = unusedPageFillerCloset;
        unusedPageFillerCloset = usedPageFillerCloset;
        usedPageFillerCloset = temp;
        // Refills the new used filler even if it already holds this page.
        UpdateUsedPageFiller(pageIndex);

        // Keeps the picture continuous. Example: a drag ends at delta = -3 and turns right, so
        // delta becomes 4.5, exactly where the neighbour was drawn (-3 + 7.5). Update then eases
        // it to 0.
        delta += right ? pageDistance : -pageDistance;
        SetPageSelectionImagesColor(currentPage);
        CheckNavigationButtons();
    }

    /// <summary>
    /// Both step methods do nothing at the ends of the list; the indicator colour is set again
    /// after LerpToPage.
    /// </summary>
    public virtual void LerpToPreviousPage()
    {
        if (currentPage > 0)
        {
            LerpToPage(currentPage - 1, false);
            SetPageSelectionImagesColor(currentPage);
        }
    }

    public virtual void LerpToNextPage()
    {
        if (currentPage < metaPages.Count - 1)
        {
            LerpToPage(currentPage + 1, true);
            SetPageSelectionImagesColor(currentPage);
        }
    }

    /// <summary>
    /// Disables the right button on the last page and the left one on the first; with a single page
    /// both are disabled.
    /// </summary>
    void CheckNavigationButtons()
    {
        bool activateRight = currentPage == metaPages.Count - 1 ? false : true;
        bool activateLeft = currentPage == 0 ? false : true;
        // Renderers are toggled only when the interactable state changes, so repeated calls cost
        // nothing.
        if (rightButton.interactable != activateRight)
        {
            rightButton.interactable = activateRight;
            foreach(var r in rightButtonRends)
            {
                r.enabled = activateRight;
            }
        }
        if (leftButton.interactable != activateLeft)
        {
            leftButton.interactable = activateLeft;
            foreach (var r in leftButtonRends)
            {
                r.enabled = activateLeft;
            }
        }
    }

    /// <summary>
    /// Jumps straight to any page from an indicator icon. The target is loaded into the unused
    /// filler first, so the swap in LerpToPage shows the target page sliding in from the correct
    /// side.
    /// </summary>
    public void PageButtonIconPressed(int pageIndex)
    {
        if (pageIndex != currentPage)
        {
            SetPageSelectionImagesColor(pageIndex);
            UpdateUnusedPageFiller(pageIndex);
            LerpToPage(pageIndex, currentPage < pageIndex);
            SetCurrentPage(pageIndex);
        }
    }

    public void CloseButton()
    {
        Back();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // In Unity, mouse buttons have negative pointer ids and touches count up from 0, so only
        // the mouse and the first touch drive the pager.
        if (eventData.pointerId < 1)
        {
            isDragging = false;
            dragged = false;
            deltaDrag = 0f;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            // Converts this frame's screen movement into world units by projecting the current and
            // previous pointer positions, so delta shares units with pageDistance.
            Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
            Vector3 pos2 = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
            delta += pos.x - pos2.x;
            deltaDrag += pos.x - pos2.x;
            dragged = true;
            if (!isDragging)
            {
                isDragging = true;
            }
            SetPageSelectionImagesColor(currentPage);

            // Loads the neighbour in the drag direction into the unused filler only when it holds
            // a different page, so the page is not rebuilt on every drag event.
            if (isDeltaMovingRight && currentPage < (metaPages.Count - 1) && unusedPageFillerCloset.metaList != metaPages[currentPage + 1])
            {
                UpdateUnusedPageFiller(currentPage + 1);
            }
            else if (!isDeltaMovingRight && currentPage > 0 && unusedPageFillerCloset.metaList != metaPages[currentPage - 1])
            {
                UpdateUnusedPageFiller(currentPage - 1);
            }
        }
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        if (aEventData.pointerId<1)
        {
            dragged = false;

            // A negative total goes to the next page. Any other total, including zero, goes to the
            // previous page; each turn happens only if such a page exists.
            if (deltaDrag < 0)
            {
                if (currentPage < metaPages.Count - 1)
                {
                    LerpToNextPage();
                }
            }
            else
            {
                if (currentPage > 0)
                {
                    LerpToPreviousPage();
                }
            }
            // Cleared after the page turn, so Update resumes easing from the delta that LerpToPage
            // has just shifted.
            isDragging = false;
        }
    }

    /// <summary>
    /// Opens a popup for the tapped item, but only for a plain tap: no drag, no open popup, not
    /// over the close button, and only in full-screen menu state.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.pointerId < 1 && !dragged && !isShowingPopup && !IsPointerOverCloseButton() && UIController.uiState == UIState.MenuFullScreen)
        {
            int pressedIndex = -1;
            // Starting at 0.9 caps the hit radius at 0.9 world units, so the d < 2f test never
            // decides; the nearest qualifying item wins.
            float dist = 0.9f;
            for (int i = 0; i < usedPageFillerCloset.itemTransformList.Count; i++)
            {
                // Each item is hit-tested at a point 0.5 units above its transform.
                Vector2 target = usedPageFillerCloset.itemTransformList[i].transform.position + new Vector3(0f, 0.5f, 0f);
                float d = Vector2.Distance((Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition), target);
                if (d < 2f && d < dist)
                {
                    pressedIndex = i;
                    dist = d;
                }
            }

            // Item slots past the number of metas on this page are ignored.
            if (pressedIndex != -1 && pressedIndex < usedPageFillerCloset.metaList.allMetas.Length)
            {
                MelvovexAudio.WEvent("button", 0f, 1f, 1f);
                // Set before the popup opens, so further clicks are blocked while it is shown.
                isShowingPopup = true;
                Meta meta = usedPageFillerCloset.metaList.allMetas[pressedIndex];
                // Unlocked items open the full cat or skin popup.
                if (meta.state.content != Content.Locked)
                {
                    if (meta is CatMeta)
                    {
                        MelvovexAudio.WEvent("popup", 0f, 1f, 1f); 
                        CatPopup p = PopupPool.Instance.ReusePopup<CatPopup>();
                        p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                        p.PrepareForCat(meta as CatMeta, false, false, true);
                        popup = p;
                    }
                    else if (meta is SkinMeta)
                    {
                        MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                        SkinPopup p = PopupPool.Instance.ReusePopup<SkinPopup>();
                        p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                        p.PrepareFor(meta as SkinMeta, false, false);
                        popup = p;
                    }
                }
                else
                {
                    // The locked skin equal to the RATE entry opens the rating popup instead of a
                    // locked-item popup.
                    if (meta.Equals(GeneralStats.idSkins[(int)Ids.RATE]))
                    {
                        MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                        RatePopup p = PopupPool.Instance.ReusePopup<RatePopup>();
                        p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                        p.Prepare();
                        popup = p;
                    }
                    else
                    {
                        if (meta is CatMeta)
                        {
                            MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                            CatPopup p = PopupPool.Instance.ReusePopup<CatPopup>();
                            p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                            p.PrepareForLockedCat(meta as CatMeta);
                            popup = p;
                        }
                        else if (meta is SkinMeta)
                        {
                            MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                            // Locked skins are also shown through CatPopup, using its locked-skin
                            // variant.
                            CatPopup p = PopupPool.Instance.ReusePopup<CatPopup>();
                            p.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                            p.PrepareForLockedSkin(meta as SkinMeta, false);
                            popup = p;

                        }
                    }
                }
            }
        }
    }
}
