using UnityEngine;

// Filler of an upgrade page (UpgradePager.upgradePanelFiller, ScrollerLector.upgradePanelFiller).
public class UpgradePanelFiller : MonoBehaviour
{
}
