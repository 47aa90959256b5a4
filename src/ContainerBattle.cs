/*
 * Runs the battle screen of a five-column card game in which every row pattern across the columns
 * is scored as a poker hand that becomes damage against the enemy. _OnDealClick moves the shared
 * _phase from PRE_PASS to FIRST_PASS, when holds are allowed, and then to SECOND_PASS, where
 * _DelayEvaluate passes each entry of Constants.PatternCodes through _CalculateMagicNumberDamage
 * and _EvaluateHand. The summed damage, heal, defense and gold go out through GuiGlobals. A
 * defeated enemy leads to rewards and then either the bonus screen or the final score popup;
 * otherwise _EnemyPhase lets the enemy strike back. The equipped item in _itemSlot changes the
 * outcome at several of these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads and overrides base-class members it does not declare: _phase, _cardGrids, _RefreshCards,
/// _EnableHoldButtons and LineEffect.
/// </summary>
public class ContainerBattle : ContainerPokerBase {

	public GoogleAnalyticsV3 googleAnalytics;

	/// <summary>
	/// Holds the three hand-result banners, which _TransitionMessage indexes by pattern row;
	/// OnAwake fills it from the children Message1 to Message3.
	/// </summary>
	private List<UISprite> _messages;

	private GameObject _popup;
	private GameObject _storyPopup;
	private Transform _miniSlots;
	private GameObject _winImage;
	private GameObject _loseImage;

	/// <summary>
	/// Start replaces this with the token counter's position in this object's local space, and coin
	/// effects fly to it.
	/// </summary>
	private Vector3 _endPos = new Vector3(-100f, 175f, 0);
	private Vector3 _endLevelPos = new Vector3(100f, 175f, 0);
	/// <summary>
	/// Local offset where the fireworks effect plays when a best score is tied or beaten.
	/// </summary>
	private Vector3 _effPos = new Vector3(0f, -120f, 0f);

	private UIButton _dealButton;
	private UIButton _escapeButton;
	private UIButton _yesEscape;
	private UIButton _noEscape;
	private UIButton _okStory;
	private UIButton _hsStory;

	private UILabel _currScore;
	private UILabel _bestScore;

	private UIButton _tweetButton;
	private UIButton _fbButton;

	private PaneSlotItem _itemSlot;
	private ContainerHero _heroScript;

	private float _leftMessagePos = -180f;
	private float _rightMessagePos = 180f;
	private UILabel _dealLabel;
	private UILabel _redealLabel;
	private UILabel _finalLabel;
	private UILabel _gameoverLabel;
	private GameObject _warning;

	/// <summary>
	/// Highest hand rank, as an int, seen in the current evaluation. _ResetHandVars resets it to
	/// NONE, and _DelayEvaluate passes it to _DelayGold as the streak.
	/// </summary>
	private int highestHand;

	private int roundCounter;

	/// <summary>
	/// Holds the row that produced highestHand, but only for ranks above 1. It is the same list
	/// object that the evaluation sorted, not a copy.
	/// </summary>
	private List<PaneSlotItem> listHighestHand;

	/// <summary>
	/// Rank of the most recently scored row; _DelayEvaluate reads it right after each
	/// _CalculateMagicNumberDamage call to decide whether to pause.
	/// </summary>
	private Constants.HAND_TYPE handType;

	private Constants.BATTLE_PHASE _battlePhase;

	private GameObject _arrow;

	/// <summary>
	/// Set when the first tutorial's callback fires, so the next deal click shows the arrow guide
	/// once.
	/// </summary>
	private bool _itemTutoralBool;

	/// <summary>
	/// Finds every widget by child name, so a renamed child in the scene causes a null reference
	/// here. The popups, the redeal label, the escape button and the warning start hidden, and the
	/// banners start fully transparent.
	/// </summary>
	public override void OnAwake ()
	{
		base.OnAwake ();

		_miniSlots = this.transform.FindChild ("MiniSlots");

		_popup = _miniSlots.FindChild ("Popup").gameObject;
		_popup.SetActive( false );

		_storyPopup = transform.FindChild ("StoryPopup").gameObject;
		_gameoverLabel = _storyPopup.transform.FindChild ("GOLabel").GetComponent<UILabel> ();
		_winImage = _storyPopup.transform.FindChild ("Win").gameObject;
		_loseImage = _storyPopup.transform.FindChild ("Lose").gameObject;

		_arrow = transform.FindChild ("ArrowPanel/ArrowGuide").gameObject;

		_storyPopup.SetActive( false );

		_itemSlot = transform.FindChild ("PaneSlotItem").GetComponent<PaneSlotItem> ();
		_itemSlot.SetDraggable (true);
		// Game._hero must already exist when this runs.
		_heroScript = Game._hero.GetComponent<ContainerHero> ();

		_dealButton = _miniSlots.FindChild ("DealButton").GetComponent<UIButton> ();
		EventDelegate.Add (_dealButton.onClick, _OnDealClick);
		_warning = _dealButton.transform.FindChild ("Warning").gameObject;
		_warning.SetActive (false);

		_dealLabel = _dealButton.transform.FindChild ("Label").GetComponent<UILabel> ();
		_redealLabel = _dealButton.transform.FindChild ("Redeal").GetComponent<UILabel> ();
		_redealLabel.gameObject.SetActive (false);

		_escapeButton = _miniSlots.FindChild ("EscapeButton").GetComponent<UIButton> ();
		_escapeButton.gameObject.SetActive (false);

		_yesEscape = _popup.transform.FindChild ("OkButton").GetComponent<UIButton> ();

		_noEscape = _popup.transform.FindChild ("CancelButton").GetComponent<UIButton> ();

		_finalLabel = _storyPopup.transform.FindChild ("FinalLabel").GetComponent<UILabel> ();

		_okStory = _storyPopup.transform.FindChild ("OkButton").GetComponent<UIButton> ();
		EventDelegate.Add (_okStory.onClick, () => StartCoroutine(_NewGameStart()));
		_tweetButton = _storyPopup.transform.FindChild ("TweetButton").GetComponent<UIButton> ();
		EventDelegate.Add (_tweetButton.onClick, _OnTwitterClick);
		_fbButton = _storyPopup.transform.FindChild ("FBButton").GetComponent<UIButton> ();
		EventDelegate.Add (_fbButton.onClick, _OnFacebookClick);

		_currScore = _storyPopup.transform.FindChild ("CurrentScore").GetComponent<UILabel> ();
		_bestScore = _storyPopup.transform.FindChild ("BestScore").GetComponent<UILabel> ();
		_hsStory = _storyPopup.transform.FindChild ("HSButton").GetComponent<UIButton> ();
		EventDelegate.Add (_hsStory.onClick, () => {});

		_messages = new List<UISprite>();

		for (int i = 1; i <= 3; i++) {
			Transform msg = _miniSlots.FindChild ("Message" + i);
			_messages.Add (msg.GetComponent<UISprite>());
			_messages [i - 1].alpha = 0;
		}

		listHighestHand = new List<PaneSlotItem> ();
	}

	/// <summary>
	/// Runs after OnAwake. It converts the token counter's world position into local space and
	/// shifts it 20 units right and 20 down, so coin effects land near it.
	/// </summary>
	void Start()
	{
		_endPos = GuiGlobals.Instance.GetTokenWorldPosition();
		_endPos = transform.InverseTransformPoint (_endPos);

		_endPos.x += 20;
		_endPos.y -= 20;
	}

	void Update()
	{

	}

	/// <summary>
	/// Bound to the story popup's OK button; resets player data, waits half a second, then asks
	/// GuiGlobals to start a new game.
	/// </summary>
	IEnumerator _NewGameStart()
	{
		DataGlobals.Instance.ResetPlayer ();
		yield return new WaitForSeconds (0.5f);
		GuiGlobals.Instance.NewGameStart ();
	}

	/// <summary>
	/// Shows hand name h on banner n. The banner fades in over 0.25s after a 0.75s delay; when that
	/// tween ends it fades out the same way, so each banner stays up for about 2 seconds.
	/// </summary>
	private void _TransitionMessage( int n, string h )
	{
		SoundGlobal.instance.PlaySingle (Constants.SOUND_EFFECTS.WIN);

		GameObject textBox = _messages [n].gameObject;
		UILabel label = textBox.transform.FindChild ("Label").GetComponent<UILabel> ();
		label.text = h;
		TweenAlpha tweenAlpha = TweenAlpha.Begin(textBox, 0.25f, 1);
		tweenAlpha.delay = 0.75f;

		HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/MatchEffect", textBox.transform);

		EventDelegate.Add (tweenAlpha.onFinished, () => {
			TweenAlpha tween = TweenAlpha.Begin(textBox, 0.25f, 0);
			tween.delay = 0.75f;
		});
	}

	/// <summary>
	/// Returns the screen to its pre-deal state: phase PRE_PASS, a DEAL label, a locked inventory
	/// and hidden banners. It also clears listHighestHand and the tutorial flag.
	/// </summary>
	private void _ResetMessages()
	{
		_itemTutoralBool = false;

		listHighestHand.Clear ();
		_phase = Constants.SPIN_PHASE.PRE_PASS;
		_dealLabel.text = "DEAL";
		_redealLabel.gameObject.SetActive (false);
		GuiGlobals.Instance.MakeInventoryClickable (false);
		foreach (UISprite spr in _messages) {
			spr.alpha = 0;
		}
	}

	/// <summary>
	/// The checks run from strongest to weakest and the first match wins. The order matters because
	/// the weaker tests also match stronger hands; for example, a full house passes HasTrio,
	/// HasTwoPairs and HasPair. Each test sorts hand in place, so the caller's list order changes.
	/// Fewer than five cards returns ERROR, and the tests only read indices 0 to 4.
	/// </summary>
	protected Constants.HAND_TYPE _EvaluateHand( List<CardObject> hand )
	{
		if (hand.Count < 5)
			return Constants.HAND_TYPE.ERROR;

		if( HasRoyalStraightFlush( hand ) )
		{
			HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_ROYAL_STRAIGHT_FLUSH");
			return Constants.HAND_TYPE.ROYAL_STRAIGHT_FLUSH;
		}

		if( HasStraightFlush( hand ) )
		{
			HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_STRAIGHT_FLUSH");
			return Constants.HAND_TYPE.STRAIGHT_FLUSH;
		}

		if( HasQuadra( hand ) )
		{
			HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_QUADRA");
			return Constants.HAND_TYPE.QUADRA;
		}

		if( HasFullHouse( hand ) )
		{
			HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_FULL_HOUSE");
			return Constants.HAND_TYPE.FULL_HOUSE;
		}

		if( HasFlush( hand ) )
		{
			HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_FLUSH");
			return Constants.HAND_TYPE.FLUSH;
		}

		if( HasStraight( hand ) )
		{
			HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_STRAIGHT");
			return Constants.HAND_TYPE.STRAIGHT;
		}

		if( HasTrio( hand ) )
		{
			HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_TRIO");
			return Constants.HAND_TYPE.TRIO;
		}

		if( HasTwoPairs( hand ) )
		{
			HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_TWO_PAIR");
			return Constants.HAND_TYPE.TWO_PAIR;
		}

		if( HasPair( hand ) )
		{
			return Constants.HAND_TYPE.PAIR;
		}

		if( HasAce( hand ) )
		{
			return Constants.HAND_TYPE.ACE_HIGH;
		}

		return Constants.HAND_TYPE.NONE;
	}

	/// <summary>
	/// Logs each card's symbol and icon for debugging.
	/// </summary>
	protected void PrintCards( List<CardObject> hand )
	{
		foreach( CardObject card in hand ) {
			Debug.Log( string.Format("{0} of {1}", card.GetSymbol(), card.GetIcon()));
		}
	}

	/// <summary>
	/// Sorts in place by GetIcon using insertion order: each new element is swapped leftward while
	/// it compares lower than its neighbour, and every pass scans back to index 0.
	/// </summary>
	protected void SortBySuit( List<CardObject> hand )
	{
		for( int i = 0; i < hand.Count; i++ )
		{
			// scan backwards thru array
			for( int k = i; k > 0; k-- )
			{
				// if less than last (pre) element in sorted list //
				if( hand[k].GetIcon().CompareTo( hand[k-1].GetIcon() ) == -1 ) {
					CardObject temp = hand[k];
					hand[k] = hand[k-1];
					hand[k-1] = temp;
				}
			}
		}
	}

	/// <summary>
	/// Same in-place insertion sort keyed on _value, in ascending order, so hand[0] is the lowest
	/// card and the last is the highest. Example: 9,3,12,5,3 becomes 3,3,5,9,12.
	/// </summary>
	protected void SortByValue( List<CardObject> hand )
	{
		for( int i = 0; i < hand.Count; i++ )
		{
			// scan backwards thru array
			for( int k = i; k > 0; k-- )
			{
				// if less than last (pre) element in sorted list //
				if( hand[k]._value < hand[k-1]._value ) {
					CardObject temp = hand[k];
					hand[k] = hand[k-1];
					hand[k-1] = temp;
				}
			}
		}
	}

	/// <summary>
	/// Overload for board items keyed on GetValue; HasSuit uses it before scanning.
	/// </summary>
	protected void SortByValue( List<PaneSlotItem> hand )
	{
		for( int i = 0; i < hand.Count; i++ )
		{
			// scan backwards thru array
			for( int k = i; k > 0; k-- )
			{
				// if less than last (pre) element in sorted list //
				if( hand[k].GetValue() < hand[k-1].GetValue() ) {
					PaneSlotItem temp = hand[k];
					hand[k] = hand[k-1];
					hand[k-1] = temp;
				}
			}
		}
	}

	/// <summary>
	/// The ace check only looks at the highest sorted value, so the lowest card must be the 10 to
	/// rule out the A-2-3-4-5 straight flush.
	/// </summary>
	protected bool HasRoyalStraightFlush( List<CardObject> hand )
	{
		if( HasStraightFlush( hand ) && HasAce( hand ) && hand[0]._value == 10 )
		{
			return true;
		}
		return false;
	}

	protected bool HasStraightFlush( List<CardObject> hand )
	{
		if( HasFlush( hand ) && HasStraight( hand ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// After sorting, four equal values fill either positions 0-3 or 1-4, so comparing the two ends
	/// of each window is enough.
	/// </summary>
	protected bool HasQuadra( List<CardObject> hand )
	{
		SortByValue( hand );
		if( ( hand[0]._value == hand[3]._value ) ||
			( hand[1]._value == hand[4]._value ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// After sorting, a full house is either three then two (0-2 equal and 3-4 equal) or two then
	/// three (0-1 equal and 2-4 equal).
	/// </summary>
	protected bool HasFullHouse( List<CardObject> hand )
	{
		SortByValue( hand );
		if( ( ( hand[0]._value == hand[2]._value ) && ( hand[3]._value == hand[4]._value ) ) ||
		    ( ( hand[2]._value == hand[4]._value ) && ( hand[0]._value == hand[1]._value ) ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sorts by icon so that cards of one suit sit together, then compares the suits of the first
	/// and last cards.
	/// </summary>
	protected bool HasFlush( List<CardObject> hand )
	{
		SortBySuit( hand );
		if( hand[0]._suit == hand[hand.Count-1]._suit )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// For sorted values with no pair, the highest minus 4 equals the lowest only when the values
	/// are consecutive: 5,6,7,8,9 gives 9-4 = 5. The pair check rules out hands like 5,5,6,7,9,
	/// whose ends still fit. The second branch accepts a top card of 14 (so last is 10) with 2
	/// lowest and 5 fourth, which is the hand 2,3,4,5,14.
	/// </summary>
	protected bool HasStraight( List<CardObject> hand )
	{
		SortByValue( hand );
		int first = hand[0]._value;
		int last = hand[hand.Count-1]._value - 4;
		if( first == last && !HasPair( hand ) )
		{
			return true;
		} else if( last == 10 && first == 2 && hand[3]._value == 5 && !HasPair( hand ) ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// After sorting, three equal values fill one of the windows 0-2, 1-3 or 2-4.
	/// </summary>
	protected bool HasTrio( List<CardObject> hand )
	{
		SortByValue( hand );
		if( ( hand[0]._value == hand[2]._value ) ||
			( hand[1]._value == hand[3]._value ) ||
			( hand[2]._value == hand[4]._value ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Covers the three layouts of two pairs in a sorted hand, with the odd card last, first or in
	/// the middle: AABBx, xAABB and AAxBB.
	/// </summary>
	protected bool HasTwoPairs( List<CardObject> hand )
	{
		SortByValue( hand );
		if ( ( ( hand[0]._value == hand[1]._value ) && ( hand[2]._value == hand[3]._value ) ) ||
			 ( ( hand[1]._value == hand[2]._value ) && ( hand[3]._value == hand[4]._value ) ) ||
			 ( ( hand[0]._value == hand[1]._value ) && ( hand[3]._value == hand[4]._value ) ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when any two neighbours are equal after sorting.
	/// </summary>
	protected bool HasPair( List<CardObject> hand )
	{
		SortByValue( hand );
		if( ( hand[0]._value == hand[1]._value ) ||
			( hand[1]._value == hand[2]._value ) ||
			( hand[2]._value == hand[3]._value ) ||
			( hand[3]._value == hand[4]._value ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the highest sorted card is checked, so an ace counts only when its _value is the
	/// largest in the hand.
	/// </summary>
	protected bool HasAce( List<CardObject> hand )
	{
		SortByValue( hand );
		if( hand[ hand.Count-1 ].GetSymbol() == "A" )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Plays the skill sparkle on a card after 2 seconds, so it lands after the row's banner.
	/// </summary>
	IEnumerator _DelayPlaySkillEffectCard( Transform t )
	{
		yield return new WaitForSeconds (2f);
		HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/Blue_Match00", t);
	}

	/// <summary>
	/// Sorts hand in place in ascending order, then scans from the top so the highest card of the
	/// suit wins. It returns that card's value and starts the delayed effect on it, or returns -1
	/// when no card matches.
	/// </summary>
	protected int HasSuit( List<PaneSlotItem> hand, Constants.SUITS suit )
	{
		SortByValue (hand);
		for (int cardIndex = hand.Count - 1; cardIndex >= 0; cardIndex--) {
			if (Constants.GetSuitFromString (hand [cardIndex].GetName ()) == suit) {
				StartCoroutine( _DelayPlaySkillEffectCard( hand [cardIndex].transform ) );
				return hand [cardIndex].GetValue ();
			}
		}
		return -1;
	}

	public void HideBattleScreen() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Prepares a fresh battle: it resets the banners, hides the item slot and result images,
	/// resets the deck copy and refreshes the mini-slot cards. Passing false still runs every reset
	/// but leaves the screen hidden.
	/// </summary>
	public void ShowBattleScreen( bool b = true ) {
		_ResetMessages();
		_itemSlot.gameObject.SetActive(false);
		_winImage.SetActive( false );
		_loseImage.SetActive( false );

		gameObject.SetActive(b);
		_arrow.SetActive(false);
		DataGlobals.Instance.ResetDeckCopy();
		_RefreshCards(_miniSlots.gameObject, Constants.SlotCategory.DEFAULT);

		_dealButton.isEnabled = true;

		// The first tutorial appears only at zero progress outside plus mode, and the deal
		// button's warning shows only when that tutorial was shown.
		if( GuiGlobals.Instance.GetProgressPercent() <= 0 && !DataGlobals.Instance.IsPlusMode() )
		{
			bool show = GuiGlobals.Instance.ShowTutorial(Vector3.zero, Constants.TUTORIAL_01_A, ItemSampleCallback );
			_warning.SetActive (show);
		}
	}

	public void ItemSampleCallback()
	{
		_itemTutoralBool = true;
	}

	/// <summary>
	/// Gives item s back to the inventory.
	/// </summary>
	public void ReleaseItem( string s ) {
		GuiGlobals.Instance.AddSlotToInventory( s, true );
	}

	/// <summary>
	/// Equips item s in the single item slot and swaps out any item already there. The old item's
	/// name is read before SetSlotIcon overwrites it, and that item is returned to the inventory
	/// afterward. A healing item takes effect at once through _DelayHeal.
	/// </summary>
	public void ClickItem( string s ) {
		_arrow.SetActive (false);
		_itemTutoralBool = false;
		GuiGlobals.Instance.EnableInventory (false);
		string temp = null;
		bool b = _itemSlot.gameObject.activeSelf;
		if (b == true)
		{
			temp = _itemSlot.GetName ();
		}
		GuiGlobals.Instance.RemoveFromInventory (s);
		_itemSlot.SetSlotIcon (s);
		_itemSlot.gameObject.SetActive (true);
		if (s == Constants.healingIcon) {
			StartCoroutine (_DelayHeal ());
		}
		if (b == true && temp != null)
		{
			GuiGlobals.Instance.AddSlotToInventory (temp, true);
		}
	}

	/// <summary>
	/// Resets the banners and hand state, redeals every column passing false, then sets FIRST_PASS.
	/// This order matters because _ResetMessages sets PRE_PASS.
	/// </summary>
	private void _StartNewCardRound()
	{
		_ResetMessages();
		_ResetHandVars();
		DataGlobals.Instance.ResetDeckCopy();
		for( int i = 0; i < _cardGrids.Count; i++ ) {
			_cardGrids[i].Redeal(false);
		}
		_phase = Constants.SPIN_PHASE.FIRST_PASS;
		GuiGlobals.Instance.MakeInventoryClickable (true);
	}

	private void _ResetHandVars()
	{
		handType = Constants.HAND_TYPE.NONE;
		highestHand = (int)handType;
	}

	/// <summary>
	/// Second deal: clears the hand ranks and redeals every column passing true, where the first
	/// deal passes false.
	/// </summary>
	override protected void _ResetCardsOnly()
	{
		_ResetHandVars ();
		for( int i = 0; i < _cardGrids.Count; i++ ) {
			_cardGrids[i].Redeal(true);
		}
	}

	/// <summary>
	/// The deal button works in two steps. In PRE_PASS it starts a round and relabels itself
	/// REDEAL. In FIRST_PASS it locks itself, the holds and the inventory, redeals, moves to
	/// SECOND_PASS and starts _DelayEvaluate. Clicks in SECOND_PASS do nothing until _ExtraStep
	/// sets PRE_PASS again.
	/// </summary>
	override protected void _OnDealClick()
	{
		// The arrow guide appears once, and only while the SeenTutorial key is absent and after
		// the item tutorial callback has fired.
		if (!PlayerPrefs.HasKey ("SeenTutorial") && _itemTutoralBool == true) {
			_arrow.SetActive (true);
			_itemTutoralBool = false;
		} else {
			_arrow.SetActive (false);
		}

		if (_warning.activeSelf) {
			_warning.SetActive (false);
		}

		if (_phase == Constants.SPIN_PHASE.PRE_PASS) {
			_StartNewRound ();
			_dealLabel.text = "REDEAL";
			_redealLabel.gameObject.SetActive (true);
			_dealButton.isEnabled = true;
		} else if( _phase == Constants.SPIN_PHASE.FIRST_PASS ) {
			_dealButton.isEnabled = false;
			_EnableHoldButtons(false, false);
			GuiGlobals.Instance.MakeInventoryClickable (false);
			_redealLabel.gameObject.SetActive (false);
			_ResetCardsOnly();
			_phase = Constants.SPIN_PHASE.SECOND_PASS;
			StartCoroutine( _DelayEvaluate() );
		}
	}

	/// <summary>
	/// Reveals rows 0 to 2 in all five columns, one row every 0.33 seconds, then re-enables dealing
	/// and sets FIRST_PASS.
	/// </summary>
	IEnumerator _DelayShowCards()
	{
		yield return new WaitForSeconds( 0.25f );
		int cardVal = 0;
		while (cardVal < 3) {
			_cardGrids [0].ShowTrueSelf (cardVal);
			_cardGrids [1].ShowTrueSelf (cardVal);
			_cardGrids [2].ShowTrueSelf (cardVal);
			_cardGrids [3].ShowTrueSelf (cardVal);
			_cardGrids [4].ShowTrueSelf (cardVal);
			yield return new WaitForSeconds (0.33f);
			cardVal++;
		}
		yield return new WaitForSeconds ( 0.25f );
		_dealButton.isEnabled = true;
		_phase = Constants.SPIN_PHASE.FIRST_PASS;
	}

	/// <summary>
	/// Clicking card (col, row) toggles its hold, but only during FIRST_PASS.
	/// </summary>
	public override void EvaluateIndex( int col, int row )
	{
		if( _phase == Constants.SPIN_PHASE.FIRST_PASS )
		{
			PaneSlotItem temp = _cardGrids[ col ].GetItem( row );
			temp.ToggleHold();
		}
	}

	/// <summary>
	/// After 1.5s, pays bonus gold of 2^streak plus additionalGold, but only when streak (the best
	/// hand rank) is above 1. Example: streak 4 with 3 extra gold gives 16 + 3 = 19. Ranks 3-4 add
	/// the copper effect, 5-7 silver and 8 or more gold. Rank 2 pays coins with no effect or sound.
	/// </summary>
	IEnumerator _DelayGold( int streak, int additionalGold )
	{
		yield return new WaitForSeconds(1.5f);

		if( streak > 1 )
		{
			int bonusMunny = Mathf.RoundToInt(Mathf.Pow (2f, streak));
			bonusMunny += additionalGold;
			HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Blue_Match00", transform, _endPos);
			GuiGlobals.Instance.SendMessage("fbab12", "+" + bonusMunny.ToString() + "G!", "hero");
			DataGlobals.Instance.IncreaseTokens((ulong)bonusMunny);

			if( streak > 7 ) {
				HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Gold", transform);
				SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.COIN_LONG);
			} else if( streak > 4 ) {
				HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Silver", transform);
				SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.COIN_LONG);
			} else if( streak > 2 ) {
				HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Copper", transform);
				SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.COIN_LONG);
			}
		}
	}

	/// <summary>
	/// Whole part of max HP times percent; 0.4 of 250 gives 100.
	/// </summary>
	private int _CalculateHeal( float percent = 0.4f )
	{
		int totalHeal = (int)(DataGlobals.Instance.GetPlayerMaxHp() * percent);
		return totalHeal;
	}

	private int _GetUniformDamage( int baseDmg, int baseDef )
	{
		// Defense is weighted at 40%. Attack 100 against defense 50 gives 100 - 20 = 80. The
		// result is never below 0.
		int finalDmg = Mathf.Max( 0, Mathf.RoundToInt( baseDmg - ( baseDef * 0.4f ) ) );
		return finalDmg;
	}

	/// <summary>
	/// Scores one pattern row. The items are converted to CardObjects for _EvaluateHand, and the
	/// resulting rank sets handType, may raise highestHand and, above rank 1, shows a banner. Above
	/// rank 1 the weapon skill also adds damage, heal, defense or gold based on the highest card of
	/// its suit. The ref totals add up across rows, and atkType ends as the last skill that fired.
	/// </summary>
	protected int _CalculateMagicNumberDamage( List<PaneSlotItem> hand, int row, ref Constants.ATTACK_TYPE atkType, ref int extraDefense, ref int extraGold, ref int extraHeal)
	{
		int attackValue = 0;
		List<CardObject> newHand = new List<CardObject> ();
		foreach (PaneSlotItem s in hand) {
			CardObject c = new CardObject(Constants.GetSuitFromString( s.GetName() ), s.GetValue() );
			newHand.Add( c );
		}

		Constants.HAND_TYPE thisHand = _EvaluateHand( newHand );
		handType = thisHand;
		int result = (int)thisHand;
		if (result > highestHand) {
			highestHand = result;
			if (result > 1) {
				listHighestHand = hand;
			}
		}

		if (result > 1) {
			_TransitionMessage (row, Constants.GetHandResultString (thisHand));
		}

		attackValue += DataGlobals.Instance.GetAttackPower ();

		// Base attack is multiplied by rank-1 below rank 8 and by rank+1 from rank 8 up. With
		// attack 50, rank 3 gives 100 and rank 8 gives 450; rank 1 multiplies by 0 and rank 0 sets
		// 0, so only ranks above 1 deal damage.
		if (result > 0) {
			
			if (result < 8) {
				attackValue *= result-1;
			} else {
				attackValue *= result+1;
			}

		} else {
			attackValue = 0;
		}

		int enemyDefense = DataGlobals.Instance.GetEnemyDefense (GuiGlobals.Instance.GetEnemyId ());
		// Defense is applied even when attackValue is 0, so a zero-rank row returns 0.
		int finalDamage = _GetUniformDamage (attackValue, enemyDefense);

		int extraSkillDamage = 0;
		int spade = 0;
		int heart = 0;
		int club = 0;
		int diamond = 0;

		// Skill bonuses combine raw stats with a share of the card's value. Example for
		// spade_skill00 with raw attack 50 and a 12: 3 + 4.2 = 7.2, rounded to 7. The diamond
		// skills give gold instead: half the value rounded up (a 7 gives 4) or double the value.
		if (result > 1) {
			string s = DataGlobals.Instance.GetWeaponSkillId ();

			switch (s) {
			
			case "spade_skill00":
				spade = HasSuit (hand, Constants.SUITS.SPADE);
				if (spade != -1) {
					extraSkillDamage = Mathf.RoundToInt ((DataGlobals.Instance.GetAttackPowerRaw () * 0.06f) + (spade * 0.35f));
					atkType = Constants.ATTACK_TYPE.SKILL;
				} else {
					extraSkillDamage = 0;
				}
				break;
			case "spade_skill01":
				spade = HasSuit (hand, Constants.SUITS.SPADE);
				if (spade != -1) {
					extraSkillDamage = Mathf.RoundToInt ((DataGlobals.Instance.GetAttackPowerRaw () * 0.12f) + (spade * 0.65f));
					atkType = Constants.ATTACK_TYPE.SKILL;
				} else {
					extraSkillDamage = 0;
				}
				break;
			case "heart_skill00":
				heart = HasSuit (hand, Constants.SUITS.HEART);
				if (heart != -1) {
					heart = Mathf.RoundToInt ((DataGlobals.Instance.GetPlayerMaxHp () * 0.05f) + (heart * 0.35f));
					extraHeal += heart;
					atkType = Constants.ATTACK_TYPE.HEART_SKILL;
				}
				break;
			case "heart_skill01":
				heart = HasSuit (hand, Constants.SUITS.HEART);
				if (heart != -1) {
					heart = Mathf.RoundToInt ((DataGlobals.Instance.GetPlayerMaxHp () * 0.1f) + (heart * 0.65f));
					extraHeal += heart;
					atkType = Constants.ATTACK_TYPE.HEART_SKILL;
				}
				break;
			case "club_skill00":
				club = HasSuit (hand, Constants.SUITS.CLUB);
				if (club != -1) {
					club = Mathf.RoundToInt ((DataGlobals.Instance.GetDefensePowerRaw () * 0.08f) + (club * 0.5f));
					extraDefense += club;
					atkType = Constants.ATTACK_TYPE.CLUB_SKILL;
				}
				break;
			case "club_skill01":
				club = HasSuit (hand, Constants.SUITS.CLUB);
				if (club != -1) {
					club = Mathf.RoundToInt ((DataGlobals.Instance.GetDefensePowerRaw () * 0.15f) + (club * 0.75f));
					extraDefense += club;
					atkType = Constants.ATTACK_TYPE.CLUB_SKILL;
				}
				break;
			case "diamond_skill00":
				diamond = HasSuit (hand, Constants.SUITS.DIAMOND);
				if (diamond != -1) {
					extraGold += Mathf.CeilToInt (diamond * 0.5f );
				}
				break;
			case "diamond_skill01":
				diamond = HasSuit (hand, Constants.SUITS.DIAMOND);
				if (diamond != -1) {
					extraGold += diamond * 2;
				}
				break;
			}
		}

		finalDamage += extraSkillDamage;

		// Doubles after the skill bonus is added, so the skill part is doubled too.
		if (_itemSlot.gameObject.activeSelf && _itemSlot.GetName() == Constants.criticalIcon) {
			finalDamage *= 2;
		}

		return finalDamage;
	}

	/// <summary>
	/// Locks the inventory while healing 40% of max HP, then after one second hides the used item
	/// and unlocks the inventory again.
	/// </summary>
	IEnumerator _DelayHeal()
	{
		GuiGlobals.Instance.MakeInventoryClickable (false);
		GuiGlobals.Instance.SendHeal (_CalculateHeal (0.4f), "hero", false);

		yield return new WaitForSeconds( 1f );

		_itemSlot.gameObject.SetActive (false);
		GuiGlobals.Instance.MakeInventoryClickable (true);
	}

	/// <summary>
	/// Runs after the second deal. After 2 seconds, each pattern in Constants.PatternCodes takes
	/// one card per column, where pattern[k] is the row in column k, and is scored. It pauses 1.25s
	/// after each row that shows a banner. Weapon crit skills may then double the total, gold is
	/// scheduled, heal is sent, and then the attack is sent.
	/// </summary>
	IEnumerator _DelayEvaluate()
	{
		int totalDamage = 0;
		int totalDefense = 0;
		int totalGold = 0;
		int totalHeal = 0;
		int result = 0;

		Constants.ATTACK_TYPE atkType = Constants.ATTACK_TYPE.NORMAL;
		string extraMsg = string.Empty;

		yield return new WaitForSeconds (2f);

		// With the critical item equipped, atkType starts as CRITICAL, but a skill that fires in
		// any row replaces it; the +Crit! message stays either way.
		if (_itemSlot.gameObject.activeSelf && _itemSlot.GetName() == Constants.criticalIcon) {
			extraMsg = "+Crit!";
			atkType = Constants.ATTACK_TYPE.CRITICAL;
		}

		for( int i = 0; i < Constants.PatternCodes.Length; i++ ) {
			List<PaneSlotItem> hand = new List<PaneSlotItem>();
			for( int k = 0; k < Constants.PatternCodes[i].Count; k++ ) {
				List<int> pattern = Constants.PatternCodes[i];
				hand.Add( _cardGrids[ k ].GetItem( pattern[ k ] ) );
			}
			totalDamage += _CalculateMagicNumberDamage( hand, i, ref atkType, ref totalDefense, ref totalGold, ref totalHeal );

			if( (int)handType > 1 ) {
				yield return new WaitForSeconds( 1.25f );
			}
		}

		// Random.Range(0, 100) yields 0 to 99, so < 10 is a 10% chance and < 20 a 20% chance of
		// doubling the whole total. This is skipped when the critical item is equipped, because
		// that item already doubled each row.
		switch( DataGlobals.Instance.GetWeaponSkillId() )
		{
		case "critical_skill00":
			if (_itemSlot.gameObject.activeSelf && _itemSlot.GetName() == Constants.criticalIcon) {
				break;
			} else if (UnityEngine.Random.Range (0, 100) < 10) {
				totalDamage *= 2;
				atkType = Constants.ATTACK_TYPE.CRITICAL;
			}
			break;
		case "critical_skill01":
			if (_itemSlot.gameObject.activeSelf && _itemSlot.GetName() == Constants.criticalIcon) {
				break;
			} else if (UnityEngine.Random.Range (0, 100) < 20) {
				totalDamage *= 2;
				atkType = Constants.ATTACK_TYPE.CRITICAL;
			}
			break;
		}

		// The best hand rank also serves as the gold streak.
		StartCoroutine (_DelayGold (highestHand, totalGold));
		yield return new WaitForSeconds (1f);

		if (totalHeal > 0) {
			GuiGlobals.Instance.SendHeal (totalHeal, "hero", true);
			yield return new WaitForSeconds( 1f );
		}

		result = GuiGlobals.Instance.SendAttack (totalDamage, "enemy", atkType, extraMsg);
		_heroScript.SetAnimation (Constants.HeroAnimations [Constants.ANIM_ATTACK]);

		// A SendAttack result of 0 takes this victory path. Arcade mode advances progress and, on
		// the last stage, marks the boss dead and leaves the game; plus mode counts a completed
		// stage and resets extra spins instead.
		if (result == 0) {
			if (!DataGlobals.Instance.IsPlusMode ()) {
				GuiGlobals.Instance.IncreaseProgress (1);
				if (GuiGlobals.Instance.IsLastStage ()) {
					DataGlobals.Instance.SetBossDead (true);
					DataGlobals.Instance.SetNotInGame ();
				}
			} else {
				DataGlobals.Instance.IncreaseStageCompleted ();
				GuiGlobals.Instance.ResetExtraSpins();
			}
			yield return new WaitForSeconds (0.5f);
			SoundGlobal.instance.PlayVictoryMusic ();
			GuiGlobals.Instance.FadeOutEnemy ();

			int dropAmount = DataGlobals.Instance.GetEnemyDropAmount (GuiGlobals.Instance.GetEnemyId ());

			GuiGlobals.Instance.DropCoins (dropAmount);

			if(DataGlobals.Instance.IsPlusMode())
			{
				GuiGlobals.Instance.TryDropRandomItem();
			}

			yield return new WaitForSeconds (2f);
			_heroScript.SetAnimation (Constants.HeroAnimations [Constants.ANIM_IDLE]);
			GuiGlobals.Instance.SendMessage ("fbab12", "+" + dropAmount.ToString () + "G!", "hero");
			yield return new WaitForSeconds (0.5f);
			// Tokens from exchanging the slots plus the drop go straight to _FinishBattlePhase on
			// the arcade last stage. Otherwise they go to the bonus screen, whose OnExitCallback
			// reaches the same coroutine.
			int tokensGained = GuiGlobals.Instance.ExchangeAllSlots () + dropAmount;
			GuiGlobals.Instance.IncreaseExperience ();
			yield return new WaitForSeconds (2f);

			if (!DataGlobals.Instance.IsPlusMode () && GuiGlobals.Instance.IsLastStage ()) {
				StartCoroutine( _FinishBattlePhase (1f, tokensGained));
			} else {
				GuiGlobals.Instance.ShowBonus (tokensGained, OnExitCallback, true);
			}
		} else {
			StartCoroutine( _EnemyPhase(atkType, totalDefense) );
		}
	}

	/// <summary>
	/// Computes the enemy's hit on the hero. An equipped defense item blocks fully and returns 0.
	/// Otherwise hero defense plus extraDefense reduces the enemy attack, a jitter of -2 to 1 is
	/// added because the int Range excludes its maximum, and any result below 1 becomes 1. Example:
	/// attack 30 and defense 20 give 30 - 8 = 22, then 20 to 23.
	/// </summary>
	private int _CalculateEnemyDamage( string s, int extraDefense )
	{
		if (_itemSlot.gameObject.activeSelf && _itemSlot.GetName() == Constants.defenseIcon) {
			GuiGlobals.Instance.SendMessage ("ffff00", "+Block!", "hero");
			return 0;
		}

		if (extraDefense > 0) {
			GuiGlobals.Instance.SendMessage ("ffff00", "+Block!", "hero");
		}

		int damageValue = DataGlobals.Instance.GetEnemyAttack (s);
		int enemyDefense = DataGlobals.Instance.GetDefensePower () + extraDefense;
		damageValue = _GetUniformDamage (damageValue, enemyDefense);

		damageValue += UnityEngine.Random.Range( -2, 2 );

		if( damageValue < 1 )
		{
			return 1;
		}

		return damageValue;
	}

	/// <summary>
	/// Enemy turn, starting 2 seconds after the hero's attack, plus 2.5 more for the dragon charge.
	/// A nonzero SendAttack result means the hero survived, and _ExtraStep readies the next deal. A
	/// result of 0 ends the run with the arcade or plus game over screen.
	/// </summary>
	IEnumerator _EnemyPhase( Constants.ATTACK_TYPE atkType, int extraDefense = 0 )
	{
		_battlePhase = Constants.BATTLE_PHASE.ENEMY_PHASE;
		yield return new WaitForSeconds (2f);

		if (DataGlobals.Instance.IsDragonHardcode ()) {
			GuiGlobals.Instance.PlayChargeOnDragon ();
			yield return new WaitForSeconds (2.5f);
		}

		if (_itemSlot.gameObject.activeSelf && _itemSlot.GetName() == Constants.defenseIcon) {
			atkType = Constants.ATTACK_TYPE.DEFEND;
		}
		_heroScript.SetAnimation (Constants.HeroAnimations [Constants.ANIM_IDLE]);
		int attackValue = _CalculateEnemyDamage( GuiGlobals.Instance.GetEnemyId(), extraDefense );
		int result =  GuiGlobals.Instance.SendAttack (attackValue, "hero", atkType, string.Empty);

		yield return new WaitForSeconds (2f);
		
		if (result != 0)
		{
			_ExtraStep();
		} else {
			DataGlobals.Instance.SetNotInGame();
			yield return new WaitForSeconds (2f);
			if (!DataGlobals.Instance.IsPlusMode ()) {
				_GameOver ();
			} else {
				_GameOverPlus ();
			}
		}
	}

	public void ShowGameOverArcade()
	{
		_GameOver ();
	}

	/// <summary>
	/// Clears the item, returns to PRE_PASS with the DEAL label, and calls ShowFakeSelf on rows 0
	/// to 2 of all five columns.
	/// </summary>
	private void _ExtraStep()
	{
		_itemSlot.gameObject.SetActive (false);
		_phase = Constants.SPIN_PHASE.PRE_PASS;
		_dealButton.isEnabled = true;
		_dealLabel.text = "DEAL";

		for( int i = 0; i < 3; i++ ) {
			_cardGrids[ 0 ].ShowFakeSelf( i );
			_cardGrids[ 1 ].ShowFakeSelf( i );
			_cardGrids[ 2 ].ShowFakeSelf( i );
			_cardGrids[ 3 ].ShowFakeSelf( i );
			_cardGrids[ 4 ].ShowFakeSelf( i );
		}
	}

	/// <summary>
	/// Builds the arcade end screen. If the boss is dead, the token total becomes the score: it is
	/// reported to the leaderboard when logged in, saved as Recent_Score, and, when it ties or
	/// beats Best_Score, saved as the new best with fireworks. On a loss the score stays 0, which
	/// hides the sharing buttons.
	/// </summary>
	private void _GameOver()
	{
		DataGlobals.Instance.SetNotInGame ();
		ulong bestScore = 0;
		if( PlayerPrefs.HasKey( "Best_Score" ) ) {
			// Scores are stored as strings because PlayerPrefs has no 64-bit integer type, and
			// Convert.ToUInt64 throws if the stored text is not a number.
			string s = PlayerPrefs.GetString( "Best_Score" );
			bestScore = Convert.ToUInt64(s);
		}

		ulong score = 0;
		if (DataGlobals.Instance.IsBossDead ()) {

			_winImage.SetActive( true );
			_gameoverLabel.text = "Congratulations!";

			int beatBossKey = 1;
			if (PlayerPrefs.HasKey ("BeatBoss")) {
				beatBossKey = PlayerPrefs.GetInt ("BeatBoss");
			}

			score = DataGlobals.Instance.GetResourceAmount ();

			if (DataGlobals.Instance.IsLoggedIn ()) {
				Social.ReportScore ((long)score, "YOUR_LEADERBOARD_ID_BEST_SCORE", (bool success) => {
					if (success) {
						Debug.Log ("New High Score Added!");
					}
				});
			}

			string recentScore = score.ToString ();
			PlayerPrefs.SetString ("Recent_Score", recentScore);

			if (score >= bestScore) {
				bestScore = score;
				PlayerPrefs.SetString ("Best_Score", bestScore.ToString ());
				DataGlobals.Instance.TrySaveHero ();
				HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/Fireworks", transform, _effPos);
			}

			_finalLabel.text = "YOUR FINAL SCORE:";
			_currScore.text = score.ToString () + " Tokens";
			DataGlobals.Instance.TryUnlockTest (Constants.UNLOCKABLES.WEAPON);
		} else {
			int progress = GuiGlobals.Instance.GetProgressAmount();
			_loseImage.SetActive (true);
			_gameoverLabel.text = "GAME OVER";
			_currScore.text = string.Empty;
			_finalLabel.text = "You failed to get to the end..";
		}

		string tokenString = " Tokens";
		// Uses the singular only for a count of exactly 1.
		if (bestScore == 1) {
			tokenString = " Token";
		}
		_bestScore.text = bestScore.ToString () + tokenString;
		_storyPopup.SetActive (true);

		if ( score > 0 ) {
			_EnableSharingButtons ();
		} else {
			_EnableSharingButtons (false);
		}
	}

	/// <summary>
	/// Builds the plus-mode end screen. The score is the number of completed stages, kept in
	/// Endless_Score under the same tie-or-beat save rule as arcade, and each label uses Stage or
	/// Stages to match its count.
	/// </summary>
	private void _GameOverPlus()
	{
		DataGlobals.Instance.SetNotInGame ();
		int stagesReached = DataGlobals.Instance.GetStagesCompleted ();
		ulong bestScore = 0;
		if( PlayerPrefs.HasKey( "Endless_Score" ) ) {
			string s = PlayerPrefs.GetString( "Endless_Score" );
			bestScore = Convert.ToUInt64(s);
		}

		ulong score = (ulong)DataGlobals.Instance.GetStagesCompleted ();

		if (DataGlobals.Instance.IsLoggedIn ()) {
			Social.ReportScore ((long)score, "YOUR_LEADERBOARD_ID_ENDLESS", (bool success) => {
				if (success) {
					Debug.Log ("New Endless High Score Added!");
				}
			});
		}

		if (score >= bestScore) {
			bestScore = score;
			PlayerPrefs.SetString ( "Endless_Score", bestScore.ToString() );
			DataGlobals.Instance.TrySaveHero ();
			HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/Fireworks", transform, _effPos);
		}

		string scoreText = " Stages";
		if (score == 1) {
			scoreText = " Stage";
		}

		string bestText = " Stages";
		if (bestScore == 1) {
			bestText = " Stage";
		}

		_currScore.text = score.ToString () + scoreText;
		_bestScore.text = bestScore.ToString () + bestText;
		_gameoverLabel.text = string.Empty;
		_loseImage.SetActive (true);
		_storyPopup.SetActive (true);

		if ( score > 0 ) {
			_EnableSharingButtons ();
		} else {
			_EnableSharingButtons (false);
		}
	}

	/// <summary>
	/// Passing true shows only the tweet button; passing false hides both buttons.
	/// </summary>
	private void _EnableSharingButtons( bool b = true ) {
		if( b )
		{
			_fbButton.gameObject.SetActive (false);
			_tweetButton.gameObject.SetActive (true);
		} else {
			_fbButton.gameObject.SetActive( false );
			_tweetButton.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Starts the hero's turn with a fresh deal, a hidden item slot and the hold buttons enabled.
	/// </summary>
	private void _StartNewRound()
	{
		_battlePhase = Constants.BATTLE_PHASE.HERO_PHASE;
		_StartNewCardRound ();
		_itemSlot.gameObject.SetActive (false);
		_EnableHoldButtons (true, true);
	}

	/// <summary>
	/// Pays dropAmount tokens with an effect toward the counter. After the delay it either shows
	/// the arcade end screen on the last stage or opens the map and hides this screen.
	/// </summary>
	private IEnumerator _FinishBattlePhase(float delay, int dropAmount)
	{
		if (dropAmount > 0) {
			DataGlobals.Instance.IncreaseTokens ((ulong)dropAmount);
			HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/Blue_Match00", transform, _endPos);
		}

		if (GuiGlobals.Instance.IsLastStage ()) {
			yield return new WaitForSeconds( delay ); 
			GuiGlobals.Instance.HideBonus();
			_GameOver ();
		} else {
			GuiGlobals.Instance.ShowMap( true, true );
			yield return new WaitForSeconds ( delay );
			GuiGlobals.Instance.HideBonus();
			gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Bonus screen callback that receives the final token count.
	/// </summary>
	protected void OnExitCallback( int totalTokens ) {
		StartCoroutine (_FinishBattlePhase(1f, totalTokens));
	}

	/// <summary>
	/// Logs the value and name of the card at each pattern row for debugging.
	/// </summary>
	private string _EvaluatePattern( List<int> pattern )
	{
		string result = null;
		for( int i = 0; i < pattern.Count; i++ ) {
			List<PaneSlotItem> colChips = _cardGrids[i].GetCardColumn() ;
			PaneSlotItem temp = colChips [ pattern [ i ] ];

			Debug.Log ( string.Format("{0} of {1}", temp.GetValue(), temp.GetName() ) );
		}
		return result;
	}

	/// <summary>
	/// Builds the trail points for pattern listPattern. Column i sits at x = 26i - 52 and row r at
	/// y = 18 - 26r in local space, so column 0 row 0 is (-52, 18) and column 4 row 2 is (52, -34).
	/// The world-space points are returned and also fed to a new LineEffect instance, with the
	/// first point added twice.
	/// </summary>
	private List<Vector3> ApplyTrailToPattern( int listPattern )
	{
		List<int> pattern = Constants.PatternCodes [listPattern];
		List<Vector3> result = new List<Vector3> ();

		float xOffset = -52f;
		float yOffset = 18f;

		for (int i = 0; i < pattern.Count; i++) {
			Vector3 pos = new Vector3(26f * i + xOffset, pattern [i] * -26f + yOffset, 0f);
			result.Add (transform.TransformPoint (pos));
			List<PaneSlotItem> colChips = _cardGrids[i].GetCardColumn() ;
		}

		GameObject line = Instantiate (LineEffect) as GameObject;
		LineScriptManager lineMan = line.GetComponent<LineScriptManager> ();
		line.transform.position = result [0];

		if (lineMan != null) {
			lineMan.AddPoint (result [0]);
			foreach (Vector3 point in result) {
				lineMan.AddPoint (point);
			}

			lineMan.SetDivision (3);
			lineMan.SetLineSize (0.35f);
			lineMan.SetColor (new Vector4(1f, 1f, 1f, 2f));
			lineMan.SetAlphaDec(0.005f);

			lineMan.SetTextureOffsets(0.5f, 0.25f, 0.5f, 0.25f);
		}

		return result;
	}

	/// <summary>
	/// Chooses the share text by _currScore: arcade scores end in Token or Tokens, and plus-mode
	/// scores end in Stage or Stages.
	/// </summary>
	protected void _OnTwitterClick()
	{
		string s = "I just played Pixel Poker Battle. For more info, see http://www.game-studio.example";
		if (_currScore.text.Contains("Token")) {
			s = string.Format ("I beat the boss with a score of {0} on Pixel Poker Battle!", _currScore.text);
		} else {
			s = string.Format ("I completed {0} on Pixel Poker Battle's Endless mode!", _currScore.text);
		}
		s += " Try the game: http://www.game-studio.example/play";

		HelperGlobals.Instance.ShareToTwitter (s);
	}

	/// <summary>
	/// Builds the same text as _OnTwitterClick from _currScore.
	/// </summary>
	protected void _OnFacebookClick()
	{
		string s = "I just played Pixel Poker Battle. For more info, see http://www.game-studio.example";
		if (_currScore.text.Contains("Token")) {
			s = string.Format ("I beat the boss with a score of {0} on Pixel Poker Battle!", _currScore.text);
		} else {
			s = string.Format ("I completed {0} on Pixel Poker Battle's Endless mode!", _currScore.text);
		}
		s += " Try the game: http://www.game-studio.example/play";
	}

}
