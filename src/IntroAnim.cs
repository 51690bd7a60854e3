using UnityEngine;

// The first-launch intro that Director instantiates from its anim prefab: when it has played, the zone, the boat
// and the HUD come back and the game starts.
public class IntroAnim : MonoBehaviour {

	public float duration = 4f;

	void Update() {
		duration -= Time.deltaTime;
		if (duration <= 0) {
			Director.instance.SetupAnim(true);
			Director.instance.StartGame();
			Destroy(gameObject);
		}
	}
}
