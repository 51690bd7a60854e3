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
			Changed();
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

	// Text has no order: the cloud's value on PriorityServer or when restoring a device, this device's otherwise.
	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _override = false)
	{
		string cloud = (string)_value;
		string local = content;
		value = merge != MergeType.Local && (_override || merge == MergeType.PriorityServer) ? cloud : local;
		Save();
		dirty = content != cloud && merge != MergeType.Local;
		return 1;
	}

	public override void Erase()
	{
		PlayerPrefs.DeleteKey(saveKey);
		value = def;
		loaded = true;
	}
}
