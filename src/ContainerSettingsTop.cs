/*
 * Drives the settings overlay. Awake finds each child control by name and wires it: close, a
 * confirmed return to the main menu, credits, achievements, leaderboards, a two-page help popup,
 * and a story popup showing the saved arcade and endless heroes. A sound toggle is saved in
 * PlayerPrefs under Sound_On and starts or stops music through SoundGlobal; _soundOn caches the
 * last applied state. The social screens open only when DataGlobals reports a login; otherwise a
 * notice appears through GuiGlobals.ShowTutorial.
 */
using UnityEngine;

public class ContainerSettingsTop : MonoBehaviour 
{
    private UIButton _close;
    private UIButton _menu;
    private UIButton _credits;
    private UIButton _achieve;
    private UIButton _leader;
    private UIButton _hero;
    private UIButton _help;
    private UIButton _helpClose;
    private UIToggle _toggleSound;

    private GameObject _popup;
    private UIButton _menuOk;
    private UIButton _menuCancel;

    private UIButton _btnPage1;
    private UIButton _btnPage2;
    private GameObject _page1;
    private GameObject _page2;
    
    private GameObject _storyPopup;
    private GameObject _helpPopup;
    private UIButton _storyClose;

    private ButtonHallOfFame _heroArcade;
    private ButtonHallOfFame _heroEndless;

    private bool _soundOn = true;
    
	void Awake () {
        _close = this.transform.FindChild("CloseButton").GetComponent<UIButton>();
        EventDelegate.Add(_close.onClick, _OnClickClose);

        _menu = this.transform.FindChild("MainMenuButton").GetComponent<UIButton>();
        EventDelegate.Add(_menu.onClick, _OnClickMainMenu);

        _credits = this.transform.FindChild("CreditsButton").GetComponent<UIButton>();
        EventDelegate.Add(_credits.onClick, _OnClickCredits);

        _achieve = this.transform.FindChild("AchieveButton").GetComponent<UIButton>();
        EventDelegate.Add(_achieve.onClick, _OnClickAchieve);

        _leader = this.transform.FindChild("LeaderButton").GetComponent<UIButton>();
        EventDelegate.Add(_leader.onClick, _OnHighScoresClicked);

        _hero = this.transform.FindChild("HeroButton").GetComponent<UIButton>();
        EventDelegate.Add(_hero.onClick, _OnHeroClicked);

        _help = this.transform.FindChild("HelpButton").GetComponent<UIButton>();
        EventDelegate.Add(_help.onClick, _OnHelpClicked);

        // The confirmation popup starts hidden. Cancel only hides it, while OkButton resets the
        // player and loads scene index 0.
        _popup = this.transform.FindChild("Popup").gameObject;
        _menuOk = _popup.transform.FindChild("OkButton").GetComponent<UIButton>();
        EventDelegate.Add(_menuOk.onClick, _OnYesMainMenu);

        _menuCancel = _popup.transform.FindChild("CancelButton").GetComponent<UIButton>();
        EventDelegate.Add(_menuCancel.onClick, delegate {
            _popup.SetActive(false);
        });
        _popup.SetActive(false);

        _storyPopup = this.transform.FindChild("StoryPopup").gameObject;
        _helpPopup = this.transform.FindChild("HelpPopup").gameObject;
        _helpClose = _helpPopup.transform.FindChild("CloseButton").GetComponent<UIButton>();
        EventDelegate.Add(_helpClose.onClick, delegate
        {
            _helpPopup.SetActive(false);
        });
        // The help pages are children named 1 and 2, and each page button shows one and hides the
        // other.
        _page1 = _helpPopup.transform.FindChild("1").gameObject;
        _page2 = _helpPopup.transform.FindChild("2").gameObject;

        _btnPage1 = _helpPopup.transform.FindChild("Page1").GetComponent<UIButton>();
        EventDelegate.Add(_btnPage1.onClick, delegate {
            _page1.SetActive(true);
            _page2.SetActive(false);
        });
        _btnPage2 = _helpPopup.transform.FindChild("Page2").GetComponent<UIButton>();
        EventDelegate.Add(_btnPage2.onClick, delegate {
            _page1.SetActive(false);
            _page2.SetActive(true);
        });

        _storyClose = _storyPopup.transform.FindChild("CloseButton").GetComponent<UIButton>();
        EventDelegate.Add(_storyClose.onClick, _OnStoryClose);

        _heroArcade = _storyPopup.transform.FindChild("Arcade").GetComponent<ButtonHallOfFame>();
        _heroEndless = _storyPopup.transform.FindChild("Endless").GetComponent<ButtonHallOfFame>();

        _toggleSound = this.transform.FindChild("ToggleSound/BackgroundBox").GetComponent<UIToggle>();
        EventDelegate.Add(_toggleSound.onChange, _ChangeSound);
        _toggleSound.optionCanBeNone = true;
        // Without a saved key, the toggle keeps the value set in the scene.
        if (PlayerPrefs.HasKey("Sound_On"))
        {
            int check = PlayerPrefs.GetInt("Sound_On");
            if (check == 0) _toggleSound.value = false;
            else _toggleSound.value = true;
        }
        // _soundOn mirrors the loaded state so _ChangeSound can tell a real change from a repeated
        // notification.
        _soundOn = _toggleSound.value;
	}

