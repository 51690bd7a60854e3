/*
 * Holds one daily quest's data. GetDescription tells the text lookup whether targetQuantity
 * exceeds 1 and puts targetQuantity in place of {0}.
 */
using UnityEngine;

public class DailyMeta : Meta
{
	public QuestType quest;
	[Range(0,1f)]public float progress;
	public int titleID;
	public int descriptionID;
	[System.NonSerialized]public PrefInt currentQuantity;
	public int targetQuantity = 1;

	public string GetTitle()
	{
		return Localization.GetText("questtitle", titleID);
	}
	
	public string GetDescription()
	{
		return Localization.GetText("questdescription", descriptionID, (targetQuantity > 1)).Replace("{0}", targetQuantity.ToString());
	}
}
