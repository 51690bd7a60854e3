/*
 * Holds boat data belonging to a zone. Initialize links the zone and wraps each per-level wood,
 * coin and hard-coin cost in a ServerInt keyed by zone index, level and currency. Crew slots are
 * assigned through SetSlotCat and SetSlotSkin, and state indexes the upgrade time table.
 */
using UnityEngine;

public class BoatMeta : Meta
{
	[System.NonSerialized]public SlotMeta[] slots;
	[System.NonSerialized]public PrefParent boatPref;
	[System.NonSerialized]public PrefLong upgradeStart;
	[System.NonSerialized]public PrefInt equipedState;

	[System.NonSerialized]public ZoneMeta zone;
	public bool special;
	public int[] woodCosts;
	public int[] coinCosts;
	public int[] hardCoinCosts;
	[System.NonSerialized]public ServerInt[] r_woodCosts;
	[System.NonSerialized]public ServerInt[] r_coinCosts;
	[System.NonSerialized]public ServerInt[] r_hardCoinCosts;
	public Sprite[] icons;
	public long[] upgradeTimes;
	public int npcSlot = -1;
	public int nameLocalizationId;
	public SkinMeta finalSkin;

	public void Initialize(ZoneMeta _zone)
	{
		this.zone = _zone;
		r_woodCosts = new ServerInt[woodCosts.Length];
		r_coinCosts = new ServerInt[coinCosts.Length];
		r_hardCoinCosts = new ServerInt[hardCoinCosts.Length];
		// The loop runs over the length of woodCosts, so coinCosts and hardCoinCosts need at least
		// as many entries.
		for(int i = 0; i < woodCosts.Length; i++)
		{
			r_woodCosts[i] = new ServerInt("boatCost_" + zone.index + "_" + i + "_wood", woodCosts[i]);
			r_coinCosts[i] = new ServerInt("boatCost_" + zone.index + "_" + i + "_coin", coinCosts[i]);
			r_hardCoinCosts[i] = new ServerInt("boatCost_" + zone.index + "_" + i + "_hard", hardCoinCosts[i]);
		}	
	}
	
	public string BoatFileName(int _state)
	{
		// The state is clamped to 0..3, so state 5 gives the name followed by _3.
		return name + "_" + Mathf.Clamp(_state, 0, 3);
	}
	
	public void SetSlotCat(int _catId, int _slotIndex)
	{
		slots[_slotIndex].catIdPref.SetValue(_catId);	
		// The stored id is looked up in idCats to raise that cat's used count, so the id must
		// exist there.
		GeneralStats.idCats[slots[_slotIndex].catIdPref.content].Equipped();
		slots[_slotIndex].Refresh();						
	}
	
	public void SetSlotSkin(int _skinId, int _slotIndex)
	{
		slots[_slotIndex].skinIdPref.SetValue(_skinId);
		GeneralStats.idSkins[slots[_slotIndex].skinIdPref.content].Equipped();
		slots[_slotIndex].Refresh();				
	}
	
	public long UpgradeTime()
	{
		// state.content must be a valid index into upgradeTimes.
		return upgradeTimes[state.content];
	}
}
