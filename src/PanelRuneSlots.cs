/*
 * Lays out a row of dropdown slots, one per name, 26 units apart from x -78.5 at y 63. Slots whose
 * name meets level 1 are unlocked when they are created. UpdateRunes later unlocks slots that meet
 * the current level. Each slot's GameObject name holds its slot name, which UpdateRunes reads
 * back.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelRuneSlots: MonoBehaviour {
	// prefab
	public GameObject	SlotDropdownItem;

	//---------------------------------------------------------------------------
	// general
	private List<PaneSlotDropdown>	_runeList;
	// string
	private Constants.SlotCategory 	_category;
	private string					_lastSelectedRune;
	// int
	private int						_selectionRequirement = 1;
	// float
	private float					_leftMost = -78.5f;
	private float					_yVal = 63f;

	//---------------------------------------------------------------------------
	// fns
	//---------------------------------------------------------------------------
	private void Awake() {
		this._runeList = new List<PaneSlotDropdown>();
	}
	
	// Update is called once per frame
	private void Update () {
	}

	public void SetCategory(Constants.SlotCategory category) {
		this._category = category;
	}

	public void CreateRuneSlots(List<string> listNames) {
		GameObject slotGO = null;
		for(int i =0; i<listNames.Count; i++) {
			string slotName = listNames[i];
			// A null name is skipped, but x still uses i, which leaves a gap; i=2 gives x =
			// -78.5+52 = -26.5.
			if(slotName != null) {
				slotGO = NGUITools.AddChild(this.gameObject, this.SlotDropdownItem);
				slotGO.transform.localPosition = new Vector3(this._leftMost + 26*i, this._yVal, 0);
				slotGO.name = slotName;
				PaneSlotDropdown script = slotGO.GetComponent<PaneSlotDropdown>();
				this._runeList.Add(script);

				if(DataGlobals.Instance.IsSlotLevel(1, slotName)) {
					script.Unlock();
				}
			}
		}
	}

	public void UpdateRunes() {
		foreach(PaneSlotDropdown script in this._runeList) {
			string name = script.gameObject.name;
			if(DataGlobals.Instance.IsSlotLevel(DataGlobals.Instance.GetLevel(), name)) {
				script.Unlock();
			}
		}
	}
}
