/*
 * Drives a hero figure made of one animated body sprite and a group of customization sprites
 * (bangs, clothing, hair, head, weapon), all found by child name. ForceInit, run from Awake,
 * caches these children and shifts the attack offsets by the weapon's starting local position;
 * each extra call adds that position again. Every LateUpdate reads the body's current sprite name
 * to set the frame rate and to move the customization group or the weapon. The setters and getters
 * let CopyHero clone another hero's look, and InitFeatures stores the current look in DataGlobals.
 */
using UnityEngine;

/// <summary>
/// Container hero.
/// Definitions of Hero's default settings
/// </summary>
public class ContainerHero : MonoBehaviour {

	#region CLASS_VARIABLES
	//_ SPRITES ____________________________
	private UISprite _body;
	private UISpriteAnimation _bodyAnim;
	
	private Transform _customization;
	private UISprite _bangs;
	private UISprite _clothing;
	private UISprite _hair;
	private UISprite _head;
	private UISprite _weapon;

	/// <summary>
	/// Skin letter used by SetAnimation to build sprite names; with this default, animCode "attack"
	/// gives "attack_l_00".
	/// </summary>
	private char _skinKey = 'l';

	//_ ATTACK OFFSETS _____________________
	private Vector3 _attackPos0 = new Vector3(0.0f, 0f, 0f);
	/// <summary>
	/// Offsets for attack frames 00 to 04, relative to the weapon: with the weapon at (3,2,0),
	/// ForceInit turns _attackPos3 into (5,7,0).
	/// </summary>
	private Vector3 _attackPos1 = new Vector3(0.0f, 0f, 0f);
	private Vector3 _attackPos2 = new Vector3(1f, 1f, 0f);
	private Vector3 _attackPos3 = new Vector3(2f, 5f, 0f);
	private Vector3 _attackPos4 = new Vector3(1f, 0f, 0f);
	#endregion

	#region CLASS_METHODS
	void Awake()
	{
		ForceInit();
	}

	public void ForceInit()
	{
		_body = transform.FindChild("Body").GetComponent<UISprite>();
		_bodyAnim = _body.transform.GetComponent<UISpriteAnimation>();
		_customization = transform.FindChild("Custom");
		_bangs = _customization.FindChild("Bangs").GetComponent<UISprite>();
		_clothing = _customization.FindChild("Clothing").GetComponent<UISprite>();
		_hair = _customization.FindChild("Hair").GetComponent<UISprite>();
		_head = _customization.FindChild("Head").GetComponent<UISprite>();
		_weapon = _customization.FindChild("Weapon").GetComponent<UISprite>();

		//Attack Pos:
		_attackPos0 += _weapon.transform.localPosition;
		_attackPos1 += _weapon.transform.localPosition;
		_attackPos2 += _weapon.transform.localPosition;
		_attackPos3 += _weapon.transform.localPosition;
		_attackPos4 += _weapon.transform.localPosition;
	}

	void LateUpdate()
	{
		// Runs after every Update in the frame and acts on whatever frame name the body shows
		// then; names with neither "idle" nor "attack" leave the rate and positions as they are.
		if(_body.spriteName.Contains("idle"))
		{
			_bodyAnim.framesPerSecond = 2;
			// The idle frame containing "01" lifts the customization group by one unit so head and
			// hair bob with the body; any other idle frame puts it back at zero.
			if(_body.spriteName.Contains("01"))
			{
				_customization.localPosition = new Vector3(0f,1f,0f);
			}else
			{
				_customization.localPosition = Vector3.zero;
			}
		}
		else if(_body.spriteName.Contains("attack"))
		{
			_bodyAnim.framesPerSecond = 4;
			// Substring tests run in order, so "attack_l_02" picks _attackPos2, and a frame with
			// none of 01 to 04, such as "_00", falls through to _attackPos0.
			if(_body.spriteName.Contains("01"))
			{
				_weapon.transform.localPosition = _attackPos1;			
			}
			else if(_body.spriteName.Contains("02"))
			{
				_weapon.transform.localPosition = _attackPos2;
			}
			else if(_body.spriteName.Contains("03"))
			{
				_weapon.transform.localPosition = _attackPos3;
			}
			else if(_body.spriteName.Contains("04"))
			{
				_weapon.transform.localPosition = _attackPos4;
			}
			else
			{
				_weapon.transform.localPosition = _attackPos0;
			}
		}
	}

