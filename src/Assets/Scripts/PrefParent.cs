using System.Collections.Generic;
using UnityEngine;

// A group of prefs under one key: saved under "key/child" and uploaded as one node of the cloud copy.
public class PrefParent : Pref
{
	public Dictionary<string, Pref> prefs = new Dictionary<string, Pref>();
	bool global;

	// global: the children are saved under the whole path (the world's zones, boats and slots repeat their children's keys)
	public PrefParent(string _key, bool _preload = false, bool global = false)
	{
		key = _key;
		this.global = global;
	}

	public void Register(Pref _pref)
	{
		_pref.prefix = global ? saveKey : key;
		prefs[_pref.key] = _pref;
	}

	public override void Save()
	{
		foreach (var p in prefs.Values)
			p.Save();
	}

	public override void UploadReq(Dictionary<string,object> _updater, string _path, bool _force = false)
	{
		foreach (var p in prefs.Values)
			p.UploadReq(_updater, _path + key + "/", _force);
	}

	public override bool GetDirty()
	{
		foreach (var p in prefs.Values)
			if (p.GetDirty())
				return true;
		return false;
	}

	public override void SetDirty(bool _value, bool _deferred = false)
	{
		foreach (var p in prefs.Values)
			p.SetDirty(_value, _deferred);
	}

	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _override = false)
	{
		Dictionary<string,object> node = (Dictionary<string,object>)_value;
		int expectedAPICalls = 0;
		foreach (var p in prefs.Values)
		{
			if (node.ContainsKey(p.key))
				expectedAPICalls += p.Merge(node[p.key], _syncState, _override);
			else
				p.SetDirty(true);
		}
		return expectedAPICalls;
	}

	public override void Erase()
	{
		foreach (var p in prefs.Values)
			p.Erase();
	}
}
