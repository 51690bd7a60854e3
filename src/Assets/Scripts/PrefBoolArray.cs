using UnityEngine;

// A fixed number of PrefBools, one per index, under one key.
public class PrefBoolArray : PrefParent
{
	public new PrefBool[] prefs;

	public PrefBoolArray(string _key, Pref.MergeType _merge, bool _default, int _length, bool _preload) : base(_key, _preload)
	{
		prefs = new PrefBool[_length];
		for (int i = 0; i < _length; i++)
		{
			prefs[i] = new PrefBool(i.ToString(), _merge, _default);
			Register(prefs[i]);
		}
	}
}
