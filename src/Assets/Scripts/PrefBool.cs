/*
 * A bool pref stored on the device as an int: 1 for true, 0 for false. That is the same 0/1 the
 * merge rules use.
 */
using UnityEngine;

public class PrefBool : PrefValue<bool>
{
	public PrefBool(string _key, Pref.MergeType _merge, bool _default, bool _preload = false, string _prefix = "") : base(_key, _merge, _default, _preload, _prefix)
	{
	}

	protected override bool Read(bool _default) { return PlayerPrefs.GetInt(saveKey, _default ? 1 : 0) != 0; }
	public override void Save() { PlayerPrefs.SetInt(saveKey, content ? 1 : 0); }
}
