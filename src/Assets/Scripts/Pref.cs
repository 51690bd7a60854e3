using System;
using System.Collections.Generic;
using UnityEngine;

// A value of the player's save: kept on the device (PlayerPrefs under saveKey) and synced with the cloud copy
// (the cloud's come down through Merge; the values the cloud must take are dirty and go up through UploadReq).
// A value changed since the last sync on one side only keeps that side's; changed on both, its MergeType decides.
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
		PriorityServer,		// the cloud's value
		Tutorial,			// the further phase; a finished tutorial (negative) stays finished
		UploadChanges		// this device's value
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

	// The cloud's value at the last sync (null: never synced): a value that differs from it was changed on that side.
	protected string synced
	{
		get { return PlayerPrefs.GetString(saveKey + ".synced", null); }
		set { PlayerPrefs.SetString(saveKey + ".synced", value); }
	}

	// The value a merge keeps (numbers, bools as 0/1); _dirty when the cloud must take it.
	protected long Merged(long _local, long _cloud, bool _override, out bool _dirty)
	{
		string s = synced;
		long b = s == null ? 0 : long.Parse(s);
		long v;
		if (merge == MergeType.Local)
			v = _local;
		else if (_override)
			v = _cloud;
		else if (merge == MergeType.Incremental)
			v = _cloud + _local - b;
		else if (merge == MergeType.IncrementalBoth)
		{
			v = Math.Abs(_cloud) + Math.Abs(_local) - Math.Abs(b);
			if ((_local != b ? _local : _cloud) < 0)
				v = -v;
		}
		else if (s != null && _cloud == b)
			v = _local;
		else if (s != null && _local == b)
			v = _cloud;
		else switch (merge)
		{
			case MergeType.Greater: v = Math.Max(_local, _cloud); break;
			case MergeType.Lower: v = Math.Min(_local, _cloud); break;
			case MergeType.BoatLower: v = _local < 0 ? _cloud : _cloud < 0 ? _local : Math.Min(_local, _cloud); break;
			case MergeType.Tutorial: v = _local < 0 || _cloud < 0 ? Math.Min(_local, _cloud) : Math.Max(_local, _cloud); break;
			case MergeType.PriorityServer: v = _cloud; break;
			default: v = _local; break;
		}
		if (merge != MergeType.Local)
			synced = _cloud.ToString();
		_dirty = v != _cloud && merge != MergeType.Local;
		return v;
	}
}
