using System;
using System.Collections.Generic;
using UnityEngine;

// A value of the player's save: kept on the device (PlayerPrefs under saveKey) and synced with the cloud copy
// (dirty values go up through UploadReq; the cloud's come down through Merge, by MergeType).
public class Pref
{
	public enum MergeType
	{
		Greater,			// the greater value
		Lower,				// the lower value
		Local,				// this device's only: never uploaded
		Incremental,		// counters: the increments made on each device add up
		IncrementalBoth,	// counts whose sign marks them new (cats, skins): increments add up, the sign follows the side that changed
		BoatLower,			// times (-1 none): the earliest set one
		PriorityServer,		// the cloud's value (this device's changes reach the cloud first)
		Tutorial,			// the further phase; a finished tutorial (negative) stays finished
		UploadChanges		// this device's value, uploaded; the cloud's only when restoring a device
	}

	public string key;
	public string prefix = "";
	public MergeType merge;
	protected bool dirty;

	public string saveKey { get { return prefix == "" ? key : prefix + "/" + key; } }

	public virtual void Save()
	{
	}

	public virtual void UploadReq(Dictionary<string,object> _updater, string _path, bool _force = false)
	{
	}

	public virtual string ToSaveString()
	{
		return key;
	}

	public virtual bool GetDirty()
	{
		return dirty;
	}

	public virtual void SetDirty(bool _value, bool _deferred = false)
	{
		dirty = _value;
	}

	public virtual int Merge(object _value, SaveCentral.SyncState _syncState, bool _override = false)
	{
		return 0;
	}

	public virtual void Erase()
	{
	}

	protected bool incremental { get { return merge == MergeType.Incremental || merge == MergeType.IncrementalBoth; } }

	// A change made here: it goes up with the next upload. Incremental values go up as increments, at the merge.
	protected void Changed()
	{
		if (!incremental)
			dirty = true;
	}

	// Incremental values: what the cloud held at the last sync, so the increments made since then add to the cloud's.
	protected long synced
	{
		get { return long.Parse(PlayerPrefs.GetString(saveKey + ".synced", "0")); }
		set { PlayerPrefs.SetString(saveKey + ".synced", value.ToString()); }
	}

	// The value a merge keeps, by MergeType (numbers, bools as 0/1); _dirty when the cloud must take it.
	protected long Merged(long _local, long _cloud, bool _override, out bool _dirty)
	{
		long v;
		if (merge == MergeType.Local)
			v = _local;
		else if (_override || merge == MergeType.PriorityServer)
			v = _cloud;
		else switch (merge)
		{
			case MergeType.Greater: v = Math.Max(_local, _cloud); break;
			case MergeType.Lower: v = Math.Min(_local, _cloud); break;
			case MergeType.BoatLower: v = _local < 0 ? _cloud : _cloud < 0 ? _local : Math.Min(_local, _cloud); break;
			case MergeType.Tutorial: v = _local < 0 || _cloud < 0 ? Math.Min(_local, _cloud) : Math.Max(_local, _cloud); break;
			case MergeType.Incremental: v = _cloud + _local - synced; break;
			case MergeType.IncrementalBoth:
				long s = synced;
				v = Math.Abs(_cloud) + Math.Abs(_local) - Math.Abs(s);
				if ((_local != s ? _local : _cloud) < 0)
					v = -v;
				break;
			default: v = _local; break;
		}
		if (incremental)
			synced = v;
		_dirty = v != _cloud && merge != MergeType.Local;
		return v;
	}
}
