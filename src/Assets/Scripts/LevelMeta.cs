/*
 * Holds per-level data. Initialize stores the index and builds a ServerInt from the key levelXP_
 * plus that index and xpBase.
 */
using UnityEngine;

public class LevelMeta : Meta
{
	public int xpBase;
	[System.NonSerialized]public ServerInt r_xpBase;

	public enum RewardType {None, Coins, Hard, Wood, Zone, Cat, Skin, Relic};
	public RewardType reward;
	public int rewardQty;
	
	public string levelTitle = "Grumetillo";

	public void Initialize(int _index)
	{
		index = _index;
		r_xpBase = new ServerInt("levelXP_" + index, xpBase);
	}
}
