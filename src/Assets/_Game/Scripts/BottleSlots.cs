/*
 * Runs three bottle slots. Each slot's lock flag and stored bottle (source, level, duration and
 * start time) live in pref objects that Load binds, and every UI refresh compares them with
 * GeneralStats.NowSeconds(). A fished bottle comes in through BottleFished, which fills the first
 * free unlocked slot. When no slot is free, the bottle is held in the noSpace fields and a popup
 * lets the player pay to open it, swap it with a slot's bottle, or unlock a slot for it. Taps go
 * through SlotButton, BuyNowButton and OpenNowNormalPopup according to State, spend shells via
 * GetShellsPrice or PriceForSlot, and end in OpenBottleSequence, which picks a reward and queues
 * its popups. Update calls UpdateTime about once a second to advance timers and reselect the
 * pulsing button through CheckParpadeo.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class BottleSlots : Interface {
	/// <summary>
	/// The per-slot arrays here and below are indexed by slot 0 to 2 and need at least three
	/// entries each, because the loops index them directly.
	/// </summary>
	public Image[] backgrounds;
	public Image[] items;
	public GameObject[] timeGO;
	public GameObject[] timeBarGO;
	public Text[] timeText;
	
	public Sprite lockSprite;
	public Sprite[] bottleSprites;
	public Color redNumberColor = Color.red;
	
	/// <summary>
	/// Which popup is open, if any. Back acts only in the three popup states, and every button
	/// handler branches on this value.
	/// </summary>
	public enum State
	{
		Normal,
		TimeLeftPopup,
		NoSpacePopup,
		BuySlotPopup
	}
	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static BottleSlots instance;

	void Awake () {instance=this;}

	public Image[] timeBar;
	public GameObject popup;
	public Text popupTimeText;
	public Text popupBuyText;
	public Text popupUnlockPrice;
	public Text popupText;
	public GameObject popupTimeGO;
	public GameObject popupTimeBarGO;
	public Image popupItem;
	public Image popupTimeBar;
	public GameObject popupCloseButton;
	public Image popupBackground;
	public Text popupTitle;
	public GameObject popupCoinsCurrency;
	public GameObject popupShellsCurrency;
	public Transform popupForward;
	public Transform popupBackwards;
	float redTextTimer;
	
	public RectTransform slots;
	public RectTransform bigTransform;
	
	public GameObject[] buyNowButtons;
	public GameObject[] speedUpButtons;
	public GameObject[] openButtons;
	public GameObject[] unlockNowButtons;
	public GameObject[] unlockButtons;
	public Text[] buyNowButtonsText;
	public Text[] unlockNowButtonsText;
	public GameObject[] buyNowButtonsCoinsCurrency;
	public GameObject[] buyNowButtonsShellsCurrency;
	
	public Image[] timeBarClock;
	public Image[] backgroundLock;
	public Image[] outlineTimeBar;
	public RectTransform[] timeBarScaler;
	public RectTransform[] buttonScaler;
	
	public Color backgroundColor;
	public Color popupTimeBarColor;
	public Color popupTimeBarColorRed;
	public Color redTextColor;
	public Color normalTextColor;
	public CanvasGroup canvasGroup;
	public CanvasGroup canvasGroupEditor;
	
	public GameObject storeGO;
	
	[HideInInspector]
	public bool openNowButtonShouldBreathe;

	public State state;
	
	float closeCooldown;
	/// <summary>
	/// Adds up frame time so that Update calls UpdateTime about once per second instead of every
	/// frame.
	/// </summary>
	float timer;
	/// <summary>
	/// Phase for the pulsing scale of the button chosen by parpadeoIndex.
	/// </summary>
	float parpadeoTimer;
	
	/// <summary>
	/// Slot whose bottle the time-left popup shows. UpdateTime and CheckParpadeo read it only while
	/// state is TimeLeftPopup.
	/// </summary>
	int slotInPopup;
	
	public Transform normalSlotsParent;
	public Transform noSpaceSlotsParent;
	
	public GameObject throwButton;
	public GameObject popupBuyNowButton;
	public GameObject popupUnlockNowButton;

	float[] redTextTimerSlots=new float[3];
	float[] bottleAnimsTime=new float[3];

	/// <summary>
	/// The pending bottle kept while the no-space popup is open: its duration, source and level. It
	/// is copied into a slot, opened directly or dropped, depending on the player's choice.
	/// </summary>
	long noSpaceTemp;
	int noSpaceSource;
	int noSpaceLvl;
	
	public Color yellowBackgroundColor;
	public Color purpleBackgroundColor;
	public Image[] unlockButtonBackground;
	
	/// <summary>
	/// Reward tuning values, created on the first opened bottle by LoadServerVars and null until
	/// then.
	/// </summary>
	static ServerFloat catProb;
	static ServerFloat treasureProb;
	static ServerFloat hardProb;
	static ServerFloat coinProb;
	static ServerInt woodBase;
	static ServerInt woodLevel;
	static ServerInt coinBase;
	static ServerInt coinLevel;
	static ServerInt hardBase;
	static ServerInt hardLevel;

	static int shellsPerLevel=1;
	
	/// <summary>
	/// Bound by Load to each slot's saved entries. temp is the bottle's duration in seconds and is
	/// -1 when the slot is empty. timeStart is the NowSeconds value at the moment the bottle was
	/// added, so the bottle is ready once now reaches timeStart+temp.
	/// </summary>
	PrefBool[] unlocked=new PrefBool[3];
	PrefLong[] temp=new PrefLong[3];
	PrefLong[] timeStart=new PrefLong[3];
	PrefInt[] source=new PrefInt[3];
	PrefInt[] lvl=new PrefInt[3];
	/// <summary>
	/// The pulsing button: 0 to 2 for a slot button, 4 for the popup buy-now button, -1 for none.
	/// Only CheckParpadeo sets it.
	/// </summary>
	int parpadeoIndex=-1;
	/// <summary>
	/// bottleAnims marks slots whose bottle is ready and should get the idle animation in Update.
	/// activeTimers marks slots whose countdown UpdateTime still advances.
	/// </summary>
	bool[] bottleAnims=new bool[3];
	bool[] activeTimers=new bool[3];
	
	/// <summary>
	/// Adds this component to BackStackAndroid.stack before the base registration. Each
	/// popup-showing method calls this first.
	/// </summary>
	public override void Suscribe() 
	{
		BackStackAndroid.stack.Add(this);
		base.Suscribe();
	}
	
	/// <summary>
	/// Closes the open popup and returns to Normal. It does nothing in Normal state, and nothing
	/// while the tutorial phase is 6, so that popup stays open.
	/// </summary>
	public override void Back()
	{
		if(state==State.TimeLeftPopup||state==State.BuySlotPopup||state==State.NoSpacePopup)
		{
			if(GeneralStats.tutorialPhase.content!=6)
			{
				MelvovexAudio.WEvent("button");
				if(state==State.NoSpacePopup)
				{
					// Closing the no-space popup drops the pending bottle and sets lastThrow 120
					// to 179 seconds past now, because integer Random.Range excludes the upper
					// bound.
					GeneralStats.lastThrow.SetValue(GeneralStats.NowSeconds()+Random.Range(120,180),false);
				}
				popup.SetActive(false);
				UIController.instance.ClosedMenu();
				state=State.Normal;
				// Brings back the lower HUD that ShowNoSpacePopup hid. The check skips this when
				// the HUD was never hidden.
				if(!UIController.instance.lowerHUD.blocksRaycasts)
				{
					UIController.instance.lowerHUD.alpha=1.0f;
					UIController.instance.lowerHUD.blocksRaycasts=true;
					UIController.instance.lowerHUD.interactable=true;
				}
				// Buttons are rebuilt after state is back to Normal, so each slot shows its
				// normal-mode button again, and the strip shrinks back to the normal layout.
				UpdateBuyNowSlotButtons();
				ChangeSlotsSize(false);
				CheckParpadeo();
				base.Back();
			}
		}
	}
	public void Initialize()
	{
		// Load must run first. The button updates below read the pref arrays, and those entries
		// are null until Load fills them.
		Load();
		ChangeSlotsSize(false);
		UpdateBuyNowSlotButtons();
	}
	
	/// <summary>
	/// Refreshes every slot's buttons for the current state, then reselects the pulsing button
	/// because what is affordable or ready may have changed.
	/// </summary>
	public void UpdateBuyNowSlotButtons()
	{
		for(int i=0;i<3;i++)
			UpdateBuyNowSlotButtonsState(i);
		CheckParpadeo();
	}
	void Update () {
		
		timer+=Time.deltaTime;
		// Timers do not tick during tutorial phase 6.
		if(timer>1&&GeneralStats.tutorialPhase.content!=6)
		{
			timer=0;
			UpdateTime();
		}
		
		// PingPong(t*2,1) goes 0 to 1 and back every second, so the chosen button's scale swings
		// between 0.9 and 1.1 once per second. Index 4 scales the popup button; 0 to 2 scale the
		// parent of that slot's button.
		if(parpadeoIndex>-1)
		{
			parpadeoTimer+=Time.deltaTime;
			if(parpadeoIndex==4)
				popupBuyNowButton.transform.localScale=Vector3.one*Mathf.Lerp(0.9f,1.1f,Mathf.PingPong(parpadeoTimer*2.0f,1.0f));
			else
				buttonScaler[parpadeoIndex].parent.localScale=Vector3.one*Mathf.Lerp(0.9f,1.1f,Mathf.PingPong(parpadeoTimer*2.0f,1.0f));
		}
		for(int i=0;i<3;i++)
		{
			// GameControl.Idle returns the slot's updated animation time, which is stored for the
			// next frame.
			if(bottleAnims[i])
				bottleAnimsTime[i]=GameControl.instance.Idle(items[i].gameObject,items[i].transform.localScale.z,bottleAnimsTime[i],0.98f,1.05f,2.5f);
		}
		
		if(closeCooldown>0)
			closeCooldown-=Time.deltaTime;
	}
	
	void Load()
	{
		for(int i=0;i<3;i++)
		{
			// Each slot's prefs sit under the key "0", "1" or "2" in GeneralStats.bottleSlots.
			PrefParent bottle=(GeneralStats.bottleSlots.prefs[i.ToString()] as PrefParent);
			unlocked[i]=bottle.prefs["unlocked"] as PrefBool;
			temp[i]=bottle.prefs["temp"] as PrefLong;
			timeStart[i]=bottle.prefs["timeStart"] as PrefLong;
			source[i]=bottle.prefs["source"] as PrefInt;
			lvl[i]=bottle.prefs["lvl"] as PrefInt;
		}
		// Slot 0 is unlocked on every load, so at least one slot is always usable.
		if(!unlocked[0].content)
			UnlockSlot(0);
		for(int i=0;i<3;i++)
		{
			if(unlocked[i].content)
			{
				// A positive duration means a stored bottle. Its countdown resumes if the end time
				// is still ahead; otherwise it shows as finished at once.
				if(temp[i].content>0)
				{
					AddItem(i);
					if(GeneralStats.NowSeconds()<timeStart[i].content+temp[i].content)
					{
						StartTime(i);
					}else
					{
						Finishtime(i);
					}
				}else
				{
					UnlockSlot(i);
				}
			}else
			{
				LockSlot(i);
			}
		}
		
		UpdateTime();
	}
	
	
	
	/// <summary>
	/// Places a newly fished bottle in the first unlocked slot whose temp is negative. For example,
	/// with slot 0 full and slot 1 empty, the bottle goes into slot 1.
	/// </summary>
	public void BottleFished(int _source, int _lvl, long _temp)
	{
		int slot=-1;
		for(int i=0;i<3&&slot==-1;i++)
		{
			if(unlocked[i].content&&temp[i].content<0)
				slot=i;
		}
		// During tutorial phase 6, slot 0 is used whatever it holds.
		if(GeneralStats.tutorialPhase.content==6)
			slot=0;
		
		// With no free slot, the bottle waits in the noSpace fields until the popup choice uses or
		// drops it.
		if(slot==-1)
		{
			noSpaceSource=_source;
			noSpaceLvl=_lvl;
			noSpaceTemp=_temp;
			ShowNoSpacePopup();
		}else
		{
			AddItemToSlot(_source,_lvl,_temp,slot);
			ShowPopupForSlot(slot);
		}
	}
	
	public void CloseNormalPopup()
	{
		Back();
	}
	/// <summary>
	/// Throwing the pending bottle away is the same as closing: Back in the no-space state drops
	/// the bottle and sets lastThrow.
	/// </summary>
	public void ThrowButton()
	{
		Back();
	}
	
	public void BackgroundButton()
	{
		// A tap outside closes every popup except the no-space one, which needs an explicit
		// choice.
		if(state!=State.NoSpacePopup)
			Back();
	}
	
	/// <summary>
	/// Resizes the slot strip to a fraction of bigTransform's width, keeps its current aspect ratio
	/// and reparents it. With bigTransform 1000 wide and slots 400×200, big gives 600×300 and
	/// normal gives 470×235. The time bars and buttons inside each slot are rescaled to match.
	/// </summary>
	void ChangeSlotsSize(bool big)
	{
		if(big)
		{
			float aspect=slots.sizeDelta.x/slots.sizeDelta.y;
			slots.sizeDelta=new Vector2(bigTransform.sizeDelta.x*0.6f,bigTransform.sizeDelta.x*0.6f/aspect);
			slots.transform.SetParent(noSpaceSlotsParent);
			
			foreach(RectTransform rt in timeBarScaler)
			{
				rt.localScale=new Vector3(0.134f,0.134f,0.134f);
			}
			foreach(RectTransform rt in buttonScaler)
			{
				rt.localScale=new Vector3(0.145f,0.145f,0.145f);
			}
		}else
		{
			float aspect=slots.sizeDelta.x/slots.sizeDelta.y;
			slots.sizeDelta=new Vector2(bigTransform.sizeDelta.x*0.47f,bigTransform.sizeDelta.x*0.47f/aspect);
			slots.transform.SetParent(normalSlotsParent);
			
			foreach(RectTransform rt in timeBarScaler)
			{
				rt.localScale=new Vector3(0.1f,0.1f,0.1f);
			}
			foreach(RectTransform rt in buttonScaler)
			{
				rt.localScale=new Vector3(0.117f,0.117f,0.117f);
			}
		}
	}
	
	/// <summary>
	/// Handles a slot tap. In Normal state, a running bottle opens its time-left popup, a finished
	/// bottle is opened and its slot emptied, and a locked slot offers the unlock popup. In the
	/// no-space popup, a finished slot swaps: the pending bottle takes the slot and the old bottle
	/// is opened.
	/// </summary>
	public void SlotButton(int slot)
	{
		if(unlocked[slot].content)
		{
			if(temp[slot].content>-1)
			{
				if(activeTimers[slot]&&state==State.Normal)
				{
					MelvovexAudio.WEvent("button");
					MelvovexAudio.WEvent("popup");
					ShowPopupForSlot(slot);
				}else if(GeneralStats.NowSeconds()>timeStart[slot].content+temp[slot].content)
				{
					if(state==State.Normal)
					{
						MelvovexAudio.WEvent("button");
						
						OpenBottleSequence(source[slot].content,lvl[slot].content,temp[slot].content);
						// Setting -1 and 0 marks the slot empty. OpenBottleSequence already
						// received the old values.
						temp[slot].SetValue(-1,false);
						timeStart[slot].SetValue(-1,false);
						source[slot].SetValue(0,false);
						lvl[slot].SetValue(0,false);
						
						UnlockSlot(slot);
						UpdateBuyNowSlotButtonsState(slot);
					}else if(state==State.NoSpacePopup)
					{
						MelvovexAudio.WEvent("button");
						// The slot's values are copied first, because AddItemToSlot overwrites
						// them with the pending bottle before the old bottle is opened.
						long auxTemp=temp[slot].content;
						int auxSource=source[slot].content;
						int auxLvl=lvl[slot].content;
						if(temp[slot].content>-1)
							AddItemToSlot(noSpaceSource,noSpaceLvl,noSpaceTemp,slot);
						// Back runs before the opening, so the popup is closed and state is Normal
						// when the reward sequence starts.
						Back();
						OpenBottleSequence(auxSource,auxLvl,auxTemp);
						UpdateBuyNowSlotButtonsState(slot);
					}
				}
			}
		}else
		{
			if(state==State.Normal)
			{
				MelvovexAudio.WEvent("button");
				ShowPopupNewSlot();
			}
		}
		
	}
	
	/// <summary>
	/// Shows the unlock-slot popup with only the unlock-now button visible and the timer area
	/// hidden. The price from PriceForSlot turns red when hard coins fall short.
	/// </summary>
	void ShowPopupNewSlot()
	{
		closeCooldown=0.5f;
		
		Suscribe();
		UIController.instance.ChangeState(UIState.PopUp);
		state=State.BuySlotPopup;
		
		if(throwButton.activeSelf)
			throwButton.SetActive(false);
		if(popupBuyNowButton.activeSelf)
			popupBuyNowButton.SetActive(false);
		if(!popupUnlockNowButton.activeSelf)
			popupUnlockNowButton.SetActive(true);
		
		popupUnlockPrice.text=PriceForSlot().ToString();
		popupTitle.text=Localization.GetText("boat_slots",0,false);
		popupText.text=Localization.GetText("boat_slots",1,false);
		popupText.color=normalTextColor;
		if(!popupCloseButton.activeSelf)
			popupCloseButton.SetActive(true);
		
		if(GeneralStats.hardCoins.content<PriceForSlot())
			popupUnlockPrice.color=Color.red;
		else
			popupUnlockPrice.color=Color.white;
		
		MelvovexAudio.WEvent("popup");
		popup.SetActive(true);
		popup.transform.SetParent(popupBackwards);
		
		ChangeSlotsSize(false);
		
		popupItem.sprite=bottleSprites[0];
		// The background is opaque in this popup and transparent in the bottle popups.
		popupBackground.color=new Color(popupBackground.color.r,popupBackground.color.g,popupBackground.color.b,1.0f);
		if(popupTimeGO.activeSelf)
			popupTimeGO.SetActive(false);
		UpdateBuyNowSlotButtons();
	}
	
	/// <summary>
	/// Handles the popup's main buy button for each popup state. When the player can't pay, the
	/// store opens with a callback that recolours the popup price later. Otherwise shells are
	/// spent, and then the bottle is opened or a slot is unlocked.
	/// </summary>
	public void OpenNowNormalPopup()
	{
		closeCooldown=0.5f;
		if(state==State.TimeLeftPopup)
		{
			int slot=slotInPopup;
			// The price uses the seconds already elapsed, so the cost falls as the timer runs.
			if(!CheckPriceForTime(temp[slot].content,GeneralStats.NowSeconds()-timeStart[slot].content,lvl[slot].content))
			{
				MelvovexAudio.WEvent("button");
				redTextTimer=1.0f;
				UnityEvent callback=new UnityEvent();
				callback.AddListener(UpdateBuyNowPopupButton);
				GameControl.instance.OpenStore().callbackList.Add(callback);
			}else
			{
				
				// Seconds remaining, reported to analytics together with the price.
				long auxTime=(temp[slot].content-(GeneralStats.NowSeconds()-timeStart[slot].content));
				StaticAnalytics.BoughtBottle((RelicMeta.Zone)GeneralStats.currentZone.content,(int)auxTime,PriceForTime(temp[slot].content,GeneralStats.NowSeconds()-timeStart[slot].content,lvl[slot].content));
				PayPriceForTime(temp[slot].content,GeneralStats.NowSeconds()-timeStart[slot].content,lvl[slot].content);
				DailySystem.QuestEvent(QuestType.SpeedUpBottle,1);
				Tutorial.instance.OpenNowBuyed();
				Back();
				OpenBottleSequence(source[slot].content,lvl[slot].content,temp[slot].content);
				temp[slot].SetValue(-1,false);
				timeStart[slot].SetValue(-1,false);
				source[slot].SetValue(0,false);
				lvl[slot].SetValue(0,false);
				UnlockSlot(slot);
				UpdateBuyNowSlotButtonsState(slot);
			}
		}else if(state==State.NoSpacePopup)
		{
			// The pending bottle has not started, so its price uses 0 elapsed and the current
			// level index instead of a stored level.
			if(!CheckPriceForTime(noSpaceTemp,0,GeneralStats.GetCurrentLevel().index))
			{
				MelvovexAudio.WEvent("button");
				redTextTimer=1.0f;
				UnityEvent callback=new UnityEvent();
				callback.AddListener(UpdateTime);
				callback.AddListener(UpdateBuyNowPopupButton);
				
				GameControl.instance.OpenStore().callbackList.Add(callback);
			}else
			{
				
				DailySystem.QuestEvent(QuestType.SpeedUpBottle,1);
				Back();
				StaticAnalytics.BoughtBottle((RelicMeta.Zone)GeneralStats.currentZone.content,(int)noSpaceTemp,PriceForTime(noSpaceTemp,0,GeneralStats.GetCurrentLevel().index));
				PayPriceForTime(noSpaceTemp,0,GeneralStats.GetCurrentLevel().index);
				OpenBottleSequence(noSpaceSource,noSpaceLvl,noSpaceTemp);
				// The pending bottle never goes into a slot, so it is counted here instead of
				// through AddItemToSlot.
				CountBottle();
			}
		}else if(state==State.BuySlotPopup)
		{
			if(GeneralStats.hardCoins.content<PriceForSlot())
			{
				MelvovexAudio.WEvent("button");
				UnityEvent callback=new UnityEvent();
				callback.AddListener(UpdateBuyNowPopupButton);
				GameControl.instance.OpenStore().callbackList.Add(callback);
			}else
			{
				MelvovexAudio.WEvent("buy");
				GeneralStats.AddHard(-PriceForSlot());
				// Picks the first locked slot in slot order.
				int slot=-1;
				for(int i=0;i<3&&slot==-1;i++)
				{
					if(!unlocked[i].content)
						slot=i;
				}
				UnlockSlot(slot);
				Back();
			}
		}
		CheckParpadeo();
	}
	
	
	/// <summary>
	/// Shell price. aux is the whole hours left after one minute is taken off, with integer
	/// division truncating toward zero. The level factor is 2*(min(lvl+1,39)/5)+1, which runs from
	/// 1 up to 15 at level index 34 and above. Example: 7200 s total, 0 elapsed, lvl 10 gives aux
	/// (7140/60)/60=1 and factor 2*(11/5)+1=5, so the price is 2*5=10. Up to 3659 s left gives aux
	/// 0, so the price is just the level factor.
	/// </summary>
	static int GetShellsPrice(long totalTime,long elapsedTime, int lvl)
	{
	int price=1;
	int aux=(int)(((totalTime-elapsedTime-60)/60)/60);
	price=(1+aux)*((2*(Mathf.Min(lvl+1,39)/5))+1);
		return price;
	}
	
	/// <summary>
	/// True when the hard coin balance covers the price.
	/// </summary>
	public static bool CheckPriceForTime(long totalTime,long elapsedTime, int lvl)
	{
		int price=GetShellsPrice(totalTime,elapsedTime,lvl);
		return price<=GeneralStats.hardCoins.content;
	}
	/// <summary>
	/// Returns false for every input, so callers show the shells icon and compare prices against
	/// hard coins.
	/// </summary>
	public static bool PriceCurrencyIsCoins(long totalTime,long elapsedTime)
	{
		return false;
	}
	public static int PriceForTime(long totalTime,long elapsedTime, int lvl)
	{
		return GetShellsPrice(totalTime,elapsedTime,lvl);
	}
	public static void PayPriceForTime(long totalTime,long elapsedTime, int lvl)
	{
		MelvovexAudio.WEvent("buy");
		GeneralStats.AddHard(-GetShellsPrice(totalTime,elapsedTime,lvl));
	}
	
	/// <summary>
	/// 40 shells while slot 1 is still locked, 100 once it is unlocked.
	/// </summary>
	int PriceForSlot()
	{
		if(!unlocked[1].content)
			return 40;
		else return 100;
	}

	
	/// <summary>
	/// Opens the time-left popup for a slot's bottle. Tutorial phase 6 hides the close button, and
	/// phases 11 and 12 hide the buy-now button. The UpdateTime call below fills in the price, the
	/// timer text and the bar.
	/// </summary>
	public void ShowPopupForSlot(int slot)
	{
		closeCooldown=0.5f;
		
		Suscribe();
		UIController.instance.ChangeState(UIState.PopUp);
		state=State.TimeLeftPopup;
		slotInPopup=slot;
		
		popup.SetActive(true);
		popup.transform.SetParent(popupBackwards);
		
		if(throwButton.activeSelf)
			throwButton.SetActive(false);
		if(!popupBuyNowButton.activeSelf)
			popupBuyNowButton.SetActive(true);
		if(popupUnlockNowButton.activeSelf)
			popupUnlockNowButton.SetActive(false);

		if(!popupCloseButton.activeSelf)
			popupCloseButton.SetActive(true);
		if(GeneralStats.tutorialPhase.content==6)
			popupCloseButton.SetActive(false);
		
		if(GeneralStats.tutorialPhase.content==11 || GeneralStats.tutorialPhase.content==12)
			popupBuyNowButton.SetActive(false);
		
		popupTimeBar.color=popupTimeBarColor;
		popupTitle.text=Localization.GetText("boat_slots",2,false);
		popupText.text=Localization.GetText("boat_slots",3,false);
		popupText.color=normalTextColor;
		// bottleSprites is indexed by the bottle's source, so every source value needs a sprite.
		popupItem.sprite=bottleSprites[source[slot].content];
		popupBackground.color=new Color(popupBackground.color.r,popupBackground.color.g,popupBackground.color.b,0.0f);
		if(!popupTimeGO.activeSelf)
			popupTimeGO.SetActive(true);
		UpdateTime();
		UpdateBuyNowSlotButtons();
	}
	
	/// <summary>
	/// Shows the no-space popup for the pending bottle. The lower HUD is hidden, the popup goes
	/// under popupForward, and the slot strip is enlarged into noSpaceSlotsParent so its per-slot
	/// buttons can swap, speed up or unlock.
	/// </summary>
	public void ShowNoSpacePopup()
	{
		closeCooldown=0.5f;
		
		Suscribe();
		UIController.instance.ChangeState(UIState.PopUp);
		state=State.NoSpacePopup;
		
		if(UIController.instance.lowerHUD.blocksRaycasts==true)
		{
			UIController.instance.lowerHUD.alpha=0.0f;
			UIController.instance.lowerHUD.blocksRaycasts=false;
			UIController.instance.lowerHUD.interactable=false;
		}
		
		popup.SetActive(true);
		popup.transform.SetParent(popupForward);
		slots.transform.SetParent(noSpaceSlotsParent);
		
		if(!throwButton.activeSelf)
			throwButton.SetActive(true);
		if(!popupBuyNowButton.activeSelf)
			popupBuyNowButton.SetActive(true);
		if(popupUnlockNowButton.activeSelf)
			popupUnlockNowButton.SetActive(false);
		if(popupCloseButton.activeSelf)
			popupCloseButton.SetActive(false);
		
		popupTimeBar.color=popupTimeBarColorRed;
		
		popupTitle.text=Localization.GetText("boat_slots",2,false);
		// The bar is shown full because the pending bottle has not started counting.
		popupTimeBarGO.transform.localScale=new Vector3(1,popupTimeBarGO.transform.localScale.y,popupTimeBarGO.transform.localScale.z);
		popupCoinsCurrency.SetActive(PriceCurrencyIsCoins(noSpaceTemp,0));
		popupShellsCurrency.SetActive(!PriceCurrencyIsCoins(noSpaceTemp,0));
		popupBuyText.text=PriceForTime(noSpaceTemp,0,GeneralStats.GetCurrentLevel().index).ToString();
		popupTimeText.text=GeneralStats.TimeLeftToString(noSpaceTemp);
		popupBuyText.color=CheckPriceForTime(noSpaceTemp,0,GeneralStats.GetCurrentLevel().index)?Color.white:Color.red;
		popupText.text=Localization.GetText("boat_slots",4,false);
		popupText.color=redTextColor;
		popupItem.sprite=bottleSprites[noSpaceSource];
		popupBackground.color=new Color(popupBackground.color.r,popupBackground.color.g,popupBackground.color.b,0.0f);
		if(!popupTimeGO.activeSelf)
			popupTimeGO.SetActive(true);
		
		ChangeSlotsSize(true);
		
		// state must already be NoSpacePopup here, since UpdateBuyNowSlotButtonsState shows the
		// buy-now and unlock-now slot buttons only in that state.
		UpdateBuyNowSlotButtons();
		CheckParpadeo();
	}
	
	/// <summary>
	/// Chooses the one button that pulses and resets the scale of all others. Every unlock button
	/// background starts yellow; only a slot chosen in the map, popup or menu case turns purple.
	/// </summary>
	public void CheckParpadeo()
	{
		parpadeoIndex=-1;

		
		for(int i=0; i<3; i++)
		{
			unlockButtonBackground[i].color = yellowBackgroundColor;
		}

		// In the no-space popup the candidates are the popup's own buy button (index 4), each
		// running slot's buy-now price, a finished slot, and unlocking a locked slot. The cheapest
		// affordable candidate wins, a coin price outranks any shells price, and a finished slot
		// ends the search and wins. Example: with 12 shells, a popup price of 5 and slot 1 at 3,
		// slot 1 pulses; if slot 2 is finished, slot 2 pulses instead.
		if (state==State.NoSpacePopup)
		{
			bool stop = false;
			bool currencyCoins = false;
			int minPrice = int.MaxValue;
			bool thisCoins=PriceCurrencyIsCoins(noSpaceTemp,0);
			int thisPrice=PriceForTime(noSpaceTemp,0,GeneralStats.GetCurrentLevel().index);
			
			if(thisCoins)
			{
				if(thisPrice<=GeneralStats.coins.content)
				{
					minPrice=thisPrice;
					parpadeoIndex=4;
					currencyCoins=true;
				}
			}else
			{
				if(thisPrice<=GeneralStats.hardCoins.content)
				{
					minPrice=thisPrice;
					parpadeoIndex=4;
				}
			}

			for(int i=0;i<3&&!stop;i++)
			{
				if(unlocked[i].content)
				{
					if(temp[i].content>0)
					{
						if(GeneralStats.NowSeconds()<timeStart[i].content+temp[i].content)
						{
							bool currIsCoins=PriceCurrencyIsCoins(temp[i].content,GeneralStats.NowSeconds()-timeStart[i].content);
							int currPrice=PriceForTime(temp[i].content,GeneralStats.NowSeconds()-timeStart[i].content,lvl[i].content);
							if(currIsCoins)
							{
								if(currencyCoins)
								{
									if(minPrice>currPrice&&currPrice<=GeneralStats.coins.content)
									{
										minPrice=currPrice;
										parpadeoIndex=i;
									}
								}else
								{
									if(currPrice<=GeneralStats.coins.content)
									{
										currencyCoins=true;
										parpadeoIndex=i;
										minPrice=currPrice;
									}
								}
							}else
							{
								if(!currencyCoins&&minPrice>currPrice&&currPrice<=GeneralStats.hardCoins.content)
								{
									minPrice=currPrice;
									parpadeoIndex=i;
								}
							}
						}else // TIME FINISHED
						{
							stop=true;
							parpadeoIndex=i;
						}
					}
				}else
				{
					if(!currencyCoins)
					{
						int auxPrice=PriceForSlot();
						if(minPrice>auxPrice&&auxPrice<=GeneralStats.hardCoins.content)
						{
							minPrice=auxPrice;
							parpadeoIndex=i;
						}
					}
				}
			}
			
		}else if(state==State.TimeLeftPopup)
		{
			// Here only the popup's own buy button can pulse, and only when the remaining time is
			// affordable.
			if(GeneralStats.hardCoins.content>=PriceForTime(temp[slotInPopup].content,GeneralStats.NowSeconds()-timeStart[slotInPopup].content,lvl[slotInPopup].content))
			{
				parpadeoIndex=4;
			}
		}else if(UIController.uiState==UIState.Map||UIController.uiState==UIState.PopUp || UIController.uiState==UIState.Menu)
		{
			// Otherwise, on the map, in a popup or in a menu, the first locked slot the player can
			// afford pulses.
			bool done = false;
			for(int i=0; i<3 && !done;i++)
			{
				if(!unlocked[i].content && GeneralStats.hardCoins.content>=PriceForSlot())
				{
					parpadeoIndex=i;
					unlockButtonBackground[i].color = purpleBackgroundColor;
					done = true;
				}
			}
		}
		// Buttons that were not chosen are set back to scale 1, because Update stops scaling a
		// button once the index moves away from it.
		for(int i=0;i<3;i++)
		{
			if(parpadeoIndex!=i)
				buttonScaler[i].parent.localScale=Vector3.one;
		}
		
		if(parpadeoIndex!=4)
			popupBuyNowButton.transform.localScale=Vector3.one;
	}
	
	/// <summary>
	/// Store callback that recolours the popup price, red when unaffordable. It does nothing in
	/// TimeLeftPopup, where UpdateTime sets that colour.
	/// </summary>
	public void UpdateBuyNowPopupButton()
	{
		if(state==State.NoSpacePopup)
		{
			popupBuyText.color=CheckPriceForTime(noSpaceTemp,0,GeneralStats.GetCurrentLevel().index)?Color.white:Color.red;
		}else if(state==State.BuySlotPopup)
		{
			if(GeneralStats.hardCoins.content<PriceForSlot())
			{
				popupUnlockPrice.color=Color.red;
			}else
			{
				popupUnlockPrice.color=Color.white;
			}
		}
	}
	
	/// <summary>
	/// Handles a slot's small button. Slot 0 always responds; slots 1 and 2 respond only while
	/// Tutorial.veilActive is false. In the no-space popup it splits by the slot's state; in any
	/// other state it acts as a slot tap.
	/// </summary>
	public void BuyNowButton(int i)
	{
		if(i==0||((i==1||i==2)&&!Tutorial.veilActive))
		{
		long now=GeneralStats.NowSeconds();
		if(state==State.NoSpacePopup)
		{
			// Running bottle the player can't afford: opens the store with callbacks that refresh
			// timers and the popup price.
			if(unlocked[i].content && temp[i].content>-1 && now<timeStart[i].content+temp[i].content && !CheckPriceForTime(temp[i].content,now-timeStart[i].content,lvl[i].content))
			{
				MelvovexAudio.WEvent("button");
				redTextTimerSlots[i]=1.0f;
				
				UnityEvent callback=new UnityEvent();
				callback.AddListener(UpdateTime);
				callback.AddListener(UpdateBuyNowPopupButton);
				GameControl.instance.OpenStore().callbackList.Add(callback);
			}else if(unlocked[i].content && temp[i].content>-1 && now<timeStart[i].content+temp[i].content &&CheckPriceForTime(temp[i].content,now-timeStart[i].content,lvl[i].content))
			{
				// Affordable running bottle: pays for its remaining time, puts the pending bottle
				// in the slot and opens the old one from copies taken before AddItemToSlot
				// overwrites the slot.
				StaticAnalytics.BoughtBottle((RelicMeta.Zone)source[i].content,(int)(temp[i].content-(now-timeStart[i].content)),PriceForTime(temp[i].content,now-timeStart[i].content,lvl[i].content));
				PayPriceForTime(temp[i].content,now-timeStart[i].content,lvl[i].content);
				DailySystem.QuestEvent(QuestType.SpeedUpBottle,1);
				long auxTemp=temp[i].content;
				int auxSource=source[i].content;
				int auxLvl=lvl[i].content;
				if(temp[i].content>-1)
					AddItemToSlot(noSpaceSource,noSpaceLvl,noSpaceTemp,i);
				Back();
				OpenBottleSequence(auxSource,auxLvl,auxTemp);
				UpdateBuyNowSlotButtonsState(i);
			}else if(unlocked[i].content && temp[i].content>-1 && now>=timeStart[i].content+temp[i].content )
			{
				// Finished bottle: swapped with the pending bottle at no cost.
				MelvovexAudio.WEvent("button");
				long auxTemp=temp[i].content;
				int auxSource=source[i].content;
				int auxLvl=lvl[i].content;
				if(temp[i].content>-1)
					AddItemToSlot(noSpaceSource,noSpaceLvl,noSpaceTemp,i);
				Back();
				OpenBottleSequence(auxSource,auxLvl,auxTemp);
				UpdateBuyNowSlotButtonsState(i);
			}else if(!unlocked[i].content)
			{
				if(GeneralStats.hardCoins.content>=PriceForSlot())
				{
					// Locked slot: buys it and places the pending bottle straight in;
					// AddItemToSlot counts the bottle.
					MelvovexAudio.WEvent("buy");
					GeneralStats.AddHard(-PriceForSlot());
					UnlockSlot(i);
					AddItemToSlot(noSpaceSource,noSpaceLvl,noSpaceTemp,i);
					Back();
				}else{
					MelvovexAudio.WEvent("button");
					UnityEvent callback=new UnityEvent();
					callback.AddListener(UpdateTime);
					callback.AddListener(UpdateBuyNowPopupButton);
					GameControl.instance.OpenStore().callbackList.Add(callback);
				}
			}
			
		}else
		{
			SlotButton(i);
		}
		}
	}

	/// <summary>
	/// Opens a bottle and decides its reward. Every call adds 100 XP and raises openedBottles and
	/// the OpenBottle quest. Tutorial phases 7 and 14 force a skin and phase 12 forces a cat;
	/// otherwise one roll picks a cat, treasure or skin. The result goes to StartBottleAnimation as
	/// whichReward (1 cat, 2 treasure, 3 skin), with catId set only for cats.
	/// </summary>
	public void OpenBottleSequence(int _source, int _lvl, long _temp)
	{
		LoadServerVars();
		
		DailySystem.QuestEvent(QuestType.OpenBottle,1);
		GeneralStats.openedBottles.SetValue(GeneralStats.openedBottles.content+1,false);
		GCenter.CalcPercents(0);
		
		float prob=Random.Range(0.0f,1.0f);
		GameControl.instance.AddXP(100);
		
		// Drawn before the branches, so the cat tutorial and the cat roll share it. The roll
		// branch checks it for null.
		CatMeta cat=GeneralStats.GetRandomCat(_source);
		
		int whichReward=0;
		int catId=0;
		bool tutorialFirstSkin =(GeneralStats.tutorialPhase.content==7);
		bool tutorialCat =(GeneralStats.tutorialPhase.content==12);
		bool tutorialSkin = (GeneralStats.tutorialPhase.content==14);
		if(tutorialFirstSkin)
		{
			Tutorial.instance.BottleOppened();
			whichReward=3;
			SkinMeta skin=GeneralStats.GetRandomLockedSkin(true,false);
			skin.AddOne();
			bool newSkin=skin.state.content==-1;
			GeneralStats.newCatsAndSkins.SetValue(GeneralStats.newCatsAndSkins.content+1,false);
			// Popups are queued, so each lambda runs later. The rate popup's conditions are
			// checked again inside its lambda when it runs.
			UIController.instance.queue.Add(()=>{
				MelvovexAudio.WEvent("popup");
				PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin,newSkin,true,false, false, false, false);
			});
			if(newSkin)
			{
				UIController.instance.queue.Add(()=>
				{
					if(GeneralStats.lastRateShowed.content+86400<GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content
						   && GeneralStats.newCatsAndSkins.content >=5 && GeneralStats.idSkins[172].state.content==0)
						{
							MelvovexAudio.WEvent("popup");
							PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
						}
				});
			}
		}else if(tutorialCat)
		{
			Tutorial.instance.BottleOppened();
			
			cat.AddOne();
			GeneralStats.newCatsAndSkins.SetValue(GeneralStats.newCatsAndSkins.content+1,false);
			whichReward=1;
			catId=cat.id;
			UIController.instance.queue.Add(()=>{
				MelvovexAudio.WEvent("popup");
				PopupPool.Instance.ReusePopup<CatPopup>().PrepareForCat(cat, cat.state.content==-1, true, false, false);
			});
			if(cat.state.content==-1)
			{
				UIController.instance.queue.Add(()=>
				{
					if(GeneralStats.lastRateShowed.content+86400<GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content
						   && GeneralStats.newCatsAndSkins.content >=5 && GeneralStats.idSkins[172].state.content==0)
						{
							MelvovexAudio.WEvent("popup");
							PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
						}
				});
			}
		}else if(tutorialSkin)
		{
			SkinMeta skin=GeneralStats.GetRandomLockedSkin(true,false);
			skin.AddOne();
			Tutorial.instance.BottleOppened();
			bool newSkin=skin.state.content==-1;
			whichReward=3;
			GeneralStats.newCatsAndSkins.SetValue(GeneralStats.newCatsAndSkins.content+1,false);
			UIController.instance.queue.Add(()=>{
				MelvovexAudio.WEvent("popup");
				PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin,newSkin,true,false, false, false, false);
			});
			if(newSkin)
			{
				UIController.instance.queue.Add(()=>
				{
					if(GeneralStats.lastRateShowed.content+86400<GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content
						   && GeneralStats.newCatsAndSkins.content >=5 && GeneralStats.idSkins[172].state.content==0)
						{
							MelvovexAudio.WEvent("popup");
							PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
						}
				});
			}
		}else if(prob<catProb.content && (cat!=null)&&_temp!=Fishing.finalBucle[Fishing.finalBucle.Length-1])
		{
			// Reached when prob is below catProb, a cat is available and _temp differs from the
			// last Fishing.finalBucle entry. If the values match those passed in LoadServerVars
			// (catProb 0.2, treasureProb 0.6), a roll of 0.1 gives a cat, 0.5 treasure and 0.9 a
			// skin.
			cat.AddOne();
			GeneralStats.newCatsAndSkins.SetValue(GeneralStats.newCatsAndSkins.content+1,false);
			whichReward=1;
			catId=cat.id;
			
			GeneralStats.catsSaved.SetValue(GeneralStats.catsSaved.content+1,false);
			GCenter.CalcPercents(1);
			UIController.instance.queue.Add(()=>{
				MelvovexAudio.WEvent("popup");
				PopupPool.Instance.ReusePopup<CatPopup>().PrepareForCat(cat, cat.state.content==-1, true, false, false);
			});
			// The rate popup is queued only when the cat is new and the rate conditions already
			// hold; otherwise an interstitial is flagged.
			if(cat.state.content==-1
				&& GeneralStats.lastRateShowed.content+86400<GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content
					&& GeneralStats.newCatsAndSkins.content >=5 && GeneralStats.idSkins[172].state.content==0)
			{
				UIController.instance.queue.Add(()=>
				{
					if(GeneralStats.lastRateShowed.content+86400<GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content
						   && GeneralStats.newCatsAndSkins.content >=5 && GeneralStats.idSkins[172].state.content==0)
						{
							MelvovexAudio.WEvent("popup");
							PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
						}
				});
			}else
			{
				UIController.doInterstitial=true;
				UIController.interstitialLocation="lc9";
			}
		}else
		{
			whichReward=2;
			// The skin is drawn first. When none comes back (null), the treasure branch runs
			// whatever the roll.
			SkinMeta skin=GeneralStats.GetRandomLockedSkin(true,_temp==Fishing.finalBucle[Fishing.finalBucle.Length-1]);
			if((prob<catProb.content+treasureProb.content  && _temp!=Fishing.finalBucle[Fishing.finalBucle.Length-1])|| skin==null)//TREASURE
			{
				// A second roll picks the treasure type: below hardProb gives hard coins, below
				// hardProb+coinProb gives coins, anything else gives wood. Amounts grow with
				// min(level index+1,39)/10, which is 0 to 3. Example at level index 19 with base
				// and level values 5,5 / 50,50 / 100,0: max(5,2*5)=10 hard coins, 50+2*50=150
				// coins, or 100 wood.
				float treasureProbability=Random.Range(0.0f,1.0f);
				if(treasureProbability<hardProb.content)
				{
					int auxBonus=(Mathf.Max((hardBase.content),(Mathf.Min(GeneralStats.GetCurrentLevel().index+1,39)/10)*hardLevel.content));
					GeneralStats.AddHard(auxBonus);
					UIController.instance.queue.Add(()=>{
						MelvovexAudio.WEvent("popup");
						PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(auxBonus, false);
					});
				}else if(treasureProbability<hardProb.content+coinProb.content)
				{
					int auxBonus=coinBase.content+(Mathf.Min(GeneralStats.GetCurrentLevel().index+1,39)/10)*coinLevel.content;
					GeneralStats.AddCoins(auxBonus);
					UIController.instance.queue.Add(()=>{
						MelvovexAudio.WEvent("popup");
						PopupPool.Instance.ReusePopup<FishingPopup>().Money(auxBonus, false);
					});
				}else
				{
					int auxBonus=woodBase.content+(Mathf.Min(GeneralStats.GetCurrentLevel().index+1,39)/10)*woodLevel.content;
					GeneralStats.AddWood(auxBonus);
					UIController.instance.queue.Add(()=>{
						MelvovexAudio.WEvent("popup");
						PopupPool.Instance.ReusePopup<FishingPopup>().Wood(auxBonus, 2);
					});
				}
				
				UIController.doInterstitial=true;
				UIController.interstitialLocation="lc10";
			}else
			{
				skin.AddOne();
				// While the entry at index 5 of firstFishedSkins is still negative, this skin's
				// index is written into the first negative entry, so the earliest fished skins are
				// recorded in order.
				if(GeneralStats.firstFishedSkins.prefs[5].content<0)
				{
					for(int i=0;i<GeneralStats.firstFishedSkins.prefs.Length;++i)
					{
						PrefInt aux=GeneralStats.firstFishedSkins.prefs[i];
						if(aux.content<0)
						{
							aux.SetValue(skin.index,false);
							break;
						}
					}
				}
				bool newSkin=skin.state.content==-1;
				whichReward=3;
				GeneralStats.newCatsAndSkins.SetValue(GeneralStats.newCatsAndSkins.content+1,false);
				UIController.instance.queue.Add(()=>{
					MelvovexAudio.WEvent("popup");
					PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, newSkin, true, false, false, false, false);
				});
				if(newSkin
					   && GeneralStats.lastRateShowed.content+86400<GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content
						   && GeneralStats.newCatsAndSkins.content >=5 && GeneralStats.idSkins[172].state.content==0)
				{
					UIController.instance.queue.Add(()=>
					{
						if(GeneralStats.lastRateShowed.content+86400<GeneralStats.NowSeconds() && !GeneralStats.dontShowAgainRate.content
						   && GeneralStats.newCatsAndSkins.content >=5 && GeneralStats.idSkins[172].state.content==0)
						{
							MelvovexAudio.WEvent("popup");
							PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
						}
					});
				}else
				{
					UIController.doInterstitial=true;
					UIController.interstitialLocation="lc11";
				}
			}
		}
		// Runs in every branch, after the reward popups are queued.
		GameControl.instance.StartBottleAnimation(whichReward,catId,_source);
	}
	
	/// <summary>
	/// Creates all ten tuning values together on first use; catProb being null stands for all of
	/// them.
	/// </summary>
	static void LoadServerVars()
	{
		if(catProb==null)
		{
			catProb 	= new ServerFloat ("bottle_catProb", 0.2f, ServerConfigs.ProviderType.Any);
			treasureProb= new ServerFloat ("bottle_treasureProb", 0.6f, ServerConfigs.ProviderType.Any);
			hardProb	= new ServerFloat ("bottle_hardProb", 0.2f, ServerConfigs.ProviderType.Any);
			coinProb	= new ServerFloat ("bottle_coinProb", 0.4f, ServerConfigs.ProviderType.Any);
			
			woodBase	= new ServerInt ("bottle_woodBase", 100, ServerConfigs.ProviderType.Any);
			coinBase	= new ServerInt ("bottle_coinBase", 50, ServerConfigs.ProviderType.Any);
			hardBase	= new ServerInt ("bottle_hardBase", 5, ServerConfigs.ProviderType.Any);
			
			woodLevel	= new ServerInt ("bottle_woodLevel", 0, ServerConfigs.ProviderType.Any);
			coinLevel	= new ServerInt ("bottle_coinLevel", 50, ServerConfigs.ProviderType.Any);
			hardLevel	= new ServerInt ("bottle_hardLevel", 5, ServerConfigs.ProviderType.Any);
		}
	}
	/// <summary>
	/// Shows at most one of the five per-slot buttons. A running slot gets buy-now with its price
	/// in the no-space popup and speed-up otherwise; a finished slot gets open plus the idle
	/// animation; an empty slot gets none. A locked slot next in line gets unlock-now in the
	/// no-space popup and unlock otherwise; a locked slot behind another locked slot gets none.
	/// Each SetActive call is guarded by activeSelf, so only changes are applied.
	/// </summary>
	void UpdateBuyNowSlotButtonsState(int i)
	{
		// The animation is off unless the finished case below turns it back on.
		bottleAnims[i]=false;
		if(unlocked[i].content)
		{
			long now=GeneralStats.NowSeconds();
			if(temp[i].content>-1 && now<timeStart[i].content+temp[i].content)
			{
				if(state==State.NoSpacePopup)
				{
					if(!buyNowButtons[i].activeSelf)buyNowButtons[i].SetActive(true);
					if(openButtons[i].activeSelf)openButtons[i].SetActive(false);
					if(unlockNowButtons[i].activeSelf)unlockNowButtons[i].SetActive(false);
					if(unlockButtons[i].activeSelf)unlockButtons[i].SetActive(false);
					if(speedUpButtons[i].activeSelf)speedUpButtons[i].SetActive(false);
					
					buyNowButtonsText[i].color=CheckPriceForTime(temp[i].content,now-timeStart[i].content,lvl[i].content)?Color.white:redNumberColor;
					buyNowButtonsCoinsCurrency[i].SetActive(PriceCurrencyIsCoins(temp[i].content,now-timeStart[i].content));
					buyNowButtonsShellsCurrency[i].SetActive(!PriceCurrencyIsCoins(temp[i].content,now-timeStart[i].content));
					buyNowButtonsText[i].text=PriceForTime(temp[i].content,now-timeStart[i].content,lvl[i].content).ToString();
				}else
				{
					if(buyNowButtons[i].activeSelf)buyNowButtons[i].SetActive(false);
					if(openButtons[i].activeSelf)openButtons[i].SetActive(false);
					if(unlockNowButtons[i].activeSelf)unlockNowButtons[i].SetActive(false);
					if(unlockButtons[i].activeSelf)unlockButtons[i].SetActive(false);
					if(!speedUpButtons[i].activeSelf)speedUpButtons[i].SetActive(true);
				}
			}else if(temp[i].content>-1 && now>=timeStart[i].content+temp[i].content)
			{
				if(buyNowButtons[i].activeSelf)buyNowButtons[i].SetActive(false);
				if(!openButtons[i].activeSelf)openButtons[i].SetActive(true);
				if(unlockNowButtons[i].activeSelf)unlockNowButtons[i].SetActive(false);
				if(unlockButtons[i].activeSelf)unlockButtons[i].SetActive(false);
				if(speedUpButtons[i].activeSelf)speedUpButtons[i].SetActive(false);
				bottleAnims[i]=true;
			}else
			{
				if(buyNowButtons[i].activeSelf)buyNowButtons[i].SetActive(false);
				if(openButtons[i].activeSelf)openButtons[i].SetActive(false);
				if(unlockNowButtons[i].activeSelf)unlockNowButtons[i].SetActive(false);
				if(unlockButtons[i].activeSelf)unlockButtons[i].SetActive(false);
				if(speedUpButtons[i].activeSelf)speedUpButtons[i].SetActive(false);
			}
		}else if((i==0) || (i==1 && unlocked[i-1].content) || (i==2 && unlocked[i-1].content))
		{
			// Reached for a locked slot that is slot 0 or follows an unlocked slot, so unlock
			// buttons appear in slot order.
			if(state==State.NoSpacePopup)
			{
				if(buyNowButtons[i].activeSelf)buyNowButtons[i].SetActive(false);
				if(openButtons[i].activeSelf)openButtons[i].SetActive(false);
				if(!unlockNowButtons[i].activeSelf)unlockNowButtons[i].SetActive(true);
				if(unlockButtons[i].activeSelf)unlockButtons[i].SetActive(false);
				if(speedUpButtons[i].activeSelf)speedUpButtons[i].SetActive(false);
				
				unlockNowButtonsText[i].text=PriceForSlot().ToString();
				if(GeneralStats.hardCoins.content<PriceForSlot())
				{
					unlockNowButtonsText[i].color=Color.red;
				}else
				{
					unlockNowButtonsText[i].color=Color.white;
				}
			}else
			{
				if(buyNowButtons[i].activeSelf)buyNowButtons[i].SetActive(false);
				if(openButtons[i].activeSelf)openButtons[i].SetActive(false);
				if(unlockNowButtons[i].activeSelf)unlockNowButtons[i].SetActive(false);
				if(!unlockButtons[i].activeSelf)unlockButtons[i].SetActive(true);
				if(speedUpButtons[i].activeSelf)speedUpButtons[i].SetActive(false);
			}
		}else
		{
			if(buyNowButtons[i].activeSelf)buyNowButtons[i].SetActive(false);
			if(openButtons[i].activeSelf)openButtons[i].SetActive(false);
			if(unlockNowButtons[i].activeSelf)unlockNowButtons[i].SetActive(false);
			if(unlockButtons[i].activeSelf)unlockButtons[i].SetActive(false);
			if(speedUpButtons[i].activeSelf)speedUpButtons[i].SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Shows the slot's timer UI and marks the slot active so UpdateTime advances it.
	/// </summary>
	void StartTime(int slot)
	{
		if(!timeGO[slot].activeSelf)
			timeGO[slot].SetActive(true);
		outlineTimeBar[slot].enabled=true;
		timeBarClock[slot].enabled=true;
		outlineTimeBar[slot].enabled=true;
		activeTimers[slot]=true;
	}
	
	/// <summary>
	/// Ends a slot's countdown: sets the localized text, fills the bar, hides the clock and
	/// switches the slot's button to open. If the time-left popup is showing this slot, it is
	/// closed first.
	/// </summary>
	void Finishtime(int slot)
	{
		timeText[slot].text=Localization.GetText("interface",12,false);
		
		if(state==State.TimeLeftPopup && slotInPopup==slot && popup.activeSelf)
			Back();
		
		timeBarClock[slot].enabled=false;
		UpdateBuyNowSlotButtonsState(slot);
		CheckParpadeo();
				
		timeBarGO[slot].transform.localScale=new Vector3(1.0f,1.0f,1.0f);
		activeTimers[slot]=false;
	}
	
	/// <summary>
	/// Advances each active slot: the bar fills by the elapsed fraction and the text shows the time
	/// left. Example: timeStart 1000, temp 600 and now 1300 give a half-full bar and 300 s left. In
	/// the time-left popup it also updates that popup's price; in the no-space popup it reprices
	/// the slot's buttons. Slots past their end go to Finishtime.
	/// </summary>
	public void UpdateTime()
	{
		long now=GeneralStats.NowSeconds();
		for(int i=0;i<3;i++)
		{
			if(activeTimers[i])
			{
				
				if(now<timeStart[i].content+temp[i].content)
				{
					timeBarGO[i].transform.localScale=new Vector3(Mathf.Clamp01((float)(now-timeStart[i].content)/(float)temp[i].content),timeBarGO[i].transform.localScale.y,timeBarGO[i].transform.localScale.z);
					long timeLeft=temp[i].content-(now-timeStart[i].content);
					string timeString=		GeneralStats.TimeLeftToString(timeLeft);
					timeText[i].text=timeString;
					
					if(state==State.TimeLeftPopup && slotInPopup==i)
					{
						popupTimeText.text=timeString;
						popupTimeBarGO.transform.localScale=new Vector3(Mathf.Clamp01((float)(now-timeStart[i].content)/(float)temp[i].content),popupTimeBarGO.transform.localScale.y,popupTimeBarGO.transform.localScale.z);
						
						popupBuyText.text=PriceForTime(temp[i].content,now-timeStart[i].content,lvl[i].content).ToString();
						bool popupCurrencyIsCoins=PriceCurrencyIsCoins(temp[i].content,now-timeStart[i].content);
						if(popupCurrencyIsCoins!=popupCoinsCurrency.activeSelf)
						{
							popupCoinsCurrency.SetActive(popupCurrencyIsCoins);
							
						}
						if(!popupCurrencyIsCoins!=popupShellsCurrency.activeSelf)
						{
							popupShellsCurrency.SetActive(!popupCurrencyIsCoins);
						}
						popupBuyText.color=CheckPriceForTime(temp[i].content,now-timeStart[i].content,lvl[i].content)?Color.white:redNumberColor;
					}else if(state==State.NoSpacePopup)//Update the small buttons
					{
						UpdateBuyNowSlotButtonsState(i);
					}
				}else // TIME'S UP
				{
					Finishtime(i);
				}
				
			}
		}
		
		// Runs on every tick because prices fall over time and balances change.
		CheckParpadeo();
	}
	public bool CheckSlotReady(int slot)
	{
		// Ready means unlocked, holding a bottle, and at or past its end time.
		return unlocked[slot].content && temp[slot].content>-1 && GeneralStats.NowSeconds()>=timeStart[slot].content+temp[slot].content;
	}
	/// <summary>
	/// Seconds until the slot's bottle is ready, going negative once that moment has passed; -1 for
	/// an empty or locked slot.
	/// </summary>
	public long TimeLeftSlot(int slot)
	{
		if(unlocked[slot].content && temp[slot].content>-1)
			return timeStart[slot].content+temp[slot].content-GeneralStats.NowSeconds();
		else 
			return -1;
	}
	/// <summary>
	/// Advances the fishing counters for the current zone. While fewer than four bottles have been
	/// counted this cycle, or in tutorial phase 6, the zone counter rises only if it is below the
	/// length of the zone's timer table and Fishing.dailyTimes at the cycle count is at least the
	/// table value at the zone counter; the cycle counter always rises. From four on, the zone
	/// counter rises every time. Zone 0 reads Fishing.timersSea; other zones read Fishing.timers.
	/// </summary>
	void CountBottle()
	{
		if(GeneralStats.newCycleBottlesFished.content <4 || GeneralStats.tutorialPhase.content==6)
		{
			if((GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].content<(GeneralStats.currentZone.content==0?Fishing.timersSea:Fishing.timers).Length 
			   &&	Fishing.dailyTimes[GeneralStats.newCycleBottlesFished.content]>=(GeneralStats.currentZone.content==0?Fishing.timersSea:Fishing.timers)[GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].content]) || GeneralStats.tutorialPhase.content==6)
			{
				GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].SetValue(GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].content+1,false);
			}
			GeneralStats.newCycleBottlesFished.SetValue(GeneralStats.newCycleBottlesFished.content+1,false);
		}else
		{
			GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].SetValue(GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].content+1,false);
		}
	}
	/// <summary>
	/// Counts the bottle, stores it in the slot with its start time set to now, then shows it and
	/// starts its timer. Load restores bottles through AddItem, so a restored bottle is neither
	/// counted nor rescheduled. Notifications run only once Director.initialized is true.
	/// </summary>
	public void AddItemToSlot(int _source, int _lvl, long _temp, int _slot)
	{
		CountBottle();
		temp[_slot].SetValue(_temp,false);
		timeStart[_slot].SetValue(GeneralStats.NowSeconds(),false);
		source[_slot].SetValue(_source,false);
		lvl[_slot].SetValue(_lvl,false);
		
		AddItem(_slot);
		if(Director.initialized)
		{
			GameControl.instance.DoNotifications();
		}
	}
	
	/// <summary>
	/// Shows a stored bottle: the empty and lock backgrounds are hidden and the sprite comes from
	/// bottleSprites by source. It always starts the timer; the UpdateTime call then hands a slot
	/// already past its end to Finishtime.
	/// </summary>
	void AddItem(int slot)
	{
		int sourceSlot=source[slot].content;
		StartTime(slot);
		backgrounds[slot].enabled=false;
		backgroundLock[slot].enabled=false;
		items[slot].sprite=bottleSprites[sourceSlot];
		items[slot].enabled=true;
		UpdateTime();
	}
	
	/// <summary>
	/// Marks the slot unlocked and shows it empty. It leaves temp unchanged, so callers clear or
	/// fill the bottle values themselves.
	/// </summary>
	void UnlockSlot(int slot)
	{
		if(!unlocked[slot].content)
			unlocked[slot].SetValue(true,false);
		items[slot].enabled=false;
		backgrounds[slot].enabled=true;
		backgroundLock[slot].enabled=false;
		timeBarClock[slot].enabled=false;
		outlineTimeBar[slot].enabled=false;
		if(timeGO[slot].activeSelf)
			timeGO[slot].SetActive(false);
	}
	
	/// <summary>
	/// Changes only the visuals; the unlocked flag is not touched.
	/// </summary>
	void LockSlot(int slot)
	{
		backgrounds[slot].enabled=true;
		items[slot].enabled=false;
		backgroundLock[slot].enabled=true;
		outlineTimeBar[slot].enabled=false;
		timeBarClock[slot].enabled=false;
		if(timeGO[slot].activeSelf)
			timeGO[slot].SetActive(false);
	}
	
	/// <summary>
	/// Uses the same test as BottleFished, so true means a fished bottle goes into a slot instead
	/// of the no-space popup.
	/// </summary>
	public bool FreeSlot()
	{
		for(int i=0;i<3;i++)
		{
			if(unlocked[i].content && temp[i].content<0)
				return true;
		}
		return false;
	}
}