    void Start()
    {
        _storyPopup.SetActive(false);
    }
    void Update()
    { }

    void _ChangeSound()
    {
        // Returns when the value matches the cached state, so music is not restarted or stopped
        // again when onChange fires without a real change, such as after OnEnable.
        if (_soundOn == _toggleSound.value) return;
        _soundOn = _toggleSound.value;
        if (_soundOn)
        {
            PlayerPrefs.SetInt("Sound_On", 1);
            SoundGlobal.instance.PlayMusic();
        } else
        {
            PlayerPrefs.SetInt("Sound_On", 0);
            SoundGlobal.instance.StopMusic();
        }
    }

    public bool AllowSound() { return _soundOn; }

    /// <summary>
    /// b shows or hides the overlay. s enables the main menu button, so callers can open settings
    /// with that exit disabled.
    /// </summary>
    public void ShowSettings(bool b=true, bool s=true)
    {       
        this.gameObject.SetActive(b);
        _menu.isEnabled = s;
    }

    /// <summary>
    /// Closing the story popup also hides the whole overlay, matching OnHallClicked, which opens
    /// both.
    /// </summary>
    protected void _OnStoryClose()
    {
        _storyPopup.SetActive(false);
        this.gameObject.SetActive(false);
    }

    protected void _UpdateHeroes()
    {
        string name1 = string.Empty;
        string name2 = string.Empty;
        string level1 = string.Empty;
        string level2 = string.Empty;
        // LoadHero fills the name and level through ref and returns the hero data. Both modes
        // reload each time the popup opens, so it shows the current save.
        CustomData data1 = HelperGlobals.Instance.LoadHero(Constants.MODE.ARCADE, ref name1, ref level1);
        CustomData data2 = HelperGlobals.Instance.LoadHero(Constants.MODE.ENDLESS, ref name2, ref level2);
        _heroArcade.UpdateHero(data1, name1, level1);
        _heroEndless.UpdateHero(data2, name2, level2);
    }
    protected void _OnClickMainMenu() { _popup.SetActive(true); }
    protected void _OnYesMainMenu() { DataGlobals.Instance.ResetPlayer(); Application.LoadLevel(0); }
    protected void _OnClickCredits() { GuiGlobals.Instance.ShowTutorial(new Vector3(0, 0, 0), "A Game by ElreVik\n[b03d3d]www.elrevik.com[-]\nMore art at cytavo.com\nMusic by Sam Harlow", null); }
    protected void _OnClickAchieve() {
        if (DataGlobals.Instance.IsLoggedIn())
            Social.ShowAchievementsUI();
        else
            GuiGlobals.Instance.ShowTutorial(Vector3.zero, Constants.NOT_CONNECTED_GOOGLE);
    }
    protected void _OnClickClose() { this.gameObject.SetActive(false); }
    protected void _OnClickExit() { Application.Quit(); }
    /// <summary>
    /// Opens the hall from outside: it activates the overlay as well as the popup. The hero button
    /// inside an already visible overlay only opens the popup.
    /// </summary>
    public void OnHallClicked() {
        _UpdateHeroes();
        this.gameObject.SetActive(true);
        _storyPopup.SetActive(true);
    }
    void _OnHeroClicked() { _UpdateHeroes(); _storyPopup.SetActive(true); }
    /// <summary>
    /// Each opening starts on page one, whichever page was left last time.
    /// </summary>
    public void _OnHelpClicked()
    {
        _page1.SetActive(true);
        _page2.SetActive(false);
        _helpPopup.SetActive(true);
    }
    void _OnHighScoresClicked()
    {
        if (DataGlobals.Instance.IsLoggedIn())
            Social.ShowLeaderboardUI();
        else
            GuiGlobals.Instance.ShowTutorial(Vector3.zero, Constants.NOT_CONNECTED_GOOGLE);
    }

    /// <summary>
    /// Reapplies a muted state whenever the overlay is enabled, so the toggle never shows sound as
    /// on while it is off.
    /// </summary>
    void OnEnable() { if (!_soundOn) _toggleSound.value = false; }
}
