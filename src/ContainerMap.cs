/*
 * Drives the map screen shown between stages, in two modes chosen by DataGlobals.IsPlusMode. In
 * plus mode, top and bottom route buttons show randomly picked stages. The pick is saved as a
 * "top-pos:bot-pos" stage id so a later show can rebuild it, and a reset button rerolls it for a
 * rising token price. Otherwise a grid of stage icons is built under a progress slider, with the
 * next stage and, once there is progress, the stage-0 shop clickable. A pick goes through
 * _OnTopButtonClicked or _OnBottomButtonClicked to RefreshScene, which passes the stage to
 * GuiGlobals.ResetSlots and hides the screen; OnDisable then destroys the icons and OnEnable
 * rearms the buttons.
 */
using UnityEngine;
using System.Collections;

public class ContainerMap : MonoBehaviour {

	/// <summary>
	/// Prefab cloned once per stage icon by _GenerateMapItems; it must have a UIButton on its root
	/// and children named Item and X.
	/// </summary>
	public GameObject MapItem;

	private Transform _mapTransform;
	private Transform _hero;
	/// <summary>
	/// Local hero position under the map in plus mode; in normal mode _UpdateHero computes the
	/// position from progress instead.
	/// </summary>
	private Vector3 _heroStartPos = new Vector3(-65, 100, 0);

	private UIButton _topButton;
	private UIButton _bottomButton;
	private UISprite _topGraphic;
	private UISprite _bottomGraphic;
	private UIButton _buttonCamp;
	private UIButton _buttonReset;
	private UILabel _labelToken;
	private UILabel _labelCampToken;
	private GameObject _shopLabel;
	private GameObject _arrow;
	/// <summary>
	/// Local targets the hero is tweened to when the top or bottom route is picked in plus mode.
	/// </summary>
	private Vector3 _topButtonPos = new Vector3(10, 120, 0);
	private Vector3 _botButtonPos = new Vector3(10, 72, 0);

	private UILabel _labelCount;
	private UIButton _buttonStage;
	private UIButton _buttonShop;

	// new random variables
	private int _randTop;
	/// <summary>
	/// Stage indexes passed to GetStageData and RefreshScene. In plus mode the top index can also
	/// be 0 or -1; in normal mode the two hold the next stage and 0.
	/// </summary>
	private int _randBot;

	/// <summary>
	/// Index into the chosen stage's background list; it stays 0 unless the stage has more than one
	/// background and as many enemies.
	/// </summary>
	private int _randTopPos;
	private int _randBotPos;

	// end random variables

	private UISlider _progressSlider;

	// slider top and bottom
	private UISlider _topSlider;
	private UISlider _botSlider;
	/// <summary>
	/// Paid rerolls since a stage was last entered. The value is saved under ExtraSpins, loaded in
	/// Start and zeroed by ResetExtraSpins, and it scales the reroll price.
	/// </summary>
	private int _extraSpinsUsed = 0;

	// start reworked character section

	private Transform _statsTransform;

	private UILabel _hpLabel;
	private UILabel _expLabel;
	private UILabel _lvlLabel;
	private UISprite _headSprite;
	private UISprite _bodySprite;
	private UISprite _weaponSprite;
	private UILabel _atkLabel;
	private UILabel _defLabel;
	private UILabel _skillLabel;

	/// <summary>
	/// Token price of the camp button; _UpdateStats recomputes it from the level.
	/// </summary>
	private int _innCost = 2;

	/// <summary>
	/// Column and row spacing of the icon grid. _GenerateMapItems and _UpdateHero both use it, so
	/// the hero lines up with the icons.
	/// </summary>
	int sideX = 38;
	int sideY = 32;


	/// <summary>
	/// Slider value added per stage, set by InitializeMapValues; until that runs it is 0 and
	/// MoveProgressSlider does not move.
	/// </summary>
	private float _oneStep;

	/// <summary>
	/// Local position of stage 0, the top-left cell of the four-column grid.
	/// </summary>
	private Vector2 _firstItem = new Vector2(-52, -29);
	private GameObject _progressGO;

	// top label
	private UILabel _topLabel;

	private Transform _iconTransform;

	private GameObject _warningGO;
	private UILabel _topDLabel;
	private UILabel _botDLabel;
	private UILabel _lblDiff;

