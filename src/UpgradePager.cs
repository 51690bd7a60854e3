/*
 * Four-page pager for the boat upgrade panels, built on a ScrollRect. SetPagePositions lays the
 * content's first four children side by side, one viewport width apart, and stores their negated
 * positions as snap targets. LerpToPage sets a target and Update eases the content toward it.
 * Pages above the boat's state plus one are locked: their panels are hidden, their buttons show a
 * lock and navigation stops before them. While the tutorial phase is 17, scrolling, navigation and
 * closing are blocked. Start must run before any navigation, since it builds the page positions
 * and fetches the ScrollRect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Page scroller for simple paging UI like the main menu of "Monument Valley". Attach this script as a parent to the game objects that
/// represent the different pages of the collection.
///
/// This script is dependent upon the Unity UI system.
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Image))]
[RequireComponent(typeof(UnityEngine.UI.ScrollRect))]
public class UpgradePager : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    [HideInInspector]
    public static UpgradePager instance;
	#region Public properties


    [HeaderAttribute("Pager")]
	// must be assigned in inspector - the parent of the chests
    public GameObject upgradePanelParent;
    public List<UpgradePanelFiller> upgradePanelFiller;
    public List<UpgradePanel> upgradePanelList;
	[HeaderAttribute("Pager Customization")]
	[Tooltip("Set starting page index - starting from 0")]	
	public int startingPage;
	[Tooltip("Threshold time for fast swipe in seconds")]	
	public float fastSwipeThresholdTime = 0.3f;
	[Tooltip("Threshold time for fast swipe in (unscaled) pixels")]
	public int fastSwipeThresholdDistance = 100;
	[Tooltip("How fast will page lerp to target position")]
	public float decelerationRate = 10f;



    [HeaderAttribute("Navigation (Optional)")]
    public UnityEngine.UI.Button leftButton;
    public UnityEngine.UI.Button rightButton;

    [HeaderAttribute("Page Selection (Optional)")]

	public Sprite unselectedPage;
	public Sprite selectedPage;
	public List<Transform>  pageIndicators;
    public List<Text> levelTextList;
    public List<GameObject> locksList;
	public Color selectedColor;
	public Color normalColor;
    public Color lockedColor;
    public Sprite normalCategoryImage;
    public Sprite lockedCategoryImage;

    // page select images
    public List<Image> pageSelectionImages;
	
	#endregion

    #region pageselection
    public List<GameObject> pageButtonsGO;
    #endregion

    public Text boatName;

	#region Private members
    bool isMovingRight = false;
    /// <summary>
    /// Upper bound in pixels for a fast swipe, set to the viewport width in Start.
    /// </summary>
    int fastSwipeThresholdMaxLimit;
    ScrollRect scrollRect;
    RectTransform scrollRectTransform;
    RectTransform containerTransform;
    public int currentPage;
    bool shouldLerp;
    Vector2 lerpTarget;
    /// <summary>
    /// Content anchored positions that center each page, indexed by page.
    /// </summary>
    List<Vector2> pagePositions;
    bool isDragging;
    float draggingTimeStamp;
	Vector2 draggingStartPosition;
    bool isPageSelectionEnabled;
    int previousPageSelectionIndex;
	List<List<Image>> pageIndicatorsImageSetList;
    #endregion



    void Awake()
    {
        instance = this;
    }


	void Start()
    {
        boatName.text = Localization.GetText("boat_names", GameControl.instance.boat.meta.nameLocalizationId, false);


        UpdateUpgradePanels();

        scrollRect = gameObject.GetComponent<ScrollRect>();

		// In tutorial phase 17 the ScrollRect is switched off, so the user cannot drag.
		if (GeneralStats.tutorialPhase.content == 17)
		{
			scrollRect.enabled = false;
		}

		scrollRectTransform = gameObject.GetComponent<RectTransform>();
		containerTransform = scrollRect.content;
        fastSwipeThresholdMaxLimit = (int)scrollRectTransform.rect.width;
        // Indicator selection runs only when both page sprites are assigned. Otherwise the image
        // cache is never created and every selection call is skipped.
        isPageSelectionEnabled = unselectedPage != null && selectedPage != null;
		if (isPageSelectionEnabled)
		{
            previousPageSelectionIndex = -1;
			pageIndicatorsImageSetList = new List<List<Image>>();
		}
		isMovingRight = false;
		shouldLerp = false;
		pagePositions = new List<Vector2>();

        // Opens one page past the boat's state: state 0 starts on page 1 and state 2 on page 3.
        // From state 3 on, it opens on the equipped level.
        if (GameControl.instance.boat.meta.state.content < 3)
        {
            startingPage = Mathf.Min(GameControl.instance.boat.meta.state.content + 1,3);
        }
        else
        {
            startingPage = GameControl.instance.boat.meta.equipedState.content;
        }
		InitializePager();
        CheckIfShouldHideNavigationButton(rightButton, currentPage + 1);
        CheckIfShouldHideNavigationButton(leftButton, 0);
        LockPages();

        // Raises the starting page button to y 20 with a 0.5 s tween; other buttons rest at -7.
        pageButtonsGO[startingPage].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(20, .5f, true);
        levelTextList[startingPage].color = selectedColor;
    }

    public void UpdateUpgradePanels()
    {
        for (int i = 0; i < upgradePanelList.Count; i++)
        {
            upgradePanelList[i].PrepareForLvl(i);
            // Panels up to one past the boat's state are shown; with state 1, panels 0 to 2 are
            // active. Every panel is still prepared for its level.
            if (i <= GameControl.instance.boat.meta.state.content + 1)
            {
                upgradePanelList[i].gameObject.SetActive(true);
            }
            else
            {
                upgradePanelList[i].gameObject.SetActive(false);
            }
        }
    }

    void Update()
	{
		if (shouldLerp)
        {
            Lerp();
            // Within 0.5 units (squared 0.25), the content is snapped exactly onto the target and
            // lerping stops.
            if (Vector2.SqrMagnitude(containerTransform.anchoredPosition - lerpTarget) < 0.25f)
            {
                StopLerping();
            }
            if (isPageSelectionEnabled)
            {
                SetCurrentPageSelectionIndex(GetNearestPage());
            }
        }
    }

	void Lerp()
	{
		// Fraction of the remaining distance covered this frame, capped at 1; with rate 10 at 60
		// fps it is about 0.17.
		float decelerate = Mathf.Min(decelerationRate * Time.deltaTime, 1f);
		containerTransform.anchoredPosition = Vector2.Lerp(containerTransform.anchoredPosition, lerpTarget, decelerate);
	}
	void StopLerping()
	{
		containerTransform.anchoredPosition = lerpTarget;
		// Zeroing the velocity stops ScrollRect inertia from pulling the content off the snapped
		// page.
		scrollRect.velocity = Vector2.zero;
		shouldLerp = false;
	}
	void InitializePager()
	{
		// Positions must exist before SetCurrentPage looks one up.
		SetPagePositions();
		SetCurrentPage(startingPage);
		if (isPageSelectionEnabled)
		{
			CachePageIndicatorsImageSets();
			SetCurrentPageSelectionIndex(startingPage);
		}
	}
	/// <summary>
	/// Example with an 800 px viewport: the content is 3200 wide and the children sit at x -1200,
	/// -400, 400 and 1200. The stored targets are their negatives, so target 1200 centers page 0.
	/// The content needs at least four children.
	/// </summary>
	void SetPagePositions()
	{
		int width = (int) scrollRectTransform.rect.width;
		int height = (int) scrollRectTransform.rect.height;
		int offset = width / 2;
		int totalWidth = width * 4;
		Vector2 newSize = new Vector2(totalWidth, height);
		containerTransform.sizeDelta = newSize;
		containerTransform.anchoredPosition = new Vector2(newSize.x / 2f, height);
		pagePositions.Clear();
		for (int i = 0; i < 4; i++)
		{
			RectTransform child = containerTransform.GetChild(i).GetComponent<RectTransform>();
			Vector2 childPosition = new Vector2(i * width - totalWidth / 2 + offset, 0f);
			child.anchoredPosition = childPosition;
			pagePositions.Add(-childPosition);
		}
	}

	void SetCurrentPage(int pageIndex)
	{
		 pageIndex = Mathf.Clamp(pageIndex, 0, 3);
		containerTransform.anchoredPosition = pagePositions[pageIndex];
		currentPage = pageIndex;
	}
	void CachePageIndicatorsImageSets()
	{
		//cache current image components
		for (int i = 0; i < pageIndicators.Count; i++)
		{
			pageIndicatorsImageSetList.Add(new List<Image>());
			for (int j = 0; j < pageIndicators[i].childCount; j++)
			{
				Image image = pageIndicators[i].GetChild(j).gameObject.GetComponentInChildren<Image>();
				pageIndicatorsImageSetList[i].Add(image);
			}
		}
	}
	void SetCurrentPageSelectionIndex(int pageIndex)
	{
        // The previous indicator is reset only when the selection actually changes.
        if (previousPageSelectionIndex >= 0 && previousPageSelectionIndex != pageIndex)
		{
			SetPageIndicatorsDefaultColor();
		}
        SetCurrentPageIndicatorColor(pageIndex);
		previousPageSelectionIndex = pageIndex;
	}
	void SetPageIndicatorsDefaultColor()
	{
		for (int i = 0; i < pageIndicatorsImageSetList.Count; i++)
		{
		}
	}
	void SetCurrentPageIndicatorColor(int pageIndex)
	{
        if (pageIndex != previousPageSelectionIndex && pageIndex == currentPage)
		{
		}
	}
	/// <summary>
	/// Indexes are clamped to 0..3, so LerpToPreviousPage on page 0 re-targets page 0. The swipe
	/// sound plays only when the page changes.
	/// </summary>
	public void LerpToPage(int pageIndex)
	{
		pageIndex = Mathf.Clamp(pageIndex, 0, 3);

        if(currentPage != pageIndex)
        {
            MelvovexAudio.WEvent("swipe", 0, 1, 1);
        }

		lerpTarget = pagePositions[pageIndex];
		shouldLerp = true;
		currentPage = pageIndex;
        CheckIfShouldHideNavigationButton(rightButton, 3);
        CheckIfShouldHideNavigationButton(leftButton, 0);
    }


    /// <summary>
    /// Hides the left button on page 0. Hides the right button on page 3 or on the last unlocked
    /// page, state plus one; with state 1, the right button hides on page 2. Any other page shows
    /// the button.
    /// </summary>
    public void CheckIfShouldHideNavigationButton(UnityEngine.UI.Button button, int pageMarker)
    {
        if(button != null)
        {
            
            if (currentPage == 0)
            {
                button.gameObject.SetActive(button != leftButton);
            }
            else if (currentPage == 3)
            {
                button.gameObject.SetActive(button != rightButton);
            }else if(currentPage == GameControl.instance.boat.meta.state.content + 1)
            {
                button.gameObject.SetActive(button != rightButton);
            }
            else
            {
                button.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Moves one page per step instead of jumping, so each step applies the lock and tutorial
    /// checks of LerpToNextPage or LerpToPreviousPage. Only the final target is animated, since
    /// each step just replaces lerpTarget.
    /// </summary>
    public virtual void PageSelectionIconPressed(int pageIndex)
	{
        if (IsCategoryAvailable(pageIndex) && GeneralStats.tutorialPhase.content != 17)
        {
            MelvovexAudio.WEvent("button", 0, 1, 1);
            int steps = 0;
            if (pageIndex > currentPage)
            {
                steps = pageIndex - currentPage;
                for (int i = 0; i < steps; i++)
                {
                    levelTextList[currentPage].color = normalColor;
                    pageButtonsGO[currentPage].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, .5f, true);
                    LerpToNextPage();
                }
            }
            else if (pageIndex < currentPage)
            {
                steps = currentPage - pageIndex;
                for (int i = 0; i < steps; i++)
                {
                    LerpToPreviousPage();
                }
            }
        }
	}

	public virtual void LerpToPreviousPage()
	{
		if (GeneralStats.tutorialPhase.content != 17)
		{
			LerpToPage(currentPage - 1);
			SetPage(currentPage);
          
        }
	}

	public virtual void LerpToNextPage()
	{
		if (GeneralStats.tutorialPhase.content != 17)
        {
            // Advances only while the next page is unlocked (current page at most state) and not
            // past page 3. Otherwise the content re-snaps to the current page.
            if ( currentPage <= GameControl.instance.boat.meta.state.content && currentPage !=3)
            {
                LerpToPage(currentPage + 1);
                CheckIfShouldHideNavigationButton(rightButton, currentPage + 1);
                SetPage(currentPage);
            }
            else
            {
                CheckIfShouldHideNavigationButton(rightButton, currentPage);
                LerpToPage(currentPage);
            }
        }
    }

    /// <summary>
    /// Lowers every category button and resets its text colour, tinting the selection image of
    /// locked ones. Then it raises and highlights the given page if it is unlocked.
    /// </summary>
    private void SetPage(int page)
    {
        for(int i = 0; i < 4; i++)
        {
            if (IsCategoryAvailable(i))
            {
                levelTextList[i].color = normalColor;
                pageButtonsGO[i].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, .5f, true);
            }
            else
            {
                pageSelectionImages[i].color = lockedColor;
                pageButtonsGO[i].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, .5f, true);
            }
        }
        if (IsCategoryAvailable(page))
        {
            levelTextList[page].color = selectedColor;
            pageButtonsGO[page].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(20, .5f, true);
        }
    }

    /// <summary>
    /// Esto es para activar y desactivar las locks de los botones de categoria de upgrades 
    /// </summary>
    public void LockPages()
    {
        // Uses the same unlock rule as IsCategoryAvailable. pageButtonsGO, locksList and
        // levelTextList are indexed up to upgradePanelList.Count, so they need that many entries.
        for(int i = 0; i < upgradePanelList.Count; i++)
        {
            if (i <= GameControl.instance.boat.meta.state.content + 1)
            {
                pageButtonsGO[i].GetComponent<Image>().sprite = normalCategoryImage;
                locksList[i].SetActive(false);
                levelTextList[i].color = normalColor;
                levelTextList[i].gameObject.SetActive(true);
            }
            else
            {
                pageButtonsGO[i].GetComponent<Image>().sprite = lockedCategoryImage;
                locksList[i].SetActive(true);
                levelTextList[i].gameObject.SetActive(false);
            }
        }


    }

    /// <summary>
    /// A page is available up to one past the boat's state; with state 2, pages 0 to 3.
    /// </summary>
    private bool IsCategoryAvailable(int pageIndex)
    {
        if(pageIndex <= GameControl.instance.boat.meta.state.content + 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the stored position with the smallest squared distance to the content; on a tie, the
    /// lower index wins.
    /// </summary>
    int GetNearestPage()
	{
		Vector2 currentPosition = containerTransform.anchoredPosition;
		
		float distance = float.MaxValue;

        int nearestIndex = currentPage;

		for (int i = 0; i < pagePositions.Count; i++)
		{
			float testDist = Vector2.SqrMagnitude(currentPosition - pagePositions[i]);
			if (testDist < distance)
			{
				distance = testDist;
				nearestIndex = i;
			}
		}
		return nearestIndex;
	}

	public void CloseButton()
	{
		if (GeneralStats.tutorialPhase.content != 17)
        {
            // Slots are cleaned and the edit menu hidden before the pager's parent is destroyed,
            // and skin usage is refreshed last.
            GameControl.instance.boat.CleanSlotsMetas();
            UIController.instance.HideEditMenu();
            GameControl.instance.ForceBubbles();

            Destroy(upgradePanelParent);

            GeneralStats.RefreshSkinUsage();
        }
    }

	public void OnBeginDrag(PointerEventData aEventData)
	{
		if (GeneralStats.tutorialPhase.content != 17)
		{
			// Horizontal scrolling is re-enabled and the lerp is stopped, so the ScrollRect alone
			// drives the content during the drag. isDragging is cleared so the first OnDrag
			// records the start time and position.
			gameObject.GetComponent<ScrollRect>().horizontal = true;
			shouldLerp = false;
			isDragging = false;
		}
	}

	public void OnEndDrag(PointerEventData aEventData)
	{
		if (GeneralStats.tutorialPhase.content != 17)
		{
			// A positive distance means the content moved left, toward later pages. Example with
			// an 800 px viewport: a 250 px leftward move within 0.3 s is above 100 and below 800,
			// so it counts as a fast swipe to the next page.
			float swipeDistance = (draggingStartPosition.x - containerTransform.anchoredPosition.x);
            if (Time.unscaledTime - draggingTimeStamp < fastSwipeThresholdTime &&
				Mathf.Abs(swipeDistance) > fastSwipeThresholdDistance &&
				Mathf.Abs(swipeDistance) < fastSwipeThresholdMaxLimit)
			{
                if (swipeDistance > 0)
                {
                    LerpToNextPage();
                }
                else
                {
                    LerpToPreviousPage();
                }
            }
			else
			{
				// A slow or out-of-range drag snaps to the nearest page, capped at the last
				// unlocked one.
				LerpToPage(Mathf.Min(GetNearestPage(), GameControl.instance.boat.meta.state.content + 1));
			}
			isDragging = false;
		}
	}

	public void OnDrag(PointerEventData aEventData)
	{
		if (GeneralStats.tutorialPhase.content != 17)
		{
			// The first drag event marks the start used by OnEndDrag; later ones keep the
			// indicator on the nearest page.
			if (isDragging == false)
			{
				isDragging = true;
				draggingTimeStamp = Time.unscaledTime;
				draggingStartPosition = containerTransform.anchoredPosition;
			}
			else if (isPageSelectionEnabled)
			{
				SetCurrentPageSelectionIndex(GetNearestPage());
			}
		}
	}
}
