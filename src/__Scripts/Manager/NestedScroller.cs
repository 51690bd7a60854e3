/*
 * Lets the player drag cat and skin cells out of the edit list onto boat slots, while sharing the
 * same gesture with the parent EditPager that pages the list. OnBeginDrag finds the pressed cell,
 * takes a pooled cat or skin preview, and guesses from the first movement whether the drag belongs
 * to the item or to the pager. OnDrag settles that choice once the pointer has moved one world
 * unit. OnEndDrag either places the item through SetItemAtSlot or lets the pager end its drag.
 * While the item moves, slot previews are tracked through currentSlotShowingPreview and the slots'
 * own preview flags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

/// <summary>
/// Extends ScrollRect to receive the drag callbacks, but never calls the base drag handlers. Page
/// movement is forwarded to editPager instead.
/// </summary>
public class NestedScroller : ScrollRect
{
    /// <summary>
    /// routeToParent is the guess made at drag start, from the first delta.
    /// </summary>
    bool routeToParent;
    /// <summary>
    /// dragRoutedToParent is the decision made in OnDrag once the pointer has moved margin world
    /// units. It is true when the pager owns the drag.
    /// </summary>
    bool dragRoutedToParent;
    // Usefull for gameobject reference manipulation
    GameObject itemPressed;
    // Usefull for track the cat that is being dragged around (just a copy)
    GameObject itemPressedImageGO;
    ScrollerCell itemPressedScrollerCell;
    /// <summary>
    /// Only one of catPreview and skinPreview is taken per drag, chosen by the cell type. Whichever
    /// is not placed goes back to SailorPool.
    /// </summary>
    Cat catPreview;
    Skin skinPreview;
    // If itemPressed is in motion
    bool itemPressedMoving;
    // controlling variable to define radio between vertical and horizontal movents (left-right vs down-up)
    const float margin = 1;
    /// <summary>
    /// deltaDrag adds up world movement only until its length reaches margin, and decides the
    /// routing. realDeltaDrag adds up the whole drag and decides in OnEndDrag whether a pager drag
    /// is cancelled.
    /// </summary>
    Vector3 deltaDrag;
    Vector3 realDeltaDrag;
    // the position of the item pressed before it was moved for dragging
    Vector3 itemPressedImageGOInitialLocalPosition = new Vector3(0, 0, 0);
    // reference position (gameObject position)
    float minDistance = 50;
    // initial value to minDistance so it can be reseted
    float initialMinDistance;

    // distance that should trigger a preview being shown
    float minDistanceToShowPreviewOnSlot = 1;

    // distance that should trigger the cell being selected
    float minDistanceToSelectCell = 0.85f;

    // the slot that is showing the preview
    int currentSlotShowingPreview = -1;

    // diference between the pointer and the target gameobject when the drag starts
    float pointerOffsetX;
    /// <summary>
    /// Together with pointerOffsetX, this is the gap between the pointer and the item image at drag
    /// start. Keeping it stops the image from jumping to centre on the pointer.
    /// </summary>
    float pointerOffsetY;

    // The top panel to pass the pointer handling to
    [SerializeField] public EditPager editPager;

    // The PageFillerEdit containing the cats scroller cells
    [SerializeField] public PageFillerEdit pageFillerA;

    // The PageFillerEdit containing the skins scroller cells
    [SerializeField] public PageFillerEdit pageFillerB;

    // Start is called before the first frame update
    void Start()
    {
        // Fills both cell lists before the first drag, and records the starting search radius used
        // by CalculateNearestLocationIndex.
        initialMinDistance = minDistance;
        pageFillerA.UpdatePage();
        pageFillerB.UpdatePage();
        base.Start();

    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            // Gives the nearest active cell within 0.85 world units, or -1.
            int indexOfPressedObject = CalculateNearestCellIndex(eventData);
            if (indexOfPressedObject != -1)
            {
                // Only an upward first movement can pick up an item. Any other direction leaves
                // the whole gesture to the pager.
                if (eventData.delta.y > 0)
                {
                    itemPressed = editPager.usedPageFillerEdit.itemTransformList[indexOfPressedObject].gameObject;

                    itemPressedScrollerCell = itemPressed.GetComponent<ScrollerCell>();
                    itemPressedImageGO = itemPressedScrollerCell.itemImage.gameObject;
                    // Saved so the image can go back into its cell when the drag ends or turns
                    // into a page drag.
                    itemPressedImageGOInitialLocalPosition = itemPressedScrollerCell.itemImage.transform.localPosition;
                    var vec = Camera.main.ScreenToWorldPoint(eventData.position);

                    pointerOffsetX = vec.x - itemPressedImageGO.transform.position.x;
                    pointerOffsetY = vec.y - itemPressedImageGO.transform.position.y;

                    // Cells with a quantity of 0 cannot be dragged.
                    if (itemPressedScrollerCell.quantity > 0)
                    {
                        // Raises the cell's cat 20 sorting steps above its currentPos so it draws
                        // over neighbouring cells. OnEndDrag sets it back to currentPos.
                        itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos + 20);
                        if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat)
                        {
                            // The preview is parked at (-50, -50, 0) until a slot shows it.
                            catPreview = SailorPool.GetCat(itemPressedScrollerCell.meta as CatMeta);
                            catPreview.transform.position = new Vector3(-50, -50, 0);
                            BackStackAndroid.Instance.shouldGoBack = false;
                        }
                        else
                        {
                            skinPreview = SailorPool.GetSkin(itemPressedScrollerCell.meta as SkinMeta);
                            skinPreview.transform.position = new Vector3(-50, -50, 0);
                            BackStackAndroid.Instance.shouldGoBack = false;
                        }
                    }
                    else
                    {
                        itemPressed = null;
                    }
                }
                else
                {
                    itemPressed = null;
                }

            }
            else
            {
                itemPressed = null;
            }
            // With an item, the drag goes to the item only if it rises steeply enough: |dy|/|dx|
            // must exceed 0.25 for side cells and 0.75 for the others. For example, dx 10 and dy 5
            // give 0.5, which is an item drag for a side cell and a pager drag for the rest. A
            // zero dx or a non-upward dy goes to the pager.
            if (itemPressed != null)
            {
                if (Math.Abs(eventData.delta.x) != 0)
                {
                    if (eventData.delta.y > 0)
                    {
                        if (itemPressedScrollerCell.isSideScrollerCell)
                        {
                            if (Math.Abs(eventData.delta.y) / Math.Abs(eventData.delta.x) > 0.25f)
                            {
                                routeToParent = false;
                            }
                            else { routeToParent = true; }
                        }
                        else
                        {
                            if (Math.Abs(eventData.delta.y) / Math.Abs(eventData.delta.x) > 0.75f)
                            {
                                routeToParent = false;
                            }
                            else { routeToParent = true; }
                        }

                    }
                    else { routeToParent = true; }
                }
                else { routeToParent = true; }
            }
            else { routeToParent = true; }

            // Only a routed drag starts the pager. Both movement sums start from zero on every
            // drag.
            if (routeToParent) { editPager.OnBeginDrag(eventData); }
            deltaDrag = Vector3.zero;
            realDeltaDrag = Vector3.zero;

        }


    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            // With no item, deltaDrag gets a length of 2·√3 (about 3.46), which is above margin.
            // The decision block is then skipped and every frame goes to the pager.
            if (itemPressed == null)
            {
                dragRoutedToParent = true;
                deltaDrag = Vector3.one * margin * 2;
            }
            var touchPos = Camera.main.ScreenToWorldPoint(eventData.position);
            // The screen delta becomes world movement by converting both the current and the
            // previous pointer position.
            var lastTouchPos = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
            realDeltaDrag += (touchPos - lastTouchPos);
            if (deltaDrag.magnitude < margin)
            {
                deltaDrag += (touchPos - lastTouchPos);
                // The decision is made once, on the frame the summed movement first reaches margin
                // (1). A ratio steeper than 0.25 for side cells, or 0.5 for the others, makes it
                // an item drag and cancels the pager drag. Otherwise the pager keeps the drag and
                // the image snaps back into its cell.
                if (deltaDrag.magnitude >= margin)
                {
                    if (itemPressedScrollerCell.isSideScrollerCell && (Math.Abs(deltaDrag.y) / Math.Abs(deltaDrag.x) > 0.25f))
                    {
                        dragRoutedToParent = false;
                        editPager.OnCancelDrag();
                    }
                    else if (!itemPressedScrollerCell.isSideScrollerCell && (Math.Abs(deltaDrag.y) / Math.Abs(deltaDrag.x) > 0.5f))
                    {
                        dragRoutedToParent = false;
                        editPager.OnCancelDrag();
                    }
                    else
                    {
                        dragRoutedToParent = true;
                        itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
                    }
                }
            }

            // Before the decision, both the pager and the item move, so neither responds late.
            // Afterwards only the chosen one moves.
            if (deltaDrag.magnitude < margin)
            {
                editPager.OnDrag(eventData);
                MovePressedItem(eventData);
            }
            else if (dragRoutedToParent)
            {
                editPager.OnDrag(eventData);
            }
            else
            {
                routeToParent = false;
                MovePressedItem(eventData);
            }
        }


    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        // The back action is allowed again even for pointers this class otherwise ignores.
        BackStackAndroid.Instance.shouldGoBack = true;
        if (eventData.pointerId < 1)
        {
            bool cancelPagerDrag = false;
            // An item that was dragged, or whose drag was still undecided, is placed through
            // SetItemAtSlot. The pages are then refreshed and the pager drag is cancelled.
            if ((deltaDrag.magnitude < margin) || !dragRoutedToParent)
            {
                if (itemPressed != null)
                {
                    SetItemAtSlot();
                    pageFillerA.UpdatePage();
                    pageFillerB.UpdatePage();
                    cancelPagerDrag = true;
                }
                else
                {
                    cancelPagerDrag = false;
                }
                editPager.OnCancelDrag();

            }
            // A drag that moved more vertically than horizontally overall is also cancelled,
            // instead of completing a page change.
            cancelPagerDrag = cancelPagerDrag || (Mathf.Abs(realDeltaDrag.y) > Mathf.Abs(realDeltaDrag.x));
            // When the pager owned the drag, or it ended undecided, the image goes back into its
            // cell, its sorting order returns to currentPos, and both previews go back to the pool
            // together.
            if (dragRoutedToParent || deltaDrag.magnitude < margin)
            {
                if (itemPressed != null)
                {
                    itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
                    itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos);
                    itemPressedScrollerCell.itemCat.SetupCatPartsVisibility();
                    SailorPool.ReturnSailor(catPreview, skinPreview);
                    catPreview = null;
                    skinPreview = null;
                }
                // cancelPagerDrag decides between cancelling the page move and letting the pager
                // finish it.
                if (cancelPagerDrag)
                {
                    editPager.OnCancelDrag();
                }
                else
                {
                    editPager.OnEndDrag(eventData);
                }
            }
            routeToParent = false;
        }

    }

    /// <summary>
    /// Places the image at the pointer, at depth 10, minus the grip offset, so the item stays held
    /// at the spot where it was grabbed. It then updates the slot previews.
    /// </summary>
    void MovePressedItem(PointerEventData aEventData)
    {
        if (itemPressed != null)
        {
            Vector3 screenPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);
            Vector3 touchPos = Camera.main.ScreenToWorldPoint(screenPosition);
            touchPos.x -= pointerOffsetX;
            touchPos.y -= pointerOffsetY;
            itemPressedImageGO.transform.position = touchPos;
            CheckIfMustShowPreviewOnSlot();
        }
    }

    /**
     *<summary>   
     *Check if the item being dragged will be snappped on a slot
     *</summary>   
     */
    void CheckIfMustShowPreviewOnSlot()
    {

        // This local minDistance hides the field of the same name. A slot within
        // minDistanceToShowPreviewOnSlot (1) is handled only if it is closer than every slot
        // checked before it. Slots at 1 or more are always handled, so a preview left on them is
        // hidden. For example, slots at 0.8 then 0.5 show a preview on the first and then move it
        // to the second. At 0.5 then 0.8, the second slot is skipped.
        float minDistance = 50f;
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            if (!GameControl.instance.boat.slots[i].scenarioNPC)
            {
                float distance = Vector3.Distance(itemPressedImageGO.transform.position, GameControl.instance.boat.slots[i].transform.position);
                if (distance < minDistance || distance >= minDistanceToShowPreviewOnSlot)
                {
                    minDistance = Mathf.Min(minDistance, distance);
                    if (distance < minDistanceToShowPreviewOnSlot)
                    {
                        // A slot that already shows a preview is left alone, so the preview is not
                        // rebuilt every frame. Moving to a new slot hides the previous one first.
                        if (!GameControl.instance.boat.slots[i].isShowingCatPreview && !GameControl.instance.boat.slots[i].isShowingSkinPreview)
                        {
                            if (currentSlotShowingPreview != -1)
                            {
                                HideSlotPreview(currentSlotShowingPreview);
                            }
                            ShowSlotPreview(i);
                            currentSlotShowingPreview = i;

                        }
                    }
                    else if (GameControl.instance.boat.slots[i].isShowingCatPreview || GameControl.instance.boat.slots[i].isShowingSkinPreview)
                    {
                        HideSlotPreview(i);
                        currentSlotShowingPreview = -1;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Cat cells preview on any slot. Skin cells preview only on a slot that holds a cat.
    /// </summary>
    void ShowSlotPreview(int slotIndex)
    {
        if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat && !GameControl.instance.boat.slots[slotIndex].isShowingCatPreview)
        {
            ShowCatPreview(slotIndex);
        }
        else if (GameControl.instance.boat.slots[slotIndex].cat != null)
        {
            ShowSkinPreview(slotIndex);
        }
    }

    void ShowCatPreview(int slotIndex)
    {
        GameControl.instance.SetCatPreview(catPreview, slotIndex);
        GameControl.instance.boat.slots[slotIndex].isShowingCatPreview = true;
    }
    void ShowSkinPreview(int slotIndex)
    {
        GameControl.instance.SetSkinPreview(skinPreview, slotIndex);
        GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview = true;
    }

    void HideSlotPreview(int slotIndex)
    {
        // Hides only the preview matching the dragged cell's type, and only when the slot's flag
        // says that preview is shown.
        if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat && GameControl.instance.boat.slots[slotIndex].isShowingCatPreview)
        {
            HideCatPreview(slotIndex);

        }
        else if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Skin && GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview)
        {
            HideSkinPreview(slotIndex);

        }
    }

    /// <summary>
    /// Cancels the slot's preview, then parks the pooled cat out of view and refreshes its part
    /// visibility, so it can be shown on the next slot.
    /// </summary>
    void HideCatPreview(int slotIndex)
    {
        GameControl.instance.CancelCatPreview(slotIndex);
        MoveGameObjectOutOfSight(catPreview.gameObject);
        catPreview.SetupCatPartsVisibility();
        GameControl.instance.boat.slots[slotIndex].isShowingCatPreview = false;
    }

    void HideSkinPreview(int slotIndex)
    {
        GameControl.instance.CancelSkinPreview(slotIndex);
        MoveGameObjectOutOfSight(skinPreview.gameObject);
        GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview = false;
    }

    void MoveGameObjectOutOfSight(GameObject objectToMove)
    {
        // (50, 50, 50) in world space, away from the boat slots.
        objectToMove.transform.position = Vector3.one * 50;

    }


    void SetItemAtSlot()
    {
        int newIndex = CalculateNearestLocationIndex();
        // Only a non-NPC slot within 1 world unit of the image receives the item.
        if (newIndex != -1 && !GameControl.instance.boat.slots[newIndex].scenarioNPC)
        {
            if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat)
            {
                // SetCat hands the preview cat to the slot. catPreview is then set to null so the
                // cleanup below does not return it to the pool.
                GameControl.instance.SetCat(catPreview, newIndex);
                GameControl.instance.boat.slots[newIndex].isShowingCatPreview = false;
                HideSlotPreview(newIndex);
                currentSlotShowingPreview = -1;
                // A meta.left below 1 darkens the cell background to black at 0.8 alpha. Otherwise
                // it goes back to white.
                if (catPreview.meta.left < 1)
                {
                    itemPressedScrollerCell.backgroundImage.color = new Color(0, 0, 0, 0.8f);
                }
                else
                {
                    itemPressedScrollerCell.backgroundImage.color = Color.white;
                }


                itemPressedScrollerCell.itemCat.transform.position = new Vector3(22, -66, 0);
                catPreview = null;
            }
            else
            {
                // Skins are equipped only on an occupied slot. On an empty slot, skinPreview stays
                // set and is returned to the pool below.
                if (GameControl.instance.boat.slots[newIndex].cat != null)
                {
                    // In tutorial phase 9, equipping a skin shows the pager's close button.
                    if (GeneralStats.tutorialPhase.content == 9)
                    {
                        editPager.closeButton.gameObject.SetActive(true);
                    }
                    Tutorial.instance.SkinEquiped();
                    GameControl.instance.SetSkin(skinPreview, newIndex);
                    GameControl.instance.boat.slots[newIndex].isShowingSkinPreview = false;
                    HideSlotPreview(newIndex);
                    currentSlotShowingPreview = -1;
                    if (GameControl.instance.boat.slots[newIndex].cat.skin.meta.left < 1)
                    {
                        itemPressedScrollerCell.backgroundImage.color = new Color(0, 0, 0, 0.8f);
                    }
                    else
                    {
                        itemPressedScrollerCell.backgroundImage.color = Color.white;
                    }
                    skinPreview = null;
                }

            }
        }
        // Any preview that was not placed goes back to SailorPool, and the matching slot flags are
        // cleared.
        if (catPreview != null)
        {
            SailorPool.ReturnCat(catPreview);
            ResetSlotsCatPreviewsIndicators();
            catPreview = null;
        }
        else if (skinPreview != null)
        {
            SailorPool.ReturnSkin(skinPreview);
            skinPreview = null;
            ResetSlotsSkinsPreviewsIndicators();
        }
        // The image goes back into its cell and the field minDistance is reset.
        // editPager.shouldLerp is also set to false.
        itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
        minDistance = initialMinDistance;
        editPager.shouldLerp = false;
    }

    void ResetSlotsPreviewsIndicators()
    {
        // Clears both the cat and skin preview flags on every slot.
        ResetSlotsCatPreviewsIndicators();
        ResetSlotsSkinsPreviewsIndicators();
    }

    void ResetSlotsCatPreviewsIndicators()
    {
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            GameControl.instance.boat.slots[i].isShowingCatPreview = false;
        }
    }

    void ResetSlotsSkinsPreviewsIndicators()
    {
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            GameControl.instance.boat.slots[i].isShowingSkinPreview = false;
        }
    }

    /**
    *<summary>   
    *Check the closest slot to the item being dragged
    *</summary>
    *<returns>The index of the location or -1 if there was none closer than minDistanceToShowPreviewOnSlot</returns>
    */
    int CalculateNearestLocationIndex()
    {
        // Uses the minDistance field (50 after Start) as the running minimum over every slot, NPC
        // slots included. It returns -1 when the nearest slot is farther than 1, and resets the
        // field for the next call.
        int indexToReturn = 0;
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            float distance = Vector3.Distance(itemPressedImageGO.transform.position,
            GameControl.instance.boat.slots[i].transform.position);
            if (distance < minDistance)
            {
                minDistance = distance;
                indexToReturn = i;

            }

        }
        if (minDistance > minDistanceToShowPreviewOnSlot)
        {
            indexToReturn = -1;
        }
        minDistance = initialMinDistance;
        return indexToReturn;
    }

    /**
    *<summary>   
    *Check the closest usable location of all to the pointer position on all list
    *</summary>   
    *<param name="eventData">The mouse position or first finger finger touch</param>   
    *<returns>The index of the location or -1 if there was none closer the the minDistance variable (passed in)</returns>
    */
    int CalculateNearestCellIndex(PointerEventData eventData)
    {
        // Compares positions with z set to 0, so only the on-screen x and y distance counts.
        // Inactive cells are skipped. For example, cells at 0.6 and 0.9 give the 0.6 cell. If the
        // nearest is at 0.9, that is above 0.85 and -1 is returned.
        int indexToReturn = 0;
        float minDistance = 50f;
        for (int i = 0; i < editPager.usedPageFillerEdit.itemTransformList.Count; i++)
        {
            if (editPager.usedPageFillerEdit.itemTransformList[i].gameObject.activeSelf)
            {
                Vector3 touchPosition = Camera.main.ScreenToWorldPoint(eventData.position);
                touchPosition.z = 0;

                Vector3 itemPosition = editPager.usedPageFillerEdit.itemTransformList[i].transform.position;
                itemPosition.z = 0;

                float distance = Vector3.Distance(touchPosition, itemPosition);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    indexToReturn = i;
                }
            }
        }
        if (minDistance > minDistanceToSelectCell)
        {
            indexToReturn = -1;
        }

        return indexToReturn;
    }

}
