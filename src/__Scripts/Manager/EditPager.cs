using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EditPager : MonoBehaviour
{
    public PageFillerEdit usedPageFillerEdit;
    public PageFillerEdit unusedPageFillerEdit;
    public Button closeButton;
    [HideInInspector]
    public bool shouldLerp;
    public void OnBeginDrag(PointerEventData eventData) { }
    public void OnDrag(PointerEventData eventData) { }
    public void OnEndDrag(PointerEventData eventData) { }
    public void OnCancelDrag() { }
    public void CleanDirtyMeta() { }
}
