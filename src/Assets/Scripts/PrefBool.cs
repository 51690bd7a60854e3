using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefBool : Pref
{
	bool value;
	bool def;
	bool loaded;

	public PrefBool(string _key, Pref.MergeType _merge, bool _default, bool _preload = false, string _prefix = "")
	{
		key = _key;
		merge = _merge;
		def = _default;
		prefix = _prefix;
		if (_preload)
			Load();
	}

	public bool content { get { if (!loaded) Load(); return value; } }

	// _save: the save file is written now (otherwise with the engine's next save)
	public void SetValue(bool _value, bool _save = true)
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
		value = PlayerPrefs.GetInt(saveKey, def ? 1 : 0) != 0;
		loaded = true;
	}

	public override void Save()
	{
		PlayerPrefs.SetInt(saveKey, content ? 1 : 0);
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
			synced = (content ? 1 : 0).ToString();
	}

	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _override = false)
	{
		bool newIsDirty;
		value = Merged(content ? 1 : 0, Convert.ToInt64(_value), _override, out newIsDirty) != 0;
		Save();
		dirty = newIsDirty;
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
