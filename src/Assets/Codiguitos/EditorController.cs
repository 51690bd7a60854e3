/*
 * Slides an edit panel in from below when created and out again on Back, then returns its pooled
 * sailors and destroys itself. prog moves toward 1 (shown) or 0 (hidden) at three units per
 * second, and inAnim maps it to a y position between -4 and 0. Start registers the panel on the
 * Android back stack so Back can be triggered from there.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorController : Interface{
	public static EditorController instance;

	public AnimationCurve inAnim;
	[HideInInspector]
	public bool hide = false;

	bool close = false;
	public Transform container;
	public CanvasGroup canvasGroup;
	public EditPager editPager;
	public Image trash;

	float prog = -1;

	public void Close(){
		Back ();
	}

	public override void Suscribe(){
        BackStackAndroid.stack.Add (this);
		base.Suscribe ();
	}

	public override void Back(){
		// Back does nothing in tutorial phase 9. Otherwise it tears down the edit state and starts
		// the slide-out by setting close and hide.
		if (GeneralStats.tutorialPhase.content != 9) {
			MelvovexAudio.WEvent("button");
			MelvovexAudio.WEvent("swipe");
			Tutorial.instance.ClosedEditor ();
			canvasGroup.interactable = false;
			close = true;
			hide = true;
			editPager.CleanDirtyMeta ();
			GameControl.instance.boat.SlotsVisible (false);
			GameControl.instance.boat.CleanSlotsMetas ();
			UIController.instance.HideEditMenu ();
			GameControl.instance.ForceBubbles ();
			trash.enabled = false;
			UIController.instance.CheckCatNotif ();
			base.Back ();
		}
	}

	void Start () {
		Suscribe ();
	}

	void Awake(){
		instance = this;
		// Running Update once in Awake places the container at its start position before the first
		// frame; prog begins at -1 and clamps to 0.
		Update ();
	}

	void Update () {

		prog = Mathf.Clamp01 (prog + (hide ? -1 : 1) * Time.deltaTime * 3);

		container.position = new Vector3 (0, Mathf.LerpUnclamped(-4, 0, inAnim.Evaluate(prog)), 0);
		// The trash icon appears once the slide-in is three-quarters done, and never while
		// closing.
		if (prog >= 0.75f && !close && !trash.enabled)
			trash.enabled = true;
		
		// Only after the panel is fully hidden are sailors returned to SailorPool and their cell
		// references cleared, just before the object is destroyed.
		if (close && hide && prog <= 0) {
			foreach(ScrollerCell s in editPager.usedPageFillerEdit.itemTransformList){
				SailorPool.ReturnSailor(s.itemCat, s.itemSkin);
				s.itemCat = null;
				s.itemSkin = null;
			}

			foreach(ScrollerCell s in editPager.unusedPageFillerEdit.itemTransformList){
				SailorPool.ReturnSailor(s.itemCat, s.itemSkin);
				s.itemCat = null;
				s.itemSkin = null;
			}

			Destroy (gameObject);
		}
	}
}
