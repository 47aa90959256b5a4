/*
 * Acts as a lazily created, non-component singleton that looks up every UI container under the
 * camera and passes calls through to them. Init has to run before any other method, since almost
 * every method dereferences fields that only _Initialize sets; Game.Start calls it first.
 * _Initialize finds each container by a fixed hierarchy path and hides most of them, leaving the
 * top menu inactive until ShowTopMenu. The remaining methods are thin wrappers over the
 * containers, covering the stage flow, battle messages, inventory, map progress, experience and
 * the top-bar labels. Some of them also update DataGlobals. It also holds the infinite mode flag.
 */
using UnityEngine;
using static Constants;

public class GuiGlobals
{
    /// <summary>
    /// Created on first access to Instance; the constructor does nothing, so every field stays null
    /// until Init runs.
    /// </summary>
    static GuiGlobals instance;
    public static GuiGlobals Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GuiGlobals();
            }

            return instance;
        }
    }

    private Transform _camera;

    ContainerSlots _containerSlots;
    ContainerSettings _containerSettings;

    ContainerInventory _containerInventory;
    ContainerMap _containerMap;
    ContainerCharacters _scriptChars;
    ContainerCamp _scriptCamp;
    ContainerBattle _containerBattle;
    ContainerCharSelect _containerCharSelect;
    ContainerShop _containerShop;
    ContainerRandom _containerRandom;
    ContainerBonus _containerBonus;
    ContainerTutorial _containerTutorial;
    ContainerReveal _containerReveal;
    ContainerHighScores _containerScores;
    ContainerSettingsTop _containerSettingsTop;
    ContainerDroppedEquip _containerDropEquip;

    Transform _hero;
    Transform _topMenu;

    UILabel _tokens;
    UILabel _level;
    UIButton _settings;

    ToggleAuto _scriptAuto;
    bool _infiniteMode;

    public GuiGlobals()
    {

    }

    /// <summary>
    /// Stores the camera and resolves every container from it; after a scene reload the same static
    /// instance needs Init again with the new camera.
    /// </summary>
    public void Init(Transform camera)
    {
        _camera = camera;
        _Initialize();
    }

    /// <summary>
    /// If a path is missing, FindChild returns null and the chained GetComponent call throws a
    /// NullReferenceException.
    /// </summary>
    private void _Initialize()
    {
        Transform container = _camera.FindChild("Container_Center");

        _containerMap = container.FindChild("Container_Map").GetComponent<ContainerMap>();
        _containerMap.gameObject.SetActive(false);

        _containerCharSelect = container.FindChild("Container_CharSelect").GetComponent<ContainerCharSelect>();
        _containerCharSelect.ShowCharSelect(false);

        _containerShop = container.FindChild("Container_Shop").GetComponent<ContainerShop>();
        _containerShop.ShowShopScreen(false);

        _containerRandom = container.FindChild("Container_Random").GetComponent<ContainerRandom>();
        _containerRandom.Show(false);

        _containerTutorial = container.FindChild("Container_Tutorial").GetComponent<ContainerTutorial>();
        _containerTutorial.HideTutorial();

        // Unlike most containers, the reveal container and the bottom settings container are left
        // in their current state.
        _containerReveal = container.FindChild("Container_Reveal").GetComponent<ContainerReveal>();

        Transform containerBottom = _camera.FindChild("Container_Bottom");
        _containerSettings = containerBottom.FindChild("Container_Settings").GetComponent<ContainerSettings>();

        Transform containerTop = _camera.FindChild("Container_Top");

        _containerSlots = containerTop.FindChild("Container_Slots").GetComponent<ContainerSlots>();
        _containerSlots.ShowWindow(false);

        _containerBattle = containerTop.FindChild("Container_Battle").GetComponent<ContainerBattle>();
        _containerBattle.gameObject.SetActive(false);

        _containerBonus = containerTop.FindChild("Container_Bonus").GetComponent<ContainerBonus>();
        _containerBonus.gameObject.SetActive(false);

        _containerDropEquip = containerTop.FindChild("ContainerDropEquip").GetComponent<ContainerDroppedEquip>();
        _containerDropEquip.gameObject.SetActive(false);

        _scriptChars = containerTop.FindChild("Container_Characters").GetComponent<ContainerCharacters>();
        _scriptChars.ShowCharacters(false, false, true);

        _containerInventory = containerTop.FindChild("Container_Inventory/PanelInventory").GetComponent<ContainerInventory>();
        // The auto toggle sits under the inventory panel and is what IsAutoChecked reads.
        _scriptAuto = _containerInventory.transform.FindChild("Toggle").GetComponent<ToggleAuto>();
        _containerInventory.ShowInventory(false, true);

        _scriptCamp = containerTop.FindChild("Container_Camp").GetComponent<ContainerCamp>();
        _scriptCamp.ShowCamp(false);

        _containerScores = containerTop.FindChild("Container_HighScores").GetComponent<ContainerHighScores>();
        _containerScores.ShowScores(false);

        _topMenu = containerTop.FindChild("Panel_Menu");
        _tokens = _topMenu.FindChild("Label/Tokens").GetComponent<UILabel>();
        _level = _topMenu.FindChild("Label/Level").GetComponent<UILabel>();
        _containerSettingsTop = _topMenu.FindChild("ContainerSettings").GetComponent<ContainerSettingsTop>();
        _containerSettingsTop.ShowSettings(false,true);
        _settings = _topMenu.FindChild("Settings").GetComponent<UIButton>();
        // The settings button opens the top settings through ShowTopSettings with its second
        // argument set to true.
        EventDelegate.Add(_settings.onClick, ShowTopSettings);

        // The top menu stays inactive until ShowTopMenu is called; Game does this once sign-in has
        // settled.
        _topMenu.gameObject.SetActive(false);
    }

    public Transform GetHero()
    {
        // This reads Game's static field, so it is null before Game.Awake.
        return Game._hero;
    }

    public void ResetRandomSlots()
    {
        _containerSlots.CreateSlotRows();
        _scriptCamp.ShowCamp(true);
    }

    public void ShowShopScreenAlone(bool b = true)
    {
        _containerShop.ShowShopScreen(b);
    }

    /// <summary>
    /// After the scene is refreshed, stage 0 opens the shop, -1 opens the random screen, and any
    /// other value, for example 2, hides the map and shows the slots, inventory, characters and
    /// camp.
    /// </summary>
    public void ResetSlots(int stage, int listPos = 0)
    {
        _scriptChars.RefreshScene(stage, listPos);

        // The two special stages pass different flags to ShowCharacters than the normal stage path
        // does.
        if (stage == 0)
        {
            _containerShop.ShowShopScreen(true);
            _scriptChars.ShowCharacters(true, true, false);
        }
        else if (stage == -1)
        {
            _containerRandom.Show(true);
            _scriptChars.ShowCharacters(true, false, false);
        }
        else
        {
            ShowMap(false, true);
            _containerSlots.ShowWindow(true);
            _containerSlots.CreateSlotRows();
            _containerInventory.ShowInventory(true, true);
            _scriptChars.ShowCharacters(true, false);
            _scriptCamp.ShowCamp(true);
        }
    }

    public void ShowFinalMap(bool b = true)
    {
        _containerSlots.ShowLastStory(b);
    }

    public void PlayChargeOnDragon()
    {
        _scriptChars.PlayChargeOnDragon();
    }

    public int SendAttack(int dmg, string receiver, ATTACK_TYPE isHit, string extraText = "")
    {
        return _scriptChars.OnAttack(dmg, receiver, isHit, extraText);

    }

    public int SendHeal(int amt, string receiver, bool isSkill = false)
    {
        return _scriptChars.OnHeal(amt, receiver, isSkill);
    }

    public void SendMessage(string color, string message, string receiver)
    {
        _scriptChars.OnMessage(color, message, receiver);
    }

    public bool HasMoneySlots()
    {
        return _containerInventory.ContainsMoney();
    }

    public void ExchangeMoneySlots()
    {
        _containerInventory.ExchangeMoneySlots(Constants.moneyIcon);
    }

    public bool HasBonusSlots()
    {
        return _containerInventory.ContainsBonus();
    }

    public void ExchangeBonusSlots()
    {
        _containerInventory.ExchangeBonusSlots(Constants.bonusIcon);
    }

    public int ExchangeAllSlots()
    {
        return _containerInventory.ExchangeAllSlots();
    }

    public void EmptyAllInventory()
    {
        _containerInventory.EmptyAllInventory();
    }

    public void AddSlotToInventory(string s, bool b = false)
    {
        _containerInventory.AddSlotToInventory(s, b);
    }

    public void RemoveFromInventory(string item)
    {
        _containerInventory.RemoveSlotFromInventory(item);
    }

    public Camera GetCamera()
    {
        return _camera.GetComponent<Camera>();
    }

    public bool IsAutoChecked()
    {
        return _scriptAuto.IsAutoChecked();
    }

    public void ShowMap(bool b = true, bool randomize = true)
    {
        // The trunk is hidden whether the map is being shown or hidden.
        HideTrunk();

        if (b)
        {
            _containerMap.ShowMapScreen(randomize);
        }
        else
        {
            _containerMap.HideMapScreen();
        }
    }

    public void RandomizeLocationsFromRandom()
    {
        _containerMap.RandomizeLocations();
        // Clearing IsRandom stops Game._OnQuickSave from reshuffling the map again.
        PlayerPrefs.SetInt("IsRandom", 0);
    }

    public void RandomizeShopItems(int n = 3)
    {
        _containerShop.RandomizeShopItems(n);
    }

    public void HideTrunk()
    {
        _scriptChars.ShowTrunk(false);
    }

    public void EnableMapButtons()
    {
        _containerMap.EnableButtons();
    }

    /// <summary>
    /// Switching to battle closes the slot window and camp, then fades the enemy in over 0.5
    /// seconds.
    /// </summary>
    public void ShowAttackPhase()
    {
        _containerBattle.ShowBattleScreen();
        _containerSlots.ShowWindow(false);
        _scriptCamp.ShowCamp(false);

        _scriptChars.ShowEnemy(true,0.5f);
    }

    public void ShowGameOverArcade()
    {
        _containerBattle.ShowGameOverArcade();
    }

    public void HideAttackPhase()
    {
        _containerBattle.HideBattleScreen();
    }

    public void MakeInventoryClickable(bool b = true)
    {
        _containerInventory.MakeInventoryClickable(b);
    }

    public void MakeInventoryDraggable(bool b = true)
    {
        _containerInventory.MakeInventoryDraggable(b);
    }

    public void ShowCharSelect(bool b)
    {
        // Guards like this one, and those in ShowTopMenu, DisableCollider and ShowQuickLoad, turn
        // a call made before Init into a no-op, while unguarded methods would throw.
        if (_containerCharSelect != null)
        {
            _containerCharSelect.ShowCharSelect(b);
        }
    }

    public void ShowTopMenu(bool b = true)
    {
        if (_topMenu != null)
        {
            _topMenu.gameObject.SetActive(b);
        }

    }

    public void DisableCollider(bool b)
    {
        // This uses Unity's object-to-bool conversion, which is false both for null and for a
        // destroyed component.
        if (_containerCharSelect)
        {
            _containerCharSelect.DisableCollider(b);
        }

    }

    public void ShowQuickLoad(VoidCallback cb, bool b = true)
    {
        if (_containerCharSelect)
        {
            _containerCharSelect.ShowQuickLoad(b, cb);
        }
    }

    public void ShowCamp(bool b)
    {
        _scriptCamp.ShowCamp(b);
    }

    /// <summary>
    /// The shop is reshuffled with the default 3 items, and the arcade stage goes up by 1 whatever
    /// nVal is; only the slider moves by nVal, and its result is returned.
    /// </summary>
    public int IncreaseProgress(int nVal = 1)
    {
        Instance.RandomizeShopItems();
        DataGlobals.Instance.IncreaseArcadeStage(1);
        return SetProgressSlider(nVal);
    }

    public int SetProgressSlider(int n = 1)
    {
        return _containerMap.MoveProgressSlider(n);
    }

    /// <summary>
    /// Experience is awarded for the current enemy's id, and the level label is set to the returned
    /// level.
    /// </summary>
    public int IncreaseExperience()
    {
        int level = DataGlobals.Instance.IncreaseExperience(GetEnemyId());
        UpdateLevels(level.ToString());
        return level;
    }

    public int IncreaseExperienceFromBonus(int n)
    {
        int level = DataGlobals.Instance.IncreaseExperienceFromBonus(n);
        UpdateLevels(level.ToString());

        return level;
    }

    public void ResetProgress()
    {
        _containerMap.ResetProgressSlider();
    }

    public string GetEnemyId()
    {
        return _scriptChars.GetEnemyId();
    }

    /// <summary>
    /// The "{0}" format prints the plain number, so 1500 shows as "1500".
    /// </summary>
    public void UpdateTokens(ulong n)
    {
        _tokens.text = string.Format("{0}",n);
    }

    public void UpdateLevels(string s)
    {
        _level.text = s;
    }

    public Vector3 GetTokenWorldPosition()
    {
        // Doing this because the transform of _topMenu has been shifted using NGUI widgets which caused it to not be a parent
        return _topMenu.TransformPoint(_tokens.transform.parent.localPosition);
    }

    /// <summary>
    /// The token position is taken from the label's parent, but the level position from the label
    /// itself.
    /// </summary>
    public Vector3 GetLevelWorldPosition()
    {
        // Doing this because the transform of _topMenu has been shifted using NGUI widgets which caused it to not be a parent
        return _topMenu.TransformPoint(_level.transform.localPosition);
    }

    public void PressedSlotItem(string s)
    {
        _containerBattle.ClickItem(s);
    }

    public void ReleasedSlotItem(string s)
    {
        _containerBattle.ReleaseItem(s);
    }

    public void EnableInventory(bool b = true)
    {
        _containerInventory.EnableInventoryCollider(b);
        MakeInventoryClickable(b);
    }

    // This is when you receive rewards from defeating the monster
    public void DropCoins(int n)
    {
        _scriptChars.DropCoins(n);
    }

    public void TryDropRandomItem()
    {
        _scriptChars.TryDropRandomItem();
    }

    public int GetInventorySlotsCount()
    {
        return _containerInventory.GetInventorySlotsCount();
    }

    /// <summary>
    /// The gamble amount is set before the bonus panel is shown, so it is in place when the panel
    /// appears.
    /// </summary>
    public void ShowBonus(int gambleMoney, ReturnIntCallback cb, bool b = true)
    {
        _containerBonus.SetGambleMoney(gambleMoney);
        _containerBonus.ShowBonus(b, cb);
    }
 
    public void ShowDroppedEquip(EquipmentData e)
    {
        _containerDropEquip.Show(e);
    }

    public void HideDropPopup()
    {
        _containerDropEquip.Hide();
    }

    public void HideBonus()
    {
        _containerBonus.HideBonus();
    }

    public void FadeOutEnemy()
    {
        _scriptChars.ShowEnemy(false, 0.5f);
    }

    public void ShowEffectOnLevel()
    {
        HelperGlobals.Instance.PlayEffect("Prefabs/Particles/Blue_Match00", _level.transform);
        SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.MATCH_MADE);
    }

    public int GetProgressPercent()
    {
        return _containerMap.GetProgressPercent();
    }

    public int GetProgressAmount()
    {
        return _containerMap.GetProgressAmount();
    }

    /// <summary>
    /// With a stage count of 10, this is true once the map progress amount reaches 9 or more.
    /// </summary>
    public bool IsLastStage()
    {
        if (GetProgressAmount() >= DataGlobals.Instance.GetStageCount() - 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool ShowTutorial(Vector3 pos, string msg, VoidCallback cb = null)
    {
		return _containerTutorial.ShowTutorial(pos, msg, cb);
    }

    public bool ShowTutorial(string msg)
    {
		return _containerTutorial.ShowTutorial(Vector3.zero, msg, null);
    }

    public void HideTutorial()
    {
        _containerTutorial.HideTutorial();
    }

    public void ShowReveal(Vector3 pos, string msg, string image, string title="Item Unlocked")
    {
        _containerReveal.ShowTutorial(msg,image);
    }

    public int GetCurrentStage()
    {
        return _scriptChars.GetCurrentStage();
    }

    public void ShowScoreContainer(bool b = true)
    {
        _containerScores.ShowScores(b);
    }

    public void InitializeMapValues()
    {
        _containerMap.InitializeMapValues();
    }

    /// <summary>
    /// This null check lets UpdateStats be called before Init without effect.
    /// </summary>
    public void UpdateStats()
    {
        if (_containerMap != null)
        {
            _containerMap.UpdateStats();
        }
    }

    /// <summary>
    /// DataGlobals is reset before scene 0 reloads; the static GuiGlobals outlives the reload and
    /// is initialized again by the new Game.Start.
    /// </summary>
    public void NewGameStart()
    {
        DataGlobals.Instance.SetNotInGame();

        DataGlobals.Instance.ResetPlayer();

        Application.LoadLevel(0);
    }

    public void ResetExtraSpins()
    {
        _containerMap.ResetExtraSpins();
    }

    public void SetInfiniteMode(bool b)
    {
        _infiniteMode = b;
    }

    public bool GetInfiniteMode()
    {
        return _infiniteMode;
    }

	public void AnimateExp(int start,int end, int levelsGained)
	{
		_scriptChars.AnimateExp(start, end, levelsGained);
	}

    /// <summary>
    /// The second argument is true here and in HideTopSettings but false in ShowTopSettingsStart,
    /// which is how the two openings differ.
    /// </summary>
    public void ShowTopSettings()
    {
        _containerSettingsTop.ShowSettings(true, true);
    }

    public void ShowTopSettingsStart()
    {
        _containerSettingsTop.ShowSettings(true, false);
    }

    public void ShowHallOfFame()
    {
        _containerSettingsTop.OnHallClicked();
    }

    public void HideTopSettings()
    {
        _containerSettingsTop.ShowSettings(false, true);
    }

    public bool SoundOn()
    {
        // The sound setting is read from the top settings container rather than from saved
        // preferences.
        return _containerSettingsTop.AllowSound();
    }
}
