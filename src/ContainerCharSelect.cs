/*
 * Drives the character-creation and start screen. Awake caches the controls, builds the
 * hair-colour popup and wires the loading and popup buttons. Two coroutines then wait, one for the
 * level to finish loading before revealing the start buttons, the other for DataGlobals data
 * before fetching item lists and hooking the arrow buttons. Each arrow pair steps an index through
 * its list, wrapping at both ends, and sends the chosen item to DataGlobals to change the hero.
 * The play button and a confirmed quick load both end in OnSelect, which opens the map, closes
 * this screen and starts the battle music.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContainerCharSelect : MonoBehaviour {
#region Public Members
#endregion Public Members

#region Private Members
  private ButtonObject _playButton;
  private Transform _hero;
  private Transform _buttonTransform;
  private Transform _toggleTransform;
  private UIToggle _toggleM;
  private UIToggle _toggleF;
  private UIButton _bangsL;
  private UIButton _bangsR;
  private UIButton _hairL;
  private UIButton _hairR;
  private UIButton _hairP;
  private UIButton _headL;
  private UIButton _headR;
  private UIButton _headX;
  private UIButton _skinL;
  private UIButton _skinR;
  private UIButton _clothingL;
  private UIButton _clothingR;
  private UIButton _weaponL;
  private UIButton _weaponR;
  private UIButton _weaponX;
  /// <summary>
  /// Current positions in the matching lists; _skin indexes Constants.Heroes instead of a local
  /// list.
  /// </summary>
  private int _bangs = 0;
  private int _hair = 0;
  private int _clothing = 0;
  private int _weapon = 0;
  private int _head = 0;
  private int _skin = 0;
  private UISprite _hairPSprite;
  /// <summary>
  /// Ten hex colour strings that _PopulatePopup reads by index 0 to 9, using each as the button
  /// name, the button id and its sprite colour.
  /// </summary>
  private List<string> _hairColors = new List<string>{
    "000000", "431109", "7a3f14", "dc8327", "fcb621",
    "ffffcc", "ffffff", "ff62f9", "2c52e1", "28b34b"
  };
  /// <summary>
  /// These start empty in Awake and are replaced with the DataGlobals lists in _WaitForDataLoaded,
  /// before the arrow handlers that index them are hooked.
  /// </summary>
  private List<string> _hairListM;
  private List<string> _hairListF;
  private List<string> _headList;
  private List<string> _bangsList;
  private List<string> _clothingList;
  private List<string> _weaponList;
  /// <summary>
  /// Local position of the hero under _heroContainer while this screen is shown.
  /// </summary>
  private Vector3 _heroPos = new Vector3(0f, 130f, 0f);
  private GameObject _popup;
  private GameObject _popupStory;
  private UIButton _onwardButton;
  private UIButton _hsButton;
  private UIButton _settingButton;
  private UIButton _startButton;
  private UIButton _plusButton;
  private Transform _heroContainer;
  private UISpriteAnimation _loader;
  private GameObject _loadPopup;
  private GameObject _quickLoadPopup;
  private UIButton _quickYesButton;
  private UIButton _quickNoButton;
  /// <summary>
  /// Stored by ShowQuickLoad and invoked when the quick-load popup is confirmed.
  /// </summary>
  private VoidCallback _loadCallback;
#endregion

  public GameObject ColorButton;
  /// <summary>
  /// Its enabled state is the inverse of the argument to DisableCollider.
  /// </summary>
  public BoxCollider boxCollider;

  void Awake() {
    _playButton = this.transform.FindChild("PlayButton").GetComponent<ButtonObject>();
    _playButton.eventAction += OnSelectInit;
    _hero = GuiGlobals.Instance.GetHero();
    _heroContainer = this.transform.FindChild("HeroContainer");
    _hairListF = new List<string>();
    _hairListM = new List<string>();
    _headList = new List<string>();
    _bangsList = new List<string>();
    _clothingList = new List<string>();
    _weaponList = new List<string>();

    _buttonTransform = this.transform.FindChild("Buttons");
    _toggleTransform = _buttonTransform.FindChild("Toggle");
    _toggleF = _toggleTransform.FindChild("ToggleFemale").GetComponent<UIToggle>();
    _toggleM = _toggleTransform.FindChild("ToggleMale").GetComponent<UIToggle>();
    _bangsL = _buttonTransform.FindChild("BangsL").GetComponent<UIButton>();
    _bangsR = _buttonTransform.FindChild("BangsR").GetComponent<UIButton>();
    _hairL = _buttonTransform.FindChild("HairL").GetComponent<UIButton>();
    _hairR = _buttonTransform.FindChild("HairR").GetComponent<UIButton>();
    _hairP = _buttonTransform.FindChild("HairP").GetComponent<UIButton>();
    _headL = _buttonTransform.FindChild("HeadL").GetComponent<UIButton>();
    _headR = _buttonTransform.FindChild("HeadR").GetComponent<UIButton>();
    _skinL = _buttonTransform.FindChild("SkinL").GetComponent<UIButton>();
    _skinR = _buttonTransform.FindChild("SkinR").GetComponent<UIButton>();
    _clothingL = _buttonTransform.FindChild("ClothingL").GetComponent<UIButton>();
    _clothingR = _buttonTransform.FindChild("ClothingR").GetComponent<UIButton>();
    _weaponL = _buttonTransform.FindChild("WeaponL").GetComponent<UIButton>();
    _weaponR = _buttonTransform.FindChild("WeaponR").GetComponent<UIButton>();
    _weaponX = _buttonTransform.FindChild("WeaponX").GetComponent<UIButton>();
    _hairPSprite = _hairP.transform.FindChild("Sprite").GetComponent<UISprite>();
    _popupStory = transform.FindChild("StoryPopup").gameObject;
    _onwardButton = _popupStory.transform.FindChild("OnwardButton").GetComponent<UIButton>();
    // The story popup's onward button only closes that popup.
    EventDelegate.Add(_onwardButton.onClick, () => {
      _popupStory.SetActive(false);
    });
    _popupStory.SetActive(false);

    _loadPopup = transform.FindChild("Loading").gameObject;
    _loader    = _loadPopup.transform.FindChild("Loader").GetComponent<UISpriteAnimation>();
    _hsButton  = _loadPopup.transform.FindChild("HSButton").GetComponent<UIButton>();
    EventDelegate.Add(_hsButton.onClick, _OnHighScoresClicked);
    _settingButton  = _loadPopup.transform.FindChild("SettingsButton").GetComponent<UIButton>();
    EventDelegate.Add(_settingButton.onClick, _OnSettingsClicked);
    _plusButton  = _loadPopup.transform.FindChild("PlusButton").GetComponent<UIButton>();
    // Plus opens the story popup after closing the loading popup; start clears plus mode and only
    // closes the loading popup.
    EventDelegate.Add(_plusButton.onClick, () => {
      DataGlobals.Instance.SetPlusMode(true);
      _loadPopup.SetActive(false);
      _popupStory.SetActive(true);
    });
    _startButton  = _loadPopup.transform.FindChild("StartButton").GetComponent<UIButton>();
    EventDelegate.Add(_startButton.onClick, () => {
      DataGlobals.Instance.SetPlusMode(false);
      _loadPopup.SetActive(false);
    });

    _popup = transform.FindChild("Popup").gameObject;
    // The colour buttons are created while the popup is active, then the popup is hidden until the
    // hair-colour button opens it.
    _PopulatePopup();
    _popup.SetActive(false);

    _quickLoadPopup  = transform.FindChild("LoadPopup").gameObject;
    _quickYesButton  = _quickLoadPopup.transform.FindChild("OkButton").GetComponent<UIButton>();
    EventDelegate.Add(_quickYesButton.onClick, _OnQuickYes);
    _quickNoButton  = _quickLoadPopup.transform.FindChild("CancelButton").GetComponent<UIButton>();
    EventDelegate.Add(_quickNoButton.onClick, _OnQuickNo);
    _quickLoadPopup.SetActive(false);
    // Started by name; ShowCharSelect starts both again each time the screen is shown.
    StartCoroutine("_WaitForDataLoaded");
    StartCoroutine("_WaitForLoaded");
  }

  public void DisableCollider(bool b = true) {
    // Passing true turns the collider off, so the default call disables it.
    boxCollider.enabled = !b;
  }

  private void _PopulatePopup() {
    int j = 0;
    for (int i = 0; i < 2; i++) {
      for (int k = 0; k < 5; k++) {
        // The popup forms a 2 by 5 grid with j walking the colour list row by row. x runs from -60
        // to 60 in steps of 30, and y is 22 for the first row and -14 for the second; for example,
        // i = 1 and k = 4 gives (60, -14) and colour index 9.
        float x = (k*30) - 60f;
        float y = (i*-36) + 22f;
        GameObject o = NGUITools.AddChild(_popup, ColorButton);
        o.transform.localPosition = new Vector3(x, y, 0f);
        o.name = _hairColors[j];
        UISprite s = o.transform.FindChild("Sprite").GetComponent<UISprite>();
        // The sprite colour comes from parsing the hex name starting at offset 0.
        s.color = NGUIText.ParseColor(o.name, 0);
        ButtonObject bo = o.transform.GetComponent<ButtonObject>();
        bo.SetCallback(this._OnButtonColorClick);
        bo.id = o.name;
        j++;
      }
    }
  }

  private void _OnQuickYes() {
    if (_loadCallback != null) _loadCallback();

    // The load callback runs at once; after half a second OnSelect(false) opens the map with false
    // as ShowMap's second argument.
    StartCoroutine(InvokeOnSelect());
  }

  private void OnSelectInit() {
    OnSelect(true);
  }

  System.Collections.IEnumerator InvokeOnSelect() {
    yield return new WaitForSeconds(0.5f);
    OnSelect(false);
  }


  private void _OnQuickNo() {
    // Declining starts a new game and closes the popup, leaving the character screen open.
    GuiGlobals.Instance.NewGameStart();
    _quickLoadPopup.SetActive(false);
  }

  private void _OnSettingsClicked() {
    GuiGlobals.Instance.ShowTopSettingsStart();
  }

  private void _OnHighScoresClicked() {
    GuiGlobals.Instance.ShowHallOfFame();
  }

  private System.Collections.IEnumerator _WaitForLoaded() {
    // While a level is loading, this logs its stream progress once per frame.
    while (Application.isLoadingLevel) {
      Debug.Log(Application.GetStreamProgressForLevel(Application.loadedLevelName) + "%");
      yield return null;
    }
    yield return new WaitForSeconds(.25f);
    // After a short pause the loader animation stops looping and the start, settings and
    // high-score buttons appear.
    _loader.loop = false;
    _hsButton.gameObject.SetActive(true);
    _startButton.gameObject.SetActive(true);
    _plusButton.gameObject.SetActive(true);
    // The plus button stays disabled until the SeenTutorial key exists in PlayerPrefs.
    if (!PlayerPrefs.HasKey("SeenTutorial")) {
      _plusButton.isEnabled = false;
    } else {
      _plusButton.isEnabled = true;
    }
    _settingButton.gameObject.SetActive(true);
  }

  void Update()
  {
  }

  private System.Collections.IEnumerator _WaitForDataLoaded() {
    // Checks DataGlobals once per frame until its data is loaded.
    while (!DataGlobals.Instance.IsDataLoaded()) {
      yield return null;
    }

    // Only the female toggle's change is hooked; OnToggleChange reads its value to pick the
    // gender.
    EventDelegate.Add(_toggleF.onChange, this.OnToggleChange);
    _bangsList = DataGlobals.Instance.GetBangs();
    _hairListM = DataGlobals.Instance.GetHair('m');
    _hairListF = DataGlobals.Instance.GetHair('f');
    _headList = DataGlobals.Instance.GetHelmets();
    _weaponList = DataGlobals.Instance.GetWeapons();
    _clothingList = DataGlobals.Instance.GetClothing();
    EventDelegate.Add(_bangsL.onClick, this.OnBangsL);
    EventDelegate.Add(_bangsR.onClick, this.OnBangsR);
    EventDelegate.Add(_hairL.onClick, this.OnHairL);
    EventDelegate.Add(_hairR.onClick, this.OnHairR);
    EventDelegate.Add(_hairP.onClick, this.OnHairP);
    EventDelegate.Add(_headL.onClick, this.OnHeadL);
    EventDelegate.Add(_headR.onClick, this.OnHeadR);
    EventDelegate.Add(_clothingL.onClick, this.OnClothingL);
    EventDelegate.Add(_clothingR.onClick, this.OnClothingR);
    EventDelegate.Add(_weaponL.onClick, this.OnWeaponL);
    EventDelegate.Add(_weaponR.onClick, this.OnWeaponR);
    EventDelegate.Add(_skinL.onClick, this.OnSkinL);
    EventDelegate.Add(_skinR.onClick, this.OnSkinR);
    GuiGlobals.Instance.InitializeMapValues();
  }

  public void ShowCharSelect(bool b = true) {
    this.gameObject.SetActive(b);
    if (b) {
      // Falls back to Game._hero when GuiGlobals returned null in Awake.
      if (_hero == null)
        _hero = Game._hero;
      _hero.parent = this._heroContainer;
      _hero.localScale = Vector3.one;
      _hero.localPosition = _heroPos;
      StartCoroutine("_WaitForDataLoaded");
      StartCoroutine("_WaitForLoaded");
      // DisableCollider(true) turns the box collider off while the screen is shown.
      DisableCollider(true);
    }
  }

  public void ShowQuickLoad(bool b, VoidCallback cb) {
    _loadCallback = cb;
    // The quick-load popup opens together with this screen, or both are hidden when b is false.
    _quickLoadPopup.SetActive(b);
    this.ShowCharSelect(b);
  }

  private void OnSelect(bool isNotQuickLoad = true) {
    // Resets the hero's scale and its parent's scale before the map takes over.
    GuiGlobals.Instance.GetHero().localScale = Vector3.one;
    GuiGlobals.Instance.GetHero().parent.localScale = Vector3.one;
    GuiGlobals.Instance.ShowMap(true, isNotQuickLoad);
    this.ShowCharSelect(false);
    DataGlobals.Instance.SetInGame();
    SoundGlobal.instance.PlayBattleMusic();
  }

  private void OnToggleChange() {
    // Skips the call when Awake has not yet found the hero container.
    if (_heroContainer == null) { return; }
    // The hair index resets because the male and female lists differ; the first hair of the new
    // gender is applied at once.
    _hair = 0;
    if (_toggleF.value) {
      DataGlobals.Instance.SwitchGender("f");
      DataGlobals.Instance.ReplaceFeature("Hair", _hairListF[0]);
    } else {
      DataGlobals.Instance.SwitchGender("m");
      DataGlobals.Instance.ReplaceFeature("Hair", _hairListM[0]);
    }
  }

  private void OnBangsL() {
    // Wraps around: with four bangs, stepping left from 0 gives 3, and stepping right from 3 in
    // OnBangsR gives 0. The head, clothing, weapon and skin arrows use the same wrap.
    if (_bangs - 1 < 0) {
      _bangs = _bangsList.Count - 1;
    } else {
      _bangs--;
    }
    DataGlobals.Instance.ReplaceFeature("Bangs", _bangsList[_bangs]);
  }

  private void OnBangsR() {
    if (_bangs + 1 >= _bangsList.Count) {
      _bangs = 0;
    } else {
      _bangs++;
    }
    DataGlobals.Instance.ReplaceFeature("Bangs", _bangsList[_bangs]);
  }

  private void OnHairL() {
    // The male toggle selects the male list, otherwise the female list; both lists share the one
    // _hair index.
    if (_toggleM.value) {
      if (_hair - 1 < 0) {
        _hair = _hairListM.Count - 1;
      } else {
        _hair--;
      }
      DataGlobals.Instance.ReplaceFeature("Hair", _hairListM[_hair]);
    } else {
      if (_hair - 1 < 0) {
        _hair = _hairListF.Count - 1;
      } else {
        _hair--;
      }
      DataGlobals.Instance.ReplaceFeature("Hair", _hairListF[_hair]);
    }
  }

  private void OnHairR() {
    if (_toggleM.value) {
      if (_hair + 1 >= _hairListM.Count) {
        _hair = 0;
      } else {
        _hair++;
      }
      DataGlobals.Instance.ReplaceFeature("Hair", _hairListM[_hair]);
    } else {
      if (_hair + 1 >= _hairListF.Count) {
        _hair = 0;
      } else {
        _hair++;
      }
      DataGlobals.Instance.ReplaceFeature("Hair", _hairListF[_hair]);
    }
  }

  private void OnHairP() {
    _popup.SetActive(true);
  }

  private void OnHeadL() {
    if (_head - 1 < 0) {
      _head = _headList.Count - 1;
    } else {
      _head--;
    }
    DataGlobals.Instance.ReplaceEquipment("Head", _headList[_head]);
  }

  private void OnHeadR() {
    if (_head + 1 >= _headList.Count) {
      _head = 0;
    } else {
      _head++;
    }
    DataGlobals.Instance.ReplaceEquipment("Head", _headList[_head]);
  }

  private void OnHeadX() {
  }

  private void OnClothingL() {
    if (_clothing - 1 < 0) {
      _clothing = _clothingList.Count - 1;
    } else {
      _clothing--;
    }
    DataGlobals.Instance.ReplaceEquipment("Clothing", _clothingList[_clothing]);
  }

  private void OnClothingR() {
    if (_clothing + 1 >= _clothingList.Count) {
      _clothing = 0;
    } else {
      _clothing++;
    }
    DataGlobals.Instance.ReplaceEquipment("Clothing", _clothingList[_clothing]);
  }

  private void OnClothingX() {
  }

  private void OnWeaponL() {
    if (_weapon - 1 < 0) {
      _weapon = _weaponList.Count - 1;
    } else {
      _weapon--;
    }
    DataGlobals.Instance.ReplaceEquipment("RightHand", _weaponList[_weapon]);
  }

  private void OnWeaponR() {
    if (_weapon + 1 >= _weaponList.Count) {
      _weapon = 0;
    } else {
      _weapon++;
    }
    DataGlobals.Instance.ReplaceEquipment("RightHand", _weaponList[_weapon]);
  }

  private void OnWeaponX() {
  }

  private void OnSkinL() {
    if (_skin - 1 < 0) {
      _skin = Constants.Heroes.Count - 1;
    } else {
      _skin--;
    }
    // SetSkin receives both the hero entry and its index in Constants.Heroes.
    DataGlobals.Instance.SetSkin(Constants.Heroes[_skin], _skin);
  }

  private void OnSkinR() {
    if (_skin + 1 >= Constants.Heroes.Count) {
      _skin = 0;
    } else {
      _skin++;
    }
    DataGlobals.Instance.SetSkin(Constants.Heroes[_skin], _skin);
  }

  void OnEnable() {

  }

  void OnDisable() {
    // Disabling the screen restores the hero's scale and closes the quick-load popup.
    if (_hero != null) {
      _hero.localScale = Vector3.one;
    }
    _quickLoadPopup.SetActive(false);
  }

  private void _OnButtonColorClick(string id) {
    // The id is the hex string set by _PopulatePopup; the colour returned by SetHairColor tints
    // the preview sprite before the popup closes.
    Color32 c = DataGlobals.Instance.SetHairColor(id);
    _hairPSprite.color = c;
    _popup.SetActive(false);
  }
}
