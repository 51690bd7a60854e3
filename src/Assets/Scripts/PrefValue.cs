using System;
using System.Collections.Generic;
using UnityEngine;

// The prefs that hold one value (PrefInt, PrefLong, PrefBool, PrefString): read from the device on first use.
public abstract class PrefValue<T> : Pref
{
	protected T value;
	T def;
	bool loaded;

	protected PrefValue(string _key, Pref.MergeType _merge, T _default, bool _preload, string _prefix)
	{
		key = _key;
		merge = _merge;
		def = _default;
		prefix = _prefix;
		if (_preload)
			Load();
	}

	public T content { get { if (!loaded) Load(); return value; } }

	// _save: the save file is written now (otherwise with the engine's next save)
	public void SetValue(T _value, bool _save = true)
	{
		if (!Equals(content, _value))
			dirty = true;
		value = _value;
		Save();
		if (_save)
			PlayerPrefs.Save();
	}

	void Load()
	{
		value = Read(def);
		loaded = true;
	}

	protected abstract T Read(T _default);

	// The value as a number for the merge rules (bools as 0/1), and back; as text for the last synced copy.
	protected virtual long Number(T _value) { return Convert.ToInt64(_value); }
	protected virtual T FromNumber(long _number) { return (T)Convert.ChangeType(_number, typeof(T)); }
	protected virtual string Text(T _value) { return Number(_value).ToString(); }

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
			synced = Text(content);
	}

	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _override = false)
	{
		bool newIsDirty;
		value = FromNumber(Merged(Number(content), Convert.ToInt64(_value), _override, out newIsDirty));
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
