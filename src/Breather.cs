/*
 * Scales button objects up and down each frame in a "breathing" pulse while their flag is set, and
 * holds them at a fixed scale otherwise.
 */
using UnityEngine;

public class Breather : MonoBehaviour
{
	public GameObject UpgradeNowButtonGO;
	public GameObject OpenBottleNowButtonGO;
	public GameObject MustBreatheGO;

	void Update()
	{
		if (OpenBottleNowButtonGO != null)
		{
			Breathe(OpenBottleNowButtonGO, BottleSlots.instance.openNowButtonShouldBreathe, 0.27f, 0.31f, 0.29f);
		}

		if (UpgradeNowButtonGO != null)
		{
			Breathe(UpgradeNowButtonGO, UIController.instance.upgradeNowButtonShouldBreathe, 0.27f, 0.31f, 0.29f);
		}


		if (MustBreatheGO != null)
		{
			Breathe(MustBreatheGO, true, 0.99f, 1.01f, 1f);
		}
	}

	void Breathe(GameObject go, bool rule, float minScale, float maxScale, float normalScale)
	{
		// PingPong(t*2, 1) runs from 0 to 1 and back once per second, so with 0.27 and 0.31 the
		// scale sweeps between those values and rests at 0.29 when the rule is false.
		go.transform.localScale = rule 
			? Vector3.one * Mathf.Lerp(minScale, maxScale, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1))
			: Vector3.one * normalScale;
	}
}
