/*
 * Base for poker-style card screens. It builds five card columns from the CardsVertical prefab,
 * with a hold toggle under each for some categories, and tears them down again. Unity's Awake and
 * Start forward to the virtual OnAwake and OnStart. A subclass overriding OnAwake must still
 * create both collections, which the other methods use. Subclasses react through the OnRefresh and
 * EvaluateIndex hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContainerPokerBase : MonoBehaviour {

	public GameObject CardsVertical;
	public GameObject LineEffect;
	public GameObject HoldButton;

	// A set of buttons ie(Hold0, Hold1, Hold2, Hold3, Hold4)
	protected Dictionary<string, ButtonObject> _holdButtons;

	// Need a list of column containers
	protected List<PanelPokerScrollView> _cardGrids;

	/// <summary>
	/// Flipped between the two passes by each EvaluateIndex call.
	/// </summary>
	protected Constants.SPIN_PHASE _phase = Constants.SPIN_PHASE.FIRST_PASS;


	public virtual void OnAwake(){
		_holdButtons = new Dictionary<string,ButtonObject>();
		_cardGrids = new List<PanelPokerScrollView>(); 
	}

	public virtual void OnStart(){

	}

	void Awake(){
		OnAwake();
	}

	// Use this for initialization
	void Start () {
		OnStart ();
	}

	/// <summary>
	/// With reset, each toggle is also cleared and its label set back to black "HOLD".
	/// </summary>
	protected void _EnableHoldButtons(bool b = true, bool reset = false) {
		ButtonObject bo;
		UILabel l;
		foreach (KeyValuePair<string , ButtonObject> pairs in _holdButtons) {
			bo = pairs.Value;
			bo.Enable(b);
			if(reset){
				l = bo.transform.FindChild("Label").GetComponent<UILabel>();
				l.text = "HOLD";
				l.color = Color.black;
				bo.toggle = false;
			}
		}
	}

	/// <summary>
	/// An unknown name throws KeyNotFoundException. Each press flips between magenta "HELD" and
	/// black "HOLD".
	/// </summary>
	public void HoldButtonPressedCallback(string buttonName) {
		ButtonObject bo = _holdButtons [buttonName];
		UILabel l = bo.transform.FindChild ("Label").GetComponent<UILabel> ();
		if(!bo.toggle){
			bo.toggle = true;
			l.text = "HELD";
			l.color = Color.magenta;
		}else{
			bo.toggle = false;
			l.text = "HOLD";
			l.color = Color.black;
		}
	}

	/// <summary>
	/// Grids use DestroyImmediate, so they are gone before _RefreshCards adds new ones in the same
	/// call; hold buttons are destroyed at frame end.
	/// </summary>
	protected void _ClearCards(){
		int max = _cardGrids.Count;
		for (int i = 0; i < max; i++) {
			_cardGrids [i].DestroyCards ();
			DestroyImmediate(_cardGrids[i].gameObject);
		}
		_cardGrids.Clear ();
		_cardGrids.TrimExcess();

		foreach (KeyValuePair<string, ButtonObject> hold in _holdButtons) {
			Destroy(hold.Value.gameObject);
		}
		_holdButtons.Clear ();
	}

	public virtual void OnRefresh(){
		
	}

	public PaneSlotItem GetItem(int col, int row){
		return _cardGrids [col].GetItem (row);
	}

	/// <summary>
	/// The base only flips the phase; panels reach it through OnSlotLocationReturnCallback.
	/// </summary>
	public virtual void EvaluateIndex(int col, int row){
		if(_phase == Constants.SPIN_PHASE.FIRST_PASS){
			_phase = Constants.SPIN_PHASE.SECOND_PASS;
		}else{
			_phase = Constants.SPIN_PHASE.FIRST_PASS;
		}
	}

	public void OnSlotLocationReturnCallback(int grid, int index) {
		EvaluateIndex (grid, index);
	}

	/// <summary>
	/// Builds Grid0–Grid4 at x = 32*k, from -64 to 64. PREPARE uses the MEMORY theme with the
	/// DEFAULT category, and DEFAULT and PREPARE get no hold buttons; other categories get one at y
	/// -56 under each column.
	/// </summary>
	protected void _RefreshCards(GameObject parent, Constants.SlotCategory category = Constants.SlotCategory.DEFAULT) {
		_ClearCards ();
		int i = 0;
		for (int k = -2; k <= 2; k++) {
			GameObject go = NGUITools.AddChild(parent,CardsVertical);
			go.name = "Grid" + i.ToString();
			if(category == Constants.SlotCategory.DEFAULT){
				go.transform.localScale = new Vector3 (1.4f, 1.4f, 1.4f);
			}else{
				go.transform.localScale = new Vector3 (1.25f, 1.25f, 1.25f);
			}

			go.transform.localPosition = new Vector3(32 * k,0,0);
			PanelPokerScrollView panel = go.GetComponent<PanelPokerScrollView>();
			if(category == Constants.SlotCategory.DEFAULT){
				panel.CreateCards (i, OnSlotLocationReturnCallback, Constants.CARD_THEMES.PRESET, Constants.SlotCategory.DEFAULT);
			}else if(category == Constants.SlotCategory.PREPARE){
				panel.CreateCards (i, OnSlotLocationReturnCallback, Constants.CARD_THEMES.MEMORY, Constants.SlotCategory.DEFAULT);
			}else{
				panel.CreateCards (i, OnSlotLocationReturnCallback, Constants.CARD_THEMES.PRESET, category);
			}
			
			_cardGrids.Add(panel);


		
			if(category != Constants.SlotCategory.PREPARE && category != Constants.SlotCategory.DEFAULT){
				GameObject go2 = NGUITools.AddChild(parent,HoldButton);
				go2.transform.localPosition = new Vector3(go.transform.localPosition.x, -56, 0);
				go2.name = "Hold" + i.ToString();
				ButtonObject bo = go2.GetComponent<ButtonObject> ();
				bo.id = go2.name;
				bo.SetCallback (HoldButtonPressedCallback);
				_holdButtons[bo.id] = bo;
			}
			i++;			
		}
		// -96*2/3 is -64, the x column 0 already has.
		_cardGrids [0].transform.localPosition = new Vector3(-96f * 2 / 3, 0, 0);

		OnRefresh ();
	}

	protected virtual void _ResetCardsOnly(){}

	protected virtual void _OnDealClick(){
	}
}
