using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Container inventory.
/// Inventory space that drops down from top
/// </summary>
public class ContainerInventory : MonoBehaviour {

	#region PUBLIC 
	//_ PREFABS ___________________
	public GameObject SlotItem;
	#endregion

	#region PRIVATE
	//_ DATA ______________________
	private Vector3 _startPos = new Vector3(-200f, 0, 0f);
	/// <summary>
	/// X of the first slot; each further slot sits 26 units left, so slot 3 lands at 78 - 78 = 0.
	/// </summary>
	private float _rightMargin = 78f;

	/// <summary>
	/// Key is the item name, so each kind of item has exactly one slot whose label carries the
	/// count.
	/// </summary>
	private Dictionary<string, PaneSlotItem> _slotsSaved;
	private Color _inventoryColor = new Color(1f, 1f, 0.4f);

	//_ SPRITES ___________________
	private GameObject _toggleObject;

	private BoxCollider _blocker;

	//_ MATH ______________________
	private Vector3 _endPos = Vector3.zero;
	private Vector3 _endPosBonus = Vector3.zero;	//_ destination for bonus time orb activation

	//_ DELEGATES ________________________
	private static EventDelegate.Callback ss;
	private static EventDelegate.Callback st;
	
	#endregion

	#region CLASS_METHODS
	void Awake()
	{
		_slotsSaved = new Dictionary<string, PaneSlotItem>();
		_toggleObject = transform.FindChild("Toggle").gameObject;

		//_ Input Blocker for scene manager. _______
		//_ No touches allowed while this thing is out, which is always. ____
		_blocker = transform.FindChild("Blocker").GetComponent<BoxCollider>();
	}
	 
