/*
 * Runs a step-by-step onboarding flow whose current step is the stored GeneralStats.tutorialPhase
 * value. Initialize maps a saved step to one the flow can resume from and calls PhaseChanged.
 * PhaseChanged shows every menu, hides every hint object, then turns on what the current step
 * needs. Gameplay code calls the event methods, each of which advances the phase only from one
 * specific step and then calls PhaseChanged, so a call arriving during any other step does
 * nothing. Update animates the pointing hands and runs the timed or condition-based hints of the
 * active step. A phase below zero means Initialize does not start the flow.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {
	public static Tutorial instance;
	
	/// <summary>
	/// Set only by Initialize. Until then Update runs none of the per-phase hints.
	/// </summary>
	bool onProgress = false;
	float upgradeCheckTimer = 0;
	
	public GameObject topMenu;
	public GameObject bottles;
	public GameObject bottomMenu;
	public GameObject allMenu;
	public GameObject menuButton;
	public GameObject mapQuestButton;
	public GameObject editBoatButton;
	public GameObject mapButton;
	
	public GameObject hand;
	public GameObject phase2Text;
	public GameObject phase3Text;
	public GameObject phase6Veil;
	public GameObject phase7Veil;
	public GameObject phase7Hand;
	public GameObject phase9Hand;
	public GameObject phase10Hand;
	public GameObject phase16Hand;
	public GameObject phase16Veil;
	public GameObject phase17Hand;
	public GameObject phase6hand;
	public GameObject phase21hand;
	public GameObject phase21Veil;
	public GameObject phase22hand;
	public GameObject phase22Veil;
	public GameObject popup;
	public Transform handPosStart;
	public Transform handPosEnd;
	/// <summary>
	/// Drives the phase 9 drag animation. It climbs from -1 and is set back to -1 once it passes
	/// 2.5.
	/// </summary>
	float handAnimTime = 0;
	
	float readyCheckTimer = 0;
	/// <summary>
	/// Keeps the phase 24 text from being shown again on every frame.
	/// </summary>
	bool showedKeepFishing = false;
	/// <summary>
	/// Latched true once bottle slot 0 reports ready. Nothing here sets it back to false.
	/// </summary>
	bool phase12condition = false;
	/// <summary>
	/// True while a dimming veil is up for the current step. PhaseChanged clears it, and the phase
	/// cases or Update set it again.
	/// </summary>
	public static bool veilActive = false;
	
	/// <summary>
	/// The phase as it stood at the end of the last Update.
	/// </summary>
	public static int lastPhase = 0;
	
	/// <summary>
	/// Seconds since the notification of phase 11 or 24 began. PhaseChanged resets it when entering
	/// either phase.
	/// </summary>
	float notifTimer = 0;
	
	void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// Resumes at a step whose setup can be rebuilt from scratch. For example, saved phase 9
	/// becomes 8, so the player is pointed at the edit menu again. Saved 5 becomes 0, the current
	/// zone's bottle count is reset, and then 0 becomes 2, the first fishing prompt.
	/// </summary>
	public void Initialize() {
		if(GeneralStats.tutorialPhase.content >= 0) {
			onProgress = true;
			if(GeneralStats.tutorialPhase.content <= 6) {
				GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].SetValue(0, false);
				GeneralStats.tutorialPhase.SetValue(0, false);
			} else if(GeneralStats.tutorialPhase.content == 7 || GeneralStats.tutorialPhase.content == 9) {
				GeneralStats.tutorialPhase.SetValue(8, false);
			} else if(GeneralStats.tutorialPhase.content == 10 || GeneralStats.tutorialPhase.content == 11) {
				GeneralStats.tutorialPhase.SetValue(11, false);
			} else if(GeneralStats.tutorialPhase.content == 13 || GeneralStats.tutorialPhase.content == 14) {
				GeneralStats.tutorialPhase.SetValue(14, false);
			} else if(GeneralStats.tutorialPhase.content == 16 || GeneralStats.tutorialPhase.content == 17) {
				GeneralStats.tutorialPhase.SetValue(16, false);
			} else if(GeneralStats.tutorialPhase.content == 20 || GeneralStats.tutorialPhase.content == 22) {
				GeneralStats.tutorialPhase.SetValue(20, false);
			} else if(GeneralStats.tutorialPhase.content == 23 || GeneralStats.tutorialPhase.content == 24) {
				// Saved 23 or 24 skip ahead to 25, past the quest reward and the timed
				// notification.
				GeneralStats.tutorialPhase.SetValue(25, false);
			}
			
			if(GeneralStats.tutorialPhase.content == 0) {
				GeneralStats.tutorialPhase.SetValue(2, false);
			}
			
			PhaseChanged();
		}
		
	}
	
	/// <summary>
	/// The show-all and hide-all reset comes first, so each case below only lists what differs for
	/// its step.
	/// </summary>
	public void PhaseChanged() {
		QuestNotification.instance.HideNotification();
		topMenu.SetActive(true);
		bottles.SetActive(true);
		bottomMenu.SetActive(true);
		allMenu.SetActive(true);
		menuButton.SetActive(true);
		mapQuestButton.SetActive(true);
		editBoatButton.SetActive(true);
		mapButton.SetActive(true);
		hand.SetActive(false);
		phase2Text.SetActive(false);
		phase3Text.SetActive(false);
		phase6Veil.SetActive(false);
		phase7Veil.SetActive(false);
		phase7Hand.SetActive(false);
		phase9Hand.SetActive(false);
		phase10Hand.SetActive(false);
		phase16Hand.SetActive(false);
		phase16Veil.SetActive(false);
		phase17Hand.SetActive(false);
		phase6hand.SetActive(false);
		phase21hand.SetActive(false);
		phase21Veil.SetActive(false);
		phase22hand.SetActive(false);
		phase22Veil.SetActive(false);
		
		veilActive = false;
		
		switch(GeneralStats.tutorialPhase.content) {
			case 2:
				allMenu.SetActive(false);
				QuestNotification.instance.DoTutorialAnim();
				QuestNotification.instance.TutorialText(Localization.GetText("tutorial", 0));
				break;
			case 3:
				allMenu.SetActive(false);
				QuestNotification.instance.DoTutorialAnim();
				QuestNotification.instance.TutorialText(Localization.GetText("tutorial", 1));
				break;
			case 4:
				allMenu.SetActive(false);
				QuestNotification.instance.DoTutorialAnim();
				break;
			case 6:
				QuestNotification.instance.HideNotification();
				mapQuestButton.SetActive(false);
				bottomMenu.SetActive(false);
				break;
			case 7:
				mapQuestButton.SetActive(false);
				bottomMenu.SetActive(false);
				break;
			case 8:
				mapQuestButton.SetActive(false);
				phase7Veil.SetActive(true);
				phase7Hand.SetActive(true);
				veilActive = true;
				break;
			case 9:
				phase9Hand.SetActive(true);
				break;
			case 10:
				phase10Hand.SetActive(true);
				break;
			case 11:
				QuestNotification.instance.DoTutorialAnim();
				QuestNotification.instance.TutorialText(Localization.GetText("tutorial", 6));
				notifTimer = 0;
				mapQuestButton.SetActive(false);
				break;
			case 12:
				mapQuestButton.SetActive(false);
				break;
			case 13:
				mapQuestButton.SetActive(false);
				break;
			case 14:
				break;
			case 16:
				break;
			case 17:
				phase17Hand.SetActive(true);
				break;
			case 18:
				break;
			case 19:
				break;
			case 20:
				break;
			case 22:
				phase22hand.SetActive(true);
				phase22Veil.SetActive(true);
				break;
			case 23:
				break;
			case 24:
				notifTimer = 0;
				showedKeepFishing = false;
				break;
			case 25:
				break;
			// Any phase without a case, such as 26 set by LvlUp, stores -1, so a later Initialize
			// will not restart the flow.
			default:
				GeneralStats.tutorialPhase.SetValue(-1, false);
				break;
			
		}
	}
	
	void Update() {
		if(onProgress) {
			
			// Phase 6 turns on its hand and veil flag here every frame rather than in
			// PhaseChanged.
			if(GeneralStats.tutorialPhase.content == 6) {
				phase6hand.SetActive(true);
				// PingPong bobs the hand between 0 and -75 local y. It moves 75 units each way at
				// 150 units per second, so one full cycle takes one second.
				phase6hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.time * 150, 75), 0);
				veilActive = true;
			}
			if(GeneralStats.tutorialPhase.content == 8) {
				phase7Hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.time * 150, 75), 0);
			}
			if(GeneralStats.tutorialPhase.content == 9) {
				// The value rises 2 per second. From -1 to 0 the clamped Lerp holds the hand at
				// handPosStart for 0.5 s, and from 0 to 1 it moves to handPosEnd in 0.5 s. From 1
				// to 1.5 it stays there for 0.25 s, then until 2.5 it is parked at (-20, -20, 0)
				// for 0.5 s before looping.
				phase9Hand.transform.position = Vector3.Lerp(handPosStart.position, handPosEnd.position, Mathf.Clamp01(handAnimTime));
				handAnimTime += Time.deltaTime * 2.0f;
				if(handAnimTime >= 1.5f) {
					phase9Hand.transform.position = new Vector3(-20, -20, 0);
				}
				if(handAnimTime > 2.5f) handAnimTime = -1;
			}
			
			if(GeneralStats.tutorialPhase.content == 10) {
				phase10Hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.time * 150, 75), 0);
			}
			
			if(GeneralStats.tutorialPhase.content == 11) {
				notifTimer += Time.deltaTime;
				// Hides the notification 3 seconds after phase 11 began. The call repeats on every
				// later frame while the phase lasts.
				if(notifTimer >= 3) {
					QuestNotification.instance.HideNotification();	
				}
			}
			
			if(GeneralStats.tutorialPhase.content == 12) {
				// The hand and veil appear only when the popup is inactive, the UI is in its Main
				// state and slot 0 has been seen ready.
				if(popup.activeInHierarchy == false && UIController.uiState == UIState.Main && phase12condition) {
					hand.SetActive(true);
					hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.time * 150, 75), 0);
					phase6Veil.SetActive(true);
					veilActive = true;
				} else {
					hand.SetActive(false);
					phase6Veil.SetActive(false);	
				}
				// Slot 0 is polled once per second instead of every frame.
				readyCheckTimer += Time.deltaTime;
				if(readyCheckTimer > 1) {
					if(BottleSlots.instance.CheckSlotReady(0)) {
						phase12condition = true;
					}
					readyCheckTimer = 0;
				}
			}
			
			if(GeneralStats.tutorialPhase.content == 16) {
				// The hint waits until UIController's queue is empty and the Main state is shown.
				// Otherwise the veil flag is cleared as well.
				if(UIController.uiState == UIState.Main && UIController.instance.queue.Count == 0) {
					phase16Hand.SetActive(true);
					phase16Veil.SetActive(true);
					veilActive = true;
					phase16Hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.time * 150, 75), 0);
				} else {
					phase16Hand.SetActive(false);
					phase16Veil.SetActive(false);
					veilActive = false;
				}
			}
			
			if(GeneralStats.tutorialPhase.content == 17) {
				phase17Hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.time * 150, 75), 0);
			}
			
			if(GeneralStats.tutorialPhase.content == 20) {
				// phase21hand serves phase 20 and is shown only while the relic popup is inactive
				// and the UI is in Main.
				if(RelicPopup.instance.gameObject.activeSelf == false && UIController.uiState == UIState.Main) {
					phase21hand.SetActive(true);
					phase21hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.time * 150, 75), 0);
				} else {
					phase21hand.SetActive(false);
				}
			}
			
			if(GeneralStats.tutorialPhase.content == 22) {
				phase22hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.time * 150, 75), 0);
			}
			
			if(GeneralStats.tutorialPhase.content == 24) {
				// The text is shown once, when the main UI is idle. Three seconds later EndNotif
				// moves the flow on to phase 25.
				if(!showedKeepFishing && UIController.uiState == UIState.Main && UIController.instance.queue.Count <= 0) {
					QuestNotification.instance.DoTutorialAnim();
					QuestNotification.instance.TutorialText(Localization.GetText("tutorial", 6));
					showedKeepFishing = true;
				}
				else if(showedKeepFishing) {
					notifTimer += Time.deltaTime;
					
					if(notifTimer >= 3) {
						QuestNotification.instance.HideNotification();
						EndNotif();
					}
				}
			}
		}
		
		// Updated every frame, even when the flow is not running.
		lastPhase = GeneralStats.tutorialPhase.content;
	}
	
	void UpgradeCheck() {
	}
	
	public void Fishing() {
		if(GeneralStats.tutorialPhase.content == 2) {
			GeneralStats.tutorialPhase.SetValue(3, false);
			PhaseChanged();
		}
	}
	public void Baited() {
		if(GeneralStats.tutorialPhase.content == 3) {
			GeneralStats.tutorialPhase.SetValue(4, false);
			PhaseChanged();
		}
	}
	public void Failed() {
		if(GeneralStats.tutorialPhase.content == 4) {
			// A failed catch sends the player back to the first fishing prompt.
			GeneralStats.tutorialPhase.SetValue(2, false);
			PhaseChanged();
		}
	}
	public void Fished() {
		if(GeneralStats.tutorialPhase.content == 4) {
			// Skips 5, which has no case in PhaseChanged and would otherwise end the tutorial.
			GeneralStats.tutorialPhase.SetValue(6, false);
			PhaseChanged();
		}
	}
	public void OpenNowBuyed() {
		if(GeneralStats.tutorialPhase.content == 6) {
			GeneralStats.tutorialPhase.SetValue(7, false);
			PhaseChanged();
		}
	}
	public void BottleOppened() {
		if(GeneralStats.tutorialPhase.content == 12) {
			GeneralStats.tutorialPhase.SetValue(13, false);
			PhaseChanged();
		}
	}
	public void WoodMatsFished() {
		if(GeneralStats.tutorialPhase.content == 14) {
			GeneralStats.tutorialPhase.SetValue(16, false);
			PhaseChanged();
		}
	}
	public void SkinPopupClosed() {
		if(GeneralStats.tutorialPhase.content == 7) {
			// Advances only when the ClosetPager and OptionsBoard instances are both null.
			if(ClosetPager.instance == null && OptionsBoard.instance == null) {
				GeneralStats.tutorialPhase.SetValue(8, false);
				PhaseChanged();
			}
		}
	}
	public void OpenEditMenu() {
		if(GeneralStats.tutorialPhase.content == 8) {
			GeneralStats.tutorialPhase.SetValue(9, false);
			PhaseChanged();
		}
	}
	public void SkinEquiped() {
		if(GeneralStats.tutorialPhase.content == 9) {
			GeneralStats.tutorialPhase.SetValue(10, false);
			PhaseChanged();
		}
	}
	public void ClosedEditor() {
		if(GeneralStats.tutorialPhase.content == 10) {
			GeneralStats.tutorialPhase.SetValue(11, false);
			PhaseChanged();
		}
	}
	public void BottleFished() {
		if(GeneralStats.tutorialPhase.content == 11) {
			GeneralStats.tutorialPhase.SetValue(12, false);
			PhaseChanged();
		}
	}
	public void CatPopupClosed() {
		if(GeneralStats.tutorialPhase.content == 13) {
			GeneralStats.tutorialPhase.SetValue(14, false);
			PhaseChanged();
		}
	}
	public void EnterUpgradeMenu() {
		if(GeneralStats.tutorialPhase.content == 16) {
			GeneralStats.tutorialPhase.SetValue(17, false);
			PhaseChanged();
		}
	}
	
	public void BoatUpgrading() {
		if(GeneralStats.tutorialPhase.content == 17) {
			GeneralStats.tutorialPhase.SetValue(18, false);
			PhaseChanged();
		}
	}
	
	public void OpenBoat() {
		if(GeneralStats.tutorialPhase.content == 18) {
			GeneralStats.tutorialPhase.SetValue(19, false);
			PhaseChanged();
		}
	}
	
	public void GotRelic() {
		if(GeneralStats.tutorialPhase.content == 19) {
			// When the daily quest is already complete, the quest-menu steps 20 to 23 are skipped.
			if(DailySystem.QuestCompleted()) {
				GeneralStats.tutorialPhase.SetValue(24, false);
				PhaseChanged();
			}
			else {
				GeneralStats.tutorialPhase.SetValue(20, false);
				PhaseChanged();
			}
		}
	}
	public void OpenQuestMenu() {
		if(GeneralStats.tutorialPhase.content == 20) {
			GeneralStats.tutorialPhase.SetValue(22, false);
			PhaseChanged();
		}
	}
	public void GetQuestReward() {
		if(GeneralStats.tutorialPhase.content == 22) {
			GeneralStats.tutorialPhase.SetValue(23, false);
			PhaseChanged();
		}
	}
	public void CloseQuests() {
		if(GeneralStats.tutorialPhase.content == 23) {
			GeneralStats.tutorialPhase.SetValue(24, false);
			PhaseChanged();
		}
	}
	void EndNotif() {
		if(GeneralStats.tutorialPhase.content == 24) {
			GeneralStats.tutorialPhase.SetValue(25, false);
			PhaseChanged();
		}
	}
	
	public void LvlUp() {
		if(GeneralStats.tutorialPhase.content == 25) {
			// Phase 26 has no case in PhaseChanged, so this call ends up storing -1.
			GeneralStats.tutorialPhase.SetValue(26, false);
			PhaseChanged();
		}
	}
}
