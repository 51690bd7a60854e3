/*
 * Holds relic data with a localized name and description. AddOne moves a state below 1 to 2 and
 * rechecks menu notifications, leaving states of 1 or more untouched.
 */
using UnityEngine;

public class RelicMeta : Meta
{
	public enum Zone {Sea = 0, Island = 1, Japan = 2, Swamp = 3, Sand = 4, Volcano = 6, Ice = 5, Sky = 7};	
	public Zone zone;

	public string GetName()
	{
		return Localization.GetText("relicnames", index);
	}

	public string GetDescription()
	{
		return Localization.GetText("relicdescriptions", index);
	}
	
	public void AddOne()
	{
		if(state.content < 1)
		{
			state.SetValue(2);
			UIController.instance.CheckMenuNotif();
		}
	}
}
