using UnityEngine;

// Construction smoke around the boat while it is being upgraded.
public class CraftSmokeFX : MonoBehaviour
{
	public GameObject smoke;
	public float endTime = 1.5f;

	float endTimer = -1;

	public void Appear()
	{
		endTimer = -1;
		smoke.SetActive(true);
	}

	public void Disappear()
	{
		endTimer = -1;
		smoke.SetActive(false);
	}

	// The upgrade is opened: the upgraded boat is put in behind the smoke, which clears, then back to the main screen.
	public void MakeEnd()
	{
		BoatMeta meta = GameControl.instance.boat.meta;
		GameControl.instance.ChangeBoat(meta, meta.equipedState.content);
		endTimer = endTime;
	}

	void Update()
	{
		if (endTimer > 0)
		{
			endTimer -= Time.deltaTime;
			if (endTimer <= 0)
			{
				smoke.SetActive(false);
				UIController.instance.EnterMain();
			}
		}
	}
}
