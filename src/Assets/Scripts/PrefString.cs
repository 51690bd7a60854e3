/*
 * A string pref stored as-is. Its merge compares texts with the last synced cloud copy instead of
 * using the numeric Merged rules.
 */
using UnityEngine;

public class PrefString : PrefValue<string>
{
	public PrefString(string _key, Pref.MergeType _merge, string _default, bool _preload = false, string _prefix = "") : base(_key, _merge, _default, _preload, _prefix)
	{
	}

	protected override string Read(string _default) { return PlayerPrefs.GetString(saveKey, _default); }
	public override void Save() { PlayerPrefs.SetString(saveKey, content); }
	protected override string Text(string _value) { return _value; }

	// Text has no order: changed on both sides, the cloud's on PriorityServer, this device's otherwise.
	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _override = false)
	{
		string cloud = (string)_value;
		string s = synced;
		if (merge != MergeType.Local)
		{
			// Override takes the cloud's text. Otherwise a changed cloud text wins when the local
			// text still equals the last synced copy, or when the merge type is PriorityServer.
			if (_override || cloud != s && (content == s || merge == MergeType.PriorityServer))
				value = cloud;
			synced = cloud;
		}
		Save();
		dirty = content != cloud && merge != MergeType.Local;
		return 1;
	}
}
