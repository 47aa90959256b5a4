/*
 * Bootstraps the scene and manages saving and restoring a game in progress. Awake finds the UI
 * root, its camera and the hero transform, and Start then initializes the GUI, data and helper
 * singletons in that order before dealing with Google Play Games sign-in. Once sign-in has
 * settled, a coroutine shows the top menu and either offers a quick load or opens character
 * select. Quick save writes the player state to several PlayerPrefs keys on quit, or on pause
 * while in a game, and quick load reads the same keys back. The static hero transform is shared
 * with GuiGlobals.
 */
using static Constants;
using UnityEngine;

public class Game : MonoBehaviour
{
    private const string projectId = "00000000-0000-0000-0000-000000000000";

    private GameObject _root;
    private Transform _camera;

    /// <summary>
    /// Static so GuiGlobals.GetHero can return it without a reference to this component; it stays
    /// null until Awake has run.
    /// </summary>
    public static Transform _hero = null;

    void Awake()
    {
        Application.targetFrameRate = 300;
        Application.runInBackground = true;

        _root = GameObject.Find("/UI Root");

        // Both lookups are fixed hierarchy paths; the hero path is relative to the camera found
        // here.
        _camera = _root.transform.FindChild("Camera");

        _hero = _camera.FindChild("Container_Center/Container_CharSelect/HeroContainer/Hero");
    }
    void Start()
    {
        // GuiGlobals is initialized first because every later step may show UI through it; the
        // camera it needs comes from Awake, which Unity runs before Start.
        GuiGlobals.Instance.Init(_camera);
        Debug.Log("*********GUI Initialized*********");

        DataGlobals.Instance.Init();
        Debug.Log("*********Data Initialized*********");

        HelperGlobals.Instance.Init();
        // The quick load check in _DelayShowChar only tests that this key exists, not its value.
        PlayerPrefs.SetInt("Version", 7);

        // The first branch activates the platform and asks for authentication; the coroutine is
        // then started from _ProcessAuthenticate rather than here.
        if (!DataGlobals.Instance.HasInitializedLogIn())
        {
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            GooglePlayGames.PlayGamesPlatform.Activate();

            if (!DataGlobals.Instance.IsLoggedIn())
            {
                Social.localUser.Authenticate(_ProcessAuthenticate);
            }
        }
        else
        {
            StartCoroutine(_DelayShowChar());
        }
        Debug.Log("*********Helpers Initialized*********");

        SoundGlobal.instance.PlayMenuMusic();
    }

    /// <summary>
    /// Records the result in DataGlobals, shows the cannot-connect message on failure, and only
    /// then marks sign-in as initialized, which releases the first wait loop in _DelayShowChar.
    /// </summary>
    private void _ProcessAuthenticate(bool success)
    {
        Debug.Log("*********Game Services Initializing*********");
        DataGlobals.Instance.LogIn(success);
        if (!success)
        {
            GuiGlobals.Instance.ShowTutorial(Vector3.zero, CANNOT_CONNECT_GOOGLE, null);
        }
        DataGlobals.Instance.InitializeLogIn();
        // While a game is in progress the character and quick load screens are not shown.
        if (!DataGlobals.Instance.IsInGame())
        {
            StartCoroutine(_DelayShowChar());
        }
    }

