using UnityEngine;
using System.Collections.Generic;

// The speech bubbles over the crew slots (timer and "ready" notification), lent to BoatSlot and taken back.
// hideAll hides every bubble (fishing, menus, animations); hideBubbles hides only the timers, until the next Show.
public class BubblePool : MonoBehaviour
{
    public static BubblePool instance;
    public static bool hideAll;
    public static bool hideBubbles;

    public Bubble bubblePrefab;
    List<Bubble> bubbles = new List<Bubble>();

    void Awake()
    {
        instance = this;
    }
    public Bubble GetBubble()
    {
        Bubble bubble = null;
        foreach(Bubble b in bubbles)
        {
            if(!b.active)
            {
                bubble = b;
                break;
            }
        }
        if(bubble == null)
        {
            bubble = Instantiate(bubblePrefab, transform);
            bubble.pool = gameObject;
            bubbles.Add(bubble);
        }
        bubble.active = true;
        bubble.currentText = -1;
        return bubble;
    }
    public void ResetPool()
    {
        foreach(Bubble b in bubbles)
        {
            b.active = false;
            b.transform.SetParent(transform);
            b.transform.position = new Vector3(-30, -30, 0);
        }
    }
    // Back on the main screen (false) or the player turned the timers on (true): either way the timers
    // follow the player's preference again, or a forced showing after a reward.
    public void Show(bool _timeBubbles = true)
    {
        hideAll = false;
        hideBubbles = false;
    }
    public void Hide()
    {
        hideAll = true;
    }
    public void HideTimeBubble()
    {
        hideBubbles = true;
    }
}
