/*
 * Shows one of two objects, onGO or offGO, as a toggle's state; SwitchButton flips each object's
 * active state independently.
 */
using UnityEngine;

public class SliderButton : MonoBehaviour {
	public GameObject onGO;
	public GameObject offGO;

	public void SwitchButton() {
		onGO.SetActive(onGO.activeSelf ? false : true);
		offGO.SetActive(offGO.activeSelf ? false : true);
	}
	public void SwitchOnButton() {
		onGO.SetActive(true);
		offGO.SetActive(false);
	}
	public void SwitchOffButton() {
		onGO.SetActive(false);
		offGO.SetActive(true);
	}
}
