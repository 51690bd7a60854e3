using UnityEngine;

public class SkinPopup : Popup
{
    public static SkinPopup instance = null;

    void Awake()
    {
        instance = this;
    }
    public void ForceSortingOrder(int order)
    {
    }
    public void PrepareFor(SkinMeta _meta, bool _newSkin, bool _closetButtonActive = false, bool _openingGachas = false, bool _hideCoins = false, bool avoidSfx = false, bool _forceConfetti = false)
    {
    }
}
