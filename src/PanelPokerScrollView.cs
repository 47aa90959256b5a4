/*
 * Deals one column of three cards, stacked at y -13, 13 and 39, and keeps them in _cards in
 * creation order, so a row number is a list index. The theme decides how each card is dealt.
 * PRESET stores a random card face down and enables its collider. THEMED shows a random icon from
 * a category. MEMORY shows the question icon. The row methods reveal or hide a stored card. Redeal
 * deals again to unheld cards and releases held ones; the delayed form shows the card back first
 * and deals one second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelPokerScrollView: MonoBehaviour {

	public GameObject 			CardObject;

	// in order
	private List<PaneSlotItem>	_cards;

	//---------------------------------------------------------------------------
	// fns
	//---------------------------------------------------------------------------
	private void Awake() {
		this._cards = new List<PaneSlotItem>();
	}
	
	// Update is called once per frame
	private void Update () {
	}

	public void CreateCards(int grid, ReturnTwoIntCallback cb = null, Constants.CARD_THEMES theme = Constants.CARD_THEMES.PRESET, Constants.SlotCategory category = Constants.SlotCategory.DEFAULT){
		for(int i =-1; i<=1; i++){
			GameObject cardGO = NGUITools.AddChild(this.gameObject, this.CardObject);
			// i = -1, 0, 1 gives y = -13, 13, 39.
			cardGO.transform.localPosition = new Vector3(0, 26*i+13, 0);

			PaneSlotItem cardScript = cardGO.GetComponent<PaneSlotItem>();
			if(theme == Constants.CARD_THEMES.PRESET) {
				// Only the top card (i==1) gets a fixed card. This happens when progress is at or
				// below 0, plus mode is off, and no "SeenTutorial" key is stored.
				if(i==1 && GuiGlobals.Instance.GetProgressPercent()<=0 && (!DataGlobals.Instance.IsPlusMode()) && (!PlayerPrefs.HasKey("SeenTutorial")) ) {
					_DealSingleCheat(cardScript, grid);
				} else {
					_DealSingle(cardScript, Constants.SlotCategory.DEFAULT, true);
				}

				cardScript.ActivateCollider(true);
				cardScript.SetAsPreset();
			} else if(theme == Constants.CARD_THEMES.THEMED) {
				_DealSingle(cardScript, category, false);
				cardScript.SetAsThemed();
			} else if(theme == Constants.CARD_THEMES.MEMORY){
				cardScript.SetSlotIcon(Constants.questionIcon);
				cardScript.ActivateCollider(true);
				cardScript.SetAsMemory();
			}
			this._cards.Add(cardScript);
			// The index is the card's position in _cards. Calling CreateCards again without
			// DestroyCards continues the indices at 3, 4, 5.
			cardScript.SetIndexAndCallback(grid, this._cards.IndexOf(cardScript), cb);
			cardGO.name = "Card" + this._cards.IndexOf(cardScript).ToString();
		}
	}
	void _SpecialCase() {
	}
	public void ShowTrueSelf(int row) {
		// Nothing changes when no card info was stored; within this class, MEMORY cards get none.
		CardObject card = this._cards[row].GetCardInfo();
		if(card != null){
			this._cards[row].SetSlotIcon(card.GetIcon());
			this._cards[row].SetLabel(card.GetSymbol());
		}
	}

	public void ShowFakeSelf(int row){
		this._cards[row].SetSlotIcon(Constants.cardIcon);
		this._cards[row].SetLabel(string.Empty);
	}

	public void ShowFakeSelf(PaneSlotItem card){
		card.SetSlotIcon(Constants.cardIcon);
		card.SetLabel(string.Empty);
	}

	public void SetIcon(int index, string icon){
		this._cards[index].SetSlotIcon(icon);
	}

	public List<PaneSlotItem> GetCardColumn(){
		return this._cards;
	}

	public PaneSlotItem GetItem(int row){
		return this._cards[row];
	}

	protected void _DealSingle(PaneSlotItem script, Constants.SlotCategory category = Constants.SlotCategory.DEFAULT, bool isFirstTime = false) {
		// A card is drawn even for a non-default category, but it is only stored for DEFAULT.
		CardObject card = DataGlobals.Instance.GetRandomCard();
		if(category == Constants.SlotCategory.DEFAULT) {
			script.SetCardInfo(card);
			// On the first deal the card is stored but shown face down, with the card icon and an
			// empty label.
			if(isFirstTime){
				script.SetSlotIcon(Constants.cardIcon);
				script.SetLabel(string.Empty);
			} else {
				script.SetSlotIcon(Constants.GetStringFromSuit(card._suit));
				script.SetLabel(card.GetSymbol());
			}
		} else {
			List<string> bonus = DataGlobals.Instance.GetListByCategory(Constants.GetStringFromCategory(category));
			// Picks a random icon from the category list, which must not be empty.
			script.SetSlotIcon(bonus[UnityEngine.Random.Range(0,bonus.Count)]);
			script.SetLabel(string.Empty);
		}
	}

	protected void _DealSingleCheat(PaneSlotItem script, int col) {
		CardObject cheat;
		// The fixed card depends on the column. Column 4 and any unlisted value get the club 5.
		// The face stays hidden, as on a first deal.
		switch(col) {
			case 0:
				cheat = new CardObject(Constants.SUITS.CLUB, 2);
				break;
			case 1:
				cheat = new CardObject(Constants.SUITS.SPADE, 8);
				break;
			case 2:
				cheat = new CardObject(Constants.SUITS.HEART, 10);
				break;
			case 3:
				cheat = new CardObject(Constants.SUITS.DIAMOND, 5);
				break;
			case 4:
			default:
				cheat = new CardObject(Constants.SUITS.CLUB, 5);
				break;
		}
		script.SetCardInfo(cheat);
		script.SetSlotIcon(Constants.cardIcon);
		script.SetLabel(string.Empty);
	}

	protected void _DealSingleDelay(PaneSlotItem script) {
		this.ShowFakeSelf(script);
		StartCoroutine(_DelayShow(script));
	}

	IEnumerator _DelayShow(PaneSlotItem script){
		yield return new WaitForSeconds(1.0f);
		// The delayed deal uses the default category and is not a first deal, so the face is
		// shown.
		this._DealSingle(script);
	}

	//---------------------------------------------------------------------------
	// clear
	//---------------------------------------------------------------------------
	public void DestroyCards(){
		ContainerCharacters.DestroyAllChildren(transform);
		// Clearing the list makes indices restart at 0 on the next CreateCards.
		this._cards.Clear();
	}

	public void Redeal(bool delay = true){
		foreach(PaneSlotItem script in this._cards){
			if(!script.IsHeld()) {
				if(delay) {
					this._DealSingleDelay(script);
				} else {
					this._DealSingle(script);
				}
			} else {
				// A held card keeps its card, and its hold is toggled off for the next round.
				script.ToggleHold();
			}
		}
	}
}
