/*
 * Runs the battle scene view. It parents the shared hero under itself and builds the stage
 * background and enemy from stage data. It keeps local hero and enemy HP, which attacks and heals
 * change and then show in bars and floating labels. Those changes appear through coroutines half a
 * second after each call, and the labels clear 1.25 s later. Coins and items spawn at the enemy or
 * the trunk, go into _coins, and bounce under Update until a cleanup coroutine removes and
 * destroys them. Until RefreshScene sets hero HP, OnAttack returns -1, because _heroHp starts at
 * -1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ContainerCharacters : MonoBehaviour {

	private Transform _background;

	private Transform _hero;
	private UISpriteAnimation _enemy;
	public GameObject ItemGraphic;
	public GameObject BgPatch;

	private UILabel _message;

	private UISpriteAnimation _trunk;

	private UILabel _enemyMessage;
	private UILabel _heroMessage;
	private UISlider _enemyBar;
	private UISlider _heroBar;
	private UISlider _expBar;

	private UILabel _enemyBarHp;
	private UILabel _heroBarHp;

	private string _currentStage;
	private int _stageNum;
	/// <summary>
	/// -1 marks that no battle has loaded HP yet, so RefreshScene starts from max HP instead of the
	/// current player HP.
	/// </summary>
	private int _heroHp = -1;
	private int _enemyHp = 5;
	/// <summary>
	/// Enemy HP at spawn, used only as the denominator in the enemy HP label; bar percentages
	/// divide by the enemy data HP instead.
	/// </summary>
	private int _enemyHpAtStart = 5;

	private UISprite _enemySprite;

	private UIButton _jump;

	/// <summary>
	/// Holds every moving drop (coins, equipment and hair), not just coins; Update animates only
	/// what is in this list.
	/// </summary>
	private List<DropObject> _coins;

	private Vector3 _heroStartLocation = new Vector3 (-64, 0, 0);

	/// <summary>
	/// Last item picked by TryDropRandomItem; read when an equipment drop finishes, and reset to
	/// null on enable and disable.
	/// </summary>
	private EquipmentData _droppedEquip;

	private float gravity = 350F;
	
	void Awake () 
	{
		// Each lookup expects a child with exactly this name; a missing one fails at the
		// GetComponent call.
		_background = transform.FindChild("Background");			

		_enemy = transform.FindChild("Enemy").GetComponent<UISpriteAnimation>();			
		_enemySprite = _enemy.transform.GetComponent<UISprite>();

		_trunk = transform.FindChild("Trunk").GetComponent<UISpriteAnimation>();
		// The trunk stays hidden until RefreshScene loads stage -1 or ShowTrunk is called.
		_trunk.gameObject.SetActive(false);

		_enemyMessage = transform.FindChild("EnemyMessage").GetComponent<UILabel>();									
		_heroMessage = transform.FindChild("HeroMessage").GetComponent<UILabel>();									

		_enemyBar = transform.FindChild ("EnemyBar").GetComponent<UISlider> ();
		_heroBar = transform.FindChild ("HeroBar").GetComponent<UISlider> ();		
		_enemyBarHp = _enemyBar.transform.FindChild ("Label").GetComponent<UILabel> ();
		_heroBarHp =  _heroBar.transform.FindChild ("Label").GetComponent<UILabel> ();

		_expBar = transform.FindChild ("ExpBar").GetComponent<UISlider> ();
		_expBar.gameObject.SetActive (false);

		_message = transform.FindChild("Message").GetComponent<UILabel>();

		_coins = new List<DropObject> ();


		_jump = transform.FindChild("Jump").GetComponent<UIButton>();
		// The Jump button is wired to the item-spawning routine in the Cheats region.
		EventDelegate.Add(_jump.onClick, _OnJump);
	}
	
	// Use this for initialization
	void Start () {
		// The hero is fetched in Start, so OnEnable can run while it is still null, which is why
		// OnEnable checks it.
		_hero = GuiGlobals.Instance.GetHero();
	}

	public void DropCoins(int n) {
		_CreateCoin (n);
	}

	public void TryDropRandomItem() {
		
		StageData stage = DataGlobals.Instance.GetStageData (_stageNum);

		// Difficulty 1 or lower gives a rating below 1, so nothing can drop.
		int rating = stage.difficulty - 1;

		if (rating < 1)
						return;

		// higher difficulty means more chance to drop
		int percent = (8 - stage.difficulty);
		if (percent < 3) {
			percent = 3;				
		}
		
		// Random.Range with ints excludes the upper bound, so the chance is 1 in percent:
		// difficulty 3 gives rating 2 and 1 in 5, and difficulty 5 or more is held at 1 in 3.
		if (Random.Range(0, percent) < 1) {
			_droppedEquip = DataGlobals.Instance.GetRandomEquipmentByLevel(rating, false);
			// The sprite follows the player's gender setting; any value other than f uses the male
			// sprite.
			if (DataGlobals.Instance.GetGender() == "f") {
				_CreateEquipment(_droppedEquip.female_sprite, _droppedEquip.part);
			} else {
				_CreateEquipment(_droppedEquip.male_sprite, _droppedEquip.part);
			}
		}
	}

	public void ShowTrunk(bool b = true) {
		_trunk.gameObject.SetActive(b);

		// Reset restarts the trunk animation each time it is shown.
		if (b) _trunk.Reset();
	}
   	#region Cheats
	private void _OnJump() {
		// Spawns one item of each level 1 to 4, alternating male and female sprites; it does not
		// set _droppedEquip, so these drops show whatever that field already holds.
		_CreateEquipment(DataGlobals.Instance.GetRandomEquipmentByLevel(1, true).male_sprite, "Clothing");
		_CreateEquipment(DataGlobals.Instance.GetRandomEquipmentByLevel(2, true).female_sprite, "Clothing");
		_CreateEquipment(DataGlobals.Instance.GetRandomEquipmentByLevel(3, true).male_sprite, "Clothing");
		_CreateEquipment(DataGlobals.Instance.GetRandomEquipmentByLevel(4, true).female_sprite, "Clothing");
	}
   	#endregion

	#region Coin
	private void _CreateCoin (int nOrig) {		

		// At most ten coins spawn, but the sprite is picked from the full amount: 75 gives ten
		// money02 coins, 120 gives ten money03, and 3 gives three money01.
		int n = nOrig;
		if(n > 10) {
			n = 10;
		}

		for (int i = 0; i < n; i++) {
			GameObject newGameObject = NGUITools.AddChild(this.gameObject, ItemGraphic);
			
			DropObject dropped = new DropObject();

			UISprite graphic = newGameObject.GetComponent<UISprite>();
			if(nOrig > 100) {
				graphic.spriteName = "money03";
			} else if(nOrig > 50) {
				graphic.spriteName = "money02";
			} else {
				graphic.spriteName = "money01";
			}
			
			graphic.MakePixelPerfect();

			// Coins start at the enemy's position with a random upward push and sideways drift
			// that Update turns into motion.
			newGameObject.transform.localPosition = _enemy.transform.localPosition;

			dropped.graphic = newGameObject;
			dropped.startTime = Time.time;
			dropped.yVelocity = Random.Range(1f, 1.5f);
			dropped.xVelocity = Random.Range(-2f, 2f);
			_coins.Add(dropped);
			// Each drop gets its own cleanup coroutine that takes it out of _coins and later
			// destroys it.
			StartCoroutine("_DestroyDroppedObject", dropped);					
		}
	}
	
	private void _CreateEquipment (string sprite, string part = "Clothing") {
		
		GameObject newGameObject = NGUITools.AddChild(this.gameObject, ItemGraphic);
		
		DropObject dropped = new DropObject();
		
		UISprite graphic = newGameObject.GetComponent<UISprite>();
		graphic.spriteName = sprite;
			
		graphic.MakePixelPerfect();

		// One depth above the template, so the item draws over coins made from the same template.
		graphic.depth += 1;
		float y = _enemy.transform.localPosition.y + 10;
		// Clothing starts 20 units above the enemy, other parts 10.
		if(part == "Clothing") {
			y = _enemy.transform.localPosition.y + 20;
		}

		newGameObject.transform.localPosition = 
			new Vector3(_enemy.transform.localPosition.x, y, 0);

		
		newGameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		
		dropped.graphic = newGameObject;
		dropped.startTime = Time.time;
		dropped.yVelocity = Random.Range(1f, 1.5f);
		dropped.xVelocity = Random.Range(-2f, 2f);

		_coins.Add(dropped);

		// This cleanup also opens the dropped-equipment view once the item is gone.
		StartCoroutine("_DestroyDroppedEquipment", dropped);					
	}

	public void CreateHairJump(string sprite) {
		_CreateHair (sprite, "Hair");
	}

	private void _CreateHair (string sprite, string part = "Hair") {

		// Hair only drops while the trunk is shown; otherwise nothing is spawned.
		if (!_trunk.gameObject.activeSelf)
			return;

				
		GameObject newGameObject = NGUITools.AddChild(this.gameObject, ItemGraphic);
		
		DropObject dropped = new DropObject();
		
		UISprite graphic = newGameObject.GetComponent<UISprite>();
		graphic.spriteName = sprite;
		
		graphic.MakePixelPerfect();

		graphic.depth = graphic.depth + 1;

		newGameObject.transform.localPosition = 
			new Vector3(_trunk.transform.localPosition.x, _trunk.transform.localPosition.y , 0);
		
		newGameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		
		dropped.graphic = newGameObject;
		dropped.startTime = Time.time;
		dropped.yVelocity = Random.Range(1f, 1.5f);
		dropped.xVelocity = Random.Range(-2f, 2f);
		
		_coins.Add(dropped);
		
		StartCoroutine("_DestroyDroppedObject", dropped);					
	}

	private IEnumerator _DestroyDroppedObject(DropObject newObject) {
		
		// Once it leaves _coins, Update stops moving the drop, so it rests for 2.5 s before being
		// destroyed.
		yield return new WaitForSeconds(newObject.delayTime);		
		
		_coins.Remove(newObject);		
		_coins.TrimExcess();
		
		yield return new WaitForSeconds(2.5f);
		Object.DestroyImmediate (newObject.graphic);
		newObject = null;		
		
	}
	
	
	private IEnumerator _DestroyDroppedEquipment(DropObject newObject) {		
		
		yield return new WaitForSeconds(newObject.delayTime);		
		
		_coins.Remove(newObject);		
		_coins.TrimExcess();
		
		yield return new WaitForSeconds(2.5f);
		Object.DestroyImmediate (newObject.graphic);
		newObject = null;		

		// Passes whatever _droppedEquip holds at this moment, a field that OnEnable and OnDisable
		// reset to null.
		GuiGlobals.Instance.ShowDroppedEquip (_droppedEquip);
	}

	/// <summary>
	/// Speeds are in units per frame: yVelocity loses 6 per second and is added to y once per
	/// frame.
	/// </summary>
	void Update () {
		if (this._coins != null && this._coins.Count > 0) {
			foreach(DropObject obj in _coins) {
				if(obj != null) {
					float time = Time.time - obj.startTime;
					obj.yVelocity -= Time.deltaTime * 6;							
					float y = obj.graphic.transform.localPosition.y + obj.yVelocity;

					// Below the floor at -20, a drop falling faster than 0.2 bounces back with 60%
					// of its speed and 60% of its drift; slower drops settle on the floor. For
					// example, yVelocity -1 becomes 0.6.
					if(y < -20f) {
						if(obj.yVelocity < -.2f) {
							obj.yVelocity *= -.6f;
							obj.xVelocity *= .6f;
						} else {
							y = -20f;
							obj.yVelocity = 0;
							obj.xVelocity = 0;
						}									
					}

					// The horizontal step is drift times seconds since spawn, so it grows with age
					// until a bounce scales the drift or a settle zeroes it.
					float x = obj.graphic.transform.localPosition.x + obj.xVelocity * time;
					// Walls at 85 and -85 clamp x and reverse the drift.
					if(x > 85) {
						x = 85;
						obj.xVelocity *= -1;
					} else if(x < -85) {
						x = -85;
						obj.xVelocity *= -1;

					}

					obj.graphic.transform.localPosition = new Vector3( x, y, 0);					
				}				
			}
		}
	}
	
	#endregion

	#region Hero and Enemies

	private void _UpdateHero() {
		// The hero transform is shared through GuiGlobals; reparenting it here moves it into this
		// scene at the start spot.
		_hero.parent = transform;
		_hero.localPosition = _heroStartLocation;

		// Switching it off and on makes Unity rerun OnDisable and OnEnable on the hero's
		// components.
		_hero.gameObject.SetActive (false);
		_hero.gameObject.SetActive (true);
		
	}
	
	public void RefreshScene (int nVal = 0, int final = 0) 
	{		
		// always update the hero
		_UpdateHero();

		// The first refresh uses full HP and later ones read the player's current HP. Example: 30
		// of 40 sets the bar to 0.75 and the label to 30/40.
		if(_heroHp == -1) {
			_heroHp = DataGlobals.Instance.GetPlayerMaxHp();
		} else {
			_heroHp = DataGlobals.Instance.GetPlayerHp();
		}
		
		int max = DataGlobals.Instance.GetPlayerMaxHp();
		float hpPercent = (float)_heroHp / max;
		_heroBar.value = hpPercent;
		_heroBarHp.text = _heroHp.ToString() + "/" + max.ToString();
		
		_stageNum = nVal;
		_currentStage = DataGlobals.Instance.GetStageId(_stageNum);
		StageData currStage = DataGlobals.Instance.GetStageData(nVal);

		// Stage -1 shows the trunk; every other stage hides it.
		if(_stageNum == -1) {
			ShowTrunk(true);
		} else {
			ShowTrunk(false);
		}

		// final picks the entry in both the background and enemy arrays, so it must be a valid
		// index in each.
		_SetBackgound(currStage.background[final]);					
		_SetEnemy(currStage.enemy[final]);
	}

	public int GetCurrentStage() {
		return _stageNum;
	}

	private void _SetBackgound(string s) {
				
		// Old patches are removed first so repeated refreshes don't stack backgrounds.
		DestroyAllChildren(_background);
		
		// Three patches go at x -64, 0 and 64; only the middle one is resized, to 65 by 64.
		for (int i = -64; i <= 64; i+=64) {
			
			Transform bg = NGUITools.AddChild(_background.gameObject, BgPatch).transform;
			
			UISprite bgSprite = bg.GetComponent<UISprite>();
			
			bgSprite.spriteName = s;			
			if(i == 0)         bgSprite.SetDimensions(65, 64);
			
			bg.localPosition = new Vector3(i, 0, 0);
		}
	}
	
	private void _SetEnemy(string s) {

		EnemyData data = DataGlobals.Instance.GetEnemyData(s);

		string name = s;
		// The enemy object's name holds the enemy id, which GetEnemyId and every enemy HP lookup
		// read back.
		_enemy.name = name;
		// The prefix is the sprite name minus its last two characters (slime01 gives slime), so
		// the sprite name needs at least two characters.
		_enemy.namePrefix = data.sprite.Substring(0, data.sprite.Length-2);

		_enemyBar.value = 1;
		
		_enemyHp = DataGlobals.Instance.GetEnemyHp (_enemy.name);
		_enemyHpAtStart = _enemyHp;
		_enemyBarHp.text = _enemyHp.ToString () + "/" + _enemyHpAtStart.ToString ();
	}
	
	
	public static bool DestroyAllChildren(Transform parent) {
		// Parent == null is possible, so can't use extension method.
		if (parent == null) return false;
		
		int childCount = parent.transform.childCount;
		// Children are removed last to first because DestroyImmediate shifts the indices of the
		// rest.
		for (int i = childCount - 1; i >= 0; --i) {
			Object.DestroyImmediate(parent.transform.GetChild(i).gameObject);
		}
		return true;
	}

	public void PlayChargeOnDragon() {
		if (_enemy) {
			HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/DragonChargeUp", _enemy.transform);
		}
	}

	/// <summary>
	/// Returns -1 when either side is already at 0 HP, the remaining HP when the target survives,
	/// and 0 when the hit brings it to 0 or below. Example: a hero at 10 taking 4 returns 6; taking
	/// 10 returns 0.
	/// </summary>
	public int OnAttack(int damage, string receiver, Constants.ATTACK_TYPE isHit = Constants.ATTACK_TYPE.NORMAL, string extraText = "") {	

		if (_heroHp <= 0 || _enemyHp <= 0) {
			return -1;
		}
		
		// Damage text is red unless the type is HEAL, which shows green.
		string color = "ff3333";
		if(isHit == Constants.ATTACK_TYPE.HEAL) {
			color = "5aff00";
		}

		int newHp = 0;
		if(receiver == "hero") {
			
			switch(isHit) {
				case Constants.ATTACK_TYPE.DEFEND:
					HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/ShieldFX", _hero.transform);
					SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.DEFEND);
					break;
				case Constants.ATTACK_TYPE.CLUB_SKILL:
					HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/ClubShield_00", _hero.transform);
					SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.DEFEND);
					break;
			    case Constants.ATTACK_TYPE.SKILL:
					HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/EnemyAttack", _hero.transform);
					SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.HIT_NORMAL);
				    break;
				case Constants.ATTACK_TYPE.NORMAL:
				default:
					if (DataGlobals.Instance.IsDragonHardcode()) {
						HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/SlashGenerator", _hero.transform);
					} else {
						HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/EnemyAttack", _hero.transform);
					}
					SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.HIT_NORMAL);
					break;
			}

			// Hero HP is written back through SetHpAfterBattle on every hit, including the one
			// that drops it to 0.
			if(_heroHp - damage  > 0) {
				_heroHp -= damage;
				float percent = (float)_heroHp / DataGlobals.Instance.GetPlayerMaxHp();
				
				_DisplayMessage("" + damage, receiver, color, percent, extraText);
				
				DataGlobals.Instance.SetHpAfterBattle(_heroHp);
				
				newHp = _heroHp;
			} else {
				_heroHp = 0;
				DataGlobals.Instance.SetHpAfterBattle(_heroHp);
				_DisplayMessage("" + damage, receiver, color, 0, extraText);
			}
		} else {
			
			switch(isHit) {
				case Constants.ATTACK_TYPE.CRITICAL:
					HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/SlashGenerator", _enemy.transform);
					SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.HIT_CRITICAL);
					break;
			    case Constants.ATTACK_TYPE.SKILL:
					HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/HitEffect_01", _enemy.transform);
					SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.HIT_NORMAL);
				    break;
				case Constants.ATTACK_TYPE.NORMAL: case Constants.ATTACK_TYPE.DEFEND:
				default:
					HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/HitEffect_00", _enemy.transform);
					SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.HIT_NORMAL);
					break;
			}

			if(_enemyHp - damage  > 0) {
				_enemyHp -= damage;
				// The enemy bar is measured against the enemy's data HP, not _enemyHpAtStart.
				float percent = (float)_enemyHp / DataGlobals.Instance.GetEnemyHp(_enemy.name);
				_DisplayMessage("" + damage, receiver, color, percent, string.Empty);
				newHp = _enemyHp;
			} else {
				_enemyHp = 0;
				_DisplayMessage("" + damage, receiver, color, 0, string.Empty);
			}
		}
		
		return newHp;
	}
	
	/// <summary>
	/// Heals are capped at max HP, and the return value is what was actually restored: a hero at 35
	/// of 40 healed by 10 returns 5. If HP already exceeds max, the amount comes out negative and
	/// no number is shown.
	/// </summary>
	public int OnHeal(int healAmount, string receiver, bool isSkill) {				

		float hpPercent = 999;
		if(receiver == "hero") {

			if(_heroHp + healAmount > DataGlobals.Instance.GetPlayerMaxHp()) {
				healAmount = DataGlobals.Instance.GetPlayerMaxHp() - _heroHp;
				_heroHp = DataGlobals.Instance.GetPlayerMaxHp();
			} else {
				_heroHp += healAmount;
			}
			
			hpPercent = (float)_heroHp / DataGlobals.Instance.GetPlayerMaxHp();
			DataGlobals.Instance.SetHpAfterBattle(_heroHp);
		} else {
			if(_enemyHp + healAmount > DataGlobals.Instance.GetEnemyHp(_enemy.name)) {
				healAmount = DataGlobals.Instance.GetEnemyHp(_enemy.name) - _enemyHp;
				_enemyHp = DataGlobals.Instance.GetEnemyHp(_enemy.name);
			} else {
				_enemyHp += healAmount;				
			}
			hpPercent = (float)_enemyHp / (DataGlobals.Instance.GetEnemyHp(_enemy.name));
		}

		// Both heal effects play on the hero's transform, whichever side is healed.
		if (isSkill) {
			HelperGlobals.Instance.PlayEffect("Prefabs/Particles/HealFX_Hearts" , _hero.transform);
		} else {
			HelperGlobals.Instance.PlayEffect("Prefabs/Particles/HealFX" , _hero.transform);
		}
		SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.HEAL);

		if(healAmount >= 0) {
			_DisplayMessage("" + healAmount, receiver, "99ffff", hpPercent, string.Empty);
		}
		
		return healAmount;
	}

	public void OnMessage(string color, string message, string receiver) {
		float percent = 0;
		if(receiver == "hero") {			
			percent = (float)_heroHp / DataGlobals.Instance.GetPlayerMaxHp();
		} else {		
			// Shows free text, with the bar refreshed to the current HP ratio.
			percent = (float)_enemyHp / DataGlobals.Instance.GetEnemyHp(_enemy.name);
		}
		
		_DisplayMessage(message, receiver, color, percent);
	}
	
	public int OnEarnResource(int amount, string type) {
		
		// Ignores its arguments and always returns 0.
		return 0;
	}
	
	private void _DisplayMessage(string damage, string receiver, string color, float hpValue, string extraText = "") {
		
		StartCoroutine(_BeginMessages(damage, receiver, color, hpValue, extraText));
	}
	
	private IEnumerator _BeginMessages(string damage, string receiver, string color, float hpValue, string extraText) {
		
		// Numbers and bars change half a second after the call, and the HP label reads the HP
		// field at that later moment.
		yield return new WaitForSeconds(.5f);
		
		if(receiver	== "hero") {
			// The text uses NGUI color tags; red 12 becomes [ff3333]12[-].
			_heroMessage.text = string.Format("[{0}]{1}[-]", color, damage);
			_heroMessage.text += extraText;
			
			_heroBar.value = hpValue;
			_heroBarHp.text = _heroHp.ToString () + "/" + DataGlobals.Instance.GetPlayerMaxHp ();

		} else {
			_enemyBar.value = hpValue;	
			
			_enemyMessage.text = string.Format("[{0}]{1}[-]", color, damage);		
			_enemyMessage.text += extraText;

			_enemyBarHp.text = _enemyHp.ToString () + "/" + _enemyHpAtStart.ToString ();
		}
		
		// Each message schedules its own clearing of both labels 1.25 s later.
		StartCoroutine("_ResetMessages");		
	}
	
	private IEnumerator _ResetMessages() {
		yield return new WaitForSeconds(1.25f);
		
		_enemyMessage.text = string.Empty;
		_heroMessage.text = string.Empty;
		
	}
	#endregion
	
	public void ShowEnemy(bool b = true, float duration = .5f) {
		
		// Showing fades the enemy sprite and HP label in from 0 while the bar appears at once.
		// Hiding fades them out, hides the bar at once and plays the death effect and sound.
		if(b) {

			_enemySprite.alpha = 0;
			_enemyBar.alpha = 1;
			_enemyBarHp.alpha = 0;
			
			TweenAlpha.Begin(_enemySprite.gameObject, duration, 1);			
			TweenAlpha.Begin(_enemyBarHp.gameObject, duration, 1);
		} else {
			
			_enemySprite.alpha = 1;
			_enemyBar.alpha = 0;
			_enemyBarHp.alpha = 1;
			
			TweenAlpha.Begin(_enemySprite.gameObject, duration, 0);
			TweenAlpha.Begin(_enemyBarHp.gameObject, duration, 0);

			HelperGlobals.Instance.PlayEffect ("Prefabs/Particles/DeathExplosion", _enemy.transform);
			SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.HIT_DIE);
		}

		// Both paths put the hero back at its start spot.
		_UpdateHero ();
	}

	public void ShowCharacters(bool b = true, bool showEnemies = false, bool showBars = true) {
		gameObject.SetActive(b);

		// Only the enemy sprite's alpha changes here; its bar and HP label follow showBars.
		if(!showEnemies) {			
			_enemySprite.alpha = 0;
		} else {			
			_enemySprite.alpha = 1;
		}

		if(showBars) {
			_enemyBar.alpha = 1;
			_heroBar.alpha = 1;
			_enemyBarHp.alpha = 1;
			_heroBarHp.alpha = 1;
		} else {
			_enemyBar.alpha = 0;
			_heroBar.alpha = 0;
			_enemyBarHp.alpha = 0;
			_heroBarHp.alpha = 0;
		}
	}

	public string GetEnemyId() {
		return _enemy.name;
	}

	public void AnimateExp(int startP, int endP, int levelsGained) {
		// Both parameters are unused. The bar is set to stored experience over the amount needed
		// for the next level (50 of 200 gives 0.25), and it is hidden again before the method
		// returns.
		int level = DataGlobals.Instance.GetLevel();
		int expForNextLevel = DataGlobals.Instance.GetExpForLevel(level + 1);

		float percent = (float)DataGlobals.Instance.GetExperience () / expForNextLevel;
		_expBar.value = (percent);
		_expBar.gameObject.SetActive (true);

		level = DataGlobals.Instance.GetLevel();
		expForNextLevel = DataGlobals.Instance.GetExpForLevel(level + 1);
		percent = (float)DataGlobals.Instance.GetExperience () / expForNextLevel;
		_expBar.value = (percent);

		_expBar.gameObject.SetActive (false);
	}
	
	void OnEnable() {
		// OnEnable can run before Start has fetched the hero, so it is checked first.
		if (_hero) { 
			_hero.localPosition = _heroStartLocation;
			_hero.gameObject.SetActive (true);
		}

		_expBar.gameObject.SetActive (false);
		_droppedEquip = null;
	}

	void OnDisable() {
		_expBar.gameObject.SetActive (false);
		_droppedEquip = null;
		// Disabling stops the cleanup coroutines, so the drops still out go with them.
		foreach(DropObject obj in _coins) Object.Destroy(obj.graphic);
		_coins.Clear();
	}
}
