using UnityEngine;

//Block with data about a cat skin. This contains the skin metadata, along with the skin position offset.
//It also contains a part of pref logic, for displaying the new notif that appears at locker for new skins. See "CleanNew" for more details on it.
public class SkinMeta : Meta
{
    public MetaCategory.Collection collection;
    public SkinRarity rarity;
    public Vector3 skinOffset;
    public bool special;
    public int unlockTextId;
    public Achievement achievementType;

    [System.NonSerialized]
    public bool isDirty;
    [System.NonSerialized]
    public bool isHidden;
    public int month;
    [System.NonSerialized]
    public int used;

    private const int maxQty = 4;

    public enum SkinRarity
    {
        Common,
        Rare,
        Epic,
        Legendary
    }

    public string GetName()
    {
        return Localization.GetText("skinnames", index, false);
    }

    public int left
    {
        get
        {
            // Stored quantity is negative while the skin is unseen at the locker, so the absolute
            // value is the owned count. Subtracting equipped copies gives what is still free.
            return Mathf.Abs(state.content) - used;
        }
    }

    public void Removed()
    {
        // used stays within 0..maxQty, so an extra Removed at zero is ignored.
        used = Mathf.Clamp(used - 1, 0, maxQty);
    }
    public void Equipped()
    {
        used = Mathf.Clamp(used + 1, 0, maxQty);
    }

    public void AddOne()
    {
        int actual_qty = state.content;
        // Analytics fire only on the very first copy, before the sign is applied.
        if (actual_qty == 0)
        {
            StaticAnalytics.GetNewSkin(id);
        }
        // The sign is kept when adding: unseen stays negative and seen stays positive, both capped
        // at maxQty. For example -2 becomes -3, and 4 stays 4.
        if (actual_qty <= 0)
        {
            actual_qty = Mathf.Clamp(actual_qty - 1, -maxQty, 0);
        }
        else
        {
            actual_qty = Mathf.Clamp(actual_qty + 1, 0, maxQty);
        }
        state.SetValue(actual_qty);
        GeneralStats.lastSkinId.SetValue(index);
        UIController.checkCatNotif = true;
    }

    public void AddUnique()
    {
        if (state.content == 0)
        {
            StaticAnalytics.GetNewSkin(id);
        }
        // lastSkinId is set unless exactly one copy is already owned, seen or unseen.
        if (Mathf.Abs(state.content) != 1)
        {
            GeneralStats.lastSkinId.SetValue(index);
        }
        int actual_qty = state.content;
        // A unique skin ends at -1 if still unseen or 1 if seen, never beyond.
        if (actual_qty <= 0)
        {
            actual_qty = Mathf.Clamp(actual_qty - 1, -1, 0);
        }
        else
        {
            actual_qty = 1;
        }
        state.SetValue(actual_qty);
        UIController.checkCatNotif = true;
    }

    //Negative quantities mark skins not yet seen at locker; this turns them into seen ones.
    public void CleanNew()
    {
        if (state.content < 0)
        {
            state.SetValue(Mathf.Abs(state.content));
        }
    }

    public enum Achievement
    {
        None,
        Other,
        FindRelics,
        UpgradeBoat,
        InstallHappyHop,
        Seasonal,
        VisitRRSS,
        Cloud,
        Rate
    }
}
