using System;
using System.Collections.Generic;
using UnityEngine;

// The player's save: the prefs synced with the cloud copy (AddPref), loaded at the start.
public static class SaveCentral
{
	public enum SyncState
	{
		Cloud
	}

	public static event Action<SyncState> onMerge;

	public static List<Pref> prefs = new List<Pref>();

	public static void Initialize()
	{
		GeneralStats.LoadPrefs();
	}

	public static void AddPref(Pref _pref)
	{
		prefs.Add(_pref);
	}

	// Adds the dirty values (all with _force) to a cloud update batch, "path/key" -> value.
	public static void UploadReq(Dictionary<string,object> _updater, bool _force)
	{
		foreach (var p in prefs)
			p.UploadReq(_updater, "", _force);
	}

	public static void SetDirty(bool _value)
	{
		foreach (var p in prefs)
			p.SetDirty(_value);
	}

	// The cloud copy into the device, each value by its MergeType (_override: the cloud's wins, as on a device joining it);
	// values the cloud lacks go up. Runs onMerge when the device's values changed.
	public static void Merge(Dictionary<string,object> _cloud, SyncState _syncState, bool _override)
	{
		var before = new Dictionary<string,object>();
		UploadReq(before, true);

		foreach (var p in prefs)
		{
			if (_cloud.ContainsKey(p.key))
				p.Merge(_cloud[p.key], _syncState, _override);
			else
				p.SetDirty(true);
		}

		var after = new Dictionary<string,object>();
		UploadReq(after, true);
		foreach (var item in after)
		{
			if (!before.ContainsKey(item.Key) || !before[item.Key].Equals(item.Value))
			{
				if (onMerge != null)
					onMerge(_syncState);
				return;
			}
		}
	}
}
