using UnityEngine;
using UnityEngine.UI;

// The banner at the top of the screen: a quest's progress for a few seconds (DailySystem), or the tutorial's
// hint until hidden. While a quest banner is up, UIController holds the next ones (delayedNotifications).
public class QuestNotification : MonoBehaviour
{
	public static QuestNotification instance;

	public CanvasGroup canvasGroup;
	public Text descriptionText;
	public Text quantityText;
	public GameObject completeIcon;
	public float showTime = 2.5f;
	[HideInInspector]
	public bool isComplete;
	[HideInInspector]
	public bool isReady;
	[HideInInspector]
	public int ID;

	bool shown;
	bool tutorial;
	float timer;

	void Awake()
	{
		instance = this;
		canvasGroup.alpha = 0;
	}

	void Update()
	{
		if(shown && !tutorial)
		{
			timer -= Time.deltaTime;
			if(timer <= 0)
			{
				HideNotification();
			}
		}
		canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, shown ? 1 : 0, Time.deltaTime * 10);
	}

	public void LaunchNotification()
	{
		tutorial = false;
		shown = true;
		timer = showTime;
		quantityText.gameObject.SetActive(true);
		completeIcon.SetActive(isComplete);
	}

	public void TutorialText(string _text)
	{
		descriptionText.text = _text;
	}

	public void HideNotification()
	{
		shown = false;
		tutorial = false;
		isReady = false;
		isComplete = false;
		UIController.instance.delayedNotifications = false;
	}

	public void DoTutorialAnim()
	{
		tutorial = true;
		shown = true;
		quantityText.gameObject.SetActive(false);
		completeIcon.SetActive(false);
	}
}
