/*
 * Draws an IMGUI diagnostics panel that runs a fixed list of checks: network reachability, two id
 * lookups and two IronSource ad states. Each check button is colored by its result. Start builds
 * the list and stores the component in the static instance. The nested check units start their
 * coroutines through that instance, so Start must run before any check button is pressed. OnGUI
 * shows or hides the panel, cycles the forced-ads setting and drives AllStart or ClearAll through
 * the shared running, stop and clean flags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class Testling : MonoBehaviour {
	public static Testling instance; 
	/// <summary>
	/// While this is above zero the panel is not drawn and the EventSystem stays enabled. Only a
	/// value of zero or below lets OnGUI draw anything.
	/// </summary>
	public static int active = 10;
	public static ForceAds noAdsDebug = ForceAds.DontForce;
	public static bool panelOpen = false;
	List<TestlingUnit> testlings;
	public enum ForceAds {DontForce, ForceOn, ForceOff};
	public EventSystem system;
	
	/// <summary>
	/// Base check. state holds the automatic result and stateManual the manual one. The manual and
	/// auto flags decide which side buttons Print draws and what a click on the name does.
	/// </summary>
	class TestlingUnit {
		public enum State {Before, Processing, Unclear, Passed, Failed}
		public State state = State.Before;
		public State stateManual = State.Before;
		public string name = "";
		public bool manual = false;
		public bool auto = true;
		
		/// <summary>
		/// Before, and any state without a case, stays white.
		/// </summary>
		Color StateToColor(State _state) {
			Color res = Color.white;
			switch(_state) {
				case State.Processing:
					res = Color.cyan;
					break;
				case State.Passed:
					res = Color.green;
					break;
				case State.Failed:
					res = Color.red;
					break;
				case State.Unclear:
					res = Color.yellow;
					break;
			}
			return res;
		}
		
		public virtual void Clear() {
			state = State.Before;
			stateManual = State.Before;
		}
		public virtual int Print(float _x, float _y) {
			Color col = StateToColor(state);
			Color col2 = StateToColor(stateManual);
			float h = Screen.height * 0.1f;
			// Space reserved on the right for the side buttons, one square of h each. For example,
			// with both flags set on a 1000 px tall screen, h is 100 and the name button is 200 px
			// narrower than the screen.
			float width = (manual? h : 0) + (auto? h : 0);
			// Clicking the name runs Manual when the unit has one, otherwise Pass. Clicks are
			// ignored while state is Processing.
			if(GUI.Button(new Rect(_x, _y, Screen.width - width, h), name) && state != State.Processing) {
				if(manual) instance.StartCoroutine(Manual());
				else instance.StartCoroutine(Pass());
			}
			if(auto) {
				GUI.color = col;
				if(GUI.Button(new Rect(_x + Screen.width - h, _y, h, h), "A")) {
					instance.StartCoroutine(Pass());
				}
				// Reset so the buttons drawn after this one in the same frame are not tinted.
				GUI.color = Color.white;
			}
			if(manual) {
				GUI.color = col2;
				// The M button sits left of the A button, starting where the name button ends.
				if(GUI.Button(new Rect(_x + Screen.width - width, _y, h, h), "M")) {
					instance.StartCoroutine(Manual());
				}
				GUI.color = Color.white;
			}
			return 1;
		}
		public virtual IEnumerator Pass() {yield return null;}
		public virtual IEnumerator Manual() {yield return null;}
	}
	class TInternet : TestlingUnit {
		
		public TInternet() {
			name = "Internet access";
		}
		
		
		public override int Print(float _x, float _y)
		{
			base.Print(_x, _y);
			return 1;
		}
		
		
		
		
		public override IEnumerator Pass()
		{
			state = (Application.internetReachability != NetworkReachability.NotReachable? State.Passed : State.Failed);
			yield return null;
		}
		
	}
	
	class TGameCenter : TestlingUnit {
		
		public TGameCenter() {
			name = "Game Center";
		}
		public override void Clear ()
		{
			base.Clear();
			name = "Game Center";
		}

		public override IEnumerator Pass()
		{
			// An id of four characters or fewer counts as missing. When Options.connected is off
			// the check passes regardless of the id.
			bool hasId = !string.IsNullOrEmpty(GCenter.id) && GCenter.id.Length > 4;
			bool res = !Options.connected.content || hasId;
			state = (res? State.Passed : State.Failed);
			// The found id is shown on a second line of the button label. Clear restores the plain
			// label.
			name = "Game Center" + (hasId? "\n" + GCenter.id : "");
			yield return null;
		}
	}
	
	class TOctahedron : TestlingUnit {
		
		public TOctahedron() {
			name = "Octahedron";
		}
		public override void Clear ()
		{
			base.Clear();
			name = "Octahedron";
		}

		public override IEnumerator Pass()
		{
			bool hasId = !string.IsNullOrEmpty(Octahedron.id.content) && Octahedron.id.content.Length > 4;
			state = (hasId? State.Passed : State.Failed);
			name = "Octahedron" + (hasId? "\n" + Octahedron.id.content : "");
			yield return null;
		}
	}
	
	class TIronsourceInterstitial : TestlingUnit {
		
		public TIronsourceInterstitial() {
			name = "IronSource Interstitial";
			manual = true;
		}

		public override IEnumerator Pass()
		{
			// Passes when ads are removed by purchase, even if no interstitial is loaded.
			bool res = Purchases.noads || Publi_IronSource.instance.interstitialready;
			state = (res? State.Passed : State.Failed);
			yield return null;
		}
	
		public override IEnumerator Manual()
		{
			Publi_IronSource.instance.ShowInterstitial();
			yield return null;
		}
	}
	
	class TIronsourceVideo : TestlingUnit {
		
		public TIronsourceVideo() {
			name = "IronSource Video";
			manual = true;
		}
		
		
		
		
		public override IEnumerator Pass()
		{
			bool res = Publi_IronSource.instance.ready;
			state = (res? State.Passed : State.Failed);
			yield return null;
		}
	
		public override IEnumerator Manual()
		{
			Publi_IronSource.instance.ShowRewardedAd();
			yield return null;
		}
	}
	
	void Start() {
		instance = this;
		
		testlings = new List<TestlingUnit>();
		
		testlings.Add(new TInternet());
		testlings.Add(new TGameCenter());
		testlings.Add(new TOctahedron());
		testlings.Add(new TIronsourceInterstitial());
		testlings.Add(new TIronsourceVideo());
	}
	
	bool clean = true;
	public void OnGUI() {
		// Disables the EventSystem only while the panel is open and drawn, so taps on the panel do
		// not also reach the game UI underneath.
		bool newState = (active > 0 || !panelOpen);
		if(system.enabled != newState) system.enabled = newState;
		if(active > 0) return;
		float height = Screen.height * 0.05f;
		if(GUI.Button(new Rect(0, 0, height * 2, height * 2), "")) {
			panelOpen = !panelOpen;
		}
		if(panelOpen) {
			string adsStatus = "Normal";
			switch(noAdsDebug) {
				case ForceAds.DontForce:
					adsStatus = "Normal";
					break;
				case ForceAds.ForceOn:
					adsStatus = "Force ON";
					break;
				case ForceAds.ForceOff:
					adsStatus = "Force OFF";
					break;
			}
			if(GUI.Button(new Rect(Screen.width - height * 3, 0, height * 3, height * 2), "ADS\n" + adsStatus)) {
				int newVal = (int) noAdsDebug;
				// Cycles DontForce, ForceOn, ForceOff and back to the start. For example, ForceOff
				// (2) becomes (2+1)%3 = 0, which is DontForce.
				newVal = (newVal + 1) % 3;
				noAdsDebug = (ForceAds) newVal;
				if(noAdsDebug != ForceAds.ForceOff) Publi.ReloadInterstitial();
			}
			// One button acts as stop while a run is going, as Start All when results are cleared,
			// and as Clear otherwise.
			if(GUI.Button(new Rect(height * 3, 0, height * 3, height * 2), (running? "stop" : (clean? "Start All" : "Clear")))) {
				if(running) stop = true;
				else if(clean) StartCoroutine(AllStart());
				else ClearAll();
			}
			float top = 3f;
			float row = 0f;
			float left = 0f;
			for(int i = 0; i < testlings.Count; i++) {
				// Rows are 2*height apart, matching the 0.1 screen-height buttons Print draws, and
				// start at 3*height below the header buttons. After 17 rows the next unit goes to
				// the right half of the screen.
				testlings[i].Print(left, (top + row * 2) * height);
				row += 1;
				if(row >= 17) {
					row = 0;
					left = Screen.width * 0.5f;
					continue;
				}
			}
		}
	}
	bool running = false;
	bool stop = false;
	IEnumerator AllStart() {
		clean = false;
		running = true;
		// stop is checked only before each unit, so a stop request lets the current Pass and its
		// pause finish first.
		for(int i = 0; i < testlings.Count && !stop; i++) {
			if(testlings[i].auto) {
				// Yielding the nested enumerator makes Unity run Pass to completion before the
				// half-second pause.
				yield return testlings[i].Pass();
				yield return new WaitForSeconds(0.5f);
			}
		}
		running = false;
		// Both flags are reset so the next Start All begins a fresh run.
		stop = false;
		yield return null;
	}
	
	void ClearAll() {
		for(int i = 0; i < testlings.Count; i++) {
			testlings[i].Clear();
		}
		clean = true;
	}
}
