using UnityEngine;

//This is a "node" in the navigation logic for overflowing scrollers. Every node links to the previous and next ones, and has an ID.
[RequireComponent(typeof(PageFiller))]
public class ScrollerLector : ScriptableObject
{
    public int ID;
    public bool isBlocked;
    public int index;
    /// <summary>
    /// These links chain the nodes for stepping backwards and forwards.
    /// </summary>
    public ScrollerLector previusLector;
    public ScrollerLector nextLector;

    public PageFiller pageFiller;
    public UpgradePanelFiller upgradePanelFiller;

    public void UpdateContent()
    {
        // pageFiller must be assigned; there is no null check.
        pageFiller.UpdatePage();
    }
}