	// end reworked character section

	void Awake(){
		// Every lookup is by child path; if a child is renamed, FindChild returns null and the
		// chained GetComponent throws.
		_mapTransform = transform.FindChild("Map");
		_labelCount = _mapTransform.FindChild("LabelCount").GetComponent<UILabel>();
		_lblDiff = _mapTransform.FindChild("LabelDiff").GetComponent<UILabel>();



		_topButton = _mapTransform.FindChild("MapItemTop").GetComponent<UIButton>();
		_topGraphic = _topButton.transform.FindChild("Graphic").GetComponent<UISprite>();
		_bottomButton = _mapTransform.FindChild("MapItemBottom").GetComponent<UIButton>();
		_bottomGraphic = _bottomButton.transform.FindChild("Graphic").GetComponent<UISprite>();



		// In normal mode these buttons are hidden and the grid icons call the same handlers.
		EventDelegate.Add(_topButton.onClick, _OnTopButtonClicked);
		EventDelegate.Add(_bottomButton.onClick, _OnBottomButtonClicked);
		EventDelegate.Add(_bottomButton.onClick, _OnBottomButtonClicked);

		_topLabel = _mapTransform.FindChild("TopLabel").GetComponent<UILabel>();

		// Tutorial pointer, kept hidden until ShowMapScreen places it.
		_arrow = transform.FindChild("ArrowGuide").gameObject;
		_arrow.SetActive(false);

		_buttonCamp = _mapTransform.FindChild("CampButton").GetComponent<UIButton>();
		EventDelegate.Add(_buttonCamp.onClick, _OnCampButtonClicked);


		_labelCampToken = _buttonCamp.transform.FindChild("LabelToken").GetComponent<UILabel>();

		_buttonReset = _mapTransform.FindChild("ResetButton").GetComponent<UIButton>();
		EventDelegate.Add(_buttonReset.onClick, _OnResetButtonClicked);
		_labelToken = _buttonReset.transform.FindChild("LabelToken").GetComponent<UILabel>();

		_progressGO =  transform.FindChild("ProgressSlider").gameObject;
		_progressSlider = transform.FindChild("ProgressSlider/Difficulty").GetComponent<UISlider>();
		_progressSlider.value = 0f;

		_shopLabel = _progressGO.transform.FindChild("Shop").gameObject;
		// Shown only when _GenerateMapItems turns the stage-0 icon into the shop.
		_shopLabel.SetActive(false);

		_topSlider = _mapTransform.FindChild ("MapTopSlider/DifficultyM").GetComponent<UISlider>();
		_botSlider = _mapTransform.FindChild ("MapBotSlider/DifficultyM").GetComponent<UISlider>();

		_topDLabel = _mapTransform.FindChild ("MapTopSlider/Label").GetComponent<UILabel>();
		_botDLabel = _mapTransform.FindChild ("MapBotSlider/Label").GetComponent<UILabel>();

		_statsTransform = transform.FindChild ("CharStats");

		_hpLabel = _statsTransform.FindChild ("HpLabel").GetComponent<UILabel> ();
		// Low-health marker, switched by _DelayShowWarning and hidden by a successful camp.
		_warningGO = _hpLabel.transform.FindChild ("Warning").gameObject;
		_lvlLabel = _statsTransform.FindChild ("LvlLabel").GetComponent<UILabel> ();
		_expLabel = _statsTransform.FindChild ("ExpLabel").GetComponent<UILabel> ();
		_headSprite = _statsTransform.FindChild ("HeadSprite").GetComponent<UISprite> ();
		_bodySprite = _statsTransform.FindChild ("BodySprite").GetComponent<UISprite> ();
		_weaponSprite = _statsTransform.FindChild ("WeaponSprite").GetComponent<UISprite> ();
		_atkLabel = _statsTransform.FindChild ("AtkLabel").GetComponent<UILabel> ();
		_defLabel = _statsTransform.FindChild ("DefLabel").GetComponent<UILabel> ();
		_skillLabel = _statsTransform.FindChild ("SkillLabel").GetComponent<UILabel> ();

		// Parent of the generated icons; its frame also converts the hero's grid offset to world
		// space.
		_iconTransform = _progressGO.transform.FindChild ("MapIcons");
	}

