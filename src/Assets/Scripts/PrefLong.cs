/*
 * A long pref stored as decimal text, because PlayerPrefs holds no 64-bit int. Read throws if the
 * stored text is not a number.
 */
using UnityEngine;

public class PrefLong : PrefValue<long>
{
	public PrefLong(string _key, Pref.MergeType _merge, long _default, bool _preload = false, string _prefix = "") : base(_key, _merge, _default, _preload, _prefix)
	{
	}

	protected override long Read(long _default) { return long.Parse(PlayerPrefs.GetString(saveKey, _default.ToString())); }
	public override void Save() { PlayerPrefs.SetString(saveKey, content.ToString()); }
}
