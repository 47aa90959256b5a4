/*
 * Holds the game's shared state as a lazily created singleton: lookup tables parsed from CSV text
 * assets, the player's PlayerData, a card deck, and the stage counter that scales enemies, drops,
 * experience and generated equipment. Init has to run before anything else. It creates the player
 * if none exists, binds the hero's ContainerHero through GuiGlobals, allocates every collection,
 * builds the deck and then parses the tables. Most getters read _player or the dictionaries
 * directly, so calling them before Init throws. Equipment, feature and token changes are pushed
 * straight to ContainerHero or GuiGlobals so the display follows the data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DataGlobals {
	/// <summary>
	/// Stat id to StatData from Data/data. The two sorted maps below index the same ids by level
	/// and by category, each list keeping file order.
	/// </summary>
	protected Dictionary<string, StatData> _slotObjects;
	protected Dictionary<int, List<string>> _sortedSlotObjects;
	protected Dictionary<string, List<string>> _sortedCategoryObjects;

    protected List<string> _hairM;
    protected List<string> _hairF;
    protected List<string> _bangs;

    protected List<string> _clothing;
    protected List<string> _weapons;
    protected List<string> _helmets;
    /// <summary>
    /// Equipment ids grouped by rating. Init pre-creates ratings 1 to 5, and _AddEquipmentData
    /// indexes this map directly, so a row with any other rating throws and ends loading through
    /// the catch in _LoadData.
    /// </summary>
    protected Dictionary<int, List<string>> _sortedEquipmentByRating;

    /// <summary>
    /// Fixed bonus stage, returned by the stage getters for index -1.
    /// </summary>
    protected StageData _randomStage;
    /// <summary>
    /// Boss stages kept apart from _stagesData, so they are not counted by GetStageCount or
    /// GetTier.
    /// </summary>
    protected Dictionary<string, StageData> _additionalStagesData;

    protected Dictionary<string, EquipmentData> _equipObjects;
    protected Dictionary<string, FeatureData> _featureObjects;
    protected Dictionary<string, SetData> _setsData;
    protected Dictionary<string, StageData> _stagesData;
    protected Dictionary<string, EnemyData> _enemyData;
    protected Dictionary<string, SkillData> _skillData;
    /// <summary>
    /// Level to experience value from the third column of Data/exp. GetExperienceToNext subtracts
    /// the player's running experience total from it, so each entry acts as the total at which that
    /// level ends.
    /// </summary>
    protected Dictionary<int, int> _expData;
    
	/// <summary>
	/// Loaded in this order by _LoadData. Each file is split into rows and its first row is skipped
	/// as a header.
	/// </summary>
	protected List<string> _paths = new List<string>{
        "Data/data",
        "Data/equipment",
        "Data/features",
        "Data/sets",
        "Data/stages",
        "Data/enemies",
        "Data/exp",
        "Data/skills"
    };
    /// <summary>
    /// Suffixes that _GenerateEquipment appends to the base name of each rolled item.
    /// </summary>
    protected List<string> _listAdjectives = new List <string>{
        " of Curses",
        " of Darkness",
        " of Joy",
        " of Magic",
        " of Wisdom",
        " of Freedom",
        " of Warmth",
        " of Violence",
        " of Bravery",
        " of Might",
        " of Health",
        " of Ease",
        " of Lore",
        " of Spite",
        " of Gains",
        " of Bravado",
        " of Guts",
        " of Rage",
        " of Prestige",
        " of Ability",
        " of Virtue"
    };

    /// <summary>
    /// Created on first access to Instance; there is no other place where it is set.
    /// </summary>
    private static DataGlobals instance;

    protected bool _isLoaded;
    protected bool _isBossDead;

    protected bool _isPlusMode;

    protected bool _isLogged;
    protected bool _isFirstOpen;
    /// <summary>
    /// Stages completed. SetStagesCompleted and IncreaseStageCompleted mirror it into _player.game.
    /// It drives enemy defense, drops, experience gains, plus-mode enemy growth, and generated
    /// equipment stats and cost.
    /// </summary>
    protected int _stageCounter;

    protected bool _isInGame;

    protected PlayerData _player;
    protected ContainerHero _heroContainer;

    /// <summary>
    /// Per-cycle growth factors for plus-mode enemy hp and attack, read by GetEnemyHp and
    /// GetEnemyAttack and adjustable at runtime through the ChangeMultipier methods.
    /// </summary>
    protected float hpMultiplier = 0.17f;
    protected float atkMultiplier = 0.15f;

    //-------------
    protected List<CardObject> _deck;
    /// <summary>
    /// _deck is the master set built once by _LoadDeck. _deckCopy is the draw pile that
    /// GetRandomCard removes from and ResetDeckCopy refills with new CardObject instances.
    /// </summary>
    protected List<CardObject> _deckCopy;
    /// <summary>
    /// Cursor into a category list that persists across CreateSlotList calls, so each new list
    /// continues where the previous one stopped.
    /// </summary>
    protected int _counter;

    public DataGlobals (){

    }

    public static DataGlobals Instance {
        get {
            if ( instance == null )
                instance = new DataGlobals();
            return instance;
        }
    }
    public void Init () {
        _Initialize();
    }

    /// <summary>
    /// Order matters here. The player must exist before _LoadData, because _AddFeaturesData checks
    /// _player.unlocked, and every collection must be allocated before the loaders add to it. A
    /// second call replaces all tables and the deck but keeps the existing player.
    /// </summary>
    private void _Initialize() {
        if ( _player == null ) {
            _player = new PlayerData("Player 1");
        }

        _heroContainer = GuiGlobals.Instance.GetHero().GetComponent<ContainerHero>();
        _heroContainer.InitFeatures();

        _slotObjects = new Dictionary<string, StatData>();
        _sortedSlotObjects = new Dictionary<int, List<string>>();
        _sortedCategoryObjects = new Dictionary<string, List<string>>();
        _sortedEquipmentByRating = new Dictionary<int, List<string>>();
        // Only ratings 1 to 5 get buckets; no other rating key ever exists in this map.
        for ( int i = 1; i <= 5; i++ ){
            _sortedEquipmentByRating[i] = new List<string>();
        }
        _equipObjects = new Dictionary<string, EquipmentData>();
        _featureObjects = new Dictionary<string, FeatureData>();
        _setsData = new Dictionary<string, SetData>();
        _stagesData = new Dictionary<string, StageData>();
        _additionalStagesData = new Dictionary<string, StageData>();
        _enemyData = new Dictionary<string, EnemyData>();
        _skillData = new Dictionary<string, SkillData>();
        _expData = new Dictionary<int, int>();
        _hairM = new List<string>();
        _hairF = new List<string>();
        _bangs = new List<string>();
        _clothing = new List<string>();
        _weapons = new List<string>();
        _helmets = new List<string>();
        //----------------------------
        _deck = new List <CardObject>();
        _deckCopy = new List<CardObject>();
        //----------------------------
        _LoadDeck();
        _LoadData();
    }

    /// <summary>
    /// Returns true once InitializeLogIn has run; nothing here sets the flag back to false.
    /// </summary>
    public bool HasInitializedLogIn () {
        return _isFirstOpen;
    }

    public void InitializeLogIn () {
        _isFirstOpen = true;
    }

    public void LogIn ( bool isLogged ) {
        _isLogged = isLogged;
    }

    public bool IsLoggedIn () {
        return _isLogged;
    }

    //----------------------------------------------------------------------
    public bool AddUnlocked ( string s ) {
        // Null and empty ids are rejected before anything is recorded or any achievement is
        // checked.
        if ( s == null || s == string.Empty ) {
            return false;
        }
        bool added = !_player.unlocked.Contains(s);
        if ( added ) {
            _player.unlocked.Add(s);
        }
        // The thresholds are checked on every call, even when s was already unlocked. Each
        // achievement is requested only while PlayerPrefs has no key with its id.
        if ( _player.unlocked.Count >= 10 && !PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_UNLOCK_10") ) {
            HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_UNLOCK_10");
        }
        if ( _player.unlocked.Count >= 5 && !PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_UNLOCK_5") ) {
            HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_UNLOCK_5");
        }
        return added;
    }

    public bool IsUnlocked ( string s ) {
        if ( _player.unlocked.Contains(s) ) {
            return true;
        }
        return false;
    }
    //----------------------------------------------------------------------

    // Loads the needed data for the game.
    private bool _LoadData() {
         // The whole load sits in one try block. A missing asset (the as-cast yields null), a
         // short row or a non-numeric field stops all further parsing and returns false with
         // _isLoaded still false. Tables filled before the failure keep their rows.
         try {
             foreach (string path in _paths) {
                TextAsset textAsset = Resources.Load(path) as TextAsset;
     
                 // Rows are split on '\n' only, so files saved with CRLF endings leave a trailing
                 // '\r' in the last field. That is why the equipment lock and skill v2 columns are
                 // checked or stripped for '\r'.
                 string[] lines = textAsset.text.Split('\n');
                 for (int i=1; i<lines.Length; i++) {
                    if ( lines[i] == string.Empty ) {
                        continue;
                    }
                    string[] varLine = lines[i].Split(',');
                    if ( path == "Data/data" ) {
                        // If a stat isn't set in any slot, ignore.
                        if ( int.Parse(varLine[3]) != -1 && varLine[0] != string.Empty ) {
                            _AddStatData(varLine[0], varLine[1], int.Parse(varLine[2]), int.Parse(varLine[3]));
                        }
                    }
                    else if ( path == "Data/equipment" && varLine[0] != string.Empty ) {
                        _AddEquipmentData(varLine);
                    }
                    else if ( path == "Data/features" && varLine[0] != string.Empty ) {
                        _AddFeaturesData(varLine);
                    }
                    else if ( path == "Data/sets" && varLine[0] != string.Empty ) {
                        _AddSetsData(varLine[0], varLine[1], varLine[2], varLine[3], int.Parse(varLine[4]));
                    }
                    else if ( path == "Data/stages" && varLine[0] != string.Empty ) {
                        _AddStageData(varLine[0], varLine[1], varLine[2], int.Parse(varLine[3]), int.Parse(varLine[4]));
                    }
                    else if ( path == "Data/enemies" && varLine[0] != string.Empty ) {
                        _AddEnemyData(varLine[0], varLine[1], varLine[2], int.Parse(varLine[3]), int.Parse(varLine[4]), int.Parse(varLine[5]), varLine[6], int.Parse(varLine[7]), int.Parse(varLine[8]), varLine[9], int.Parse(varLine[10]));
                    }
                    else if ( path == "Data/exp" && varLine[0] != string.Empty ) {
                        // Only columns 0 and 2 are used. A repeated level overwrites the earlier
                        // value.
                        _expData[int.Parse(varLine[0])] = int.Parse(varLine[2]);
                    }
                    else if ( path == "Data/skills" && varLine[0] != string.Empty ) {
                        _AddSkillData(varLine[0], varLine[1], varLine[2], varLine[3], varLine[4], varLine[5], varLine[6], varLine[7]);
                    }
                 }
             }

             // Add throws on a duplicate key, which cannot happen here because Init has just
             // created this dictionary.
             _additionalStagesData.Add("panda_boss00", new StageData("bamboo00", "panda_boss00", 2, -1));
             _additionalStagesData.Add("polar_boss00", new StageData("bamboo00", "polar_boss00", 4, -1));

             _randomStage = new StageData("ruins00", "bonus00", 0, 0);

             _isLoaded = true;
             return true;

         } catch (Exception e) {
             Console.WriteLine("The file could not be read: " + e.Message);
         }
         return false;
    }

    /// <summary>
    /// Returns null until _LoadData has reached the end of its try block.
    /// </summary>
    public StageData GetRandomStage () {
        if ( _randomStage != null ) {
            return _randomStage;
        }
        return null;
    }

    /// <summary>
    /// Builds 13 cards per suit, values 2 to 14, skipping WILD, then fills the copy so drawing can
    /// start.
    /// </summary>
    private bool _LoadDeck() {
        // Makes one card for each value 2 to 14 in every suit except WILD, so each suit
        // contributes 13 cards.
        CardObject c;
        foreach (Constants.SUITS suit in Enum.GetValues(typeof(Constants.SUITS))) {
            if ( suit == Constants.SUITS.WILD ) {
                continue;
            }
            for ( int i = 2; i <= 14; i++ ) {
                c = new CardObject(suit, i);
                _deck.Add(c);
            }
        }

        ResetDeckCopy();

        return true;
    }

    /// <summary>
    /// Does nothing before Init has created the pile. The new CardObject instances mean cards drawn
    /// from the pile are never the same objects as the entries in _deck.
    /// </summary>
    public void ResetDeckCopy () {
        if ( _deckCopy == null ) {
            return;
        }
        _deckCopy.Clear();
        CardObject c;
        foreach ( CardObject card in _deck ) {
            c = new CardObject(card._suit, card._value);
            _deckCopy.Add(c);
        }
    }


    public CardObject GetRandomCard() {
        // Draws without replacement: Random.Range with int arguments excludes the maximum, so n is
        // a valid index. On an empty pile n is 0 and the indexing throws, so ResetDeckCopy must
        // run before the pile runs out.
        int n = UnityEngine.Random.Range(0, _deckCopy.Count);
        CardObject c = _deckCopy[n];
        _deckCopy.RemoveAt(n);
        return c;
    }

    /// <summary>
    /// Returns the live pile, not a copy, so changes made by callers affect later draws.
    /// </summary>
    public List<CardObject> GetDeckCopy() {
        return _deckCopy;
    }

    //-------------------------
    private bool _AddStatData ( string id, string category, int value, int level ) {
        StatData s = new StatData(category, value, level);
        _slotObjects[id] = s;

        if ( !_sortedSlotObjects.ContainsKey(level) ) {
            _sortedSlotObjects[level] = new List<string>();
        }
        _sortedSlotObjects[level].Add(id);

        if ( !_sortedCategoryObjects.ContainsKey(category) ) {
            _sortedCategoryObjects[category] = new List<string>();
        }
        _sortedCategoryObjects[category].Add(id);

        return true;
    }

    /// <summary>
    /// Fills an EquipmentData column by column from a row of at least 16 fields. A shorter row
    /// throws IndexOutOfRange and ends the load.
    /// </summary>
    private bool _AddEquipmentData ( string[] line ) {
        EquipmentData eq = new EquipmentData();

        // 0: key
        // 1: male sprite
        // 2: female sprite
        // 3: class type
        // 4: attack
        // 5: defense
        // 6: hp
        // 7: cost
        // 8: part
        // 9: name
        // 10: skill
        // 11: rating
        // 12: set name
        // 13: hide f
        // 14: hide m
        // 15: locked
        eq.male_sprite = line[1];
        eq.female_sprite = line[2];
        eq.classtype = line[3];
        eq.attack = int.Parse(line[4]);
        eq.defense = int.Parse(line[5]);
        eq.hp = int.Parse(line[6]);
        eq.cost = int.Parse(line[7]);
        eq.part = line[8];
        eq.name = line[9];
        eq.skill = line[10];
        eq.rating = int.Parse(line[11]);
        eq.set_name = line[12];
        eq.hide_f = line[13];
        eq.hide_m = line[14];
        // A lone "\r" means an empty last column in a CRLF file and becomes null. In an LF file
        // the empty string is kept, which the lock checks elsewhere treat the same as null.
        if ( line[15] == "\r" ) {
            eq.locked = null;
        }else {
            eq.locked = line[15];
        }

        _equipObjects[line[0]] = eq;

        // Throws KeyNotFoundException for a rating outside 1 to 5. The Contains check keeps a
        // repeated key out of the rating list, but the part lists below still get it twice.
        List<string> list = _sortedEquipmentByRating[eq.rating];
        if ( !list.Contains(line[0]) ) {
            list.Add(line[0]);
        }

        // Only these three parts are listed for the shop pickers. Other parts are reachable only
        // through _equipObjects.
        if ( eq.part == "Clothing" ){
            _clothing.Add(line[0]);
        } else if ( eq.part == "RightHand" ){
            _weapons.Add(line[0]);
        } else if ( eq.part == "Head" ) {
            _helmets.Add(line[0]);
        }
        return true;
    }

    private bool _AddFeaturesData ( string[] line ) {
        FeatureData f = new FeatureData();

        f.sprite_name = line[1];
        f.gender = line[2];
        f.part = line[3];
        f.visible = line[4];
        f.unlock = line[5];
        f.set_name = line[6];

        _featureObjects[line[0]] = f;

        // Features that need an unlock are always stored in _featureObjects. They are left out of
        // the hair and bangs pickers unless already unlocked when the data loads, and the false
        // return marks that case.
        if ( f.unlock.ToLower() == "true" ) {
            if ( !IsUnlocked(line[0]) ) {
                return false;
            }
        }

        if ( f.part == "Hair" ){
            // It doesn't matter if their genders are lowercased or not, they'll be added to one of the hair lists.
            if ( f.gender == "male" ) {
                _hairM.Add(line[0]);
            } else if ( f.gender == "female" ) {
                _hairF.Add(line[0]);
            } else {
                _hairM.Add(line[0]);
                _hairF.Add(line[0]);
            }
        } else if ( f.part == "Bangs" ) {
            // Bangs are not split by gender; one list serves both.
            _bangs.Add(line[0]);
        }

        return true;
    }

    private bool _AddSetsData ( string id, string warrior, string archer, string mage, int level ) {
        SetData s = new SetData(warrior, archer, mage, level);
        _setsData[id] = s;
        return true;
    }

    private bool _AddStageData ( string id, string bg, string enemy, int diff, int level ) {
        StageData s = new StageData(bg, enemy, diff, level);
        _stagesData[id] = s;
        return true;
    }

    private bool _AddEnemyData ( string id, string sprite, string element, int hp, int attack, int defense, string drop, int qty, int chance, string sp, int ex ) {
        EnemyData s = new EnemyData(sprite, element, hp, attack, defense, drop, qty, chance, sp, ex);
        _enemyData[id] = s;
        return true;
    }

    private bool _AddSkillData ( string id, string n, string s, string d, string m1, string v1, string m2, string v2 ) {
        // v2 is the last column, so it is the one that carries the CRLF remainder.
        v2 = v2.Replace("\r", string.Empty);
        SkillData skill = new SkillData(n, s, d, m1, v1, m2, v2);
        _skillData[id] = skill;
        return true;
    }
    //-------------------------
    public StatData GetStatData ( string id ) {
        if ( _slotObjects.ContainsKey(id) ) {
            return _slotObjects[id];
        }
        return null;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a category with no loaded stats.
    /// </summary>
    public List<string> GetListByCategory ( string category ) {
        return _sortedCategoryObjects[category];
    }

    public string GetSlotByCategoryAndIndex ( string category, int index ) {
        // An unknown category throws here, before the index range check is reached. An
        // out-of-range index returns null.
        if ( index >= 0 && index < _sortedCategoryObjects[category].Count ) {
            List<string> list = _sortedCategoryObjects[category];
            return list[index];
        }
        return null;
    }

    public string GetRandomSlot () {
        // Picks a level from 1 to the player's level with equal chance; at level 3 the roll is 1,
        // 2 or 3. If no stat uses that level, a random level that does exist is used instead, so
        // at least one stat must be loaded.
        int roll = UnityEngine.Random.Range(1, _player.level + 1);
        if ( !_sortedSlotObjects.ContainsKey(roll) ) {
            List<int> l1 = new List<int>(_sortedSlotObjects.Keys);
            roll = l1[UnityEngine.Random.Range(0, l1.Count)];
        }
        List<string> l2 = _sortedSlotObjects[roll];

        // A second uniform roll then picks an id within the chosen level.
        roll = UnityEngine.Random.Range(0, l2.Count);
        return l2[roll];
	}

    /// <summary>
    /// Returns null for a category with no stats; otherwise returns an id drawn uniformly from that
    /// category.
    /// </summary>
    public string GetWeightedSlot ( Constants.SlotCategory c ) {
        string k = Constants.GetStringFromCategory(c);
        if ( !_sortedCategoryObjects.ContainsKey(k) ) {
            return null;
        }

        int roll = UnityEngine.Random.Range(1, 100);

        List<string> l1 = _sortedCategoryObjects[k];
        roll = UnityEngine.Random.Range(0, l1.Count);
        return l1[roll];
    }

    /// <summary>
    /// Builds a list of round(count × 1.75) ids, or count × 2 for ATTACK, by cycling through the
    /// category from _counter. With 4 ids and _counter 0 the list is A B C D A B C and _counter
    /// ends at 7, so the next call starts at D. An empty category gives an empty list without
    /// touching the cursor.
    /// </summary>
    public List<string> CreateSlotList ( Constants.SlotCategory c = Constants.SlotCategory.DEFAULT ) {
        int level = _player.level;

        List<string> newList = new List<string>();
        List<string> l2 = _sortedCategoryObjects[Constants.GetStringFromCategory(c)];
        int totalSize = Mathf.RoundToInt(l2.Count * 1.75f);
        if ( c == Constants.SlotCategory.ATTACK ) {
            totalSize = l2.Count * 2;
        }
        for ( int i = 0; i < totalSize; i++ ) {
            _counter = _counter % l2.Count;
            newList.Add(l2[_counter]);
            _counter++;
        }

        return newList;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a level that has no stats.
    /// </summary>
    public bool IsSlotLevel ( int level, string id ) {
        List<string> l1 = _sortedSlotObjects[level];
        if ( l1.Contains(id) ) {
            return true;
        }
        return false;
    }

    public int GetStageCount () {
        return _stagesData.Count;
    }

    public int GetAdditionalStageCount () {
        return _additionalStagesData.Count;
    }

    public int GetCurrentProgressQuick () {
        return _player.game.currentProgress;
    }

    public int GetCurrentStageCounterQuick () {
        return _player.game.currentStageCounter;
    }

    public string GetCurrentStageId () {
        return _player.game.currentStageId;
    }

    public EquipmentData GetWeapon () {
        return _player.weaponEquip;
    }

    public EquipmentData GetArmor () {
        return _player.armorEquip;
    }

    public EquipmentData GetHeadgear () {
        return _player.headEquip;
    }

    public CustomData GetCustomData () {
        return _player.custom;
    }

    /// <summary>
    /// Index -1 selects the random bonus stage. Other values index the keys of _stagesData in the
    /// dictionary's enumeration order, and an index out of range throws.
    /// </summary>
    public string GetStageId ( int n ) {
        if ( n == -1 ) {
            return Constants.randomStage;
        }
        List<string> l1 = new List<string>(_stagesData.Keys);
        return l1[n];
    }

    public StageData GetStageData ( int n ) {
        if ( n == -1 ) {
            return _randomStage;
        }
        List<string> l1 = new List<string>(_stagesData.Keys);
        return _stagesData[l1[n]];
    }

    /// <summary>
    /// Reports the stored difficulty plus one. An index past the end gives 1, and a negative index
    /// throws.
    /// </summary>
    public int GetStageDifficulty ( int n ) {
        List<string> l1 = new List<string>(_stagesData.Keys);
        if ( n >= l1.Count ) {
            return 1;
        }
        string stageData = l1[n];
        if ( !_stagesData.ContainsKey(stageData) ) {
            return 1;
        }
        return _stagesData[stageData].difficulty + 1;
    }

    public int GetEquipCount () {
        return _equipObjects.Count;
    }

    /// <summary>
    /// Each call copies all keys into a new list. GetEquipIndex uses the same key order, so the two
    /// methods are inverses; GetEquipIndex returns -1 for an unknown id.
    /// </summary>
    public string GetEquipId ( int n ) {
        List<string> l1 = new List<string>(_equipObjects.Keys);
        return l1[n];
    }

    public int GetEquipIndex ( string id ) {
        List<string> l1 = new List<string>(_equipObjects.Keys);
        return l1.IndexOf(id);
    }

    public bool IsDataLoaded () {
        return _isLoaded;
    }

    public int GetLevel () {
        return _player.level;
    }

    public List<string> GetBangs () {
        return _bangs;
    }

    /// <summary>
    /// Any character other than 'f' returns the male list.
    /// </summary>
    public List<string> GetHair ( char c ) {
        if ( c == 'f' ) {
            return _hairF;
        } 
        return _hairM;
    }

    public List<string> GetHelmets () {
        return _helmets;
    }

    public List<string> GetClothing () {
        return _clothing;
    }

    public List<string> GetWeapons () {
        return _weapons;
    }

    public void RandomizeWeaponStats () {

    }

    /// <summary>
    /// Shows "None" both when no weapon is equipped and when its skill id has no entry in the skill
    /// table.
    /// </summary>
    public string GetWeaponSkillName () {
        SkillData skill = GetWeaponSkillData();
        if ( skill == null ) {
            return "None";
        }
        return skill.name;
    }

    public string GetWeaponSkillId () {
        if ( _player.weaponEquip == null ) {
            return null;
        }
        return _player.weaponEquip.skill;
    }

    public SkillData GetWeaponSkillData () {
        if ( _player.weaponEquip != null ) {
            return GetSkillDataById(_player.weaponEquip.skill);
        }
        return null;
    }

    public string GetWeaponName () {
        if ( _player.weaponEquip != null ) {
            return _player.weaponEquip.name;
        }
        return "None";
    }

    public string GetArmorName () {
        if ( _player.armorEquip != null ) {
            return _player.armorEquip.name;
        }
        return "None";
    }

    public string GetHeadgearName () {
        if ( _player.headEquip != null ) {
            return _player.headEquip.name;
        }
        return "None";
    }

    public SkillData GetSkillDataById ( string skillId ) {
        if ( skillId == null ) {
            return null;
        }
        if ( !_skillData.ContainsKey(skillId) ) {
            return null;
        }
        return _skillData[skillId];
    }

    /// <summary>
    /// Scales the raw value by 1 + (level − 1) × 0.08, rounds it, and never returns less than 1. At
    /// level 6 with raw 20 the scale is 1.4 and the result is 28.
    /// </summary>
    public int GetAttackPower () {
        int factor = GetAttackPowerRaw();
        float levelScale = (1f + (GetLevel() - 1f) * 0.08f);

        factor = Mathf.RoundToInt(levelScale * factor);
        if ( factor < 1 ) {
            return 1;
        }
        return factor;
    }

    /// <summary>
    /// Starts from the player's level and adds the attack of every equipped piece. Penalty rolls
    /// can make pieces negative, so the total is floored at 0.
    /// </summary>
    public int GetAttackPowerRaw () {
        int levelBonus = GetLevel();
        if ( _player.weaponEquip != null ) {
            levelBonus += _player.weaponEquip.attack;
        }
        
        if ( _player.headEquip != null ) {
            levelBonus += _player.headEquip.attack;
        }

        if ( _player.armorEquip != null ) {
            levelBonus += _player.armorEquip.attack;
        }

        if ( levelBonus < 0 ) {
            levelBonus = 0;
        }
        return levelBonus;
    }

    /// <summary>
    /// Uses the same level scaling as attack but has no floor of 1. The raw value is never
    /// negative, so the result is at least 0.
    /// </summary>
    public int GetDefensePower () {
        int defense = GetDefensePowerRaw();
        float levelScale = (1f + (GetLevel() - 1f) * 0.08f);

        defense = Mathf.RoundToInt(defense * levelScale);
        return defense;
    }

    public int GetDefensePowerRaw () {
        // The level contributes half of itself, rounded up; at level 5 this is 3.
        int levelBonus = Mathf.CeilToInt(GetLevel() / 2f);
        if ( _player.weaponEquip != null ) {
            levelBonus += _player.weaponEquip.defense;
        }

        if ( _player.headEquip != null ) {
            levelBonus += _player.headEquip.defense;
        }

        if ( _player.armorEquip != null ) {
            levelBonus += _player.armorEquip.defense;
        }

        if ( levelBonus < 0 ) {
            levelBonus = 0;
        }

        return levelBonus;
    }

    public int GetSupposedRows () {
        return 5;
    }

    public int GetSupposedChildren () {
        return 7;
    }

    /// <summary>
    /// Reading the hp also writes it back down to the current maximum, so unequipping hp gear takes
    /// effect the next time hp is read.
    /// </summary>
    public int GetPlayerHp () {
        if ( _player.hp > GetPlayerMaxHp() ) {
            _player.hp = GetPlayerMaxHp();
        }
        return _player.hp;
    }

    /// <summary>
    /// Adds level − 1 to the equipment hp, grows that sum by ceil(sum × (level − 1) × 0.1), then
    /// adds the base hp, with a floor of 1. At level 4 with 12 equipment hp: 3 + 12 = 15, plus
    /// ceil(4.5) = 5, gives 20 plus the base.
    /// </summary>
    public int GetPlayerMaxHp () {
        int levelBonus = GetLevel() - 1;
        if ( _player.weaponEquip != null ) {
            levelBonus += _player.weaponEquip.hp;
        }

        if ( _player.headEquip != null ) {
            levelBonus += _player.headEquip.hp;
        }

        if ( _player.armorEquip != null ) {
            levelBonus += _player.armorEquip.hp;
        }

        int bonus = Mathf.CeilToInt(levelBonus * (GetLevel() - 1) * 0.1f);
        levelBonus += bonus;

        if ( levelBonus + _player.GetBaseHp() < 1 ) {
            return 1;
        }
        return levelBonus + _player.GetBaseHp();
    }

    public ulong GetTokens () {
        return _player.resource;
    }

    public void IncreaseTokens ( ulong n = 1 ) {
        if ( _player.resource + n > ulong.MaxValue ) {
            _player.resource = ulong.MaxValue;
        } else {
            _player.resource += n;
        }
        // Each change to the balance is pushed to the GUI right away.
        GuiGlobals.Instance.UpdateTokens(_player.resource);
    }

    /// <summary>
    /// Leaves the balance untouched and returns false when it cannot cover n.
    /// </summary>
    public bool DecreaseTokens ( ulong n = 1 ) {
        // Reduce tokens to be able to continue.
        if ( n > _player.resource ) {
            return false;
        }
        _player.resource -= n;
        GuiGlobals.Instance.UpdateTokens(_player.resource);
        return true;
    }

    /// <summary>
    /// Empties the balance and returns the amount that was removed.
    /// </summary>
    public ulong DepleteTokens () {
        ulong i = _player.resource;
        _player.resource = 0;
        GuiGlobals.Instance.UpdateTokens(_player.resource);
        return i;
    }

    public bool HasEnoughResource ( int n ) {
        // Casting a negative n to ulong wraps it to a very large value, so a negative request
        // always reports that there is not enough.
        ulong ur = (ulong)n;
        if ( ur > _player.resource ) {
            return false;
        }
        return true;
    }

    public void ChangeMultipierAtk ( float f ) {
        atkMultiplier = f;
    }

    public void ChangeMultipierHp ( float f ) {
        hpMultiplier = f;
    }

    public float GetMultipierAtk () {
        return atkMultiplier;
    }

    public float GetMultipierHp () {
        return hpMultiplier;
    }

    /// <summary>
    /// Enemy hp only grows in plus mode. cycle is the stage counter divided by the loop length
    /// (stage count − 2) using integer division, so it needs more than 2 stages loaded. With 12
    /// stages (loop 10), counter 25 gives cycle 2. A 40 hp enemy worth 10 exp then gets a
    /// weak-enemy bonus of (20 + 4) × 2 = 48, plus ceil(40 × (2 × 0.17 × 10 + 2 × 0.005 × 25)),
    /// about 146.
    /// </summary>
    public int GetEnemyHp ( string id ) {
        // Base strength of the enemy. This changes over the course of the game. When the player goes over the first playthtough --
        // enemies will use these values as a base for their level. --
        EnemyData ed = _enemyData[id];
        int hp = ed.hp;

        if ( IsPlusMode() ) {
            int loopAmount = GetStageCount() - 2;
            int cycle = _stageCounter / loopAmount;
            // Bonus for the weakest types of enemies.
            if ( ed.exp < 15 ) {
                hp += (ed.hp / 2 + cycle * 2) * cycle;
            }

            float multiplier = (cycle * hpMultiplier) * loopAmount;
            multiplier += (cycle * 0.005f) * _stageCounter;
            hp += Mathf.CeilToInt(ed.hp * multiplier);
        }
        return hp;
    }

    /// <summary>
    /// Mirrors GetEnemyHp with atkMultiplier, but the weak-enemy bonus grows as exp falls below 15.
    /// At exp 10 and cycle 2 that bonus is (5 + 4) × 2 = 18. In cycle 0 every term is zero.
    /// </summary>
    public int GetEnemyAttack ( string id ) {
        // Base strength of the enemy. This changes over the course of the game. When the player goes over the first playthtough --
        // enemies will use these values as a base for their level. --
        EnemyData ed = _enemyData[id];
        int attack = ed.attack;

        if ( IsPlusMode() ) {
            int loopAmount = GetStageCount() - 2;
            int cycle = _stageCounter / loopAmount;
            // Bonus for the weakest types of enemies.
            if ( ed.exp < 15 ) {
                attack += ((15 - ed.exp) + cycle * 2) * cycle;
            }

            float multiplier = (cycle * atkMultiplier) * loopAmount;
            multiplier += (cycle * 0.005f) * _stageCounter;
            attack += Mathf.CeilToInt(ed.attack * multiplier);
        }
        return attack;
    }

    /// <summary>
    /// Defense grows in every mode, by 8% of its base per stage completed, rounded up: base 10
    /// after 5 stages gives 10 + 4 = 14.
    /// </summary>
    public int GetEnemyDefense ( string id ) {
        EnemyData ed = _enemyData[id];
        int defense = ed.defense;
        defense += Mathf.CeilToInt(_stageCounter * ed.defense * 0.08f);
        return defense;
    }

    /// <summary>
    /// Growth per completed stage is 1% when the player is at least level 5, above the drop
    /// quantity, and the quantity is under 8; otherwise it is 2.5%. With quantity 4 after 20
    /// stages, that gives 4 + 1 = 5 at the lower rate and 4 + 2 = 6 at the higher one.
    /// </summary>
    public int GetEnemyDropAmount ( string id ) {
        EnemyData ed = _enemyData[id];
        int amount = ed.quantity;
        if ( _player.level >= 5 && (_player.level > ed.quantity) && (ed.quantity < 8) ) {
            amount += Mathf.RoundToInt(_stageCounter * ed.quantity * 0.01f);
        } else {
            amount += Mathf.RoundToInt(_stageCounter * ed.quantity * 0.025f);
        }
        return amount;
    }

    /// <summary>
    /// This and the other enemy lookups throw KeyNotFoundException for an unknown id.
    /// </summary>
    public string GetEnemySprite ( string id ) {
        EnemyData ed = _enemyData[id];
        return ed.sprite;
    }

    public EnemyData GetEnemyData ( string id ) {
        return _enemyData[id];
    }

    /// <summary>
    /// Compares the enemy currently shown by GuiGlobals with one fixed boss id.
    /// </summary>
    public bool IsDragonHardcode () {
        if ( GuiGlobals.Instance.GetEnemyId() == "dragon_boss00" ) {
            return true;
        }
        return false;
    }

    public string GetPlayerSpriteId () {
        return _player.spriteId;
    }

    public EquipmentData GetEquipment ( string id ) {
        return _equipObjects[id];
    }

    /// <summary>
    /// Draws from the whole table without regard to locks and returns a newly rolled copy; the
    /// template itself is never returned.
    /// </summary>
    public EquipmentData GetRandomEquipment ( bool canBeNeg ) {
        List<string> l1 = new List<string>(_equipObjects.Keys);
        string id = l1[UnityEngine.Random.Range(0, l1.Count)];
        return _GenerateEquipment(GetEquipment(id), canBeNeg);
    }

    public EquipmentData GetRandomEquipmentByLevel ( int level, bool canBeNeg = true ) {
        // A rating with no bucket falls back to the whole table. An existing but empty bucket
        // makes the index roll 0 and the lookup throw.
        if ( !_sortedEquipmentByRating.ContainsKey(level) ) {
            return GetRandomEquipment(canBeNeg);
        }
        List<string> l1 = _sortedEquipmentByRating[level];
        string id = l1[UnityEngine.Random.Range(0, l1.Count)];
        return _GenerateEquipment(GetEquipment(id), canBeNeg);
    }

    public FeatureData GetFeature ( string id ) {
        return _featureObjects[id];
    }

    public string GetGender () {
        return _player.custom.gender;
    }

    private void SetGender ( string g ) {
        _player.custom.gender = g;
    }

    public int HealFull () {
        _player.hp = GetPlayerMaxHp();
        return _player.hp;
    }

    public void SetHpAfterBattle ( int n ) {
        _player.hp = n;
    }

    //-----------------------------------
    public EquipmentData GetStageBasedEquipment ( bool canBeNeg = true ) {
        // Various stage level.
        int stageNum = Mathf.CeilToInt(_stageCounter / 2.1f);
        if ( stageNum < 1 ) {
            stageNum = 1;
        }
        
        List<string> l1;
        if ( stageNum >= 5 ) {
            l1 = new List<string>(_equipObjects.Keys);
        } else {
            l1 = _sortedEquipmentByRating[stageNum];
        }
        int rand;
        string s;
        EquipmentData eq;
        bool able = false;
        // Keeps drawing until it hits an item with no lock or one the player has unlocked, so the
        // pool must contain at least one such item.
        do {
            rand = UnityEngine.Random.Range(0, l1.Count);
            s = l1[rand];
            eq = GetEquipment(s);
            if ( eq.locked == null || eq.locked == string.Empty ) {
                able = true;
                break;
            } else if ( eq.locked.ToLower() == "true" || eq.locked.ToLower() == "true\r" ) {
                if ( IsUnlocked(s) ) {
                    able = true;
                }
            }
        // If you pick a locked item that is not yet unlocked, pick again.
        } while ( !able );

        return _GenerateEquipment(eq, canBeNeg);
    }

    /// <summary>
    /// One tier per full loop of the regular stages, starting at 1: with 12 stages (loop 10) and 25
    /// completed, 25 / 10 = 2, so tier 3. It needs more than 2 stages loaded.
    /// </summary>
    public int GetTier () {
        return GetStagesCompleted() / (GetStageCount() - 2) + 1;
    }

    /// <summary>
    /// Returns a new EquipmentData each call, so rolled stats and cost never change the loaded
    /// template. Identity fields are copied, the name gets a random suffix, and stats and cost are
    /// re-rolled from the template's values.
    /// </summary>
    private EquipmentData _GenerateEquipment ( EquipmentData dataToCopy, bool canBeNeg) {
        // All into one manageable function.

        EquipmentData eq = new EquipmentData();
        eq.male_sprite = dataToCopy.male_sprite;
        eq.female_sprite = dataToCopy.female_sprite;
        eq.classtype = dataToCopy.classtype;
        eq.part = dataToCopy.part;
        eq.rating = dataToCopy.rating;
        eq.set_name = dataToCopy.set_name;
        eq.hide_f = dataToCopy.hide_f;
        eq.hide_m = dataToCopy.hide_m;
        eq.locked = dataToCopy.locked;

        int adjectiveIndex = UnityEngine.Random.Range(0, _listAdjectives.Count);
        eq.name = dataToCopy.name + _listAdjectives[adjectiveIndex];

        // Stats grow 1% per stage completed; after 20 stages the factor is 1.2.
        float percent = 1f + (_stageCounter * 0.01f);
        // Tracks the largest rolled stat, which the penalty roll below is not allowed to turn
        // negative.
        int value = 0;
        if ( eq.part == "RightHand" ) {
            // Random.Range with ints excludes the top, so the attack roll spans base − 6 to base +
            // 8 before scaling, with a floor of 2. Base 10 after 20 stages gives 4 to 18, times
            // 1.2.
            eq.attack = Mathf.RoundToInt(UnityEngine.Random.Range(dataToCopy.attack - 6, dataToCopy.attack + 9) * (percent));
            if ( eq.attack < 2 ) {
                eq.attack = 2;
            }
            if ( eq.attack > value ) {
                value = eq.attack;
            }
        }
        // Non-weapons always roll defense. A weapon gets a defense roll only 1 time in 10, since
        // Range(0, 10) < 1 is true only for 0. Hp below follows the same rule.
        if ( (eq.part == "RightHand" && UnityEngine.Random.Range(0, 10) < 1) || eq.part != "RightHand" ) {
            eq.defense = Mathf.RoundToInt(UnityEngine.Random.Range(dataToCopy.defense - 5, dataToCopy.defense + 5) * (percent));
            if ( eq.defense < 2 ) {
                eq.defense = 2;
            }
            if ( eq.defense > value ) {
                value = eq.defense;
            }
        }
        if ( (eq.part == "RightHand" && UnityEngine.Random.Range(0, 10) < 1) || eq.part != "RightHand" ) {
            eq.hp = Mathf.RoundToInt(UnityEngine.Random.Range(dataToCopy.hp - 12, dataToCopy.hp + 10) * (percent));
            if ( eq.hp < 0 ) {
                eq.hp = 0;
            }
            if ( eq.hp > value ) {
                value = eq.hp;
            }
        }
        
        if ( canBeNeg ){
            // Rolls 0 to 8. Rolls 0, 1 and 2 each target one stat and 3 to 8 do nothing, so a
            // penalty is tried one time in three. A stat equal to the largest roll is left alone.
            // With value 24, a penalized attack becomes −(3 + 0 to 4).
            int roll = UnityEngine.Random.Range(0, 9);
            switch ( roll ) {
                case 0:
                    if ( eq.attack != value ) {
                        eq.attack = -(Mathf.CeilToInt(value / 8f) + UnityEngine.Random.Range(0, 5));
                    }
                break;

                case 1:
                    if ( eq.defense != value ) {
                        eq.defense = -(Mathf.CeilToInt(value / 9f) + UnityEngine.Random.Range(0, 5));
                    }
                break;

                case 2:
                    if ( eq.hp != value ) {
                        eq.hp = -(Mathf.CeilToInt(value / 10f) + UnityEngine.Random.Range(0, 5));
                    }
                break;

                default:
                break;
            }
        }

        int tier = GetTier();
        // value is reused here as a cost bonus range. Tier 1 at level 5 gives round(6 × 0.85) = 5;
        // since 6 > 5 the range becomes 6 + 5 = 11, so the extra cost is drawn from 5 to 10.
        value = Mathf.RoundToInt((tier + GetLevel()) * 0.85f);
        if ( (tier + GetLevel()) > value ) {
            value = tier + GetLevel() + 5;
        }
        float mul = UnityEngine.Random.Range(0f, percent);
        // The base cost roll starts at no less than 10 and is raised by a random share of up to
        // percent. The second term scales with the stage count, so it adds nothing before the
        // first stage is completed. The final cost is at least 15.
        eq.cost = Mathf.RoundToInt(UnityEngine.Random.Range(Mathf.Max(10, dataToCopy.cost - 8), dataToCopy.cost + 10) * (1f + mul));
        mul = UnityEngine.Random.Range(0f, percent);
        eq.cost += Mathf.RoundToInt(UnityEngine.Random.Range(value / 2, value) * _stageCounter * mul);
        if ( eq.cost < 15 ) {
            eq.cost = 15;
        }

        eq.skill = dataToCopy.skill;

        return eq;
    }

    public int GetEquipmentIndexByRating ( List<int> excludeThese ) {
        // The player's level is halved, rounded up and clamped to 1 to 5, giving the centre
        // rating. The int Range below excludes its top, so it picks that rating or the one below;
        // level 7 gives 4 and so ratings 3 or 4, while rating 1 always stays 1.
        int stageNum = Mathf.CeilToInt(_player.level / 2f);
        if ( stageNum > 5 ) {
            stageNum = 5;
        }
        if ( stageNum < 1 ) {
            stageNum = 1;
        }
        
        bool able = false;
        string s = null;

        int minLevel = stageNum;
        int maxLevel = stageNum;
        List<string> l1 = new List<string>();
        if ( stageNum > 1 ) {
            minLevel = stageNum - 1;
        }
        if ( stageNum <= 5 ) {
            maxLevel = stageNum + 1;
        }

        l1 = _sortedEquipmentByRating[UnityEngine.Random.Range(minLevel, maxLevel)];

        do {
            // Dictates whether the player really has enough unlocked equip to pick from. There could be leftovers that are locked.
            if ( !l1.Exists(e => !excludeThese.Contains(GetEquipIndex(e)) && (string.IsNullOrEmpty(GetEquipment(e).locked) || IsUnlocked(e))) ) {
                able = true;
            }

            int rand = UnityEngine.Random.Range(0, l1.Count);
            s = l1[rand];

            // We don't want the computer to pick pieces that the user already wears as a chest, hand, or head choice --
            // If the picked eqip is one of the 3 indexes, ignore it.
            if ( excludeThese.Contains(GetEquipIndex(s)) ) {
                // In a do-while, continue jumps to the while test, so while able is still false
                // this draws again.
                continue;
            }

            EquipmentData eq = GetEquipment(s);
            if ( eq.locked == null || eq.locked == string.Empty) {
                able = true;
                break;
            } else if ( eq.locked.ToLower() == "true" || eq.locked.ToLower() == "true\r") {
                if ( IsUnlocked(s) ) {
                    able = true;
                }
            }
        // If you pick a locked item that is not yet unlocked, pick again.
        } while ( !able );

        // The result is an index into the key order of _equipObjects, as used by GetEquipId.
        return GetEquipIndex(s);
    }

    public bool ReplaceEquipment ( string part, string id ) {
        // Passes the shared loaded template, not a rolled copy, and throws for an unknown id.
        return ReplaceEquipment(part, GetEquipment(id));
    }

    /// <summary>
    /// Nudges one stat of a worn piece in place and returns the amount moved, or -1 when the slot
    /// is empty or the stat is too small. Attack always uses the weapon. Defense and vitality pick
    /// armor or headgear with equal chance, and fail when that slot is empty. str receives the
    /// piece's name.
    /// </summary>
    public int AdjustCurrentEquipment ( Constants.EQUIPMENT_STAT stat, bool increase, ref string str ) {
        EquipmentData bestDress = null;
        int earned = 1;
        int higherOrLower = 1;
        switch ( stat ) {
            case Constants.EQUIPMENT_STAT.ATTACK:

                if ( _player.weaponEquip == null ) {
                    return -1;
                }
                bestDress = _player.weaponEquip;
                // Attack is checked against 25% before the direction is known, so a weapon with
                // less than 8 attack cannot be adjusted either way.
                higherOrLower = Mathf.FloorToInt(bestDress.attack * 0.25f);
                if ( higherOrLower < 2 ) {
                    return -1;
                }
                // A decrease draws from 1 up to a quarter of the stat (exclusive) and is capped at
                // stat − 1, so the stat stays at least 1. At attack 20 this is 1 to 4.
                earned = UnityEngine.Random.Range(1, higherOrLower);
                if ( !increase ) {
                    if ( earned >= bestDress.attack ) {
                        earned = bestDress.attack - 1;
                    }
                    bestDress.attack -= earned;
                } else {
                    // An increase draws from 1 up to a third of the stat (exclusive), with a range
                    // of at least 1 to 2. At attack 20 this is 1 to 5.
                    higherOrLower = Mathf.FloorToInt(bestDress.attack * 0.33f);
                    if ( higherOrLower < 2 ) {
                        higherOrLower = 3;
                    }
                    earned = UnityEngine.Random.Range(1, higherOrLower);
                    bestDress.attack += earned;
                }
            break;
            case Constants.EQUIPMENT_STAT.DEFENSE: 
                int armorChoice = UnityEngine.Random.Range(0, 2);
                if ( armorChoice == 0 ) {
                    bestDress = _player.armorEquip;
                } else {
                    bestDress = _player.headEquip;
                }
                if ( bestDress == null ) {
                    return -1;
                }
                if ( !increase ) {
                    higherOrLower = Mathf.FloorToInt(bestDress.defense * 0.25f);
                    if ( higherOrLower < 2 ) {
                        return -1;
                    }
                    earned = UnityEngine.Random.Range(1, higherOrLower);
                    if ( earned >= bestDress.defense ) {
                        earned = bestDress.defense - 1;
                    }
                    bestDress.defense -= earned;
                    
                } else {
                    higherOrLower = Mathf.FloorToInt(bestDress.defense * 0.33f);
                    if ( higherOrLower < 2 ) {
                        higherOrLower = 3;
                    }
                    earned = UnityEngine.Random.Range(1, higherOrLower);
                    bestDress.defense += earned;
                }
            break;
            case Constants.EQUIPMENT_STAT.VITALITY:
                int armorChoice2 = UnityEngine.Random.Range(0, 2);
                if ( armorChoice2 == 0 ) {
                    bestDress = _player.armorEquip;
                } else {
                    bestDress = _player.headEquip;
                }
                if ( bestDress == null ) {
                    return -1;
                }
                if ( !increase ) {
                    higherOrLower = Mathf.FloorToInt(bestDress.hp * 0.25f);
                    if ( higherOrLower < 2 ) {
                        return -1;
                    }
                    earned = UnityEngine.Random.Range(1, higherOrLower);
                    if ( earned >= bestDress.hp ) {
                        earned = bestDress.hp - 1;
                    }
                    bestDress.hp -= earned;
                    
                } else {
                    higherOrLower = Mathf.FloorToInt(bestDress.hp * 0.33f);
                    if ( higherOrLower < 2 ) {
                        higherOrLower = 3;
                    }
                    earned = UnityEngine.Random.Range(1, higherOrLower);
                    bestDress.hp += earned;
                }
            break;
        }
        if ( bestDress != null ) {
            str = bestDress.name;
        }

        GuiGlobals.Instance.UpdateStats();

        return earned;
    }

    /// <summary>
    /// Gender "f" selects the female sprite and anything else the male one. The piece is stored in
    /// the player's slot, its sprite name is recorded in the custom data, and the hero view is
    /// updated. An unknown part returns false before any effect or stat refresh runs.
    /// </summary>
    public bool ReplaceEquipment ( string part, EquipmentData id, bool showParticles = true ) {
        string equipSpriteName = null;
        if ( GetGender() == "f" ) {
            equipSpriteName = id.female_sprite;
        } else {
            equipSpriteName = id.male_sprite;
        }

        switch ( part ) {
            case "Head" :
                _player.headEquip = id;
                _player.custom.headSprite = equipSpriteName;
                _heroContainer.SetHead(equipSpriteName);
            break;

            case "Clothing" :
                _player.armorEquip = id;
                _player.custom.clothingSprite = equipSpriteName;
                _heroContainer.SetClothing(equipSpriteName);
            break;

            case "RightHand" :
                _player.weaponEquip = id;
                _player.custom.weaponSprite = equipSpriteName;
                _heroContainer.SetWeapon(equipSpriteName);
            break;

            default:
            return false;
        }

        // Add effects.
        if ( showParticles ){
            HelperGlobals.Instance.PlayEffect("Prefabs/Particles/NewEquipmentFX", _heroContainer.transform);
            SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.MATCH_MADE);
        }

        GuiGlobals.Instance.UpdateStats();
        return true;
    }

    public bool ReplaceFeature ( string part, string id ) {
        // GetFeature runs before the container check, so an unknown id throws even when no hero is
        // bound.
        string equipSpriteName = GetFeature(id).sprite_name;

        if ( _heroContainer == null) {
            return false;
        }

        switch ( part ) {
            case "Bangs" :
                _player.custom.bangs = id;
                _heroContainer.SetBangs(equipSpriteName);
            break;

            case "Hair" :
                _player.custom.hair = id;
                _heroContainer.SetHair(equipSpriteName);
            break;

            default:
            return false;
        }

        return true;
    }

    public Color32 SetHairColor ( string s ) {
        _player.custom.hairColor = s;
        // The string is stored in the custom data, and the container turns it into the Color32
        // that is returned.
        return _heroContainer.SetHairColor(s);
    }

    /// <summary>
    /// Only records the choices in the custom data; the hero's appearance is not changed here.
    /// </summary>
    public void SetInitStyle ( string bangs, string hair, string cloth ) {
        _player.custom.bangs = bangs;
        _player.custom.hair = hair;
        _player.custom.clothingSprite = cloth;
    }

    public void SetSkin ( string s, int n ) {
        _player.custom.skin = n;
        // The skin number is stored, and the container receives it as the key given by GetSkinKey.
        _heroContainer.SetBody(s, GetSkinKey(n));
    }

    public EquipmentData GetEquipped ( string part ) {
        switch ( part ) {
            case "Head" :
                return _player.headEquip;

            case "Clothing" :
                return _player.armorEquip;

            case "RightHand" :
                return _player.weaponEquip;

            default:
                return null;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown id.
    /// </summary>
    public string GetEquippedSprite ( string id ) {
        if ( GetGender() == "f" ) {
            return GetEquipment(id).female_sprite;
        } else {
            return GetEquipment(id).male_sprite;
        }
    }

    /// <summary>
    /// Only the worn armor is reapplied to pick up the other gender's sprite. This goes through
    /// ReplaceEquipment with its default effects, so the particles and sound play.
    /// </summary>
    public void SwitchGender ( string gender ) {
        SetGender(gender);
        EquipmentData e = _player.armorEquip;
        if ( e == null ) {
            return;
        }
        ReplaceEquipment(e.part, e);
    }

    /// <summary>
    /// Does nothing above level 98. While the gain covers what remains to the next level, the
    /// player levels up and heals to the new maximum. Experience moves up to the threshold, the
    /// remainder shrinks, and the distance is recomputed for the new level. With thresholds 10 for
    /// level 1 and 30 for level 2, starting at level 1 with 4 experience and gaining 30: level 2 at
    /// 10, then level 3 at 30 with 4 left over.
    /// </summary>
    private int _IncreaseExperienceValue ( int n ) {
        if ( _player.level > 98 ) {
            return _player.level;
        }
        int oldExp = _player.experience;
        int ftn = GetExperienceToNext();
        int levelsBuff = 0;
        int ex = n;
        if ( ex >= ftn ) {
            // A level missing from the table gives a distance of 9999999, which stops the loop at
            // the end of the table.
            for ( ;ex >= ftn; ex -= ftn, ftn = GetExperienceToNext()) {
                _player.level++;
                levelsBuff++;
                GuiGlobals.Instance.ShowEffectOnLevel();
                HealFull();
                _player.experience += ftn;
            }
        }
        
        _player.experience += ex;

        GuiGlobals.Instance.AnimateExp(oldExp, _player.experience, levelsBuff);
        return _player.level;
    }

    /// <summary>
    /// Returns 0 for a level that has no entry in the table.
    /// </summary>
    public int GetExpForLevel ( int level ) {
        if ( !_expData.ContainsKey(level) ) {
            return 0;
        }
        return _expData[level];
    }

    public int GetExperienceToNext () {
        if ( !_expData.ContainsKey(_player.level) ) {
            return 9999999;
        }
        int ftn = _expData[_player.level];
        return ftn - _player.experience;
    }

    /// <summary>
    /// The base reward grows 5% of itself per stage completed, rounded up, and the weapon skill
    /// bonus then applies to that total. An enemy worth 20 exp after 10 stages gives 30, and
    /// exp_skill01 adds ceil(7.5) = 8 for 38.
    /// </summary>
    public int IncreaseExperience ( string id ) {
        EnemyData ed = GetEnemyData(id);
        int ex = ed.exp;
        ex += Mathf.CeilToInt(ed.exp * _stageCounter * 0.05f);
        string weaponSkillId = GetWeaponSkillId();
        if ( weaponSkillId != null ) {
            switch ( weaponSkillId ) {
                case "exp_skill00":
                    ex += Mathf.CeilToInt(ex * 0.15f);
                break;

                case "exp_skill01":
                    ex += Mathf.CeilToInt(ex * 0.25f);
                break;

                default:
                break;
            }
        }
        GuiGlobals.Instance.SendMessage("ffffff", "+" + ex.ToString() + " EXP", "hero");
        return _IncreaseExperienceValue(ex);
    }

    public int IncreaseExperienceFromBonus ( int n ) {
        return _IncreaseExperienceValue(n);
    }

    public void ResetPlayer () {
        // Progress is cleared through the setters first, so the save mirror and progress slider
        // are updated before the player data itself is reset.
        PlayerPrefs.SetInt("ExtraSpins", 0);
        Instance.SetStagesCompleted(0);
        Instance.SetArcadeStage(0);
        SetNotInGame();
        _player.Reset();
    }

    /// <summary>
    /// The in-game flag is raised only when the player data accepted the save.
    /// </summary>
    public bool SetPlayerFromQuickSave ( string gameData, CustomData heroData, int level, int tokens, EquipmentData weapon, EquipmentData armor, EquipmentData headgear ) {
        bool b = _player.SetData(gameData, heroData, level, tokens, weapon, armor, headgear);
        if ( b ) {
            SetInGame();
        }
        return b;
    }

    /// <summary>
    /// The flag is also written to PlayerPrefs; the field itself is not read back from there here.
    /// </summary>
    public void SetInGame () {
        _isInGame = true;
        PlayerPrefs.SetInt("InGame", 1);
    }

    public void SetNotInGame () {
        _isInGame = false;
        PlayerPrefs.SetInt("InGame", 0);
    }

    public bool IsInGame () {
        return _isInGame;
    }

    public int GetExperience () {
        return _player.experience;
    }

    /// <summary>
    /// The counter is mirrored into the saved game, as SetStagesCompleted also does.
    /// </summary>
    public void IncreaseStageCompleted () {
        _stageCounter++;
        _player.game.currentStageCounter = _stageCounter;
    }

    public void IncreaseArcadeStage ( int n = 1 ) {
        _player.game.currentProgress += n;
        // Caps progress at the regular stage count, so the extra boss stages do not count.
        if ( _player.game.currentProgress > Instance.GetStageCount() ) {
            _player.game.currentProgress = Instance.GetStageCount();
        }
    }

    public void SetArcadeStage ( int n ) {
        _player.game.currentProgress = n;
        GuiGlobals.Instance.SetProgressSlider(n);
    }

    public void SetStageId ( string n ) {
        _player.game.currentStageId = n;
    }

    public int GetStagesCompleted () {
        return _stageCounter;
    }

    public void SetStagesCompleted ( int n ) {
        _stageCounter = n;
        _player.game.currentStageCounter = n;
    }

    public void ResetHighScore ( ulong n = 0 ) {
        _player.bestScore = n;
    }

    public ulong GetHighScore () {
        return _player.bestScore;
    }

    /// <summary>
    /// Each defeat increments a PlayerPrefs counter and requests the first-boss achievement again;
    /// a count of 10 or more also requests the second. Passing false only clears the flag.
    /// </summary>
    public void SetBossDead ( bool b = true ) {
        _isBossDead = b;
        if ( _isBossDead ) {
            int myRecordsOfYourBossDefeats = 0;
            if ( PlayerPrefs.HasKey("BeatBoss") ) {
                myRecordsOfYourBossDefeats = PlayerPrefs.GetInt("BeatBoss");
            }
            myRecordsOfYourBossDefeats++;
            PlayerPrefs.SetInt("BeatBoss", myRecordsOfYourBossDefeats);
            HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_FIRST_BOSS");

            if ( myRecordsOfYourBossDefeats >= 10 ) {
                HelperGlobals.Instance.RegisterAchievement("YOUR_ACHIEVEMENT_ID_BOSS_10");
            }
        }
    }

    /// <summary>
    /// Plus mode labels the save with stages completed and uses ENDLESS; otherwise it uses tokens
    /// and ARCADE. The wording is singular for exactly 1. Any exception is logged and swallowed.
    /// </summary>
    public void TrySaveHero () {
        try{
            string customName = string.Empty;
            if ( IsPlusMode() ) {
                if ( _stageCounter == 1 ) {
                    customName = "1 Stage Completed";
                } else {
                    customName = _stageCounter.ToString() + " Stages Completed";
                }
                HelperGlobals.Instance.SaveHero(
                        _player.custom,
                        customName,
                        _player.level.ToString(),
                        Constants.MODE.ENDLESS,
                        true
                    );
            } else {
                if ( GetResourceAmount() == 1 ) {
                    customName = "1 Token Saved";
                } else {
                    customName = GetResourceAmount().ToString() + " Tokens Saved";
                }
                
                    HelperGlobals.Instance.SaveHero(
                        _player.custom,
                        customName,
                        _player.level.ToString(),
                        Constants.MODE.ARCADE,
                        true
                    );
            }
            
        } catch (Exception e) {
            Debug.Log("saveHero_exception: " + e.Message);
        }
    }


    // Unlock a item. Trigger from battles and after mining..
    public bool TryUnlockTest ( Constants.UNLOCKABLES type ) {
        return _TryUnlock(type);
    }

    /// <summary>
    /// UnlockSomething both chooses and records the unlock, so this method only reveals the item
    /// and saves the list. Types other than WEAPON and HAIR find nothing and return false.
    /// </summary>
    protected bool _TryUnlock ( Constants.UNLOCKABLES type ) {
        // If there is something to be unlocked. Return true.
        string tryName = Instance.UnlockSomething(type);
        if ( tryName != null && tryName != string.Empty ) {
            if ( type == Constants.UNLOCKABLES.WEAPON ) {
                EquipmentData eq = GetEquipment(tryName);
                GuiGlobals.Instance.ShowReveal(Vector3.zero, string.Format("You unlocked [ffcc33]{0}[-]! This item may now be sold in the shop.", eq.name),
                        eq.male_sprite, "Item Unlocked");
            } else if ( type == Constants.UNLOCKABLES.HAIR ) {
                FeatureData feat = GetFeature(tryName);
                GuiGlobals.Instance.ShowReveal(Vector3.zero, string.Format("You unlocked [ffcc33]{0}[-]! You can now customize using this style.", feat.set_name),
                        feat.sprite_name, "Item Unlocked");
            }
            HelperGlobals.Instance.SaveUnlocked(_player.unlocked);
            return true;
        }
        return false;
    }

    public bool IsBossDead () {
        return _isBossDead;
    }

    public PlayerData GetPlayerData () {
        return _player;
    }

    public ulong GetResourceAmount () {
        return _player.resource;
    }

    public ulong GetBestAmount () {
        return _player.bestScore;
    }

    public char GetSkinKey ( int n ) {
        // Skin 2 maps to 'd', skin 1 to 'f', and every other value, including 0, to 'l'.
        switch ( n ) {
            case 2:
            return 'd';
            case 1:
            return 'f';
            default:
            return 'l';
        }
    }

    public void SetPlusMode ( bool b = true ) {
        // Mirrored into the saved game so the mode is stored along with progress.
        _isPlusMode = b;
        _player.game.isPlusMode = _isPlusMode;
    }

    public bool IsPlusMode () {
        return _isPlusMode;
    }

    public string UnlockSomething ( Constants.UNLOCKABLES type ) {
        switch ( type ) {
            case Constants.UNLOCKABLES.WEAPON: 
            return _UnlockEquipment();

            case Constants.UNLOCKABLES.HAIR:
            return _UnlockHair();

            default:
            break;
        }
        return null;
    }

    /// <summary>
    /// Unlocks the first locked-marked item in the table's enumeration order that the player does
    /// not have yet. It returns null once every such item is unlocked.
    /// </summary>
    protected string _UnlockEquipment () {
        string returnString = null;
        foreach (KeyValuePair<string, EquipmentData> entry in _equipObjects) {
            EquipmentData eq = entry.Value;
            if ( eq.locked != null && eq.locked != string.Empty && eq.locked != "\r" ) {
                if ( eq.locked.ToLower() == "true" || eq.locked.ToLower() == "true\r" ) {
                    if ( !IsUnlocked(entry.Key) ) {
                        returnString = entry.Key;
                        AddUnlocked(entry.Key);
                        break;
                    }
                }
            }
        }
        return returnString;
    }

    /// <summary>
    /// Same search over features. A newly unlocked style is not added to the hair or bangs pickers
    /// until the data is loaded again, because those lists are filtered only at load time.
    /// </summary>
    protected string _UnlockHair () {
        string returnString = null;
        foreach (KeyValuePair<string, FeatureData> entry in _featureObjects) {
            FeatureData eq = entry.Value;
            if ( eq.unlock.ToLower() == "true" ) {
                if ( !IsUnlocked(entry.Key) ) {
                    returnString = entry.Key;
                    AddUnlocked(entry.Key);
                    break;
                }
            }
        }
        return returnString;
    }
}
