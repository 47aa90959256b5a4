/*
 * Builds a vertical reel of slot items under an NGUI grid, scrolls it down every frame while
 * spinning, and on stop snaps the item nearest the centre and reports it with its two neighbours.
 * CreateSlotItems or CreateRandomSlotItems must run first: each one fills _items and stores the
 * callback that StopSpinning later invokes. StartSpinning clears the items' centred flags and,
 * after a delay, clears bStop. That lets Update move every item and wrap any item that falls past
 * the lower bound back to the top. Items are treated as 26 units tall throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaneSlotsGrid: MonoBehaviour {
	// prefab
	public GameObject	SlotObject;

	// grid
	private UIGrid 					_grid;
	private UICenterOnChild 		_centerScript;
	private List<PaneSlotItem>		_items;
	private ReturnStringListCallback _callback;

	// bool
	private bool					bStop = true;

	//---------------------------------------------------------------------------
	// fns
	//---------------------------------------------------------------------------
	private void Awake() {
		this._grid = transform.GetComponent<UIGrid>();
		this._items = new List<PaneSlotItem>();
		this._centerScript = this.transform.GetComponent<UICenterOnChild>();
	}
	
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	private void Update () {
		if(bStop){
			return;
		}
		// The lower bound is half the reel height. For example, 10 items give -(10*26/2) = -130.
		float minBoundary = -(this._items.Count * 26 / 2);

		// roll
		if(this._grid!=null && this._grid.transform.GetChildCount()>0) {
			for(int i =0; i< this._items.Count; i++) {
				PaneSlotItem item = this._items[i];
				if(item.GetYPos() <= minBoundary){
					// An item at or below the bound jumps up by the full reel height (260 for 10
					// items), so the reel loops without gaps.
					item.MoveYBy(this._items.Count * 26);
				}
				item.MoveYBy(-Constants._delta*(Time.deltaTime)*50);
			}
		}
	}

	public void StartSpinning(float f = .1f){
		for(int i = 0; i<this._items.Count; i++){
			PaneSlotItem item = this._items[i];
			if(item.IsCentered()){
				item.SetCentered(false);
			}
			item.UpdateY();
		}
		// The coroutine is started by name because the string form of StopCoroutine in
		// StopSpinning only cancels coroutines started by name.
		StartCoroutine("_SpinAfterN", f);
	}

	IEnumerator _SpinAfterN(float f){
		yield return new WaitForSeconds(f);
		bStop = false;
	}

	public List<PaneSlotItem> StopSpinning(Constants.Pattern pattern = Constants.Pattern.PATTERN1){
		StopCoroutine("_SpinAfterN");
		bStop = true;	
		// With an even count the centre line sits half an item (13) up; with an odd count it sits
		// at 0.
		float center = ((this._items.Count % 2) == 0) ? (26.0f/2.0f) : 0.0f;

		foreach(PaneSlotItem item in this._items){
			float yPos = item.GetYPos();
			// Takes the first item whose y is in (center-13, center+13]. For an even count that
			// window is (0, 26].
			if((center + 26.0f/2.0f) >= yPos && (center - 26.0f/2.0f) < yPos){
				this._centerScript.CenterOn(item.transform);
				break;
			}
		}

		GameObject gCenter = _centerScript.centeredObject;
		PaneSlotItem script = gCenter.GetComponent<PaneSlotItem>();
		script.SetCentered(true);
		List<PaneSlotItem> returnList = new List<PaneSlotItem>();
		int currIndex = this._items.IndexOf(script);
		// Neighbours wrap around the list. With 5 items and the centre at index 0, the result is
		// items 4, 0, 1. With a single item it is that item three times.
		if(currIndex == 0) {
			returnList.Add(this._items[this._items.Count - 1]);
		} else {
			returnList.Add(this._items[currIndex - 1]);
		}
		returnList.Add(script);
		if(currIndex == (this._items.Count-1)) {
			returnList.Add(this._items[0]);
		} else {
			returnList.Add(this._items[currIndex + 1]);
		}

		// The callback set by the last Create call receives the same list that is returned.
		if(this._callback!=null ){
			this._callback(returnList);
		}
		return returnList;
	}

	public GameObject GetCenterGameObject() {
		return this._centerScript.centeredObject;
	}

	public string GetCenterString() {
		GameObject gCenter = _centerScript.centeredObject;
		PaneSlotItem script = gCenter.GetComponent<PaneSlotItem>();
		return script.GetName();
	}
	
	//---------------------------------------------------------------------------
	public void CreateRandomSlotItems(List<string> presets, ReturnStringListCallback cb){
		this._callback = cb;
		// Only the list is reset here; the old child objects are destroyed by DestroySlotItems,
		// which PanelSlotsScrollView calls before creating.
		this._items.Clear();
		this._items.TrimExcess();

		// create list to randomly search through
		List<string> tempRemovePresets = new List<string>();
		foreach(string preset in presets){
			tempRemovePresets.Add(preset);
		}

		for(int i = 0; i< presets.Count; i++) {
			GameObject itemGO = NGUITools.AddChild(this.gameObject, this.SlotObject);

			PaneSlotItem itemScript = itemGO.GetComponent<PaneSlotItem>();
			// Each pick removes its preset from the copy, so every preset appears once, in random
			// order, and the caller's list is left unchanged.
			int indexRoll = UnityEngine.Random.Range(0,tempRemovePresets.Count);
			itemScript.SetSlotIcon(tempRemovePresets[indexRoll]);
			tempRemovePresets.RemoveAt(indexRoll);
			this._items.Add(itemScript);
			this._grid.repositionNow = true;
		}
		StartCoroutine("_RecenterAfterDelay");
	}

	public void CreateSlotItems(List<string> presets, ReturnStringListCallback cb, bool isBattle){
		this._callback = cb;
		this._items.Clear();
		this._items.TrimExcess();

		// create list to randomly search through
		List<int> existList = new List<int>();
		for(int i = 0; i<presets.Count; i++){
			existList.Add(i);
		}

		for(int i = 0; i< presets.Count; i++) {
			GameObject itemGO = NGUITools.AddChild(this.gameObject, this.SlotObject);

			PaneSlotItem itemScript = itemGO.GetComponent<PaneSlotItem>();
			// existList holds the preset indices not yet used, which shuffles the presets without
			// repeats.
			int indexRoll = UnityEngine.Random.Range(0,existList.Count);
			int indexActual = existList[indexRoll];
			itemScript.SetSlotIcon(presets[indexActual]);
			this._items.Add(itemScript);
			existList.RemoveAt(indexRoll);
			existList.TrimExcess();
			// Range excludes its upper value, so the draw is 1..Count+1 and an extra item follows
			// in Count of Count+1 cases. With 4 presets the values are 1..5, and 4 of the 5 add
			// one. The reel ends up with between Count and 2*Count items.
			int drawAnother = UnityEngine.Random.Range(1, (presets.Count + 2) );

			if(drawAnother > 1) {
				GameObject itemGO2 = NGUITools.AddChild(this.gameObject, this.SlotObject);

				PaneSlotItem itemScript2 = itemGO2.GetComponent<PaneSlotItem>();
				if(isBattle){
					itemScript2.SetSlotIcon(Constants.cardIcon);
				} else {
					itemScript2.SetSlotIcon(Constants.bonusIcon);
				}
				this._items.Add(itemScript2);
			}
			this._grid.repositionNow = true;
		}
		StartCoroutine("_RecenterAfterDelay");
	}

	IEnumerator _RecenterAfterDelay(){
		// Recenter runs 0.1 seconds later, after the grid has had frames to act on repositionNow.
		yield return new WaitForSeconds(.1f);
		this._centerScript.Recenter();
	}

	public void DestroySlotItems(){
		if(this._grid == null){
			return;
		}
		// _items still holds the destroyed items until the next Create call clears it.
		ContainerCharacters.DestroyAllChildren(this._grid.transform);
	}

	public bool IsStopped(){
		// Also true during the StartSpinning delay, before the reel starts moving.
		return this.bStop;
	}
}
