/*
 * Runs a limited-turn memory match on a 5-by-3 grid. Each deal hides a shuffled pool of paired
 * icons under question marks around a fixed wild centre, and the player reveals two cells at a
 * time. Every pair attempt, manual redeal and automatic redeal after clearing the board spends one
 * entry from _matchesLeft, and extra entries can be bought with tokens at a rising price. Matched
 * icons go to the inventory through GuiGlobals. When the count reaches zero, a coroutine exchanges
 * money and bonus slots before showing the ready popup that leads to the attack phase. OnEnable
 * restores the count and buttons each time the window is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ContainerSlots : ContainerPokerBase 
{
	private UnityEngine.GameObject _popup;
	private UnityEngine.GameObject _keyPopup;
	private UnityEngine.GameObject _popupStory;
	private UIButton _storyButton;
	private UIButton _healButton;
	private UIButton _shopButton;
	private UIButton _keyButton;
	private UIButton _closeKeyButton;
	private UIButton _extraButton;
	private UIButton _dealButton;
	private UIButton _readyButton;
	private UILabel _labelLeft;
	private UILabel _labelToken;

	/// <summary>
	/// Remaining copies per icon while a board is dealt; OnRefresh refills the counts for every
	/// prepare icon before each deal.
	/// </summary>
	private Dictionary<string, int> _memoryPreset;
	/// <summary>
	/// Hidden icon of each cell, indexed [column, row]; the centre cell [2, 1] is never written
	/// because it always shows the wild icon.
	/// </summary>
	private string[,] _arrCards = new string[5, 3];
	private int _matchesLeft = Constants.maxMatches;

	/// <summary>
	/// The two cells of the pair being revealed; both are cleared after a match or once a mismatch
	/// has been covered again.
	/// </summary>
	private PaneSlotItem _firstItem, _secondItem;
	/// <summary>
	/// Icons matched on the current board; seven entries means all 14 non-centre cells have been
	/// paired.
	/// </summary>
	private List<string> _matched;
	private int _matchCost = 5;
	private int _buyCount = 0;
	/// <summary>
	/// Set while a mismatch is on screen and once no entries remain; only OnEnable and
	/// _DelayMasking clear it.
	/// </summary>
	private bool _disableClicks;

	public override void OnAwake()
	{
		base.OnAwake();

		_popup = transform.FindChild("ReadyPopup").gameObject;
		_readyButton = _popup.transform.FindChild("ReadyButton").GetComponent<UIButton>();
		EventDelegate.Add(_readyButton.onClick, GuiGlobals.Instance.ShowAttackPhase);
		_popup.SetActive(false);

		_popupStory = transform.FindChild("StoryPopup").gameObject;
		_popupStory.SetActive(false);

		_storyButton = _popupStory.transform.FindChild("OnwardButton").GetComponent<UIButton>();
		EventDelegate.Add(_storyButton.onClick, () => {
			_popupStory.SetActive(false);
		});

		_storyButton = _popupStory.transform.FindChild("OnwardButton").GetComponent<UIButton>();
		EventDelegate.Add(_storyButton.onClick, () => {
			_popupStory.SetActive(false);
		});

		_healButton = _popupStory.transform.FindChild("HealButton").GetComponent<UIButton>();
		EventDelegate.Add(_healButton.onClick, () => {
			// DecreaseTokens gates the heal: only a successful 10-token charge heals to full hp
			// and disables the button, so it works once per showing.
			if(DataGlobals.Instance.DecreaseTokens(10)) {
				GuiGlobals.Instance.SendHeal(DataGlobals.Instance.GetPlayerMaxHp(), "hero");
				_healButton.isEnabled = false;
			}
		});

		_shopButton = _popupStory.transform.FindChild("ShopButton").GetComponent<UIButton>();
		EventDelegate.Add(_shopButton.onClick, () => GuiGlobals.Instance.ShowShopScreenAlone());

		_keyPopup = transform.FindChild("IconKey").gameObject;
		_keyButton = transform.FindChild("KeyIcon").GetComponent<UIButton>();
		EventDelegate.Add(_keyButton.onClick, () => {
			_keyPopup.SetActive(true);
		});
		_closeKeyButton = _keyPopup.transform.FindChild("CloseButton").GetComponent<UIButton>();
		EventDelegate.Add(_closeKeyButton.onClick, () => {
			_keyPopup.SetActive(false);
		});

		_dealButton = transform.FindChild("DealButton").GetComponent<UIButton>();
		_labelLeft = _dealButton.transform.FindChild("LabelLeft").GetComponent<UILabel>();
		EventDelegate.Add(_dealButton.onClick, _OnDealClick);

		_extraButton = transform.FindChild("ExtraButton").GetComponent<UIButton>();
		EventDelegate.Add(_extraButton.onClick, _OnBuyMatch);
		_labelToken = _extraButton.transform.FindChild("LabelToken").GetComponent<UILabel>();

		_matched = new List<string>();
		_memoryPreset = new Dictionary<string, int>();
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	public void ShowWindow(bool b = true)
	{
		gameObject.SetActive(b);

// SetActive(true) runs OnEnable first when the hierarchy is active, so the cost label below uses
// the freshly restored count.
if (b) {
_ResetMatch();
}
	}

	public void ShowLastStory(bool b = true)
	{
		_popupStory.SetActive(b);
		if(b) {
			GuiGlobals.Instance.RandomizeShopItems(3);
			// Heal is offered only with at least 10 of the resource and hp below its maximum, in
			// line with the 10-token price charged by the heal button.
			if(DataGlobals.Instance.HasEnoughResource(10) && DataGlobals.Instance.GetPlayerHp() != DataGlobals.Instance.GetPlayerMaxHp()) {
				_healButton.isEnabled = true;
			} else {
				_healButton.isEnabled = false;
			}
		}
	}

	public override void OnRefresh()
	{
		_phase = Constants.SPIN_PHASE.FIRST_PASS;
		_firstItem = _secondItem = null;
		_matched.Clear();

		// Healing and money icons get four copies each and every other prepare icon gets two, so
		// each icon can form at least one pair.
		List<string> list = DataGlobals.Instance.GetListByCategory(Constants.GetStringFromCategory(Constants.SlotCategory.PREPARE));

		foreach(string key in list) {
			if(key == Constants.healingIcon || key == Constants.moneyIcon) {
				_memoryPreset[key] = 4;
			} else {
				_memoryPreset[key] = 2;
			}
		}

		if(DataGlobals.Instance.IsPlusMode()) {
			_memoryPreset.Remove(Constants.bonusIcon);
			// In plus mode the bonus icon leaves the pool and defense gains two extra copies; the
			// += needs defense to already be a key.
			_memoryPreset[Constants.defenseIcon] += 2;
		}

		// Keys are copied into a list so exhausted icons can be dropped without changing the
		// dictionary; an icon leaves this list when its count reaches zero, so later draws pick
		// only icons with copies left.
		List<string> dupe = new List<string>(_memoryPreset.Keys);

		for (int j = 0; j < 5; j++)
		{
			for (int i = 0; i < 3; i++)
			{
				// The centre cell is never drawn: it shows the wild icon and is switched off as a
				// finished cell.
				if(j == 2 && i == 1) {
					_cardGrids[j].SetIcon(i, Constants.wildIcon);
					_cardGrids[j].GetItem(i).Enable(false, true);
				} else {
					// Random.Range with ints excludes the upper bound, so the index always falls
					// inside dupe.
					int index = Random.Range(0, dupe.Count);
					string selected = dupe[index];

					if(_memoryPreset[selected] > 0) {
						_memoryPreset[selected]--;
						_arrCards[j, i] = selected;
					}

					if(_memoryPreset[selected] == 0) {
						dupe.Remove(selected);
					}

					// Every drawn cell starts covered and clickable; its real icon lives only in
					// _arrCards until EvaluateIndex reveals it.
					_cardGrids[j].SetIcon(i, Constants.questionIcon);
					_cardGrids[j].GetItem(i).Enable(true, true);
				}
			}
		}
	}

	public void CreateSlotRows()
	{
		_RefreshCards(this.gameObject, Constants.SlotCategory.PREPARE);
	}

	public override void EvaluateIndex(int col, int row) 
	{
		// With no entries left, clicks stay blocked until OnEnable clears the flag.
		if(_matchesLeft <= 0) _disableClicks = true;
		
		if(_disableClicks)
		{
			return;
		}

		PaneSlotItem item = _cardGrids[col].GetItem(row);
		item.SetSlotIcon(_arrCards[col, row]);

		if(_phase == Constants.SPIN_PHASE.SECOND_PASS)
		{
			_secondItem = item;
			//special chance for cards to match as anything
			if(_firstItem.GetName() == Constants.wildIcon) {
				_firstItem.SetSlotIcon(_secondItem.GetName());
			} else if(_secondItem.GetName() == Constants.wildIcon) {
				_secondItem.SetSlotIcon(_firstItem.GetName());
			}

			// On a match both cells stay face-up and disabled and the icon goes to the inventory.
			// On a mismatch clicks are blocked and the first cell is re-enabled while
			// _DelayMasking covers both after half a second.
			if(_firstItem.GetName() == _secondItem.GetName())
			{
				_firstItem.Enable(false, true);
				_secondItem.Enable(false, true);
				_matched.Add(_secondItem.GetName());
				GuiGlobals.Instance.AddSlotToInventory(item.GetName(), false);

				_firstItem = _secondItem = null;
			}
			else
			{
				_disableClicks = true;
				_firstItem.Enable(true, true);
				StartCoroutine(_DelayMasking());
			}

			// Each pair attempt costs one entry, whether it matched or not.
			_SubtractMatch();
			// Seven matches empty the board, and one second later a redeal spends another entry;
			// if this attempt used the last entry, the ready sequence started by _SubtractMatch
			// runs instead.
			if(_matched.Count >= 7 && _matchesLeft > 0) StartCoroutine(_DelayReset());

			_phase = Constants.SPIN_PHASE.FIRST_PASS;
		}
		else
		{
			// The first click of a pair only records the cell and flips the phase, without
			// spending an entry.
			_firstItem = item;
			_firstItem.Enable(false, false);
			_phase = Constants.SPIN_PHASE.SECOND_PASS;
		}
	}

	private void _UpdateMatchText()
	{
		_labelLeft.text = string.Format("{0} Matches or Redeals Left", _matchesLeft);
	}

	private void _SubtractMatch()
	{
		// The count never goes below zero. With one entry left the deal button is disabled, so the
		// last entry can only be spent on a pair attempt.
		if(_matchesLeft > 0) {
		_matchesLeft--;
		_UpdateMatchText();
		}
		
		if(_matchesLeft <= 0) {
			StartCoroutine(_OnShowReadyButton());
		} else if(_matchesLeft == 1) {
			_dealButton.isEnabled = false;
		}
		
	}

	private void _AddMatch()
	{
		_matchesLeft++;
		_UpdateMatchText();

		if(_matchesLeft > 1 && !_dealButton.isEnabled) {
			_dealButton.isEnabled = true;
		}

		// Shows the price of the next purchase: at tier 2, after one purchase (_buyCount 1) the
		// label reads (1+1)*5*2 = 20.
		_matchCost = ((_buyCount + 1) * 5) * DataGlobals.Instance.GetTier();
		_labelToken.text = string.Format("(Uses {0} Tokens)", _matchCost);
	}

	private void _OnBuyMatch()
	{
		// Price rises with each purchase made in this showing: at tier 2 the first costs 10 tokens
		// and the second 20.
		int price = ((_buyCount + 1) * 5) * DataGlobals.Instance.GetTier();

		// The entry is added and _buyCount raised only when the token charge succeeds.
		if(DataGlobals.Instance.DecreaseTokens((ulong)price)) {
			_buyCount++;
			_AddMatch();
		}
	}

	private IEnumerator _DelayReset()
	{
		yield return new WaitForSeconds(1f);
		_SubtractMatch();
		// Redeals through OnRefresh, which reshuffles the pool and covers every cell again.
		_ResetCardsOnly();
	}

	private IEnumerator _DelayMasking()
	{
		yield return new WaitForSeconds(0.5f);

		// Unity's object truth test skips cells that are null or destroyed.
		if(_firstItem) _firstItem.SetSlotIcon(Constants.questionIcon);
		if(_secondItem) _secondItem.SetSlotIcon(Constants.questionIcon);
		_firstItem = _secondItem = null;
		_disableClicks = false;
	}

	protected void _ShowAllMemory()
	{
		
	}

	protected override void _ResetCardsOnly()
	{
		OnRefresh();
	}

	protected override void _OnDealClick()
	{
		_SubtractMatch();
		_ResetCardsOnly();
	}

	private IEnumerator _OnShowReadyButton()
	{
		// Both buttons are locked so no redeal or purchase can happen during the closing sequence.
		_dealButton.isEnabled = _extraButton.isEnabled = false;

		yield return new WaitForSeconds(0.75f);
		// Money slots are exchanged first and the coroutine waits frame by frame until none
		// remain, then does the same for bonus slots, before it shows the ready popup.
		GuiGlobals.Instance.ExchangeMoneySlots();
		while(GuiGlobals.Instance.HasMoneySlots()) yield return null;
		yield return new WaitForSeconds(0.25f);
		GuiGlobals.Instance.ExchangeBonusSlots();
		while(GuiGlobals.Instance.HasBonusSlots()) yield return null;
		yield return new WaitForSeconds(0.5f);
		_popup.SetActive(true);
	}

	protected void _ResetMatch()
	{
		// The label on opening is entries left times tier; for example 8 entries at tier 3 show
		// 24.
		_matchCost = _matchesLeft * DataGlobals.Instance.GetTier();
		_labelToken.text = string.Format("(Uses {0} Tokens)", _matchCost);
	}

	void OnEnable()
	{
		// Resets the purchase count, click block, entries and buttons for a fresh showing; the
		// board itself is dealt separately through OnRefresh.
		_buyCount = 0;
		_disableClicks = false;
		_matchesLeft = Constants.maxMatches;
		_UpdateMatchText();
		_matched.Clear();
		_dealButton.isEnabled = true;
		_extraButton.isEnabled = true;
	}

	void OnDisable()
	{
		// Hides the ready popup so it does not reappear on the next opening.
		if(_popup) _popup.SetActive(false);
	}
}