	//Setting starting default values
	public void InitFeatures()
	{
		// Records the body sprite name with index 0, white hair, and the current bangs, hair and
		// clothing as the starting look.
		DataGlobals.Instance.SetSkin(_body.spriteName, 0);
		DataGlobals.Instance.SetHairColor("ffffff");
		DataGlobals.Instance.SetInitStyle(_bangs.spriteName, _hair.spriteName, _clothing.spriteName);
	}

	public void ResetToIdle()
	{
		_body.spriteName = DataGlobals.Instance.GetPlayerSpriteId();
	}

	public void SetBody(string s, char c)
	{
		_skinKey = c;
		_body.spriteName = s;
		// Drops the two-digit frame suffix to get the animation prefix, so "idle_l_00" gives
		// "idle_l_"; a name shorter than two characters makes Substring throw.
		_bodyAnim.namePrefix = s.Substring(0, s.Length - 2);
	}

	public char GetSkinKey()
	{
		return _skinKey;
	}

	public string GetSkin()
	{
		return _body.spriteName;
	}

	public void SetAnimation(string animCode)
	{
		// Puts the group and the weapon back at rest so no offset from the previous animation
		// stays until LateUpdate runs.
		_customization.localPosition = Vector3.zero;
		_weapon.transform.localPosition = _attackPos0;
		_body.spriteName = animCode + "_" + _skinKey + "_00";
		_bodyAnim.namePrefix = _body.spriteName.Substring(0, _body.spriteName.Length - 2);
	}

	public void SetWeapon(string id)
	{
		_weapon.spriteName = id;
	}

	public string GetWeapon()
	{
		return _weapon.spriteName;
	}

	public void SetClothing(string id)
	{
		_clothing.spriteName = id;
	}

	public string GetClothing()
	{
		return _clothing.spriteName;
	}

	public void SetHead(string id)
	{
		_head.spriteName = id;
		// MakePixelPerfect sizes the widget to the new sprite's own dimensions.
		_head.MakePixelPerfect();
	}

	public string GetHead()
	{
		return _head.spriteName;
	}

	public void SetHair(string id)
	{
		_hair.spriteName = id;
		_hair.MakePixelPerfect();
	}

	public string GetHair()
	{
		return _hair.spriteName;
	}

	public void SetBangs(string id)
	{
		_bangs.spriteName = id;
		_bangs.MakePixelPerfect();
	}

	public string GetBangs()
	{
		return _bangs.spriteName;
	}

	public void SetFeaturesForHall(string hair, string bangs, string color)
	{
		// The hair and bangs arguments are feature ids resolved to sprite names through
		// DataGlobals; the color goes through the hex overload.
		string bangsName = DataGlobals.Instance.GetFeature(bangs).sprite_name;
		string hairName = DataGlobals.Instance.GetFeature(hair).sprite_name;
		SetBangs(bangsName);
		SetHair(hairName);
		SetHairColor(color);
	}

	/// <summary>
	/// Hair and bangs always get the same color, which is why GetHairColor reads only the hair.
	/// </summary>
	public Color32 SetHairColor(string s)
	{
		Color32 c = HelperGlobals.Instance.HexToColor(s);
		_hair.color = c;
		_bangs.color = c;
		return c;
	}

	public void SetHairColor(Color32 c)
	{
		_hair.color = c;
		_bangs.color = c;
	}

	public Color32 GetHairColor()
	{
		return _hair.color;
	}

	public void CopyHero(ContainerHero copy)
	{
		// Runs first so the copied skin key is in place for later SetAnimation calls on this hero.
		SetBody(copy.GetSkin(), copy.GetSkinKey());
		SetClothing(copy.GetClothing());
		SetBangs(copy.GetBangs());
		SetHair(copy.GetHair());
		SetHairColor(copy.GetHairColor());
		SetHead(copy.GetHead());
		SetWeapon(copy.GetWeapon());
	}
	#endregion
}
