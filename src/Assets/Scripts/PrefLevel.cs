/*
 * Keeps level and XP as one saved unit made of two PrefInts stored under prefix plus key, and
 * passes saving, dirty flags, upload and erase to both. Merge reads the cloud dictionary and
 * compares level first, then XP. A cloud pair that is ahead replaces both values, while a local
 * pair that is ahead stays and is marked dirty.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefLevel : Pref
{
	public PrefInt currentLevel;
	public PrefInt currentXP;
	
	public PrefLevel(string _key, bool _preload = false, string _prefix = "")
	{
		key = _key;
		prefix = _prefix;
		
		currentLevel = new PrefInt("currentLevel", Pref.MergeType.Greater, 0, _preload, prefix + key);
		currentXP = new PrefInt("currentXP", Pref.MergeType.Greater, 0, _preload, prefix + key);		
	}
	
	public override void Save()
	{
		currentLevel.Save();		
		currentXP.Save();				
	}
	
	public override void UploadReq(Dictionary<string,object> _updater, string _path, bool _force = false)
	{
		// If either child changed, both are forced to upload so they go up together.
		_force = _force || currentLevel.GetDirtyLight();
		_force = _force || currentXP.GetDirtyLight();
		
		currentLevel.UploadReq(_updater, _path + this.key + "/", _force);		
		currentXP.UploadReq(_updater, _path + this.key + "/", _force);				
	}
	
	public override string ToSaveString()
	{
		return key;
	}

	public override bool GetDirty()
	{
		bool isDirty = false;
		isDirty = isDirty || currentLevel.GetDirty();		
		isDirty = isDirty || currentXP.GetDirty();				
		return isDirty;							
	}

	public override void SetDirty(bool _value, bool _deferred)
	{
		currentLevel.SetDirty(_value, _deferred);			
		currentXP.SetDirty(_value, _deferred);						
	}
	
	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _override = false)
	{
		Dictionary<string,object> p = (Dictionary<string,object>)_value;
		// Starts at 2 and adds 2 for each key found in the cloud data. The total is returned.
		int expectedAPICalls = 2;

		int cloudLevel = 0;
		int cloudXP = 0;		
		
		if(p.ContainsKey(currentLevel.key))
		{
			object obj = p[currentLevel.key];
			// Cloud numbers may arrive boxed as long or int, and either is cast to int. A missing
			// key counts as 0.
			cloudLevel = obj is long ? (int)((long)obj) : (int)obj;
			expectedAPICalls += 2;
		}
		else
		{
			currentLevel.SetDirty(true);	
		}					
		
		if(p.ContainsKey(currentXP.key))
		{
			object obj = p[currentXP.key];
			cloudXP = obj is long ? (int)((long)obj) : (int)obj;
			expectedAPICalls += 2;
		}
		else
		{
			currentXP.SetDirty(true);
		}

		bool newIsDirty = false;
		// For example, a local 5/30 against a cloud 5/20 keeps the local pair and marks it dirty,
		// while a cloud 6/0 replaces it. With _override set, the cloud pair is always taken and
		// left not dirty.
		if(!_override && (cloudLevel < currentLevel.content || (cloudLevel == currentLevel.content && cloudXP < currentXP.content)))
		{
			newIsDirty = true;
		}
		if(_override || cloudLevel > currentLevel.content || (cloudLevel == currentLevel.content && cloudXP > currentXP.content) )
		{
			currentLevel.SetValue(cloudLevel);			
			currentXP.SetValue(cloudXP);
		}
		
		SetDirty(newIsDirty, false);

		return expectedAPICalls;
	}

	public override void Erase()
	{
		currentLevel.Erase();		
		currentXP.Erase();				
	}				
}
