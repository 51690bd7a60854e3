/*
 * An int pref stored with PlayerPrefs.GetInt/SetInt. GetDirtyLight returns the same flag that the
 * base GetDirty reads.
 */
using UnityEngine;

public class PrefInt : PrefValue<int>
{
	public PrefInt(string _key, Pref.MergeType _merge, int _default, bool _preload = false, string _prefix = "") : base(_key, _merge, _default, _preload, _prefix)
	{
	}

	protected override int Read(int _default) { return PlayerPrefs.GetInt(saveKey, _default); }
	public override void Save() { PlayerPrefs.SetInt(saveKey, content); }

	public bool GetDirtyLight()
	{
		return dirty;
	}
}
