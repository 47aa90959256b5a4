/*
 * Wraps the PaneSlotsGrid on child "SlotGrid". It places this view at a row's x position, rebuilds
 * the slots, and starts or stops the spin. The shared Constants._delta sets the grid's scroll
 * speed: StartSpin assigns it, and each stop path changes it. A delayed stop does not store the
 * three centred items; an immediate one does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelSlotsScrollView: MonoBehaviour {
	
	private PaneSlotsGrid			_gridSlots;
	private UIScrollView			_scrollView;

	private List<PaneSlotItem>		_listOfThree;

	//---------------------------------------------------------------------------
	// fns
	//---------------------------------------------------------------------------
	private void Awake() {
		this._gridSlots = transform.FindChild("SlotGrid").GetComponent<PaneSlotsGrid>();
		this._scrollView = transform.GetComponent<UIScrollView>();
	}

	// Use this for initialization
	void Start () {
		this._InitializeSlots();
	}
	
	private void Update () {}
	//---------------------------------------------------------------------------
	// INIT SLOTS
	//---------------------------------------------------------------------------
	private void _InitializeSlots() {
	}

	public void CreatePresetSlots(float rowPosition, List<string> list, ReturnStringListCallback cb, bool isBattle = false){
		transform.localPosition = new Vector3(rowPosition, transform.localPosition.y, transform.localPosition.z);
		this._DestroySlots();
		this._gridSlots.CreateSlotItems(list, cb, isBattle);
	}

	public List<PaneSlotItem> GetMyListOfThree() {
		return this._listOfThree;
	}
	//---------------------------------------------------------------------------
	// clear
	//---------------------------------------------------------------------------
	public void DestroyChildren() {
		this._DestroySlots();
	}

	private void _DestroySlots(){
		this._gridSlots.DestroySlotItems();
	}

	// ACTUAL SPINNING
	public void StartSpin(float f, float currDelta){
		Constants._delta = currDelta; 
		this._gridSlots.StartSpinning(f);
	}

	IEnumerator _DelayedStop(float f, bool isAll){
		yield return new WaitForSeconds(f);
		this._gridSlots.StopSpinning();
		// isAll is always true here, so in effect this tests delta > 2. For example, 3.5 becomes
		// 2.5, while 1.8 becomes 1.95.
		if(((Constants._delta - 1) > 1.0f) && isAll) {
			Constants._delta--;
		} else {
			Constants._delta += 0.15f;
		}
	}

	public void StopSpin(float f, bool isAll = true) {
		if(isAll) {
			StartCoroutine(_DelayedStop(f, isAll));
		} else {
			// An immediate single stop keeps the centred item and its neighbours and raises the
			// speed by 0.2.
			this._listOfThree = this._gridSlots.StopSpinning();
			Constants._delta += 0.2f;
		}
	}

	public void StopImmediate(){
		// The delayed stop is this view's only coroutine.
		StopAllCoroutines();
		this._listOfThree = this._gridSlots.StopSpinning();
	}

	public string GetCenteredName() {
		return this._gridSlots.GetCenterString();
	}

	public bool IsStopped() {
		return this._gridSlots.IsStopped();
	}
}
