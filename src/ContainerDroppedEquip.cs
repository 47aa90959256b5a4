/*
 * Shows a popup comparing a dropped piece of equipment with what the player has equipped in the
 * same part, and swaps it in through DataGlobals on confirmation. Show stores the drop, fills both
 * columns and then activates the object. Hide and OnDisable clear the stored drop, so the exchange
 * button acts only while a drop is held.
 */
using UnityEngine;

public class ContainerDroppedEquip : MonoBehaviour {
	
	private UIButton _buyButton;	
	private UIButton _cancelButton;
		
	private GameObject _popup;
	
	private UILabel _rating;
	private UILabel _rating2;
	
	private UISprite _equipped;
	private UISprite _equipped2;
	
	private UILabel _atk;
	private UILabel _atk2;
	
	private UILabel _def;
	private UILabel _def2;
	
	private UILabel _hp;
	private UILabel _hp2;

	private EquipmentData _droppedEquip;
	
	// Use this for initialization
	void Awake () {

		// All labels and buttons are looked up under the Panel child. Show needs them set, so the
		// object must have been active once for Awake to have run.
		_popup = transform.FindChild("Panel").gameObject;

		_buyButton = _popup.transform.FindChild("OkButton").GetComponent<UIButton>();
		_cancelButton = _popup.transform.FindChild("CancelButton").GetComponent<UIButton>();

		EventDelegate.Add(_buyButton.onClick, _OnExchangeClick);
		EventDelegate.Add(_cancelButton.onClick, _OnCancelClick);

		_rating = _popup.transform.FindChild ("Rating").GetComponent<UILabel>();
		_equipped = _popup.transform.FindChild ("Equipped").GetComponent<UISprite>();

		_rating2 = _popup.transform.FindChild ("Rating2").GetComponent<UILabel>();
		_equipped2 = _popup.transform.FindChild ("Equipped2").GetComponent<UISprite>();

		_atk = _popup.transform.FindChild ("Atk").GetComponent<UILabel>();
		_atk2 = _popup.transform.FindChild ("Atk2").GetComponent<UILabel>();

		_def = _popup.transform.FindChild ("Def").GetComponent<UILabel>();
		_def2 = _popup.transform.FindChild ("Def2").GetComponent<UILabel>();

		_hp = _popup.transform.FindChild ("Hp").GetComponent<UILabel>();
		_hp2 = _popup.transform.FindChild ("Hp2").GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Show(EquipmentData drop) {
		_droppedEquip = drop;

		_UpdateEquipped (_droppedEquip);
		
		gameObject.SetActive(true);
	}
	
	public void Hide()  {
		_droppedEquip = null;
		gameObject.SetActive(false);
	}
		
	private void _UpdateEquipped(EquipmentData newEquip) {

		// The second set of widgets always shows the new item, and the first set the one currently
		// equipped.
		_rating2.text = string.Empty + newEquip.rating;

		if(DataGlobals.Instance.GetGender() == "f") {
			_equipped2.spriteName = newEquip.female_sprite;
		} else {
			_equipped2.spriteName = newEquip.male_sprite;
		}

		EquipmentData oldEquip =  DataGlobals.Instance.GetEquipped (newEquip.part);
		if(oldEquip != null) {
			_rating.text = string.Empty + oldEquip.rating;

			if(DataGlobals.Instance.GetGender() == "f") {
				_equipped.spriteName = oldEquip.female_sprite;
			} else {
				_equipped.spriteName = oldEquip.male_sprite;
			}

			// For each stat the higher side is green and the lower red, and equal values are white
			// on both. Example: new attack 5 against equipped 3 shows 3 in red and 5 in green.
			if(newEquip.attack > oldEquip.attack) {
				_atk.text = "[ff0000]" + oldEquip.attack + "[-]";
				_atk2.text = "[00ff00]" + newEquip.attack + "[-]";
			} else if(newEquip.attack < oldEquip.attack) {
				_atk2.text = "[ff0000]" + newEquip.attack + "[-]";
				_atk.text = "[00ff00]" + oldEquip.attack + "[-]";
			} else {
				_atk2.text = "[ffffff]" + newEquip.attack + "[-]";
				_atk.text = "[ffffff]" + oldEquip.attack + "[-]";
			}

			if(newEquip.defense > oldEquip.defense) {
				_def.text = "[ff0000]" + oldEquip.defense + "[-]";
				_def2.text = "[00ff00]" + newEquip.defense + "[-]";
			} else if(newEquip.defense < oldEquip.defense) {
				_def2.text = "[ff0000]" + newEquip.defense + "[-]";
				_def.text = "[00ff00]" + oldEquip.defense + "[-]";
			} else {
				_def2.text = "[ffffff]" + newEquip.defense + "[-]";
				_def.text = "[ffffff]" + oldEquip.defense + "[-]";
			}

			if(newEquip.hp > oldEquip.hp) {
				_hp.text = "[ff0000]" + oldEquip.hp + "[-]";
				_hp2.text = "[00ff00]" + newEquip.hp + "[-]";
			} else if(newEquip.hp < oldEquip.hp) {
				_hp2.text = "[ff0000]" + newEquip.hp + "[-]";
				_hp.text = "[00ff00]" + oldEquip.hp + "[-]";
			} else {
				_hp2.text = "[ffffff]" + newEquip.hp + "[-]";
				_hp.text = "[ffffff]" + oldEquip.hp + "[-]";
			}

			_equipped.gameObject.SetActive(true);
			_rating.gameObject.SetActive(true);
		} else {

			// With nothing equipped in that part, the old side is hidden and its stats read 0, and
			// each positive new stat is green.
			_equipped.gameObject.SetActive(false);
			_rating.gameObject.SetActive(false);

			_atk.text = "[ffffff]0[-]";
			_def.text = "[ffffff]0[-]";
			_hp.text = "[ffffff]0[-]";
			
			if(newEquip.attack > 0) {
				_atk2.text = "[00ff00]" + newEquip.attack + "[-]";
			} else {
				_atk2.text = "[ffffff]" + newEquip.attack + "[-]";
			}		

			if(newEquip.defense > 0) {
				_def2.text = "[00ff00]" + newEquip.defense + "[-]";
			} else {
				_def2.text = "[ffffff]" + newEquip.defense + "[-]";
			}
			if(newEquip.hp > 0) {
				_hp2.text = "[00ff00]" + newEquip.hp + "[-]";
			} else {
				_hp2.text = "[ffffff]" + newEquip.hp + "[-]";
			}		
		}

		// Resizes both sprites to match the images just assigned.
		_equipped.MakePixelPerfect();
		_equipped2.MakePixelPerfect();
	}
	
	#region Button Events
	protected void _OnExchangeClick() {
		if(_droppedEquip != null) {
			// After replacing, the popup closes through the cancel path, which also clears the
			// stored drop.
			DataGlobals.Instance.ReplaceEquipment(_droppedEquip.part, _droppedEquip, false);
			_OnCancelClick();
		}
	}

	protected void _OnCancelClick() {
		Hide ();
	}
	
	#endregion

	
	/// <summary>
	/// Clearing on disable means a hidden popup never keeps a drop that could be exchanged later.
	/// </summary>
	void OnDisable() {
		_droppedEquip = null;
	}
}
