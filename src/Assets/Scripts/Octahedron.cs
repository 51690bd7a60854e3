using System;
using System.Collections.Generic;
using Firebase.Database;
using UnityEngine;

// The cloud copy of the player's progress: this device's changes go up, the cloud's merge in by each pref's MergeType.
// The copy keeps its "id"; a device with another id joins it (the cloud's values win) and takes its id.
public static class Octahedron
{
	public static PrefString id;
	public static PrefString gc_id;

	public static bool allowed;
	public static event Action<bool> actionEnd;

	const float checkInterval = 60f;
	static float nextCheck;

	public static void Initialize()
	{
		// Only gc_id is registered with SaveCentral. The id is changed only through Sync.
		id = new PrefString("octahedron_id", Pref.MergeType.Local, "", true);
		gc_id = new PrefString("gc_id", Pref.MergeType.PriorityServer, "", true);
		SaveCentral.AddPref(gc_id);
	}

	// Periodic sync, while allowed.
	public static void Check()
	{
		if (allowed && id != null && Time.time >= nextCheck)
		{
			Sync();
		}
	}

	// At the start and on return: links the signed-in game center id, syncs, then the unlocks.
	public static void CheckUnlocks(Action _onDone)
	{
		if (GCenter.logged && !string.IsNullOrEmpty(GCenter.id))
		{
			gc_id.SetValue(GCenter.id);
		}

		bool success = Sync();

		// Runs even when Sync failed; actionEnd gets the result.
		_onDone();

		if (actionEnd != null)
		{
			actionEnd(success);
		}
	}

	static bool Sync()
	{
		// Set before the read, so a failing cloud is retried every 60 s, not every frame.
		nextCheck = Time.time + checkInterval;

		var root = FirebaseDatabase.DefaultInstance.RootReference;
		var read = root.GetValueAsync();
		if (read.IsFaulted)
		{
			return false;
		}
		// A missing root counts as an empty cloud with no id.
		var cloud = (Dictionary<string, object>)read.Result.Value ?? new Dictionary<string, object>();
		string cloudId = cloud.ContainsKey("id") ? (string)cloud["id"] : null;
		bool join = cloudId != null && cloudId != id.content;

		// Merges before the id changes; join makes the cloud's values win.
		SaveCentral.Merge(cloud, SaveCentral.SyncState.Cloud, join);

		var updater = new Dictionary<string, object>();
		// First upload: this device's id, made once as 32 hex digits, becomes the copy's id.
		if (cloudId == null)
		{
			if (id.content == "")
			{
				id.SetValue(Guid.NewGuid().ToString("N"));
			}
			updater["id"] = id.content;
		}
		else if (join)
		{
			id.SetValue(cloudId);
		}
		SaveCentral.UploadReq(updater, false);
		return Upload(root, updater);
	}

	static bool Upload(DatabaseReference _root, Dictionary<string, object> _updater)
	{
		// An empty update writes nothing but still clears the dirty mark.
		if (_updater.Count > 0 && _root.UpdateChildrenAsync(_updater).IsFaulted)
		{
			return false;
		}
		SaveCentral.SetDirty(false);
		return true;
	}
}