	// Use this for initialization
	void Start () {
		// Restoring the saved reroll count keeps the reroll price across restarts.
		_hero = GuiGlobals.Instance.GetHero ();
		if (PlayerPrefs.HasKey ("ExtraSpins")) {
			_extraSpinsUsed = PlayerPrefs.GetInt("ExtraSpins");
		}
	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Initializes the map values.
	/// </summary>
	public void InitializeMapValues(){
		// Positions are one less than the stage count, so one step moves the slider by 1/(count-2)
		// and the slider is full as the boss stage is entered; with 17 stages, one step is 1/15.
		_progressSlider.numberOfSteps = DataGlobals.Instance.GetStageCount()-1;
		_oneStep = 1.0f / (_progressSlider.numberOfSteps - 1);
	}

	/// <summary>
	/// The hero is reparented under the map so it shows and hides with it.
	/// </summary>
	void _UpdateHero(){
		_hero.parent = _mapTransform;

		if (DataGlobals.Instance.IsPlusMode ()) {
			_hero.localPosition = _heroStartPos;
		} else {
			int prog = GuiGlobals.Instance.GetProgressAmount () + 1;
			
			// With progress 4, prog is 5: row 5/4 = 1 and column 5%4 = 1 give an offset of (23,
			// -27) and a point of (-29, -56). That is 15 left of and 5 above the stage-5 icon at
			// (-14, -61).
			int sy = -((prog / 4) * sideY) + 5;
			int sx = (prog % 4) * sideX - 15;
			Vector3 newPos = new Vector3 (_firstItem.x + sx, _firstItem.y + sy, 0);
			
			// Set in world space because the point is in _iconTransform's frame while the hero's
			// parent is _mapTransform.
			_hero.position = _iconTransform.TransformPoint (newPos);
		}
	}

	/// <summary>
	/// Restores the route pick without rolling. Normal mode aims top at the next stage and bottom
	/// at stage 0; plus mode overwrites these from the saved stage id, and any part that does not
	/// split into exactly two values keeps the defaults.
	/// </summary>
	void _SetQuickLocations(){
		_randTop = GuiGlobals.Instance.GetProgressAmount() + 1;
		_randBot = 0;
		_randBotPos = 0;
		_randTopPos = 0;

		// For encoded stage ids
		// top label ex: 5-0 = 5th slot with stage 0
		// bot label ex: 5-0 = 5th slot with stage 0
		// whole string ex: 5-1:3-1; a random-event route is saved as -1-0, so each part is split
		// only at a '-' that follows a digit
		if (DataGlobals.Instance.IsPlusMode ()) {
			string[] stageParts = DataGlobals.Instance.GetCurrentStageId().Split(':');
			if(stageParts.Length == 2 && stageParts[0].Contains("-")){
				// For "-1-0:3-1" the lookbehind skips the leading minus, giving "-1" and "0" for
				// top and "3" and "1" for bottom.
				string[] posPart = System.Text.RegularExpressions.Regex.Split(stageParts[0], "(?<=[0-9])-");
				if(posPart.Length == 2){
					_randTop = int.Parse(posPart[0]);
					_randTopPos = int.Parse(posPart[1]);
				}

				posPart = System.Text.RegularExpressions.Regex.Split(stageParts[1], "(?<=[0-9])-");
				if(posPart.Length == 2){
					_randBot = int.Parse(posPart[0]);
					_randBotPos = int.Parse(posPart[1]);
				}
			}
		}
		// With no paid rerolls the label keeps its current text.
		if(_extraSpinsUsed > 0){
			// The same price that _OnResetButtonClicked charges, with the tier of the loaded game.
			_labelToken.text = string.Format("(Uses {0} Tokens)",_extraSpinsUsed*5*DataGlobals.Instance.GetTier());
		}

		SetMapThings();
	}

	public void RandomizeLocations(){
		_RandomizeLocations ();
	}

	/// <summary>
	/// The hero is placed before activation, and activation comes before StartCoroutine, since
	/// Unity cannot start a coroutine on an inactive object. If randomize is true new routes are
	/// rolled; if false the saved pick is reused.
	/// </summary>
	public void ShowMapScreen(bool randomize){
		_UpdateHero ();
		gameObject.SetActive (true);

		if (randomize) {
			_RandomizeLocations();
		} else {
			_SetQuickLocations();
		}

		_UpdateStats();
		StartCoroutine (_DelayShowWarning ());

		// Normal mode hides every plus-mode widget. Before any progress the camp is hidden;
		// players without a SeenTutorial key get the arrow at x -13 or -50.
		if(!DataGlobals.Instance.IsPlusMode()){
			_progressGO.SetActive(true);
			_labelCount.gameObject.SetActive(false);
			_lblDiff.gameObject.SetActive(false);
			_topLabel.gameObject.SetActive(false);
			_buttonReset.gameObject.SetActive(false);
			_bottomButton.gameObject.SetActive(false);
			_botSlider.transform.parent.gameObject.SetActive(false);
			
			_topButton.gameObject.SetActive(false);
			_topSlider.transform.parent.gameObject.SetActive(false);
			if(GuiGlobals.Instance.GetProgressPercent() <= 0){
				_buttonCamp.gameObject.SetActive(false);
				if (!PlayerPrefs.HasKey ("SeenTutorial")) {
					_arrow.transform.localPosition = new Vector3(-13, 262, 0);
					_arrow.SetActive (true);
				}
			}else{
				_buttonCamp.gameObject.SetActive(true);
				
				if (!PlayerPrefs.HasKey ("SeenTutorial")) {
					_arrow.transform.localPosition = new Vector3(-50, 262, 0);
					_arrow.SetActive (true);
				} else {
					_arrow.SetActive (false);
				}
			}
			
			// Icons are rebuilt on each show; OnDisable destroys the previous set, so they do not
			// pile up.
			_GenerateMapItems ();

			if (GuiGlobals.Instance.GetProgressPercent () > 0 && !DataGlobals.Instance.IsPlusMode()) {
				GuiGlobals.Instance.ShowTutorial(Vector3.zero,Constants.TUTORIAL_04);
			}	
		}else{
			_labelCount.gameObject.SetActive(true);
			_lblDiff.gameObject.SetActive(true);
			_topLabel.gameObject.SetActive(true);
			_progressGO.SetActive(false);
			_buttonCamp.gameObject.SetActive(true);
			_bottomButton.gameObject.SetActive(true);
			_botSlider.transform.parent.gameObject.SetActive(true);
			_buttonReset.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Lays out up to 16 icons in four rows of four, with id = (row-1)*4 + (col-1). The break ends
	/// only the current row, but later rows break at their first cell. With 10 stages, ids 0–9 fill
	/// two rows and two cells of the third.
	/// </summary>
	protected void _GenerateMapItems(){
		int stageId, lastStage;
		GameObject go;
		StageData data;
		UISprite icon;
		UIButton btn;

		// define firstPosition x = -52, y = -29

		int i, j;
		int si = 1;

		for(j=1;j<=4;j++){
			for(i=si;i<si+4;i++){
				stageId = ((j-1)*4) + (i-1);
				if (stageId > DataGlobals.Instance.GetStageCount () - 1) {
					break;
				}
				go = NGUITools.AddChild(_iconTransform.gameObject, MapItem);
				go.transform.localPosition = new Vector3(_firstItem.x + ((i-1) * sideX), _firstItem.y - ((j-1)*sideY));
				data = DataGlobals.Instance.GetStageData(stageId);
				icon = go.transform.FindChild("Item").GetComponent<UISprite>();
				btn = go.GetComponent<UIButton>();
				if(stageId == 0 && GuiGlobals.Instance.GetProgressPercent() <= 0){
					icon.spriteName = Constants.questionIcon;
				}else{
					icon.spriteName = data.background[0];
				}
				
				// Only the next stage and, after progress, stage 0 as the shop get a live button.
				// They are wired to the top and bottom handlers, whose indexes point at these
				// stages in normal mode.
				lastStage = GuiGlobals.Instance.GetProgressAmount() + 1 ;
				if(lastStage == stageId){
					btn.isEnabled = true;
					icon.color = Color.white;
					
					EventDelegate.Add(btn.onClick, _OnTopButtonClicked);
					_buttonStage = btn;
				}else if(stageId == 0 && GuiGlobals.Instance.GetProgressPercent() > 0){
					btn.isEnabled = true;
					_shopLabel.SetActive(true);
					EventDelegate.Add(btn.onClick, _OnBottomButtonClicked);
					_buttonShop = btn;
				}else{
					btn.isEnabled = false;					
					icon.color = Color.grey;
					
					// Cleared stages get the X mark; stage 0 is left out since it is the shop.
					if(stageId < lastStage && stageId != 0){
						go.transform.FindChild("X").gameObject.SetActive(true);
					}
				}
				
				go.name = stageId.ToString() + " " + data.enemy + " " + data.background;
			}
		}
	}

	public void HideMapScreen(){
		gameObject.SetActive (false);
		_arrow.SetActive (false);
	}

	public void UpdateStats(){
		_UpdateStats ();
	}

	void _UpdateStats(){
		int lvl = DataGlobals.Instance.GetLevel ();

		_hpLabel.text = DataGlobals.Instance.GetPlayerHp().ToString() + "/ " + DataGlobals.Instance.GetPlayerMaxHp().ToString();
		_lvlLabel.text = lvl.ToString();
		_expLabel.text = DataGlobals.Instance.GetExperienceToNext().ToString() + " XP";
		_atkLabel.text = DataGlobals.Instance.GetAttackPowerRaw().ToString();
		_defLabel.text = DataGlobals.Instance.GetDefensePowerRaw().ToString();
		_skillLabel.text = DataGlobals.Instance.GetWeaponSkillName();

		// At level 3 the camp costs 6 tokens.
		_innCost = lvl * 2;

		if (_innCost == 1) {
			_labelCampToken.text = "(Uses " + _innCost.ToString () + " Token)";
		} else {
			_labelCampToken.text = "(Uses " + _innCost.ToString () + " Tokens)";
		}


		// Camping is offered only while hp is below max.
		if (DataGlobals.Instance.GetPlayerHp () == DataGlobals.Instance.GetPlayerMaxHp ()) {
			_buttonCamp.isEnabled = false;
		} else {
			_buttonCamp.isEnabled = true;
		}
	}

	/// <summary>
	/// Plus mode rolls routes in [1, range). range is level+3 capped at stage count-1, forced to 3
	/// below level 2, and set to half the stage count at tier 2 or 3 when stages completed modulo
	/// (range-1) is under 4. With 17 stages, level 5 and tier 1, range is 8, so picks are 1–7.
	/// </summary>
	void _RandomizeLocations(){
		if(DataGlobals.Instance.IsPlusMode()){
			int lvl = DataGlobals.Instance.GetLevel();
			int range = DataGlobals.Instance.GetStageCount()-1;
			if(lvl + 3 <= range){
				range = lvl + 3;
			}
			
			if(lvl < 2){
				range = 3;
			}
			
			if(DataGlobals.Instance.GetTier() > 1 && DataGlobals.Instance.GetTier() < 4 && (DataGlobals.Instance.GetStagesCompleted() % (range-1)) < 4){
				range = DataGlobals.Instance.GetStageCount() / 2;
			}
			
			_randBotPos = 0;
			_randTopPos = 0;
			StageData sd;
			int back = 1;
			int enem = 1;
			
			
			// The int form of Random.Range excludes the maximum, so chance is 0–4. A 0 gives stage
			// 0 once a stage is cleared, a 4 gives -1, and any other value gives a stage below
			// range.
			int chance = UnityEngine.Random.Range(0,5);
			if(chance < 1 && DataGlobals.Instance.GetStagesCompleted() > 0){
				_randTop = 0;
			}else if(chance > 3){
				_randTop = -1;
			} else {
				_randTop = UnityEngine.Random.Range(1,range);
				sd = DataGlobals.Instance.GetStageData(_randTop);
				back = sd.background.Count;
				enem = sd.enemy.Count;
				if(back > 1 && back == enem){
					_randTopPos = UnityEngine.Random.Range(0,back);
				}
			}
			_randBot = UnityEngine.Random.Range(1,range);
			// On a clash the bottom moves to the next index, wrapping: with range 3 and both at 2,
			// bottom becomes 0.
			if(_randBot == _randTop){
				_randBot = (_randTop+1) % range;
			}
			sd = DataGlobals.Instance.GetStageData(_randBot);
			back = sd.background.Count;
			enem = sd.enemy.Count;
			if(back > 1 && back == enem){
				_randBotPos = UnityEngine.Random.Range(0,back);
			}
			// Saved for _SetQuickLocations, e.g. "4-0:2-1".
			DataGlobals.Instance.SetStageId(string.Format("{0}-{1}:{2}-{3}",_randTop,_randTopPos,_randBot, _randBotPos));
			SetMapThings();
		}else{
			// Normal mode only sets the indexes; nothing is saved or drawn.
			_randTop = GuiGlobals.Instance.GetProgressAmount() + 1;
			_randBot = 0;
		}
	}

	/// <summary>
	/// Each slider gets (difficulty-1)/numberOfSteps, so difficulty 3 on a 5-step slider gives 0.4.
	/// A difficulty of 0 or less shows "-" instead of the level.
	/// </summary>
	protected void SetMapThings(){
		StageData data = DataGlobals.Instance.GetStageData (_randTop);
		StageData data2 = DataGlobals.Instance.GetStageData (_randBot);

		_topGraphic.spriteName = data.background[_randTopPos];
		_topSlider.value = ((float)data.difficulty-1) / _topSlider.numberOfSteps;
		_bottomGraphic.spriteName = data2.background[_randBotPos];
		_botSlider.value = ((float)data2.difficulty-1) / _botSlider.numberOfSteps;

		if (data.difficulty > 0) {
			_topDLabel.text = data.level.ToString();
		} else {
			_topDLabel.text = "-";
		}
		
		if (data2.difficulty > 0) {
			_botDLabel.text = data2.level.ToString();
		} else {
			_botDLabel.text = "-";
		}

		_UpdateLabelCount ();
	}

	/// <summary>
	/// The 0.5 s tween ends before RefreshScene's 0.6 s wait.
	/// </summary>
	void _OnTopButtonClicked(){
		if(DataGlobals.Instance.IsPlusMode()){
			TweenPosition.Begin(_hero.gameObject, .5f, _topButtonPos);
		}
		StartCoroutine(RefreshScene (_randTop, _randTopPos));
	}

	void _OnBottomButtonClicked(){
		if(DataGlobals.Instance.IsPlusMode()){
			TweenPosition.Begin(_hero.gameObject, .5f, _botButtonPos);
		}
		StartCoroutine (RefreshScene (_randBot, _randBotPos));
	}

	/// <summary>
	/// Healing happens only if DecreaseTokens reports the tokens were taken; the camp is then
	/// disabled since hp is full.
	/// </summary>
	void _OnCampButtonClicked(){
		if (DataGlobals.Instance.DecreaseTokens ((ulong)_innCost)) {
			_buttonCamp.isEnabled = false;
			int hp = DataGlobals.Instance.HealFull();
			_hpLabel.text = hp.ToString() + "/ " + DataGlobals.Instance.GetPlayerMaxHp();
			_warningGO.SetActive(false);
		}
	}

	/// <summary>
	/// Blocks a second pick while RefreshScene waits; the grid buttons are null when no grid was
	/// built.
	/// </summary>
	void _DisableButtons(){
		_arrow.SetActive (false);
		_topButton.enabled = false;
		_bottomButton.enabled = false;
		if (_buttonShop != null) {
			_buttonShop.enabled = false;
		}

		if (_buttonStage != null) {
			_buttonStage.enabled = false;
		}
	}

	public void EnableButtons(){
		_topButton.enabled = true;
		_bottomButton.enabled = true;
		if (_buttonShop != null) {
			_buttonShop.enabled = true;
		}
		
		if (_buttonStage != null) {
			_buttonStage.enabled = true;
		}
	}

	/// <summary>
	/// The first reroll costs 1 (0 spins gives 0, raised to 1); at tier 2 the next one shows 10.
	/// The count is saved before tokens are taken, and routes reroll only if DecreaseTokens
	/// succeeds.
	/// </summary>
	void _OnResetButtonClicked(){
		int cost = _extraSpinsUsed * 5 * DataGlobals.Instance.GetTier();
		if(cost < 1){ cost = 1; }
		// A refused press returns before the count is raised and saved.
		if(!DataGlobals.Instance.HasEnoughResource(cost)){return;}
		_extraSpinsUsed++;
		PlayerPrefs.SetInt("ExtraSpins",_extraSpinsUsed);
		int newCost = _extraSpinsUsed * 5 * DataGlobals.Instance.GetTier();
		if(newCost > 1){
			_labelToken.text = "(Uses " + newCost.ToString() +" Tokens)";
		}else{
			newCost = 1;
			_labelToken.text = "(Uses 1 Token)";
		}
		if(DataGlobals.Instance.DecreaseTokens((ulong)cost)){
			_RandomizeLocations();
		}
	}

	/// <summary>
	/// When the tier differs from the saved one, a particle plays 2 s later; saving the current
	/// tier stops it from repeating.
	/// </summary>
	void _UpdateLabelCount(){
		if (DataGlobals.Instance.GetTier() > 1 && PlayerPrefs.HasKey ("PreviousTier") && PlayerPrefs.GetInt ("PreviousTier") != DataGlobals.Instance.GetTier ()) {
			Invoke("DelayTier",2f);
		}
		_labelCount.text = string.Format("Stages Cleared: [ffcc66]{0}[-]", DataGlobals.Instance.GetStagesCompleted());
		_lblDiff.text = string.Format ("{0}", DataGlobals.Instance.GetTier ());
		PlayerPrefs.SetInt ("PreviousTier", DataGlobals.Instance.GetTier ());
	}

	void DelayTier(){
		HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Blue_Match00",_lblDiff.transform);
	}

	/// <summary>
	/// Locks input and shows the final map at 100% progress. After 0.6 s it calls ResetSlots; 0.3 s
	/// later it clears paid rerolls unless stage 0 was picked. Deactivation comes last since it
	/// stops this object's coroutines.
	/// </summary>
	IEnumerator RefreshScene(int nVal, int nPos = 0){
		_DisableButtons ();
		_buttonReset.enabled = false;
		if (GuiGlobals.Instance.GetProgressPercent () >= 100) {
			GuiGlobals.Instance.ShowFinalMap(true);
		}
		yield return new WaitForSeconds (0.6f);
		GuiGlobals.Instance.ResetSlots (nVal,nPos);
		yield return new WaitForSeconds (0.3f);
		if(nVal != 0){
			ResetExtraSpins();
		}
		gameObject.SetActive (false);
	}

	public void ResetExtraSpins(){
		_extraSpinsUsed = 0;
		PlayerPrefs.SetInt("ExtraSpins",_extraSpinsUsed);
		_labelToken.text = "(Uses 1 Token)";
	}
	
	public void ResetProgressSlider(){
		_progressSlider.value = 0f;
	}

	/// <summary>
	/// With _oneStep near 1/15, three steps add about 0.2; CeilToInt rounds any fractional percent
	/// up.
	/// </summary>
	public int MoveProgressSlider(int nSteps){
		_progressSlider.value += (_oneStep * nSteps);
		return GetProgressPercent();
	}

	public int GetProgressPercent(){
		return Mathf.CeilToInt(_progressSlider.value*100);
	}

	public int GetProgressAmount(){
		return DataGlobals.Instance.GetCurrentProgressQuick();
	}

	/// <summary>
	/// Dropping the grid button references makes _DisableButtons and EnableButtons skip the
	/// destroyed icons.
	/// </summary>
	void OnDisable(){
		ContainerCharacters.DestroyAllChildren (_iconTransform);
		_warningGO.SetActive (false);

		_buttonShop = null;
		_buttonStage = null;
	}

	/// <summary>
	/// Undoes the input lock set by RefreshScene, so the next show is clickable.
	/// </summary>
	void OnEnable(){
		_topButton.enabled = true;
		_bottomButton.enabled = true;
		_buttonReset.enabled = true;
	}

	IEnumerator _DelayShowWarning(){
		yield return new WaitForSeconds (2.5f);
		// The float cast avoids integer division: 15 of 100 hp gives 0.15 and shows the warning.
		if(((float)DataGlobals.Instance.GetPlayerHp() / DataGlobals.Instance.GetPlayerMaxHp()) <= .15f){
			_warningGO.SetActive (true);
		} else {
			_warningGO.SetActive (false);
		}
	}
}
