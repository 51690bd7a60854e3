/*
 * Relic collection pager that shows one list of relic metas per page, using two page fillers that
 * swap roles. The used filler holds the current page at horizontal offset delta. The unused one
 * sits pageDistance to the side with the neighbour page while a drag or slide reveals it, and is
 * otherwise parked to the right. Drags add world-space movement to delta, ending a drag steps one
 * page, and Update eases delta back to zero. Taps pick the nearest relic and open a RelicPopup.
 * Start must run before Update, since it assigns the fillers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Page scroller for simple paging UI like the main menu of "Monument Valley". Attach this script as a parent to the game objects that
/// represent the different pages.
///
/// This script is dependent upon the Unity UI system.
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Image))]
public class RelicsPager1 : Interface, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler
{
    [HideInInspector]
    public static RelicsPager1 instance;
    #region Public properties

    [HeaderAttribute("Pager")]
	// must be assigned in inspector
    public GameObject relicsCanvas;
    public PageFillerRelic pageFillerRelicA;
    public PageFillerRelic pageFillerRelicB;
	public List<MetaList> metaPages;
    public Transform dynamicUIContainer;
    public List<GameObject> dynamicUIPrefabs;
    [HeaderAttribute("Pager Customization")]
	public int startingPage;
	public float pageDistance = 7.5f;

    [HeaderAttribute("Pager navigation")]
    public SpriteRenderer[] rightButtonRends;
	public SpriteRenderer[] leftButtonRends;
	public UnityEngine.UI.Button rightButton;
    public UnityEngine.UI.Button leftButton;
    [HeaderAttribute("Page Selection (Optional)")]
	public Color selectedColor;
	public Color normalColor;
	#endregion

	#region Private members
	[HideInInspector]
    public bool isShowingPopup = false;

    /// <summary>
    /// Horizontal world offset of the used filler. It keeps any leftover slide between drags, while
    /// deltaDrag sums only the current drag and decides its direction.
    /// </summary>
    float delta;
    float deltaDrag;
    PageFillerRelic usedPageFillerRelic;
    PageFillerRelic unusedPageFillerRelic;
    int currentPage = 0;
    bool isDragging = false;
    float draggingTimeStamp;
    bool dragged;
    public List<Transform> pageIndicators;
    List<List<Image>> pageIndicatorsImageSetList;
    #endregion


    void Awake()
    {
        instance = this;
    }

    public override void Suscribe()
    {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);

        // Clears new-relic marks on the page being viewed before leaving.
        usedPageFillerRelic.MarkNoNew();

        UIController.instance.ClosedMenu();

        // Puts the boat back at its local origin.
        GameControl.instance.boat.transform.localPosition = new Vector2(0, 0);

        // A relic queued by OnExitPopupMeta is shown only now, as the pager closes.
        if (onExitPopupMeta != null)
        {
            PopupPool.Instance.ReusePopup<RelicPopup>().PrepareForRelic(onExitPopupMeta, newRelicOnExit, true, true, onExitForceConfetti);
        }

        UIController.instance.CheckMenuNotif();
        base.Back();
        // The whole relics canvas is destroyed, not just this component.
        Destroy(relicsCanvas);
    }

    /// <summary>
    /// True when the content has been pushed left (delta negative), which reveals the next page on
    /// the right.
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

    #region Unity methods
    void Start()
    {
        Suscribe();
        UIController.uiState = UIState.MenuFullScreen;
        usedPageFillerRelic = pageFillerRelicA;
        unusedPageFillerRelic = pageFillerRelicB;
        pageIndicatorsImageSetList = new List<List<Image>>();

        // The inspector value is replaced by the current zone number, so the pager opens on that
        // zone's page.
        startingPage = GeneralStats.currentZone.content;

        InitializePager();
    }

    /// <summary>
    /// Raycasts all UI under the mouse and reports whether any hit object is tagged CloseButton, so
    /// a tap on the close button does not also pick a relic.
    /// </summary>
    bool IsPointerOverCloseButton()
    {
        PointerEventData pos = new PointerEventData(EventSystem.current);
        pos.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> raycastResGOs = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pos, raycastResGOs);
        foreach (RaycastResult res in raycastResGOs)
        {
            if (res.gameObject.tag == "CloseButton")
            {
                return true;
            }
        }

        return false;
    }


    void Update()
    {
        if (!isDragging)
        {
            // Without a drag, delta decays exponentially toward zero; at 60 fps about a sixth of
            // the remaining offset is removed each frame.
            delta = Mathf.Lerp(delta, 0, Time.deltaTime * 10f);
        }

        usedPageFillerRelic.transform.parent.position = new Vector3(delta, usedPageFillerRelic.transform.parent.position.y, 0);

        // The unused filler is placed beside the used one only when a neighbour page exists on the
        // side being revealed. Example with pageDistance 7.5 and delta -2 on a middle page: used
        // at -2, unused at 5.5.
        if ((currentPage > 0 && !isMovingRight) || (currentPage < metaPages.Count - 1 && isMovingRight))
        {
            unusedPageFillerRelic.transform.parent.position = new Vector3(delta < 0 ? delta + pageDistance : delta - pageDistance, usedPageFillerRelic.transform.parent.position.y, 0);
        }
        else
        {
            // With no neighbour in that direction, the unused filler is parked 30 units to the
            // right of the used filler.
            unusedPageFillerRelic.transform.parent.position = new Vector3(usedPageFillerRelic.transform.position.x + 30, usedPageFillerRelic.transform.position.y, 0);
        }

        tapTimer += Time.deltaTime;
    }

    /// <summary>
    /// Attaches that page's dynamic UI to the used filler and fills it with the page's metas.
    /// </summary>
    public void UpdateUsedPageFillerRelic(int pageIndex)
    {
        SetDynamicUI(pageIndex, true);
        usedPageFillerRelic.metaList = metaPages[pageIndex];
        usedPageFillerRelic.UpdatePage();
    }

    public void UpdateUnusedPageFillerRelic(int pageIndex)
    {
        SetDynamicUI(pageIndex, false);
        unusedPageFillerRelic.metaList = metaPages[pageIndex];
        unusedPageFillerRelic.UpdatePage();
    }

    float tapTimer = 0;
    #endregion
    #region private methods

    /// <summary>
    /// Indicator images are cached first because SetPageSelectionImagesColor indexes that cache.
    /// </summary>
    void InitializePager()
    {
        CachePageIndicatorsImageSets();

        SetCurrentPage(startingPage);
        SetPageSelectionImagesColor(startingPage);
        UpdateUsedPageFillerRelic(startingPage);
        CheckNavigationButtons();
        usedPageFillerRelic.MarkNoNew();
    }
	void CheckNavigationButtons()
	{
		//no button shall be displayed if we're on the first or last pages
		bool showRightButton = (currentPage == metaPages.Count -1) ? false : true;
		bool showLeftButton = (currentPage == 0) ? false : true;

		// Renderers are toggled only when the interactable state changes and are left untouched
		// otherwise.
		if (rightButton.interactable != showRightButton)
		{
            rightButton.interactable = showRightButton;
            foreach (var rend in rightButtonRends)
            {
                rend.enabled = showRightButton;
            }
		}
		if (leftButton.interactable != showLeftButton)
		{
            leftButton.interactable = showLeftButton;
            foreach (var rend in leftButtonRends)
            {
                rend.enabled = showLeftButton;
            }
		}
	}

	void SetCurrentPage(int pageIndex)
	{
		 // Out-of-range indexes are clamped; with 5 pages, 7 becomes 4 and -1 becomes 0.
		 pageIndex = Mathf.Clamp(pageIndex, 0, metaPages.Count - 1);
		 currentPage = pageIndex;
	}
	void CachePageIndicatorsImageSets()
	{
		// Cleared so that repeated calls rebuild the cache rather than append to it.
		pageIndicatorsImageSetList.Clear();

		//cache current image components
		for (int i = 0; i < pageIndicators.Count; i++)
		{
			pageIndicatorsImageSetList.Add(new List<Image>());
			for (int j = 0; j < pageIndicators[i].childCount; j++)
			{
				Image image = pageIndicators[i].GetChild(j).GetComponent<Image>();
				pageIndicatorsImageSetList[i].Add(image);
			}
		}
	}
	void SetPageSelectionImagesColor(int selectedPageIndex)
	{
		//change color of all indicators
			for (int i = 0; i < pageIndicators.Count; i++)
			{
				for (int j = 0; j < pageIndicators[i].childCount; j++)
				{
					// In each indicator group, the child whose index equals the page gets
					// selectedColor and the rest get normalColor.
					pageIndicatorsImageSetList[i][j].color = (j != selectedPageIndex) ? normalColor : selectedColor;
				}
			}
	}

	/// <summary>
	/// Switching pages swaps the two fillers and shifts delta by one pageDistance, so the newly
	/// shown page starts exactly where it was drawn as the neighbour; Update then slides it to
	/// zero. Example: a drag toward the next page leaves delta at -3 with the neighbour at 4.5.
	/// After the swap delta is 4.5, so nothing jumps.
	/// </summary>
	public void LerpToPage(int pageIndex, bool right)
	{
        int requestedPageIndex = pageIndex;
		pageIndex = Mathf.Clamp(pageIndex, 0, metaPages.Count - 1);

        // The swipe sound plays only when the requested index was in range.
        if(requestedPageIndex == pageIndex)
        {
            MelvovexAudio.WEvent("swipe", 0, 1, 1);
        }

        currentPage = pageIndex;

        // Swap: the filler that held the neighbour page becomes the used one, and the old one has
        // ResetBlinks called as it slides out.
        PageFillerRelic temp = unusedPageFillerRelic;
        unusedPageFillerRelic = usedPageFillerRelic;
        usedPageFillerRelic = temp;

        unusedPageFillerRelic.ResetBlinks();

        // The swapped-in filler is refilled with the target page, which also moves that page's
        // dynamic UI onto it.
        UpdateUsedPageFillerRelic(pageIndex);

        usedPageFillerRelic.MarkNoNew();

        delta += right ? pageDistance : -pageDistance;


        SetPageSelectionImagesColor(currentPage);
		CheckNavigationButtons();
	}

	/// <summary>
	/// Does nothing on the first page.
	/// </summary>
	public virtual void LerpToPreviousPage()
	{
		if(currentPage > 0)
		{
            LerpToPage(currentPage - 1, false);
            SetPageSelectionImagesColor(currentPage);
        }
	}

	/// <summary>
	/// Does nothing on the last page.
	/// </summary>
	public virtual void LerpToNextPage()
	{

        if (currentPage < metaPages.Count - 1)
        {
            LerpToPage(currentPage + 1, true);
            SetPageSelectionImagesColor(currentPage);
        }
    }
    
    /// <summary>
    /// Each page index owns one shared dynamic UI object, so that object can sit under only one
    /// filler at a time. The filler's previous object is moved back into dynamicUIContainer, 20
    /// units out on every axis. Then the page's object is parented to the filler at local origin.
    /// dynamicUIPrefabs needs an entry for each page index passed.
    /// </summary>
    void SetDynamicUI(int state,bool main)
    {
        PageFillerRelic pageFiller = main ? usedPageFillerRelic : unusedPageFillerRelic;
        if (pageFiller.currentDynamicUI != null)
        {
            pageFiller.currentDynamicUI.gameObject.transform.position = Vector3.one * 20;
            pageFiller.currentDynamicUI.gameObject.transform.SetParent(dynamicUIContainer);
        }

        dynamicUIPrefabs[state].transform.SetParent(pageFiller.dynamicUITransform);

        dynamicUIPrefabs[state].transform.localPosition = new Vector3(0, 0, 0);

        pageFiller.currentDynamicUI = dynamicUIPrefabs[state].transform;
    }

    #endregion
    #region Event Handlers

    /// <summary>
    /// Preloads the target page into the unused filler, then LerpToPage swaps it in. The slide goes
    /// right for a later page and left for an earlier one.
    /// </summary>
    public void PageButtonIconPressed(int pageIndex)
	{
		if (pageIndex != currentPage)
		{
            SetPageSelectionImagesColor(pageIndex);
            UpdateUnusedPageFillerRelic(pageIndex);
            LerpToPage(pageIndex, currentPage < pageIndex);
			SetCurrentPage(pageIndex);
		}
	}

    bool onExitForceConfetti;
    RelicMeta onExitPopupMeta;
    bool newRelicOnExit;
    /// <summary>
    /// Queues a relic popup that Back will open when the pager closes.
    /// </summary>
    public void OnExitPopupMeta(RelicMeta meta, bool newRelic, bool forceConfetti)
    {
        onExitPopupMeta = meta;
        newRelicOnExit = newRelic;
        onExitForceConfetti = forceConfetti;
    }

    public void CloseButton()
    {
        Back();
    }

    public float fastSwipeThresholdTime = 0.3f;
    public int fastSwipeThresholdDistance = 100;
    public float decelerationRate = 10f;

    /// <summary>
    /// Only pointer ids below 1 are handled: the first touch (0) and Unity's negative mouse ids.
    /// Extra fingers do not move the pager.
    /// </summary>
    public void OnBeginDrag(PointerEventData aEventData)
    {
        if (aEventData.pointerId < 1)
        {
            isDragging = false;
            dragged = false;
            deltaDrag = 0;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            // Screen positions are turned into world space with the main camera, so delta is in
            // the same units as pageDistance.
            Vector3 currentWorldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            Vector3 previousWorldPos = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
            delta += currentWorldPos.x - previousWorldPos.x;
            deltaDrag += currentWorldPos.x - previousWorldPos.x;

            dragged = true;
            if (!isDragging)
            {
                isDragging = true;
            }

            SetPageSelectionImagesColor(currentPage);

            // The neighbour page is loaded into the unused filler only when that filler holds a
            // different list, which avoids a rebuild on every drag event.
            if (isMovingRight && currentPage < metaPages.Count - 1 && unusedPageFillerRelic.metaList != metaPages[currentPage + 1])
            {
                UpdateUnusedPageFillerRelic(currentPage + 1);
            }
            else if (!isMovingRight && currentPage > 0 && unusedPageFillerRelic.metaList != metaPages[currentPage - 1])
            {
                UpdateUnusedPageFillerRelic(currentPage - 1);
            }
        }
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        if (aEventData.pointerId < 1)
        {
            // Direction comes only from the sign of deltaDrag. Any leftward drag goes to the next
            // page, and a zero or rightward drag goes to the previous one, each only if that page
            // exists.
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

            isDragging = false;
            dragged = false;
        }
    }

    #endregion

    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.pointerId >= 1)
            return;

        // Ignore if we are dragging pager
        if (dragged)
            return;

        if (isShowingPopup)
            return;

        if (IsPointerOverCloseButton())
            return;

        if (UIController.uiState != UIState.MenuFullScreen)
            return;

        // Only items whose point 0.5 units above their pivot lies within 0.9 world units of the
        // pointer count, and the nearest wins; with items at 0.4 and 0.7, the one at 0.4 is
        // picked.
        int closestIndex = -1;
        float distance = 0.9f;

        for (int i = 0; i < usedPageFillerRelic.itemTransformList.Count; i++)
        {
            Transform relicTransform = usedPageFillerRelic.itemTransformList[i].transform;
            Vector2 screenPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float dist = Vector2.Distance(screenPoint, relicTransform.position + new Vector3(0, 0.5f, 0));
            if (dist < 2 && dist < distance)
            {
                closestIndex = i;
                distance = dist;
            }
        }

        if (closestIndex == -1)
        {
            return;
        }


        // An item slot beyond the page's meta array has no relic and is ignored.
        if (closestIndex >= usedPageFillerRelic.metaList.allMetas.Length)
            return;

        MelvovexAudio.WEvent("button", 0, 1, 1);

        // Set before the popup opens, so the check above ignores later taps until this flag is set
        // back to false.
        isShowingPopup = true;


        Meta meta = usedPageFillerRelic.metaList.allMetas[closestIndex];
        // A state above zero opens the relic details; otherwise the locked view is shown.
        if (meta.state.content > 0)
        {
            MelvovexAudio.WEvent("popup", 0, 1, 1);
            //Setup popup
            PopupPool.Instance.ReusePopup<RelicPopup>().PrepareForRelic(meta as RelicMeta, false, false, false, false);
        }
        else
        {
            MelvovexAudio.WEvent("popup", 0, 1, 1);
            PopupPool.Instance.ReusePopup<RelicPopup>().PrepareForLockedRelic(meta as RelicMeta);
        }
    }
    #endregion
}
