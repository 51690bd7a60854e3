/*
 * Level-up popup with two modes. Zone shows the map panel, and Currency shows a coin, shell or
 * wood reward animated by coinsScore. Closing goes through Back, which is ignored until the
 * half-second delay reset in OnEnable has counted down in Update. In Zone mode, Back also switches
 * the UI to the full-screen menu and spawns the map menu. The go button pulses in scale every
 * frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class LevelPopup : Popup 
{
	enum State
	{
		Zone = 0,
		Currency = 1
	};
	
	public static LevelPopup instance;
	public Text levelText;
	public Canvas canvas;
	public CoinsController coinsScore;
	public GameObject mapMenu;
	public CanvasGroup map;
	public CanvasGroup currency;
	public Image currencyImage;
	public Text bottomTitle;
	public Image buttonBackground;
	public Text buttonText;
	public Color goBackgroundColor;
	public Color niceBackgroundColor;
	public Text topTitle;

	public Image coins;
	public Image shells;
	public Image wood;

	public Transform goButtonTransform;
	
	State state;
	
	/// <summary>
	/// Counts down in Update. Back does nothing until it turns negative, so a tap right after
	/// opening does not close the popup.
	/// </summary>
	float delay = 0.5f;
	
	public override void OnPopupReuse()
	{
		coinsScore.Initialize();		
		base.OnPopupReuse();
	}
	
	void OnEnable()
	{
		// Resets each time the popup is enabled, so a reused popup gets the same delay.
		delay = 0.5f;		
	}

	void Awake()
	{
		instance = this;		
		canvas.worldCamera = Camera.main;
	}
	
	public override void Suscribe()
	{
		BackStackAndroid.stack.Add(this);		
		base.Suscribe();
	}	

	public override void Back()
	{
		if(delay < 0)
		{
			MelvovexAudio.WEvent("button");
			UIController.instance.ClosedMenu();
			// Only Zone needs extra steps; Currency just closes.
			switch(state)
			{
			case State.Zone:
			{
				UIController.instance.ChangeState(UIState.MenuFullScreen);
				Instantiate(mapMenu);		
			}
			break;								
			}
			CoinPool.instance.RestartPool();			
			gameObject.SetActive(false);
			active = false;			
			base.Back();
		}
	}	

	void Start()
	{
		MelvovexAudio.WEvent("open_gacha");
		MelvovexAudio.WEvent("open_gacha_wee");
		MelvovexAudio.WEvent("open_gacha_new");
	}

	public override void Update()
	{
		delay -= Time.deltaTime;
		// PingPong of time times 2 runs 0 to 1 and back once per second, mapped to a scale between
		// 0.9 and 1.1.
		goButtonTransform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));		
		base.Update();
	}

	public void Zone(int level)
	{
		MelvovexAudio.WEvent("new_zone_popup");
		state = State.Zone;
		map.alpha = 1;
		currency.alpha = 0;
		buttonBackground.color = goBackgroundColor;
		buttonText.text = Localization.GetText("levelup_popup", 0);		
		bottomTitle.text = Localization.GetText("levelup_popup", 1);		
		topTitle.text = Localization.GetText("levelup_popup", 2).Replace("{0}", "" + level);
		levelText.text = Localization.GetText("levelup_popup", 3).Replace("{0}", "" + level);
	}		

	public void Currency(int type, int level, int qty)
	{
		MelvovexAudio.WEvent("lvl_popup");
		state = State.Currency;
		map.alpha = 0;
		currency.alpha = 1;
		buttonBackground.color = niceBackgroundColor;
		buttonText.text = Localization.GetText("levelup_popup", 4);
		
		topTitle.text = Localization.GetText("levelup_popup", 2).Replace("{0}", "" + level);
		
		// Type 0 is coins, 1 is shells and 2 is wood, and only the matching icon gets alpha 1. The
		// first StartAnim argument differs from the type: coins pass 1 and shells pass 0. Other
		// types leave the earlier texts and start no animation.
		switch(type)
		{
			case 0:
			{
				bottomTitle.text = qty + " " + Localization.GetText("fished_popup", 3).ToLower();
				levelText.text = Localization.GetText("levelup_popup", 3).Replace("{0}", "" + level);

				coins.color = new Color(1,1,1,1);
				shells.color = new Color(1,1,1,0);
				wood.color = new Color(1,1,1,0);

				coinsScore.StartAnim(1, coins.transform.position, qty);
			}
			break;
			
			case 1:
			{
				bottomTitle.text = qty + " " + Localization.GetText("fished_popup", 4).ToLower();	
				levelText.text = Localization.GetText("levelup_popup", 3).Replace("{0}", "" + level);
				
				coins.color = new Color(1,1,1,0);
				shells.color = new Color(1,1,1,1);
				wood.color = new Color(1,1,1,0);

				coinsScore.StartAnim(0, shells.transform.position, qty);
			}
			break;
			
			case 2:
			{
				bottomTitle.text = qty + " " + Localization.GetText("fished_popup", 8).ToLower();	
				levelText.text = Localization.GetText("levelup_popup", 3).Replace("{0}", "" + level);
				
				coins.color = new Color(1,1,1,0);
				shells.color = new Color(1,1,1,0);
				wood.color = new Color(1,1,1,1);

				coinsScore.StartAnim(2, wood.transform.position, qty);
			}
			break;			
		}		
	}
	
	public void Button()
	{
		Back();
	}

	public void CloseOutside()
	{
		// Taps outside the popup also wait for closeCooldown, and Back still applies its own
		// delay.
		if(closeCooldown <= 0)
		{
			Back();
		}
	}	
}
