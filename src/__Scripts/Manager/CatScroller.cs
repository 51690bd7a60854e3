/*
 * Lets the player drag a cat that already sits in a boat slot to another slot or onto the trash.
 * OnInitializePotentialDrag finds the pressed slot, hides the real cat and spawns a pooled copy
 * that follows the pointer. OnDrag moves that copy, animates the trash and calls
 * CheckIfMustShowPreviewOnSlot to preview a swap. OnEndDrag commits the drop through SetItemAtSlot
 * and returns the copy to SailorPool. The fields catPressed, itemPressedCopy,
 * catPressedInitialLocation and wentOutOfPreviewAtLeastOnce carry the drag's state between these
 * callbacks. The nearest-slot searches use the minDistance field as a running minimum and restore
 * it from initialMinDistance after each search.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

/// <summary>
/// Built on ScrollRect so it receives the drag callbacks, and on IPointerUpHandler so that a press
/// which ends without a drag still puts the hidden cat back.
/// </summary>
public class CatScroller : ScrollRect, IPointerUpHandler
{
    // public trash
    [SerializeField] public Trash trash;

    // Usefull for gameobject reference manipulation
    GameObject catPressed;
    // Usefull for track the cat that is being dragged around (just a copy)
    Cat itemPressedCopy;
    // If itemPressed is in motion
    bool itemPressedMoving;
    // If the item being displayed is showing in the boat
    public bool insidePreview;
    // the location being pressed
    int locationIndex = -1;
    // the location that it cat pressed was initially located at
    int catPressedInitialLocation = -1;
    // the position of the cat before it started successfully being dragged
    Vector3 itemPressedInitialPosition = new Vector3(0, 0, 0);
    // reference position (gameObject position)
    float minDistance = 50;
    // initial value to minDistance so it can be reseted
    float initialMinDistance;

    // distance that should trigger a preview being shown
    float minDistanceToSelectCat = 10.05f;

    // distance that should cause a deletion of a slot cat
    float minDistanceToDeleteCat = 1.4f;

    // the slot that is showing the preview
    int currentSlotShowingPreview = -1;

    // diference between the pointer and the target gameobject when the drag starts
    float pointerOffsetX;
    float pointerOffsetY;

    // controlling variable to define wheter or not the cat originally being dragged is in the slot that appeared to be it`s a preview one
    bool wentOutOfPreviewAtLeastOnce;
    // Start is called before the first frame update
    void Start()
    {
        // Records the starting search radius (50), so every nearest-slot search can reset
        // minDistance after shrinking it. base.Start keeps the ScrollRect's own start-up.
        initialMinDistance = minDistance;
        base.Start();

    }

    /// <summary>
    /// Runs on press, before any drag is confirmed, so the pressed cat is lifted out of its slot
    /// straight away.
    /// </summary>
    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // Clearing the copy and the index first means a press on empty space leaves nothing for
        // OnDrag or OnEndDrag to act on.
        itemPressedCopy = null;
        locationIndex = -1;
        // Negative ids are mouse buttons and 0 is the first touch, so extra fingers are ignored.
        // Presses are also ignored while tutorialPhase.content is 9.
        if (eventData.pointerId < 1 && (GeneralStats.tutorialPhase.content != 9))
        {

            // Returns -1 unless the renderer of a non-NPC slot lies within minDistanceToSelectCat
            // (10.05 world units) of the press.
            locationIndex = CalculateNearestBoatSlot(eventData.position);

            // A slot with no cat is treated the same as no slot at all.
            if (locationIndex != -1 && GameControl.instance.boat.slots[locationIndex].cat != null)
            {
                // The editor is hidden, the back action is blocked and the trash's MoveOutUI is
                // called for the length of the drag. OnEndDrag and OnPointerUp undo all three.
                EditorController.instance.hide = true;
                BackStackAndroid.Instance.shouldGoBack = false;
                trash.MoveOutUI();
                catPressed = GameControl.instance.boat.slots[locationIndex].cat.gameObject;
                Cat catPressedCat = GameControl.instance.boat.slots[locationIndex].cat;
                // Sorting order 500 for the real cat and 600 for the copy below, so the dragged
                // copy draws above it.
                catPressedCat.SetupOrder(500);
                // Depth 10 gives ScreenToWorldPoint a point in front of the camera.
                // MovePressedItem uses the same depth, so the copy stays at one depth while it
                // moves.
                Vector3 screenPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);
                Vector3 touchPos = Camera.main.ScreenToWorldPoint(screenPosition);
                // This conversion uses the event position with z 0. Its result becomes
                // itemPressedInitialPosition, which SetItemAtSlot restores when the drop does not
                // move the cat.
                Vector3 touchPos2 = Camera.main.ScreenToWorldPoint(eventData.position);

                // The copy is a separate pooled cat built from the same meta, with a matching
                // pooled skin when the original wears one. This lets the real cat stay hidden
                // while the copy moves.
                itemPressedCopy = SailorPool.GetCat(GameControl.instance.boat.slots[locationIndex].cat.meta);
                if (GameControl.instance.boat.slots[locationIndex].cat.skin != null)
                {
                    itemPressedCopy.SetupSkin(SailorPool.GetSkin(GameControl.instance.boat.slots[locationIndex].cat.skin.meta));
                }

                itemPressedCopy.transform.position = touchPos;
                // Hides the real cat by moving it to local position (22, -66). SetItemAtSlot and
                // RestoreCat bring it back.
                if (catPressed != null) { MoveGameObjectOutOfSight(catPressed); }
                itemPressedCopy.SetupOrder(600);
                // A negative x scale on the slot means it faces the other way, so the copy is
                // mirrored the same way at 0.6 size.
                if (GameControl.instance.boat.slots[locationIndex].transform.localScale.x < 0)
                {
                    itemPressedCopy.transform.localScale = new Vector3(-0.6f, 0.6f, 0.6f);
                }
                else
                {
                    itemPressedCopy.transform.localScale = Vector3.one * 0.6f;
                }
                itemPressedInitialPosition = touchPos2;
                catPressedInitialLocation = locationIndex;
                // Turns off the copy's Cat component, leaving only its visuals to follow the
                // pointer.
                itemPressedCopy.enabled = false;

            }
            else
            {
                // With no cat pressed, catPressedInitialLocation stays -1, so SetItemAtSlot skips
                // RestoreCat.
                catPressed = null;
                catPressedInitialLocation = -1;
            }

        }

    }
    /// <summary>
    /// Applies the copy's mirrored or plain 0.6 scale again once the drag is confirmed.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            // A locationIndex above -1 keeps the slots lookup in range and means a copy was made
            // on press.
            if ((locationIndex > -1) && GameControl.instance.boat.slots[locationIndex].cat != null)
            {
                if (GameControl.instance.boat.slots[locationIndex].transform.localScale.x < 0)
                {
                    itemPressedCopy.transform.localScale = new Vector3(-0.6f, 0.6f, 0.6f);
                }
                else
                {
                    itemPressedCopy.transform.localScale = Vector3.one * 0.6f;
                }
            }
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            if ((locationIndex > -1) && GameControl.instance.boat.slots[locationIndex].cat != null)
            {
                // Only a press that began on an occupied slot moves anything.
                MovePressedItem(eventData);
            }
        }
    }

    /// <summary>
    /// Restores the UI changed on press, commits the drop and returns the copy to the pool.
    /// Resetting the flag lets the next drag start with its original slot counted as not yet left.
    /// </summary>
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            EditorController.instance.hide = false;
            BackStackAndroid.Instance.shouldGoBack = true;
            trash.MoveInUI();
            if (itemPressedCopy != null)
            {
                SetItemAtSlot(eventData);
                SailorPool.ReturnCat(itemPressedCopy);
            }
            wentOutOfPreviewAtLeastOnce = false;
        }
    }

    /// <summary>
    /// Handles release even when there was no drag. The UI is restored, and if the pointer never
    /// left the original slot's area, every occupied slot settles its cat, which puts the hidden
    /// cat back in place.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            BackStackAndroid.Instance.shouldGoBack = true;
            EditorController.instance.hide = false;
            trash.MoveInUI();
            if (itemPressedCopy != null) { SailorPool.ReturnCat(itemPressedCopy); }
            // Once the pointer has left, settling is left to the SetItemAtSlot path instead.
            if (!wentOutOfPreviewAtLeastOnce)
            {
                for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
                {
                    if (GameControl.instance.boat.slots[i].cat != null)
                    {
                        GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                    }
                }
            }
        }
    }

    void MoveGameObjectOutOfSight(GameObject gameObject)
    {
        // Local (22, -66) keeps the object in its parent but out of the slot's place.
        gameObject.transform.localPosition = new Vector2(22, -66);
    }

    void MovePressedItem(PointerEventData aEventData)
    {
        if (itemPressedCopy != null)
        {
            Vector3 screenPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);
            Vector3 touchPos = Camera.main.ScreenToWorldPoint(screenPosition);
            itemPressedCopy.transform.position = touchPos;
            // Within 9.0225 world units of the trash, the trash grows to 1.4 and turns fully
            // opaque. Outside that range it goes back to scale 1 and alpha 0.7.
            float trashDistance = Vector3.Distance(touchPos, trash.gameObject.transform.position);
            // Running tweens are killed first so a new tween does not fight an unfinished one.
            trash.gameObject.transform.DOKill();
            trash.gameObject.GetComponent<Image>().DOKill();
            if (trashDistance < 9.0225f)
            {
                trash.gameObject.transform.DOScale(1.4f, 0.4f);
                trash.gameObject.GetComponent<Image>().DOColor(Color.white, 0.4f);
            }
            else if (trash.gameObject.transform.localScale.x != 1)
            {
                trash.gameObject.transform.DOScale(1f, 0.4f);
                trash.gameObject.GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.7f), 0.4f);
            }
            // Runs every drag frame, so swap previews follow the pointer from slot to slot.
            CheckIfMustShowPreviewOnSlot(aEventData);
        }
    }

    /**
    *<summary>   
    *Check if the item being dragged will be snappped on a slot
    *</summary>   
    *<param name="aEventData">The event data</param>   
    */
    void CheckIfMustShowPreviewOnSlot(PointerEventData aEventData)
    {

        // Uses the same 10.05 radius as minDistanceToSelectCat, but measures to the slot transform
        // instead of its renderer. A slot can therefore pass CalculateNearestBoatSlot and still
        // fail this test.
        float minDistanceToShowPreviewOnSlot = 10.05f;
        int indexSlotShowingPreview = CalculateNearestBoatSlot(aEventData.position);
        if (indexSlotShowingPreview != -1)
        {
            Vector3 currentPos = Camera.main.ScreenToWorldPoint(aEventData.position);
            float distance = Vector3.Distance(currentPos, GameControl.instance.boat.slots[indexSlotShowingPreview].transform.position);
            if (distance < minDistanceToShowPreviewOnSlot)
            {
                // There are three cases over a slot. Back on the original slot without having left
                // it keeps the real cat hidden and settles the others. Back on it after leaving
                // settles every slot, the original included. Over another slot shows a swap
                // preview.
                if (indexSlotShowingPreview == catPressedInitialLocation && !wentOutOfPreviewAtLeastOnce)
                {
                    if (catPressed != null) { MoveGameObjectOutOfSight(catPressed); }
                    for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
                    {
                        if (i != catPressedInitialLocation && GameControl.instance.boat.slots[i].cat != null)
                        {
                            GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                        }
                    }

                }
                else if (indexSlotShowingPreview == catPressedInitialLocation && wentOutOfPreviewAtLeastOnce)
                {
                    for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
                    {
                        if (GameControl.instance.boat.slots[i].cat != null)
                        {
                            GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                        }
                    }
                }
                else if (indexSlotShowingPreview != catPressedInitialLocation)
                {
                    // Previews the target slot's cat and the dragged one exchanged. The copy's
                    // skin is then fetched again from the pool.
                    GameControl.instance.SwapCatsPreview(indexSlotShowingPreview, catPressedInitialLocation);
                    if (itemPressedCopy.skin != null) { itemPressedCopy.SetupSkin(SailorPool.GetSkin(itemPressedCopy.skin.meta)); }
                }
            }
            else
            {
                // Any frame away from the nearest slot sets wentOutOfPreviewAtLeastOnce, hides the
                // real cat and settles the other slots, which undoes an earlier swap preview.
                wentOutOfPreviewAtLeastOnce = true;
                if (catPressed != null) { MoveGameObjectOutOfSight(catPressed); }
                for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
                {
                    if (i != catPressedInitialLocation && GameControl.instance.boat.slots[i].cat != null)
                    {
                        GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                    }
                }
            }
        }
        else
        {
            // No slot in range at all is handled like being too far from the nearest slot.
            wentOutOfPreviewAtLeastOnce = true;
            if (catPressed != null) { MoveGameObjectOutOfSight(catPressed); }
            for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
            {
                if (i != catPressedInitialLocation && GameControl.instance.boat.slots[i].cat != null)
                {
                    GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                }
            }
        }
    }

    /// <summary>
    /// Commits the drop. On a different slot, the two cats are swapped if the original slot still
    /// holds one, since a drop on the trash may have emptied it. On the same slot, or on no slot,
    /// the real cat goes back to itemPressedInitialPosition. In every case the original slot is
    /// restored, minDistance is reset and all preview flags are cleared.
    /// </summary>
    void SetItemAtSlot(PointerEventData aEventData)
    {
        int newIndex = CalculateNearestLocationIndex(aEventData.position);
        if (newIndex != -1 && catPressed != null && catPressed.gameObject != null)
        {

            if (newIndex != catPressedInitialLocation)
            {

                if (GameControl.instance.boat.slots[catPressedInitialLocation].cat != null)
                {
                    GameControl.instance.SwapCats(newIndex, catPressedInitialLocation);
                }
                GameControl.instance.boat.slots[newIndex].isShowingCatPreview = false;

            }
            else
            {
                catPressed.transform.localPosition = itemPressedInitialPosition;
                itemPressedInitialPosition = new Vector3(0, 0, 0);
            }
        }
        else
        {
            if (catPressed != null)
            {
                catPressed.transform.localPosition = itemPressedInitialPosition;
            }
            itemPressedInitialPosition = new Vector3(0, 0, 0);
        }
        // -1 means the press did not start on a cat, so there is no slot to restore.
        if (catPressedInitialLocation > -1)
        {
            GameControl.instance.boat.slots[catPressedInitialLocation].RestoreCat();
        }
        minDistance = initialMinDistance;
        ResetSlotsCatPreviewsIndicators();
        insidePreview = false;
        // Notifications are refreshed only once Director is initialized.
        if (Director.initialized) { GameControl.instance.DoNotifications(); }
    }

    void ResetSlotsCatPreviewsIndicators()
    {
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            GameControl.instance.boat.slots[i].isShowingCatPreview = false;
        }
    }

    /// <summary>
    /// Returns true when any non-NPC slot has isShowingCatPreview set. Once true, it stays true for
    /// the rest of the loop.
    /// </summary>
    bool CheckIfShowingPreview()
    {
        bool result = false;
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            if (!GameControl.instance.boat.slots[i].scenarioNPC)
            {
                if (!result) { result = GameControl.instance.boat.slots[i].isShowingCatPreview; }
            }
        }
        return result;
    }

    /**
    *<summary>   
    *Check the closest usable location of all to the pointer position
    *</summary>   
    *<param name="aEventDataPosition">The mouse position or first finger finger touch</param>   
    *<returns>The index of the location or -1 if there was none closer the the minDistance variable (passed in)</returns>
    */
    int CalculateNearestLocationIndex(Vector2 aEventDataPosition)
    {
        // Works like CalculateNearestBoatSlot, but a release within minDistanceToDeleteCat (1.4)
        // of the trash deletes the cat of the original slot. In that branch the -1 cutoff is
        // skipped, so the loop's index is returned.
        float distanceToTrash = Vector3.Distance(Camera.main.ScreenToWorldPoint(aEventDataPosition), trash.gameObject.transform.position);
        // Starts at 0. If no slot is closer than 50, minDistance stays at 50, which exceeds 10.05
        // and turns the result into -1 unless the trash branch ran.
        int indexToReturn = 0;

        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            if (!GameControl.instance.boat.slots[i].scenarioNPC)
            {

                float distance = Vector3.Distance(Camera.main.ScreenToWorldPoint(aEventDataPosition),
                GameControl.instance.boat.slots[i].rend.transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    indexToReturn = i;
                }
            }
        }
        if (distanceToTrash < minDistanceToDeleteCat)
        {
            trash.DeleteCatFromSlot(catPressedInitialLocation);
        }
        else if (minDistance > minDistanceToSelectCat)
        {
            indexToReturn = -1;
        }
        minDistance = initialMinDistance;
        return indexToReturn;
    }

    /// <summary>
    /// Finds the non-NPC slot renderer nearest the screen point, with the minDistance field as the
    /// running minimum. For example, renderers at 12 and 8 units give the 8-unit slot. At 12 and
    /// 11, the minimum of 11 exceeds 10.05, so -1 is returned.
    /// </summary>
    int CalculateNearestBoatSlot(Vector2 aEventDataPosition)
    {
        float distanceToTrash = Vector3.Distance(Camera.main.ScreenToWorldPoint(aEventDataPosition), trash.gameObject.transform.position);
        int indexToReturn = 0;

        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            if (!GameControl.instance.boat.slots[i].scenarioNPC)
            {

                float distance = Vector3.Distance(Camera.main.ScreenToWorldPoint(aEventDataPosition),
                GameControl.instance.boat.slots[i].rend.transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    indexToReturn = i;
                }
            }
        }

        if (minDistance > minDistanceToSelectCat)
        {
            indexToReturn = -1;
        }
        // This reset is needed. Otherwise the next search would start from the last minimum and
        // miss slots that are farther away.
        minDistance = initialMinDistance;
        return indexToReturn;
    }


}
