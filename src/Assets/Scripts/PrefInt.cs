using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefInt : Pref
{
	int value;
	int def;
	bool loaded;

	public PrefInt(string _key, Pref.MergeType _merge, int _default, bool _preload = false, string _prefix = "")
	{
		key = _key;
		merge = _merge;
		def = _default;
		prefix = _prefix;
		if (_preload)
			Load();
	}

	public int content { get { if (!loaded) Load(); return value; } }

	// _save: the save file is written now (otherwise with the engine's next save)
	public void SetValue(int _value, bool _save = true)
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
		value = PlayerPrefs.GetInt(saveKey, def);
		loaded = true;
	}

	public override void Save()
	{
		PlayerPrefs.SetInt(saveKey, content);
	}

	public override void UploadReq(Dictionary<string,object> _updater, string _path, bool _force = false)
	{
		if ((_force || dirty) && merge != MergeType.Local)
			_updater[_path + key] = content;
	}

	public bool GetDirtyLight()
	{
		return dirty;
	}

	// false: the cloud holds this value now
	public override void SetDirty(bool _value, bool _deferred = false)
	{
		dirty = _value;
		if (!_value && merge != MergeType.Local)
			synced = content.ToString();
	}

	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _override = false)
	{
		bool newIsDirty;
		value = (int)Merged(content, Convert.ToInt64(_value), _override, out newIsDirty);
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
