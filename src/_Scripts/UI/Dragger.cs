/*
 * Scroll handler that prints a debug message when vertical scroll delta exceeds 0.5.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Dragger : MonoBehaviour, IScrollHandler
{
    public void OnScroll(PointerEventData eventData)
    {
        if (eventData.scrollDelta.y > 0.5)
        {
            print("#### PARRIBA");
        }
    }
}
