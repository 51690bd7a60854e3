using System.Collections.Generic;
using UnityEngine;

public class PrefString : Pref
{
	string value;
	string def;
	bool loaded;

	public PrefString(string _key, Pref.MergeType _merge, string _default, bool _preload = false, string _prefix = "")
	{
		key = _key;
		merge = _merge;
		def = _default;
		prefix = _prefix;
		if (_preload)
			Load();
	}

	public string content { get { if (!loaded) Load(); return value; } }

	// _save: the save file is written now (otherwise with the engine's next save)
	public void SetValue(string _value, bool _save = true)
	{
		if (content != _value)
			dirty = true;
		value = _value;
		Save();
		if (_save)
			PlayerPrefs.Save();
	}

	void Load()
	{
		value = PlayerPrefs.GetString(saveKey, def);
		loaded = true;
	}

	public override void Save()
	{
		PlayerPrefs.SetString(saveKey, content);
	}

	public override void UploadReq(Dictionary<string,object> _updater, string _path, bool _force = false)
	{
		if ((_force || dirty) && merge != MergeType.Local)
			_updater[_path + key] = content;
	}

	// false: the cloud holds this value now
	public override void SetDirty(bool _value, bool _deferred = false)
	{
		dirty = _value;
		if (!_value && merge != MergeType.Local)
			synced = content;
	}

	// Text has no order: changed on both sides, the cloud's on PriorityServer, this device's otherwise.
	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _override = false)
	{
		string cloud = (string)_value;
		string s = synced;
		if (merge != MergeType.Local)
		{
			if (_override || cloud != s && (content == s || merge == MergeType.PriorityServer))
				value = cloud;
			synced = cloud;
		}
		Save();
		dirty = content != cloud && merge != MergeType.Local;
		return 1;
	}

	public override void Erase()
	{
		PlayerPrefs.DeleteKey(saveKey);
		PlayerPrefs.DeleteKey(saveKey + ".synced");
		value = def;
		loaded = true;
	}
}
