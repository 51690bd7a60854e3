using UnityEngine;

public class BubblePool : MonoBehaviour
{
    public static BubblePool instance;
    public static bool hideAll;
    public static bool hideBubbles;

    void Awake()
    {
        instance = this;
    }
    public Bubble GetBubble()
    {
        return null;
    }
    public void ResetPool()
    {
    }
    public void Show(bool _timers = true)
    {
    }
    public void Hide()
    {
    }
    public void HideTimeBubble()
    {
    }
}
