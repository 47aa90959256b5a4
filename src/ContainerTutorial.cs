using UnityEngine;

/// <summary>
/// One reusable tutorial text box placed at a given position, with an optional callback run when OK
/// is clicked.
/// </summary>
public class ContainerTutorial : MonoBehaviour
{
	protected UISprite _sprite;

	protected UILabel _label;
	protected Transform _transform;
	protected UIButton _okButton;
	protected UILabel _title;
	private VoidCallback _callback;

	protected virtual void _OnAwake()
	{
		_transform = transform.FindChild("TextBox");
		_label = _transform.FindChild("Label").GetComponent<UILabel>();
		_sprite = _transform.FindChild("Sprite").GetComponent<UISprite>();
		_okButton = _transform.FindChild("OkButton").GetComponent<UIButton>();
		_title = transform.FindChild("Accents/Label").GetComponent<UILabel>();

		EventDelegate.Add(_okButton.onClick, _OnOkClick);
	}

	void Awake()
	{
		_OnAwake();
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	public void SetCallback(VoidCallback cb)
	{
		_callback = cb;
	}

	protected virtual void _UpdateSize()
	{
		// Background sprite is the label height plus 50 pixels of padding.
		_sprite.height = _label.height + 50;
	}

	protected void _OnOkClick()
	{
		// The callback is taken before HideTutorial clears it, so it fires at most once per showing,
		// and runs after the hide, so a next step that it shows stays shown.
		VoidCallback cb = _callback;
		HideTutorial();
		if(cb != null) cb();
	}

	public void ChangeText(string text)
	{
		_label.text = text;
		_UpdateSize();
	}

	public void ChangeTitle(string text)
	{
		_title.text = text;
	}

	public bool ShowTutorial(Vector3 pos, string message, VoidCallback cb)
	{
		//special condition
		if(message == Constants.TUTORIAL_01_A ||
		   message == Constants.TUTORIAL_01_B ||
		   message == Constants.TUTORIAL_02 ||
		   message == Constants.TUTORIAL_03 ||
		   message == Constants.TUTORIAL_04
		   ) {
			if(PlayerPrefs.HasKey("SeenTutorial")) 
				return false;
			else
				if(message == Constants.TUTORIAL_04)
					PlayerPrefs.SetInt("SeenTutorial", 1);
		}

		if(cb != null) SetCallback(cb);
		gameObject.SetActive(true);
		_transform.localPosition = pos;
		ChangeText(message);

		// False means the message was suppressed and the box was not shown.
		return true;
	}

	public void HideTutorial()
	{
		gameObject.SetActive(false);
		_callback = null;
	}
}
