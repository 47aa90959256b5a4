/*
 * Fills its object with a 5 by 3 grid of chest prefabs on Start and gives each a prize. One random
 * chest gets the critical icon worth 1 and a different one the jackpot icon worth baseValue; the
 * rest get money worth 0 to 4. SetGambleMoney only stores the amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContainerChests : MonoBehaviour {
	

	
	private List<ChestObject> _chests;
	
	private int _gambleMoney;
	
	public GameObject ChestObject;

	public enum SlotCategory { DEFAULT = 0, ATTACK, RESOURCE, HEAL, DEFENSE, BUFF, SPECIAL, SKILL };
	
	private int rows = 5;
	private int cols = 3;
	
	private float topMargin = -80f;
	private float leftMargin = -50f;
	private float width = 50f;
	private float height = 50f;


	/// <summary>
	/// Static, so shared by every instance; it only carries the value handed to the chest being
	/// set.
	/// </summary>
	static int value = 1;
	private int baseValue = 20;

	void Awake () {
		_chests = new List<ChestObject> ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	void Start() {
		_CreateChests();
	}
	
	private void _CreateChests() {
		GameObject obj = null;		
		ChestObject chest = null;
		
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < cols; j++) {	
				obj = NGUITools.AddChild(this.gameObject, ChestObject);
				// Columns sit at x -50, 0 and 50, and rows run from y -80 up to 120 in steps of
				// 50.
				obj.transform.localPosition = new Vector3(j * width + leftMargin, i * height + topMargin, 0);
				obj.name = "Chest_" + i.ToString() + "_" + j.ToString();
				chest = obj.GetComponent<ChestObject>();
				_chests.Add(chest);
			}
		}
				
		int hp_chest = UnityEngine.Random.Range(0, _chests.Count);
		int bag_chest = UnityEngine.Random.Range(0, _chests.Count);
		// If both picks land on the same chest, the bag moves to the next one, wrapping from last
		// to first, so the two never share a chest.
		if(hp_chest == bag_chest) {
			bag_chest = (bag_chest + 1) % _chests.Count;
		}

		value = 1;		
		for (int i = 0; i < _chests.Count; i++) {
			chest = _chests[i];
			if(i == hp_chest) {
				chest.SetItem(Constants.criticalIcon, true, true, 1);
			} else if(i == bag_chest) {
				value = baseValue;
				chest.SetItem(Constants.jackpotIcon, true, true, value);
			} else {
				// The upper bound is excluded, so values run -5 to 4; clamping negatives makes 0
				// come up 6 times in 10 and each of 1 to 4 once in 10.
				value = UnityEngine.Random.Range(-5, 5);
				if(value < 0) {
					value = 0;
				}
				chest.SetItem(Constants.moneyIcon, true, true, value);
			}
		}		
	}
	
	private void _OnClickChest() {
		
	}
	
	public void SetGambleMoney(int n) {
		_gambleMoney = n;
	}
}
