/*
 * Slides the upgrade panel in and out and destroys it after closing. Update moves prog toward 1,
 * or toward 0 while hide is set, and maps it through inAnim to a container height between -4 and
 * 0. Back dismisses an open popup first; otherwise it sets close and hide and resets boat slots
 * and menus, and Update destroys the object once prog reaches 0.
 */
using UnityEngine;

public class UpgradeController : Interface {
	public static UpgradeController instance;

	public AnimationCurve inAnim;
	[HideInInspector]
	public bool hide;
	bool close;

	public Transform container;
	public CanvasGroup canvasGroup;
	public GameObject popup, closeButton;

	float prog = -1;

	public void Close() {
		Back();
	}

	public override void Suscribe() {
		BackStackAndroid.stack.Add(this);
		base.Suscribe();
	}
	public override void Back() {
		if (GeneralStats.tutorialPhase.content != (int)TutorialPhase.UpgradeBoat) { // Not mandatory tutorial
            if (popup.activeSelf) {
                MelvovexAudio.WEvent("button"); // UM CLIQUE (ou confirmação, dependendo do Pop-up?)
                popup.SetActive(false);
            } else {
                // SFX de swipe para o lado
                MelvovexAudio.WEvent("button"); // UM CLIQUE
                MelvovexAudio.WEvent("swipe"); // SWEEP
                canvasGroup.interactable = false;
                close = true;
                hide = true; // To initiate a close
                GameControl.instance.boat.SlotsVisible(false);
                GameControl.instance.boat.CleanSlotsMetas();
                UIController.instance.HideEditMenu();
                GameControl.instance.ForceBubbles();
                GeneralStats.RefreshSkinUsage();

                base.Back(); // Always comes last
            }
		}
	}

	void Start() {
		Suscribe();
	}

	void Awake() {
		instance = this;
		// Called once here so prog, starting at -1, clamps to 0 and the container sits at the
		// curve's start before the first frame.
		Update();

		if (GeneralStats.tutorialPhase.content == (int)TutorialPhase.UpgradeBoat) { // if in the tutorial, don't show close button
			closeButton.SetActive(false);
		}
	}

	void Update() {
		prog = Mathf.Clamp01(prog + (hide ? -1 : 1) * Time.deltaTime * 3);
		container.position = new Vector3(0, Mathf.LerpUnclamped(-4, 0, inAnim.Evaluate(prog)), 0);
		if (close && hide && prog <= 0) {
			Destroy(gameObject);
		}
	}
}
