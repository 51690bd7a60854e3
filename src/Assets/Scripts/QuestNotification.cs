using UnityEngine;
using UnityEngine.UI;

public class QuestNotification : MonoBehaviour
{
	public static QuestNotification instance;

	public Text descriptionText;
	public Text quantityText;
	[HideInInspector]
	public bool isComplete;
	[HideInInspector]
	public bool isReady;
	[HideInInspector]
	public int ID;

	void Awake()
	{
		instance = this;
	}
	public void LaunchNotification()
	{
	}
	public void TutorialText(string _text)
	{
	}
	public void HideNotification()
	{
	}
	public void DoTutorialAnim()
	{
	}
}
