/*
 * Represents one crew slot: saved cat and skin ids plus the CatMeta and SkinMeta that Refresh
 * resolves from them.
 */
using UnityEngine;

public class SlotMeta
{
	public PrefParent slotPref;
	public PrefInt catIdPref;
	public PrefInt skinIdPref;
	public CatMeta cat;
	public SkinMeta skin;
	public PrefLong timerStartPref;
	public PrefLong timerLeftPref;
	public bool npcSlot;

	public void SetSailor(Cat _cat)
	{
		// -1 marks an empty slot, and Refresh then sets the cached references to null.
		catIdPref.SetValue(_cat != null ? _cat.meta.id : -1);
		skinIdPref.SetValue(_cat != null && _cat.skin != null ? _cat.skin.meta.id : -1);
		Refresh();
	}

	public void Refresh()
	{
		// Ids that are negative or missing from the lookup leave the cache null instead of
		// throwing.
		if(catIdPref.content >= 0 && GeneralStats.idCats.ContainsKey(catIdPref.content))
		{
			cat = GeneralStats.idCats[catIdPref.content];
		}
		else
		{
			cat = null;
		}
		if(skinIdPref.content >= 0 && GeneralStats.idSkins.ContainsKey(skinIdPref.content))
		{
			skin = GeneralStats.idSkins[skinIdPref.content];
		}
		else
		{
			skin = null;
		}
	}
}
