/*
 * Drives a code-redemption panel. Enabling it pushes it onto the back stack, readies CodeStats and
 * clears the input and the message. Continue sends the trimmed, upper-cased text to
 * CodeStats.Redeem, and Failure or Success then show a localized message in a matching color. Each
 * exit path goes through Back, which destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class Code : Interface
{
	public InputField field;
	public Text message;

	public Color text1;
	public Color text2;
	public Color text3;

	float closeCooldown = 1f;

	public static Code instance;

	public override void Suscribe()
	{
		BackStackAndroid.stack.Add(this);
		base.Suscribe();
		// Outside taps are ignored for half a second after opening, so the tap that opened the
		// panel cannot also close it.
		closeCooldown = 0.5f;
	}

	public override void Back()
	{
		MelvovexAudio.WEvent("button");
		UIController.instance.ClosedMenu();
		base.Back();
		Destroy (gameObject);
	}

	public void Update()
	{
		if (closeCooldown > 0f)
		{
			closeCooldown -= Time.deltaTime;
		}
	}

	public void CloseOutside()
	{
		if (closeCooldown <= 0f)
		{
			Back();
		}
	}

	void OnEnable()
	{
		Suscribe ();
		instance = this;
		CodeStats.Initialize ();

		// Children are looked up by name only when the fields were not assigned.
		if (field == null)
		{
			field = transform.Find("InputField").GetComponent<InputField>();
			message = transform.Find("message").GetComponent<Text>();
			CodeStats.Initialize();
		}

		field.text = string.Empty;
		message.text = string.Empty;
		message.color = text1;
	}

	public void Failure(int _error)
	{
		message.text = Localization.GetText("codeerrors", _error, false);
		message.color = text2;
	}

	public void Success(bool _hasPopup)
	{
		// Success always shows entry 3 of the code errors table. With a popup, both the panel and
		// the menu close.
		message.text = Localization.GetText ("codeerrors", 3, false);			
		message.color = text3;

		if (_hasPopup)
		{
			Close ();
			MenuController.instance.CloseMenu ();
		}
	}

	public void Close()
	{
		Back();
	}

	public void Continue()
	{
		MelvovexAudio.WEvent("button");
		string s = field.text;
		s = s.Trim();
		s = s.ToUpper();
		CodeStats.Redeem (s);
	}

	public void BackButton()
	{
		Close();
	}

}
