using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//Pages sideways between the two pages of the crew editor (cats and skins). NestedScroller hands it the sideways drags.
public class EditPager : MonoBehaviour
{
    public PageFillerEdit usedPageFillerEdit;
    public PageFillerEdit unusedPageFillerEdit;
    public Button closeButton;
    public float pageDistance = 7.5f;
    [HideInInspector]
    public bool shouldLerp;

    float delta;
    float deltaDrag;
    int currentPage = 0;

    void Start()
    {
        //Skin step of the tutorial: the editor closes only once a skin is on (NestedScroller shows the button again).
        if (GeneralStats.tutorialPhase.content == 9)
        {
            closeButton.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (shouldLerp) delta = Mathf.Lerp(delta, 0f, Time.deltaTime * 10f);
        SetPageX(usedPageFillerEdit, delta);
        bool otherPageThatWay = (currentPage == 0) == (delta < 0f);
        SetPageX(unusedPageFillerEdit, otherPageThatWay ? (delta < 0f ? delta + pageDistance : delta - pageDistance) : delta + 30f);
    }

    void SetPageX(PageFillerEdit page, float x)
    {
        Transform p = page.transform.parent;
        p.localPosition = new Vector3(x, p.localPosition.y, p.localPosition.z);
    }

    void LerpToPage(int pageIndex, bool right)
    {
        MelvovexAudio.WEvent("swipe", 0f, 1f, 1f);
        currentPage = pageIndex;
        PageFillerEdit temp = unusedPageFillerEdit;
        unusedPageFillerEdit = usedPageFillerEdit;
        usedPageFillerEdit = temp;
        delta += right ? pageDistance : -pageDistance;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        shouldLerp = false;
        deltaDrag = 0f;
    }

    public void OnDrag(PointerEventData eventData)
    {
        float x = Camera.main.ScreenToWorldPoint(eventData.position).x - Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta).x;
        delta += x;
        deltaDrag += x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (deltaDrag < 0f && currentPage == 0)
        {
            LerpToPage(1, true);
        }
        else if (deltaDrag > 0f && currentPage == 1)
        {
            LerpToPage(0, false);
        }
        OnCancelDrag();
    }

    //The drag went to an item (or ended): the pages slide back into place.
    public void OnCancelDrag()
    {
        deltaDrag = 0f;
        shouldLerp = true;
    }

    //The cats and skins shown as new in the editor are seen now.
    public void CleanDirtyMeta()
    {
        foreach (CatMeta m in GeneralStats.idCats.Values)
        {
            if (m.isDirty)
            {
                m.isDirty = false;
                m.CleanNew();
            }
        }
        foreach (SkinMeta m in GeneralStats.idSkins.Values)
        {
            if (m.isDirty)
            {
                m.isDirty = false;
                m.CleanNew();
            }
        }
    }
}