    /// <summary>
    /// Polls once per frame, so the menus appear no earlier than the frame after both conditions
    /// hold.
    /// </summary>
    System.Collections.IEnumerator _DelayShowChar()
    {
        // wait until the log in has been initialized first
        while (!DataGlobals.Instance.HasInitializedLogIn())
        {
            yield return null;
        }

        // wait until we are finished logging in
        while (DataGlobals.Instance.IsLoggedIn() && !Social.localUser.authenticated)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        GuiGlobals.Instance.ShowTopMenu(true);
        GuiGlobals.Instance.DisableCollider(true);

        // there is something saved from a game, so one option is to ask if they want to load from that
        if (PlayerPrefs.HasKey("InGame") && PlayerPrefs.GetInt("InGame") == 1 &&
            PlayerPrefs.HasKey("Version") && PlayerPrefs.HasKey("QuickSave_Hero") &&
            PlayerPrefs.GetString("QuickSave_Hero") != string.Empty)
        {
            GuiGlobals.Instance.ShowQuickLoad(_OnQuickLoad);
        }
        else
        {
            GuiGlobals.Instance.ShowCharSelect(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Returns false when no game is marked in progress or when reading or applying the save
    /// throws.
    /// </summary>
    private bool _OnQuickLoadData()
    {
        Debug.Log("============QUICKLOAD=============");

        if (PlayerPrefs.HasKey("InGame") && PlayerPrefs.GetInt("InGame") == 1)
        {
            // These keys are the ones written by _OnQuickSave.
            string questDetails = PlayerPrefs.GetString("QuickSave_Game");
            string heroDetails = PlayerPrefs.GetString("QuickSave_Hero");

            string tokens = string.Empty;
            string level = string.Empty;
            // The quick save keeps the tokens as the hero's label, so QuickLoadHero gives them back
            // through its label.
            CustomData loaded = HelperGlobals.Instance.QuickLoadHero(heroDetails, ref tokens, ref level);

            string weapon = PlayerPrefs.GetString("QuickSave_Weapon");
            EquipmentData loadWep = HelperGlobals.Instance.LoadEquipment(weapon);

            string armor = PlayerPrefs.GetString("QuickSave_Armor");
            EquipmentData loadArm = HelperGlobals.Instance.LoadEquipment(armor);

            string headgear = PlayerPrefs.GetString("QuickSave_Headgear");
            EquipmentData loadHead = HelperGlobals.Instance.LoadEquipment(headgear);

            try
            {
                // The level and tokens strings are parsed here, inside the try; for example, if
                // they stay as string.Empty, int.Parse throws a FormatException and the method
                // returns false.
                DataGlobals.Instance.SetPlayerFromQuickSave(
                    questDetails,
                    loaded,
                    int.Parse(level),
                    int.Parse(tokens),
                    loadWep,
                    loadArm,
                    loadHead);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                return false;
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    protected void _OnQuickSave()
    {
        // RandomizeLocationsFromRandom sets IsRandom back to 0, so the map is reshuffled once for
        // each time the flag is set.
        if (PlayerPrefs.HasKey("IsRandom") && PlayerPrefs.GetInt("IsRandom") == 1)
        {
            GuiGlobals.Instance.RandomizeLocationsFromRandom();
        }

        // Arcade is the default; plus mode is saved as Endless, both as the enum passed to
        // SaveHero and as the text field.
        MODE mode = MODE.ARCADE;
        string modeName = "Arcade";

        if (DataGlobals.Instance.IsPlusMode())
        {
            mode = MODE.ENDLESS;
            modeName = "Endless";
        }
        // Eight semicolon-separated fields in a fixed order: resources, experience, hp, max hp,
        // progress, stage counter, stage id and mode name, for example "120;45;30;50;3;2;<stage
        // id>;Arcade".
        string result = DataGlobals.Instance.GetResourceAmount().ToString() + ";" +
                        DataGlobals.Instance.GetExperience().ToString() + ";" +
                        DataGlobals.Instance.GetPlayerHp().ToString() + ";" +
                        DataGlobals.Instance.GetPlayerMaxHp().ToString() + ";" +
                        DataGlobals.Instance.GetCurrentProgressQuick().ToString() + ";" +
                        DataGlobals.Instance.GetCurrentStageCounterQuick().ToString() + ";" +
                        DataGlobals.Instance.GetCurrentStageId() + ";" +
                        modeName;

        PlayerPrefs.SetString("QuickSave_Game", result);
        // QUICK SAVE GAME
        string saveHero = HelperGlobals.Instance.SaveHero(DataGlobals.Instance.GetCustomData(),
                                                    DataGlobals.Instance.GetResourceAmount().ToString(),
                                                    DataGlobals.Instance.GetLevel().ToString(),
                                                    mode, false);
        PlayerPrefs.SetString("QuickSave_Hero", saveHero);

        string weaponSave = HelperGlobals.Instance.SaveEquipment(DataGlobals.Instance.GetWeapon());
        PlayerPrefs.SetString("QuickSave_Weapon", weaponSave);
        string armorSave = HelperGlobals.Instance.SaveEquipment(DataGlobals.Instance.GetArmor());
        PlayerPrefs.SetString("QuickSave_Armor", armorSave);

        string headgearSave = HelperGlobals.Instance.SaveEquipment(DataGlobals.Instance.GetHeadgear());
        PlayerPrefs.SetString("QuickSave_Headgear", headgearSave);

    }

    protected void _OnQuickLoad()
    {
        // If loading fails, the player is returned to character select and shown the
        // failed-quick-load message.
        if (!_OnQuickLoadData())
        {
            GuiGlobals.Instance.ShowCharSelect(true);
            GuiGlobals.Instance.ShowTutorial(FAILED_QUICKLOAD);
        }
    }

    private void QuickloadFail()
    {
        DataGlobals.Instance.SetNotInGame();
        GuiGlobals.Instance.NewGameStart();
    }

    void OnApplicationQuit()
    {
        // On quit the game is saved whether or not one is in progress, and PlayerPrefs.Save writes
        // the keys to disk.
        _OnQuickSave();
        PlayerPrefs.Save();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            Debug.Log("APP IS PAUSED");
            // A pause saves only while a game is in progress; otherwise DataGlobals is marked as
            // not in game.
            if (DataGlobals.Instance.IsInGame())
            {
                _OnQuickSave();
            }
            else
            {
                DataGlobals.Instance.SetNotInGame();
            }
        }
        else
        {
            Debug.Log("APP IS UNPAUSED");
        }
    }
}
