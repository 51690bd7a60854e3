/*
 * Base for collectible data. GetOrder returns orderPriority plus 10000 once the saved state is
 * non-negative, or 0 when there is no state.
 */
using UnityEngine;

public class Meta : ScriptableObject
{
	[System.NonSerialized]public int id;
	[System.NonSerialized]public PrefInt state;
	[System.NonSerialized]public int index;
	public Sprite sprite;
	[System.NonSerialized]public float orderPriority = -1;
	public float GetOrder()
	{
		if(state == null)
			return 0;

		float myNumber = orderPriority;
		if(state.content >= 0)
		{
			myNumber += 10000;
		}
		return myNumber;
	}
}