	// Use this for initialization
	void Start () 
	{
		_endPos = GuiGlobals.Instance.GetTokenWorldPosition();
		//_ Take the world position of the token bag and 
		//_ convert it to local position of the parent
		_endPos = transform.InverseTransformPoint(_endPos);
		//_ Tweak a bit
		_endPos.x += 20f;
		_endPos.y -= 20f;
		_endPosBonus = new Vector3(100f, 110f, 0f);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	//_ ITEMS IN THE INVENTORY __________________________
	public int GetInventorySlotsCount()
	{
		return _slotsSaved.Count;
	}	

	public bool ContainsBonus()
	{
		if(_slotsSaved.ContainsKey(Constants.bonusIcon))
			return true;
		return false;
	}

	//_ Exchanges the bonus slot in the inventory for experience
	public void ExchangeBonusSlots(string s = Constants.bonusIcon)
	{
		// Keys copied into a list so the index of a slot can be found; order follows the
		// dictionary's enumeration.
		List<string> keyList = new List<string>(_slotsSaved.Keys);
		//_ GRAB THE INDEX OF BONUS
		int number = keyList.IndexOf(s);
		if(number == -1) return;

		// Only slots from the bonus slot's index onward move; the others shift 26 units right into
		// the gap.
		for(int i = number; i < keyList.Count; i++)
		{
			string key = keyList[i];
			PaneSlotItem slot = _slotsSaved[key];
			if(key == s)
			{
				TweenPosition play = TweenPosition.Begin(slot.gameObject, 0.35f, _endPosBonus);
				EventDelegate.Add(play.onFinished, _OnFinishedBonusTween);
			}
			else
			{
				Vector3 pos = new Vector3(slot.transform.localPosition.x + 26f,
				                          slot.transform.localPosition.y, 0f);
				TweenPosition play2 = TweenPosition.Begin(slot.gameObject, 0.25f, pos);
			}
		}
	}

	private void _OnFinishedBonusTween()
	{
		// Looks up "bonus00" regardless of the key passed in, so other keys throw here if absent.
		PaneSlotItem slot = _slotsSaved[Constants.bonusIcon];
		int quantity = slot.GetQuantity();

		//_ Delete bonus slot and remove it from the dict
		_slotsSaved.Remove(Constants.bonusIcon);
		DestroyImmediate(slot.gameObject);

		// Each unit of bonus grants just over the experience still needed, meant to raise a level
		// per unit.
		for(int i = 0; i < quantity; ++i)
		{
			int next = DataGlobals.Instance.GetExperienceToNext() + 1;
			GuiGlobals.Instance.IncreaseExperienceFromBonus(next);
		}
	}

	//_ Checks whether money is in the inventory
	public bool ContainsMoney()
	{
		if(_slotsSaved.ContainsKey(Constants.moneyIcon))
			return true;
		return false;
	}

	//_ Adds all money matches in the inventory for point count in game
	public void ExchangeMoneySlots(string s = Constants.moneyIcon)
	{
		List<string> keyList = new List<string>(_slotsSaved.Keys);
		//_ GRAB THE INDEX OF MONEY
		int number = keyList.IndexOf(s);
		if(number == -1) return;

		// Reference x of the money slot; later slots only shift if they sit at or left of it.
		float refX = _slotsSaved[keyList[number]].transform.localPosition.x;
		for(int i = number; i < keyList.Count; i++)
		{
			string key = keyList[i];
			PaneSlotItem slot = _slotsSaved[key];
			if(key == s)
			{
				TweenPosition play = TweenPosition.Begin(slot.gameObject, 0.35f, _endPos);
				EventDelegate.Add(play.onFinished, _OnFinishedMoneyTween);
			}
			else if(slot.transform.localPosition.x <= refX)
			{
				Vector3 pos = new Vector3(slot.transform.localPosition.x + 26f,
				                          slot.transform.localPosition.y, 0f);
				TweenPosition play2 = TweenPosition.Begin(slot.gameObject, 0.25f, pos);
			}
		}
	}

	public int ExchangeAllSlots()
	{
		int wallet = 0;
		List<string> keyList = new List<string>(_slotsSaved.Keys);

		for(int i = 0; i < keyList.Count; i++)
		{
			string key = keyList[i];
			PaneSlotItem slot = _slotsSaved[key];
			int diff = 1;
			// Every slot's quantity is multiplied by the current stage difficulty, e.g. 3 items at
			// difficulty 2 add 6.
			diff *= DataGlobals.Instance.GetStageDifficulty(GuiGlobals.Instance.GetCurrentStage());
			wallet += slot.GetQuantity() * diff;
		}

		// Clearing is delayed so the returned total is counted before slots change icon and
		// vanish.
		StartCoroutine("_ClearAllSaved");
		return wallet;
	}

	IEnumerator _ClearAllSaved()
	{
		yield return new WaitForSeconds(0.5f);
		List<string> keys = new List<string>(_slotsSaved.Keys);
		foreach(string key in keys)
		{
			PaneSlotItem item = _slotsSaved[key];
			item.SetSlotIcon(Constants.moneyIcon);
			HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Blue_Match00", item.transform);
		}

		yield return new WaitForSeconds(2.0f);
		EmptyAllInventory();
	}

	public void EmptyAllInventory()
	{
		List<string> keys = new List<string>(_slotsSaved.Keys);
		foreach(string key in keys)
		{
			PaneSlotItem item = _slotsSaved[key];
			DestroyImmediate(item.gameObject);
		}
		// Cleared after the loop since the dictionary can't be changed while its keys are read.
		_slotsSaved.Clear();
	}

	private void _OnFinishedMoneyTween()
	{
		PaneSlotItem slot = _slotsSaved[Constants.moneyIcon];
		int quantity = slot.GetQuantity();
		// Each money unit is worth 10 tokens: 4 units give 40.
		quantity *= 10;
		DataGlobals.Instance.IncreaseTokens((ulong)quantity);

		//_ Delete money slot and remove it from the dict
		_slotsSaved.Remove(Constants.moneyIcon);
		DestroyImmediate(slot.gameObject);
		HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Blue_Match00", transform, _endPos);
	}

	public void AddSlotToInventory(string name, bool isReleased)
	{
		//_ The item hasn't been saved
		if(!_slotsSaved.ContainsKey(name))
		{
			GameObject newGO = NGUITools.AddChild(gameObject, SlotItem);
			newGO.transform.localPosition = _startPos;
			PaneSlotItem script = newGO.GetComponent<PaneSlotItem>();
			script.SetSlotIcon(name);
			script.SetInitColor(_inventoryColor);
			script.ActivateCollider(false);

			// Position depends on count before this slot is added, so the new slot goes to the
			// next free spot left.
			Vector3 pos = new Vector3(_rightMargin - (26f*_slotsSaved.Count), _startPos.y, 0f);
			TweenPosition play = TweenPosition.Begin(newGO, 0.2f, pos);
			play.delay = 0.25f;
			// Released items become clickable on arrival; others only show a spark.
			EventDelegate.Add(play.onFinished, delegate{
				if(isReleased)
					script.ActivateCollider(true);
				else
					HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Spark_Blue_00", newGO.transform);
				SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.ITEM_GET);
			});

			_slotsSaved[name] = script;
		}
		//_ item has been saved. odds are that the quantity has been maxed
		else
		{
			PaneSlotItem script = _slotsSaved[name];
			// Quantity is held as label text, so the stack count rises by rewriting it.
			script.SetLabel((script.GetQuantity()+1) + "");
			if(!isReleased)
			{
				HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Blue_Match00", script.transform);
				SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.ITEM_GET);
			}
		}
	}

	public void RemoveSlotFromInventory(string name)
	{
		if(!_slotsSaved.ContainsKey(name))
			return;

		PaneSlotItem slot = _slotsSaved[name];
		//_ if last one 
		if(slot.GetQuantity() <= 1)
		{
			//_ REARRANGE THE OTHER ICONS
			List<string> keyList = new List<string>(_slotsSaved.Keys);
			int number = keyList.IndexOf(name);
			if(number == -1) return;

			// Hidden at once so it disappears before the neighbours finish sliding.
			slot.gameObject.SetActive(false);
			float refX = slot.transform.localPosition.x;
			for(int i = 0; i < keyList.Count; i++)
			{
				string key = keyList[i];
				PaneSlotItem s = _slotsSaved[key];
				//_ Only move items that are to the right of the item
				//_ which is going to be deleted
				if(refX > s.transform.localPosition.x)
				{
					Vector3 pos = new Vector3(s.transform.localPosition.x + 26f,
							                          s.transform.localPosition.y, 0f);
					TweenPosition play = TweenPosition.Begin(s.gameObject, 0.2f, pos);
					EventDelegate.Add(play.onFinished, delegate{});
				}
			}

			//_ delete the item and remove from collection
			_slotsSaved.Remove(name);
			DestroyImmediate(slot.gameObject);
		}
		else
		{
			slot.SetLabel((slot.GetQuantity()-1) + "");
		}

		//_ Create delay
		TweenAlpha fade = TweenAlpha.Begin(gameObject, 0.6f, 1f);
		EventDelegate.Add(fade.onFinished, delegate{
			GuiGlobals.Instance.EnableInventory(true);
		});
	}

	public void ShowToggle(bool b = true, bool preset = true)
	{
		// Hides the toggle whatever the arguments are.
		_toggleObject.SetActive(false);
	}

	public void ShowInventory(bool b = true, bool toggle = true)
	{
		gameObject.SetActive(b);
		ShowToggle(toggle, true);
	}

	public void EnableInventoryCollider(bool b)
	{
		_blocker.enabled = b;
	}

	//_ For the console scene
	public void MakeInventoryClickable(bool b)
	{
		foreach(var kvp in _slotsSaved)
		{
			PaneSlotItem script = kvp.Value;
			// Clickable mode never allows dragging; disabled slots are greyed out.
			script.SetDraggable(false);
			script.ActivateCollider(b);
			if(!b) script.SetBGColor(Color.gray);
			else script.SetBGColor(script.GetBaseColor());
		}
	}

	public void MakeInventoryDraggable(bool b)
	{
		foreach(var kvp in _slotsSaved)
		{
			PaneSlotItem script = kvp.Value;
			script.SetDraggable(b);
			script.ActivateCollider(b);
			if(!b) script.SetBGColor(Color.gray);
			else script.SetBGColor(script.GetBaseColor());
		}
	}

	void OnEnable()
	{
		ShowToggle(false, true);
	}
	#endregion
}
