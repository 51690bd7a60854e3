/*
 * Counts owned and equipped copies of a cat. The size of the saved state is the owned count,
 * capped at 4, and CleanNew turns a negative state positive. used counts the copies that are
 * equipped.
 */
using UnityEngine;

public class CatMeta : Meta
{
	public bool special;

	public int unlockTextId;
	public enum Achievement {None, Other, UnlockZone}
	public Achievement achievementType = Achievement.None;

	[System.NonSerialized]public bool isDirty;

	[System.NonSerialized]public int used;

	const int maxQty = 4;
	public string GetName()
	{
		return Localization.GetText("catnames", index);
	}

	public string GetDescription()
	{
		return Localization.GetText("catdescriptions", index);
	}

	public int left
	{
		get
		{
			// The sign of the state is ignored here: a state of -3 with used 1 leaves 2.
			return Mathf.Abs(state.content) - used;
		}
	}

	public void Removed()
	{
		used = Mathf.Clamp(used - 1, 0, maxQty);
	}

	public void Equipped()
	{
		used = Mathf.Clamp(used + 1, 0, maxQty);
	}

	public void AddOne()
	{
		int val = state.content;

		// A zero or negative state grows more negative, so 0 gives -1 and -4 stays -4. A positive
		// state grows up to 4.
		if(val <= 0)
		{
			val = Mathf.Clamp(val - 1, -maxQty, 0);
		}
		else
		{
			val = Mathf.Clamp(val + 1, 0, maxQty);
		}
		state.SetValue(val);
		UIController.checkCatNotif = true;
	}

	/// <summary>
	/// Works like AddOne, but the count is capped at one copy.
	/// </summary>
	public void AddUnique()
	{
		int val = state.content;

		if(val <= 0)
		{
			val = Mathf.Clamp(val - 1, -1, 0);
		}
		else
		{
			val = Mathf.Clamp(val + 1, 0, 1);
		}
		state.SetValue(val);
		UIController.checkCatNotif = true;
	}

	public void CleanNew()
	{
		if(state.content < 0)
		{
			state.SetValue(state.content * -1);
		}
	}
}
