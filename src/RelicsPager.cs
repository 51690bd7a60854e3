/*
 * Drives a horizontally swiped relics menu that can show any number of data pages with only two
 * page objects and three fixed slots, inside a ScrollRect content three viewports wide. The
 * visible ("used") page sits in the center slot. While the user drags or taps an indicator, the
 * other ("unused") page is filled with the neighbor's or chosen page's data and placed in the left
 * or right slot, and Update eases the content toward that slot. When easing ends, StopLerping and
 * ResetPages park both pages, return the content to zero and move the now-visible page into the
 * center slot. usedPageIndex and unusedPageIndex are always 0 and 1 in some order; they tie each
 * physical page to its filler and dynamic UI holder, and the indicator images are recolored to
 * follow currentPage.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// The Image and Mask clip the three-slot content to the viewport, and the ScrollRect supplies the
/// drag input that moves contentTransform.
/// </summary>
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Mask))]
[RequireComponent(typeof(ScrollRect))]

public class RelicsPager : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
	// singleton
	[HideInInspector]
	public static RelicsPager instance;

	[Header("Pager")]
	public GameObject relicsCanvas;
	/// <summary>
	/// Left slot, placed one viewport width left of center; it receives the spare page when moving
	/// to an earlier page.
	/// </summary>
	public RectTransform pageTransform0;
	/// <summary>
	/// Center slot, which holds the visible page once a transition has settled.
	/// </summary>
	public RectTransform pageTransform1;
	/// <summary>
	/// Right slot, one viewport width right of center, used for the next page.
	/// </summary>
	public RectTransform pageTransform2;
	/// <summary>
	/// Parking parent for whichever page object is not placed in a slot.
	/// </summary>
	public RectTransform unusedPageTransform;
	/// <summary>
	/// The two page objects alternate between visible and incoming: usedPageIndex 0 means A is
	/// visible and B is the spare, and 1 means the reverse.
	/// </summary>
	public GameObject relicsPageGOA;
	public GameObject relicsPageGOB;
	/// <summary>
	/// Fillers paired with pages A and B; each is handed one entry of metaPages and told to
	/// rebuild.
	/// </summary>
	public PageFillerRelic pageFillerRelicA;
	public PageFillerRelic pageFillerRelicB;
	/// <summary>
	/// One entry per logical page; its Count is the number of pages the user can reach.
	/// </summary>
	public List<MetaList> metaPages;
	/// <summary>
	/// Indexed by usedPageIndex or unusedPageIndex (0 or 1), so there is one holder per physical
	/// page, while dynamicUIPrefabs is indexed by logical page number.
	/// </summary>
	public List<Transform> dynamicUITransformList;
	public List<GameObject> dynamicUIPrefabs;
	[Header("Pager Customization")]
	public int startingPage;
	[Header("Page Selection (Optional)")]
	public Color selectedColor;
	public Color normalColor;
	/// <summary>
	/// Each transform's children are indicator images, and child j stands for page j.
	/// </summary>
	public List<Transform> pageIndicators;

	

	/// <summary>
	/// Cached metaPages.Count, used by LerpToPage and the next/previous checks for clamping.
	/// </summary>
	private int pages;
	private int usedPageIndex;
	private int unusedPageIndex;
	private int usedPageTransform;
	/// <summary>
	/// These references are re-synced to usedPageIndex only as a side effect of UsedPage or
	/// UnusedPage, so after usedPageIndex changes they keep the old pairing until one of those is
	/// called.
	/// </summary>
	private PageFillerRelic usedPageFillerRelic;
	private PageFillerRelic unusedPageFillerRelic;
	/// <summary>
	/// True when the latest nonzero drag delta was leftward, which means the right neighbor is
	/// being revealed.
	/// </summary>
	private bool isMovingRight;


	/// <summary>
	/// Set to the viewport width in Start; drags this long or longer are not treated as fast
	/// swipes.
	/// </summary>
	private int fastSwipeThresholdMaxLimit;
	private int currentPage = 0;
	private bool shouldLerp;
	/// <summary>
	/// Always one of the three pagePositions entries, never a per-page position.
	/// </summary>
	private Vector2 lerpTarget;
	/// <summary>
	/// Negated slot positions: for an 800 wide viewport these are (800,0), (0,0) and (-800,0), the
	/// content offsets that show slots 0, 1 and 2.
	/// </summary>
	private List<Vector2> pagePositions;

	private bool isDragging;
	private float draggingTimeStamp;
	private Vector2 draggingStartPosition;

	private int previousPageSelectionIndex;
	private List<List<Image>> pageIndicatorsImageSetList;

	private ScrollRect scrollRect = null;                  // ScrollRect needed for pagination
    private RectTransform scrollRectTransform = null;      // RectTransform of ScrollRect object
	private RectTransform contentTransform = null;         // Content RectTransform of ScrollRect

    private float tapTimer;

    /// <summary>
    /// A drag counts as a fast swipe only if it ends within this many unscaled seconds and travels
    /// more than fastSwipeThresholdDistance units.
    /// </summary>
    public float fastSwipeThresholdTime = 0.3f;
    public int fastSwipeThresholdDistance = 100;
    public float decelerationRate = 10f;

	/// <summary>
	/// The static instance points at the most recently awoken pager.
	/// </summary>
	void Awake () {
		instance = this;
	}

	void Start () {
		// Set UI State
		UIController.uiState = UIState.MenuFullScreen;

		// Filler A starts paired with page A, matching the usedPageIndex of 0 that SetPages sets.
		usedPageFillerRelic = pageFillerRelicA;
		unusedPageFillerRelic = pageFillerRelicB;
		SetPages();

		// Get the Scroll Rect component			
		scrollRect = GetComponent<ScrollRect>();
		// Get the RectTransform component
		scrollRectTransform = GetComponent<RectTransform>();
		// Get the Content Transform of Scroll Rect	
		contentTransform = scrollRect.content;
		// Get the amount of pages
		pages = metaPages.Count;
		// The cast to int truncates any fractional width.
		fastSwipeThresholdMaxLimit = (int)scrollRectTransform.rect.width;

		previousPageSelectionIndex = -1;
		pageIndicatorsImageSetList = new List<List<Image>>();

		isMovingRight = false;
		shouldLerp = false;
		pagePositions = new List<Vector2>();
		// With a nonempty metaPages this evaluates to 0, replacing the inspector value.
		startingPage = Mathf.Min(0, metaPages.Count-1); //Make sure not to point out of bounds
		// Must run after pagePositions and pageIndicatorsImageSetList are created, because
		// InitializePager fills and reads them.
		InitializePager();
	}

	void Update () {
			// Easing runs only while shouldLerp is set; drags clear it so the ScrollRect follows
			// the finger instead.
			if (shouldLerp) {
                Lerp();
                SetPageSelectionImagesColor(currentPage);
			    // A squared distance under 0.25 means the content is within half a unit, close
			    // enough to snap and hand off to ResetPages.
			    if (Vector2.SqrMagnitude(contentTransform.anchoredPosition - lerpTarget) < 0.25f)
			    {
			        StopLerping();
			    }
			}	
			else {

			}
	}

	/// <summary>
	/// Initial layout: page A visible in the center slot and page B parked.
	/// </summary>
	private void SetPages()
    {
        usedPageIndex = 0;
        unusedPageIndex = 1;
        ParentPageToTransform(relicsPageGOA, pageTransform1);
        ParentPageToUnusedTransform(relicsPageGOB);
    }

	private void ParentPageToUnusedTransform(GameObject page) {
        page.transform.SetParent(unusedPageTransform, false);
    }

	/// <summary>
	/// Passing true would keep the page's world position when reparenting; callers pass false so
	/// the page takes its local layout under the parking transform.
	/// </summary>
	private void ParentUsedPageToUnusedTransform(bool keepPosition)
    {
        GameObject used = UsedPage();

        used.transform.SetParent(unusedPageTransform, keepPosition);
    }

	private void ParentUsedPageToUnusedTransform() {
        GameObject used = UsedPage();

        used.transform.SetParent(unusedPageTransform, false);
    }

    private void ParentUsedPageToMainTransform()
    {
        GameObject used = UsedPage();

        used.transform.SetParent(pageTransform1, false);
    }

    private void ParentUnusedPageToMainTransform()
    {
        GameObject unused = UnusedPage();

        unused.transform.SetParent(pageTransform1, false);
    }

    private void ParentUnusedPageToUnusedTransform()
    {
        GameObject unused = UnusedPage();

        unused.transform.SetParent(unusedPageTransform, false);
    }

    /// <summary>
    /// Uses the latest drag direction: moving right needs the spare on the right slot, otherwise it
    /// goes on the left slot.
    /// </summary>
    private void ParentUnusedPageToNextTransform()
    {
        GameObject unused = UnusedPage();
        

        if (isMovingRight)
        {
            unused.transform.SetParent(pageTransform2, false);
        }
        else
        {
            unused.transform.SetParent(pageTransform0, false);
        }
    }

    private void ParentUnusedPageToTransform(Transform pageTransform)
    {
        GameObject unused = UnusedPage();

        unused.transform.SetParent(pageTransform, false);
    }

	private void ParentPageToTransform(GameObject page, Transform pageTransform)
    {
		page.transform.SetParent(pageTransform, false);
	}	

    /// <summary>
    /// Besides returning the visible page object, this realigns both filler references with
    /// usedPageIndex. UnusedPage does the same, so calling either keeps fillers and objects paired.
    /// </summary>
    private GameObject UsedPage()
    {
        if (usedPageIndex == 0)
        {
            usedPageFillerRelic = pageFillerRelicA;
            unusedPageFillerRelic = pageFillerRelicB;
            return relicsPageGOA;
        }
        else
        {
            usedPageFillerRelic = pageFillerRelicB;
            unusedPageFillerRelic = pageFillerRelicA;
            return relicsPageGOB;
        }
    }

    private GameObject UnusedPage()
    {
        if (usedPageIndex == 0)
        {
            usedPageFillerRelic = pageFillerRelicA;
            unusedPageFillerRelic = pageFillerRelicB;
            return relicsPageGOB;
        }
        else
        {
            usedPageFillerRelic = pageFillerRelicB;
            unusedPageFillerRelic = pageFillerRelicA;
            return relicsPageGOA;
        }
    }

    /// <summary>
    /// pageIndex must lie within metaPages; the filler then rebuilds from the assigned list.
    /// </summary>
    public void UpdateUsedPageFillerRelic(int pageIndex)
    {
        usedPageFillerRelic.metaList = metaPages[pageIndex];
        usedPageFillerRelic.UpdatePage();
    }

    public void UpdateUnusedPageFillerRelic(int pageIndex)
    {
        unusedPageFillerRelic.metaList = metaPages[pageIndex];
        unusedPageFillerRelic.UpdatePage();
    }

    private void Lerp()
    {
        // Moves a fixed fraction of the remaining gap each frame. With rate 10 at 60 fps that is
        // about 0.167 of the gap, so the content slows as it nears lerpTarget; the clamp to 1
        // makes a frame of 0.1 seconds or longer jump straight to the target.
        float decelerate = Mathf.Min(decelerationRate * Time.deltaTime, 1f);
        contentTransform.anchoredPosition = Vector2.Lerp(contentTransform.anchoredPosition, lerpTarget, decelerate);
    }

    private void StopLerping()
    {
        // Snapping removes the leftover sub-unit gap, and zeroing velocity stops the ScrollRect's
        // own inertia from moving the content afterwards.
        contentTransform.anchoredPosition = lerpTarget;
        scrollRect.velocity = Vector2.zero;
        shouldLerp = false;
        ResetPages();
    }

    /// <summary>
    /// Both pages are detached before the content jumps back to (0,0). The used page, which after a
    /// swipe is the one that just slid in, is then placed in the center slot, which (0,0) shows.
    /// </summary>
    private void ResetPages()
    {
        ParentUnusedPageToUnusedTransform();
        ParentUsedPageToUnusedTransform(false);
        contentTransform.anchoredPosition = new Vector2(0, 0);
        ParentUsedPageToMainTransform();
    }

    /// <summary>
    /// Order matters: slot positions must exist before SetCurrentPage reads pagePositions, and
    /// indicator images must be cached before selection colors are set. The final step reads
    /// metaPages[1], so metaPages must hold at least two entries.
    /// </summary>
    void InitializePager()
    {
		// Calculate needed positions
		SetPagePositions();
		// Initialize page selection image indicators
		InitPageSelection();
		// Set the default page
		SetCurrentPage(startingPage);
		// Cache the IMAGE components into the IMAGE Nested Lists
		CachePageIndicatorsImageSets();
		// Set the default page selection
		SetCurrentPageSelectionIndex(startingPage);
        // Set dynamic UI (if any)
        SetInitialDynamicUI();
        // Initialize unused page
        unusedPageFillerRelic.metaList = metaPages[1];
    }

    /// <summary>
    /// Clears the visible page's holder of objects tagged DynamicUI, then instantiates the current
    /// page's prefab there; Destroy only takes effect at the end of the frame.
    /// </summary>
    void SetInitialDynamicUI()
    {
        // GetComponentsInChildren includes the holder itself, so a holder tagged DynamicUI would
        // be destroyed too.
        Transform[] dynamicTransform = dynamicUITransformList[usedPageIndex].gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < dynamicTransform.Length; i++)
        {
            if (dynamicTransform[i].gameObject.tag == "DynamicUI")
            {
                Destroy(dynamicTransform[i].gameObject);
            }
        }

        GameObject dynamicUIPage = Instantiate(dynamicUIPrefabs[currentPage], dynamicUITransformList[usedPageIndex]);
    }

    /// <summary>
    /// Content is sized to three viewports. The anchoredPosition set here is temporary, because
    /// SetCurrentPage overwrites it right after.
    /// </summary>
    void SetPagePositions()
    {
		// Set width of the content so to have all the pages fits in
        Vector2 contentSize = new Vector2((int)scrollRectTransform.rect.width * 3, (int)scrollRectTransform.rect.height);
        contentTransform.sizeDelta = contentSize;
        contentTransform.anchoredPosition = new Vector2(contentSize.x / 2, (int)scrollRectTransform.rect.height);

        // Clear and refill page anchored positions
        pagePositions.Clear();
        pageTransform0.anchoredPosition = ComputePageAnchoredPosition(0);
        // Negating a slot's position gives the content offset that brings that slot into view.
        pagePositions.Add(-pageTransform0.anchoredPosition);
        pageTransform1.anchoredPosition = ComputePageAnchoredPosition(1);
        pagePositions.Add(-pageTransform1.anchoredPosition);
        pageTransform2.anchoredPosition = ComputePageAnchoredPosition(2);
        pagePositions.Add(-pageTransform2.anchoredPosition);
    }

    Vector2 ComputePageAnchoredPosition(int index)
    {
        int width = (int)scrollRectTransform.rect.width;
        int height = (int)scrollRectTransform.rect.height;
        int half = width / 2;
        int contentWidth = width * 3;
        // Worked example: width 800 gives contentWidth 2400 and half 400, so indexes 0, 1 and 2
        // map to x = -800, 0 and 800.
        Vector2 pagePosition = new Vector2((int)(index * width- contentWidth/2 + half), 0);

        return pagePosition;
    }

    /// <summary>
    /// Picks a slot by direction relative to currentPage, not by page number: any later page shows
    /// the right slot, any earlier page shows the left slot, and the same page shows the center.
    /// </summary>
    void SetCurrentPage(int pageIndex)
    {
        pageIndex = Mathf.Clamp(pageIndex, 0, metaPages.Count - 1);

        if (pageIndex > currentPage)
        {
            contentTransform.anchoredPosition = pagePositions[2];
        }
        else if (pageIndex < currentPage)
        {
            contentTransform.anchoredPosition = pagePositions[0];
        }
        else if (pageIndex == currentPage)
        {
            contentTransform.anchoredPosition = pagePositions[1];
        }

        currentPage = pageIndex;
    }

	/// <summary>
	/// Rebuilds the per-indicator image lists that SetPageIndicatorsDefaultColor and
	/// SetCurrentPageIndicatorColor index by page number.
	/// </summary>
	void CachePageIndicatorsImageSets()
    {
		// Clear older records
		pageIndicatorsImageSetList.Clear();
		// Get Image components collection of each one of the page indicators
		for (int i = 0; i < pageIndicators.Count; i++)
        {
			// Add a new list reference that will hold the page indicator image set
			pageIndicatorsImageSetList.Add(new List<Image>());

			// Start cache the page indicator's image sets references
			 for (int j = 0; j < pageIndicators[i].childCount; j++)
            {
				Image currentImage = pageIndicators[i].GetChild(j).GetComponent<Image>();
				pageIndicatorsImageSetList[i].Add(currentImage);
			}
		}
	}

	// Set the Page Selection at an specific index
	// The change will propagate to all regiestered page indicators
	// Note: The color change is based on the colors set into this script: "selectedColor" and "normalColor" fields
	void SetCurrentPageSelectionIndex(int pageIndex) {
		// Set default color, if this is not the first time this method has been called.
		if (previousPageSelectionIndex >= 0 && previousPageSelectionIndex != pageIndex) {
			// Set all selection images to default color depending on the previously selected index
			SetPageIndicatorsDefaultColor();
		}

		// Set the selected color
		SetCurrentPageIndicatorColor(pageIndex);
		// Store the current page index for the next call
		previousPageSelectionIndex = pageIndex;
	}

	// Sets the color of all page indicator selection images at a given index with the default (not selected) color
	// defined at the "normalColor" field        
	void SetPageIndicatorsDefaultColor() {
		// Callers reach this only with previousPageSelectionIndex at 0 or above.
		for (int i = 0; i < pageIndicatorsImageSetList.Count; i++) {
			// Change the selection indicator image color for the previous selection to not selected
			pageIndicatorsImageSetList[i][previousPageSelectionIndex].color = normalColor;			
		}
	}

	// Sets the color of all page indicator selection images at a given index with the selected color
	// defined at the "selectedColor" field              
	void SetCurrentPageIndicatorColor(int pageIndex) {
		for (int i = 0; i < pageIndicatorsImageSetList.Count; i++) {
			// Change the selection indicator image color for the current selection to selected
			pageIndicatorsImageSetList[i][pageIndex].color = selectedColor;			
		}
	}

    /// <summary>
    /// Unlike the cached helpers, this fetches every Image again and recolors all children, so only
    /// child selectedPageIndex of each indicator shows selectedColor. Update calls it every easing
    /// frame and OnDrag calls it on every drag event.
    /// </summary>
    void SetPageSelectionImagesColor(int selectedPageIndex)
    {
        for (int i = 0; i < pageIndicators.Count; i++)
        {
            for (int j = 0; j < pageIndicators[i].childCount; j++)
            {
                Image currentImage = pageIndicators[i].GetChild(j).GetComponent<Image>();
                if (j != selectedPageIndex)
                {
                    currentImage.color = normalColor;
                }
                else
                {
                    currentImage.color = selectedColor;
                }
            }
        }
    }

    /// <summary>
    /// Plays the swipe sound, clamps to 0..pages-1 and aims the ease at the right, left or center
    /// slot depending on direction. currentPage changes immediately, before the motion finishes.
    /// </summary>
    public void LerpToPage(int pageIndex)
    {
        MelvovexAudio.WEvent("swipe", 0.0f, 1.0f, 1.0f);
        pageIndex = Mathf.Clamp(pageIndex, 0, pages-1);

        if (pageIndex > currentPage)
        {
            lerpTarget = pagePositions[2];
        }
        else if (pageIndex < currentPage)
        {
            lerpTarget = pagePositions[0];
        }
        else
        {
            lerpTarget = pagePositions[1];
        }


        shouldLerp = true;
        currentPage = pageIndex;
        SetPageSelectionImagesColor(currentPage);
    }

    /// <summary>
    /// At the first page this eases back to the center slot instead. After LerpToPage, currentPage
    /// already holds the new index, so the selection call uses it.
    /// </summary>
    public virtual void LerpToPreviousPage()
    {
        if (currentPage > 0)
        {
			LerpToPage(currentPage - 1);
            SetCurrentPageSelectionIndex(currentPage);
        }
        else
        {
            LerpToPage(currentPage);
        }
    }

    /// <summary>
    /// Mirror of LerpToPreviousPage: at the last page it eases back to center.
    /// </summary>
    public virtual void LerpToNextPage()
    {
        if (currentPage < pages - 1)
        {
			LerpToPage(currentPage + 1);
			SetCurrentPageSelectionIndex(currentPage);
        }
        else
        {
            LerpToPage(currentPage);
        }
    }

    /// <summary>
    /// state is +1 or -1 from OnDrag, so the prefab for page currentPage + state goes into the
    /// spare page's holder. It runs on every qualifying drag event and replaces the previous
    /// instance each time.
    /// </summary>
    void SetDynamicUI(int state)
    {
        Transform[] dynamicTransform = dynamicUITransformList[unusedPageIndex].gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < dynamicTransform.Length; i++)
        {
            if (dynamicTransform[i].gameObject.tag == "DynamicUI")
            {
                Destroy(dynamicTransform[i].gameObject);
            }
        }

        GameObject dynamicUIPage = Instantiate(dynamicUIPrefabs[currentPage + state], dynamicUITransformList[unusedPageIndex]);
    }

    // Initialize Page Selection
	void InitPageSelection() {
		// Reset page selection index
		previousPageSelectionIndex = -1;
		// Clear the page indicators collections
		pageIndicatorsImageSetList = new List<List<Image>>();

		// Get Image components collection of each one of the page indicators
		for (int i = 0; i < pageIndicators.Count; i++) {
			// Add a new list reference that will hold the page indicator image set
			pageIndicatorsImageSetList.Add(new List<Image>());

			// Start cache the page indicator's image sets references
			for (int j = 0; j < pageIndicators[i].childCount; j++) {
				// Cache the Image component
				Image currentImage = pageIndicators[i].GetChild(j).GetComponent<Image>();

				// Set selected color color by default to the first indicator image
				if (j == 0) {
					// Child 0 starts selected whatever the start page is;
					// SetCurrentPageSelectionIndex later colors the actual start page.
					currentImage.color = selectedColor;
				} else {
					currentImage.color = normalColor;
				}

				// After finished setting up, add it to the collection
				pageIndicatorsImageSetList[i].Add(currentImage);
			}
		}
	}

    /// <summary>
    /// A tapped indicator jumps straight to any page. The scene is first reset so the visible page
    /// is centered and the spare is parked; then the spare is filled with the target page, placed
    /// on the side that matches the direction, and the content eases toward it. Tapping the page
    /// already shown does nothing, except for page 0.
    /// </summary>
    public void PageButtonIconPressed(int pageIndex)
    {
        if (pageIndex != currentPage && pageIndex != 0)
        {
            SetCurrentPageSelectionIndex(pageIndex);

            ParentUsedPageToUnusedTransform();
            contentTransform.anchoredPosition = new Vector2(0, 0);
            ParentUsedPageToMainTransform();
            ParentUnusedPageToUnusedTransform();

            if (pageIndex > currentPage)
            {
                ParentUnusedPageToTransform(pageTransform2);
            }
            else if (pageIndex < currentPage)
            {
                ParentUnusedPageToTransform(pageTransform0);
            }

            UpdateUnusedPageFillerRelic(pageIndex);
            LerpToPage(pageIndex);

            // The incoming page becomes the used one, so ResetPages centers it when easing stops.
            if (usedPageIndex == 0) usedPageIndex = 1;
            else usedPageIndex = 0;
            unusedPageIndex = 1 - usedPageIndex;
        }
        else if (pageIndex == 0)
        {
            // Page 0 always arrives from the left slot, even when page 0 is already shown. It sets
            // lerpTarget directly, so LerpToPage's sound and clamping are skipped.
            SetCurrentPageSelectionIndex(pageIndex);

            ParentUsedPageToUnusedTransform();
            contentTransform.anchoredPosition = new Vector2(0, 0);
            ParentUsedPageToMainTransform();
            ParentUnusedPageToUnusedTransform();
            ParentUnusedPageToTransform(pageTransform0);
            UpdateUnusedPageFillerRelic(0);

            lerpTarget = pagePositions[0];
            shouldLerp = true;
            currentPage = 0;

            SetPageSelectionImagesColor(currentPage);

            if (usedPageIndex == 0) usedPageIndex = 1;
            else usedPageIndex = 0;
            unusedPageIndex = 1 - usedPageIndex;
        }
    }

    /// <summary>
    /// Returns a slot index from 0 to 2, not a page number: the slot whose content offset is
    /// nearest the current position. Ties go to the lower index because the comparison is strict.
    /// </summary>
    int GetNearestPage()
    {
        // Based on the current content anchored position, compute the nearest target page
        Vector2 currentPosition = contentTransform.anchoredPosition;

        float distance = float.MaxValue;
        int nearestPage = currentPage;

        for (int i = 0; i < pagePositions.Count; i++)
        {
            float testDist = Vector2.SqrMagnitude(currentPosition - pagePositions[i]);
            if (testDist < distance)
            {
                distance = testDist;
                nearestPage = i;
            }
        }
        return nearestPage;
    }

    /// <summary>
    /// Cleans up boat slot data and menu state, then destroys the whole relics canvas.
    /// </summary>
    public void CloseButton() {
            GameControl.instance.boat.CleanSlotsMetas();
            UIController.instance.HideEditMenu();
            GameControl.instance.ForceBubbles();
            Destroy(relicsCanvas);
        }

    /// <summary>
    /// Stops any ease so the finger controls the content, and clears isDragging so the first OnDrag
    /// records where the drag started.
    /// </summary>
    public void OnBeginDrag(PointerEventData aEventData)
    {
        gameObject.GetComponent<ScrollRect>().horizontal = true;

        shouldLerp = false;
        isDragging = false;
        isMovingRight = false;
    }

    public void OnDrag(PointerEventData eventData) {
		// When drag starts, save dragging start position
		if (!isDragging) {
			isDragging = true;
			// Unscaled time keeps the swipe timing valid when Time.timeScale is changed.
			draggingTimeStamp = Time.unscaledTime;
			draggingStartPosition = contentTransform.anchoredPosition;
		} else {
			SetPageSelectionImagesColor(currentPage);

			// A negative delta means the finger moves left, pulling the content left and revealing
			// the right slot; a zero delta keeps the previous direction.
			if (eventData.delta.x < 0) {
				isMovingRight = true;
			}
			else if (eventData.delta.x > 0) {
                isMovingRight = false;
            }

			shouldLerp = false;

			// Content x below 0 means the right slot is entering view, so the spare page gets the
			// next page's data and dynamic UI and is placed in the right slot. Nothing is prepared
			// past the last page or, in the mirror branch, before the first.
			if (isMovingRight && contentTransform.anchoredPosition.x < 0 && currentPage < metaPages.Count-1) {
                UpdateUnusedPageFillerRelic(currentPage + 1);
                SetDynamicUI(1);
                ParentUnusedPageToNextTransform();
			}
			else if (!isMovingRight && contentTransform.anchoredPosition.x > 0 && currentPage > 0) {
                UpdateUnusedPageFillerRelic(currentPage - 1);
                SetDynamicUI(-1);
                ParentUnusedPageToNextTransform();
			}
		}
	}
	
	public void OnEndDrag(PointerEventData aEventData) {
		// Positive when the content moved left, which is toward the next page.
		float deltaDistance = draggingStartPosition.x - contentTransform.anchoredPosition.x;
		// Worked example with an 800 wide viewport: a 250 unit leftward drag in 0.2 s passes all
		// three tests and goes to the next page. The same drag over 0.5 s, or any drag of 800 or
		// more, falls through and snaps back to the current page.
		if (Time.unscaledTime - draggingTimeStamp < fastSwipeThresholdTime && Mathf.Abs(deltaDistance) > fastSwipeThresholdDistance &&  Mathf.Abs(deltaDistance) < fastSwipeThresholdMaxLimit )
        {
            // The spare page, already placed by OnDrag, becomes the used page so that ResetPages
            // centers it after the ease.
            if (usedPageIndex == 0)
            {
                usedPageIndex = 1;
                unusedPageIndex = 0;
            }
            else
            {
                usedPageIndex = 0;
                unusedPageIndex = 1;
            }

            if (deltaDistance > 0 )  {
                if (currentPage < metaPages.Count-1)
                {
                    LerpToNextPage();
                }
                else
                {
                    // At the last page the swap is undone and the content eases back to center;
                    // the first-page branch below does the same.
                    if (usedPageIndex == 0)
                    {
                        usedPageIndex = 1;
                        unusedPageIndex = 0;
                    }
                    else
                    {
                        usedPageIndex = 0;
                        unusedPageIndex = 1;
                    }
                    LerpToPage(currentPage);
                }
            }
            else {
                if (currentPage>0)
                {
                    LerpToPreviousPage();
                }
                else
                {
                    if (usedPageIndex == 0)
                    {
                        usedPageIndex = 1;
                        unusedPageIndex = 0;
                    }
                    else
                    {
                        usedPageIndex = 0;
                        unusedPageIndex = 1;
                    }
                    LerpToPage(currentPage);
                }
            }
        }
		else
        {
			// Slow or out-of-range drags never change page, however far they went.
			LerpToPage(currentPage);
        }

		// Reset isDragging Bool
		isDragging = false;
		// Resetting the direction keeps the next drag from starting with a stale value.
		isMovingRight = false;
	}	
}
