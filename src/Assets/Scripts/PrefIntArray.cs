using UnityEngine;

// A fixed number of PrefInts, one per index, under one key.
public class PrefIntArray : PrefParent
{
	public new PrefInt[] prefs;

	public PrefIntArray(string _key, Pref.MergeType _merge, int _default, int _length, bool _preload) : base(_key, _preload)
	{
		prefs = new PrefInt[_length];
		for (int i = 0; i < _length; i++)
		{
			prefs[i] = new PrefInt(i.ToString(), _merge, _default);
			Register(prefs[i]);
		}
	}
}
