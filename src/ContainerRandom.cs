/*
 * Runs a one-off random encounter panel. Show activates it, sets the PlayerPrefs key IsRandom to 1
 * and starts a half-second delay. After that, _RandomizeEvent picks one enum value, applies its
 * effect to HP, tokens or equipment through the global singletons, and writes a story line with a
 * sound to the label. Each enable locks the exit button for two seconds, and each disable clears
 * the label. Any event whose checks fail leaves the default silence message.
 */
using UnityEngine;
using System.Collections;

public class ContainerRandom : MonoBehaviour 
{
    /// <summary>
    /// The outcome pool. Each value is equally likely, so the numbered duplicates act as weights:
    /// of 17, three heal, three give tokens, two raise each stat, and every loss has one.
    /// </summary>
    public enum RANDOM_EVENT
    {
        GAIN_HP,
        GAIN_HP2,
        GAIN_HP3,
        LOSE_HP,
        GAIN_GOLD,
        GAIN_GOLD2,
        GAIN_GOLD3,
        LOSE_GOLD,
        ITEM_GAIN_ATK,
        ITEM_GAIN_DEF,
        ITEM_GAIN_VIT,
        ITEM_GAIN_ATK2,
        ITEM_GAIN_DEF2,
        ITEM_GAIN_VIT2,
        ITEM_LOSE_ATK,
        ITEM_LOSE_DEF,
        ITEM_LOSE_VIT,
    }

    private UIButton _exitButton;
    private UILabel _label;

    private System.Collections.Generic.List<string> _listCharacters = new System.Collections.Generic.List<string>()
    {
        "Some aliens",
        "A herd of dinosaurs"
    };
    private System.Collections.Generic.List<string> _listNegatives = new System.Collections.Generic.List<string>()
    {
        "You fall into a pit"
    };

    void Awake()
    {
        // FindChild searches direct children by name. The exit click goes to _OnExitClick.
        _exitButton = this.transform.FindChild("ExitButton").GetComponent<UIButton>();
        EventDelegate.Add(_exitButton.onClick, _OnExitClick);
        _label = this.transform.FindChild("Label").GetComponent<UILabel>();
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update () { }

    /// <summary>
    /// Passing false only hides the panel. True also schedules a new roll, so every show yields a
    /// fresh event.
    /// </summary>
    public void Show(bool b=true)
    {
        this.gameObject.SetActive(b);
        if(b)
        {    
            StartCoroutine(_DelayEvent());
            PlayerPrefs.SetInt("IsRandom", 1);
        }
    }

    /// <summary>
    /// Clears IsRandom before returning to the map. Hiding the panel then runs OnDisable, which
    /// empties the label.
    /// </summary>
    protected void _OnExitClick()
    {
        PlayerPrefs.SetInt("IsRandom", 0);
        GuiGlobals.Instance.ShowMap();
        this.gameObject.SetActive(false);
    }

    protected void _RandomizeEvent()
    {
        string msg = "An eerie silence fills the area. Weird..";
        int val = 0;
        string item = string.Empty;
        EquipmentData eq = null;        
        // The int overload of Range excludes its upper bound, so with 17 values rndIndex is 0 to
        // 16 and the cast always names a defined value.
        int events = System.Enum.GetValues(typeof(RANDOM_EVENT)).Length;
        int rndIndex = UnityEngine.Random.Range(0, events);
        RANDOM_EVENT index = (RANDOM_EVENT)rndIndex;
        switch(index)
        {
            case RANDOM_EVENT.GAIN_HP:
            case RANDOM_EVENT.GAIN_HP2:
            case RANDOM_EVENT.GAIN_HP3:
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.CHIRP);
                // At full HP no heal is sent and val stays 0.
                if (DataGlobals.Instance.GetPlayerHp() == DataGlobals.Instance.GetPlayerMaxHp())
                    msg = string.Format("You see a fairy who offers to heal your wounds. When she sees you don't need her help, she walks away annoyed.", val);
                else
                {
                    // The requested heal is 1 to (missing HP - 1) because the upper bound is
                    // exclusive. At 40 of 50 HP it is 1 to 9. With one point missing, Range(1,1)
                    // returns 1. The message shows whatever SendHeal returns.
                    val = GuiGlobals.Instance.SendHeal(UnityEngine.Random.Range(1, DataGlobals.Instance.GetPlayerMaxHp() - DataGlobals.Instance.GetPlayerHp()), "hero");
                    msg = string.Format("You see a kind fairy who offers to heal your wounds. You gain [33ffff]{0} HP[-].", val);
                }
                break;

            case RANDOM_EVENT.LOSE_HP:
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.RAIN);
                // Read before the attack so the message can report a difference from it.
                int playerHpStat = DataGlobals.Instance.GetPlayerHp();
                if (DataGlobals.Instance.GetPlayerHp() <= 1)
                    msg = string.Format("A gang of bullies attempt to ambush you. When they see your wounds they pity you and leave you alone.", val);
                else
                {
                    // Half of current HP, floored. HP 2 or 3 gives 1, which breaks out below and
                    // leaves the silence message. With 20 HP the attack requested is 1 to 9.
                    int halfHp = UnityEngine.Mathf.FloorToInt(DataGlobals.Instance.GetPlayerHp() / 2.0f);
                    if (halfHp < 2) break;
                    val = GuiGlobals.Instance.SendAttack(UnityEngine.Random.Range(1, halfHp), "hero", Constants.ATTACK_TYPE.NORMAL, string.Empty);
                    // The shown loss is the pre-attack HP minus the value SendAttack returns.
                    msg = string.Format("A gang of bullies block your path and ambush you. You lose [33ffff]{0} HP[-].", playerHpStat-val); 
                }
                break;

            case RANDOM_EVENT.GAIN_GOLD:
            case RANDOM_EVENT.GAIN_GOLD2:
            case RANDOM_EVENT.GAIN_GOLD3:
                // Convert.ToInt32 throws OverflowException if the amount exceeds the int range.
                int minAmt = System.Convert.ToInt32(DataGlobals.Instance.GetResourceAmount());
                // Forty percent of tokens, floored. Below 3 the event is skipped, so fewer than 8
                // tokens gives nothing. With 100 tokens the reward is 2 to 39.
                minAmt = UnityEngine.Mathf.FloorToInt(minAmt * 0.4f);
                if (minAmt < 3) break;
                val = UnityEngine.Random.Range(2, minAmt); //2 is too low but the player wouldn't even notice it if it were too high with balance
                DataGlobals.Instance.IncreaseTokens(System.Convert.ToUInt64(val));
                msg = string.Format("An old man asks for directions, which you kindly offer. He pays you [ffcc33]{0} Tokens[-] for your trouble. You then realize you gave the wrong directions.", val);
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.CHIRP);
                break;

            case RANDOM_EVENT.LOSE_GOLD:
                int minRange = System.Convert.ToInt32(DataGlobals.Instance.GetResourceAmount());
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.RAIN);
                // With no tokens, the bandit gives one token instead of taking any.
                if (minRange == 0)
                {
                    msg = string.Format("A bandit sneaks up on you while you are eating to steal some tokens. When he realizes you have none, he gives you [ffcc33]1 Token[-].");
                    DataGlobals.Instance.IncreaseTokens(1);
                }
                else
                {
                    // A quarter of tokens, floored. Fewer than 12 tokens gives less than 3 and
                    // skips the theft. With 40 tokens the theft is 2 to 9.
                    minRange = UnityEngine.Mathf.FloorToInt(minRange * 0.25f);
                    if (minRange < 3) break;
                    val = UnityEngine.Random.Range(2, minRange);
                    DataGlobals.Instance.DecreaseTokens(System.Convert.ToUInt64(val));
                    msg = string.Format("A bandit sneaks up on you while you are eating and steals [ffcc33]{0} Tokens[-].", val);
                }
                break;

            case RANDOM_EVENT.ITEM_GAIN_ATK:
            case RANDOM_EVENT.ITEM_GAIN_ATK2:
                // AdjustCurrentEquipment returns the amount changed and fills item with the text
                // shown as the affected equipment. A return of -1 means nothing was adjusted, so
                // the silence message remains.
                val = DataGlobals.Instance.AdjustCurrentEquipment(Constants.EQUIPMENT_STAT.ATTACK, true, ref item);
                if (val == -1) break;
                msg = string.Format("An old lady you meet on your path asks for the time. She thanks you by adding [33ffff]+{0} Attack[-] to your [ffcc33]{1}[-].", val, item);
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.CHIRP);
                break;

            case RANDOM_EVENT.ITEM_LOSE_ATK:
                val = DataGlobals.Instance.AdjustCurrentEquipment(Constants.EQUIPMENT_STAT.ATTACK, false, ref item);
                if (val == -1) break;
                // The lose messages put the item first, so their format arguments are ordered
                // differently from the gain messages.
                msg = string.Format("You accidentally trip on an old witch's cauldron. She curses your [ffcc33]{0}[-] with [33ffff]-{1} Attack[-].", item, val);
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.RAIN);
                break;

            case RANDOM_EVENT.ITEM_GAIN_DEF:
            case RANDOM_EVENT.ITEM_GAIN_DEF2:
                val = DataGlobals.Instance.AdjustCurrentEquipment(Constants.EQUIPMENT_STAT.DEFENSE, true, ref item);
                if (val == -1) break;
                msg = string.Format("You see a young child who asks you to help her find her cat. The cat grants [33ffff]+{0} Defense[-] to your [ffcc33]{1}[-].", val, item);
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.CHIRP);
                break;

            case RANDOM_EVENT.ITEM_LOSE_DEF:
                val = DataGlobals.Instance.AdjustCurrentEquipment(Constants.EQUIPMENT_STAT.DEFENSE, false, ref item);
                if (val == -1) break;
                msg = string.Format("A shady man lurks in the shadows. He casts a [33ffff]-{0} Defense[-] spell on your [ffcc33]{1}[-] for no reason.", val, item);
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.RAIN);
                break;

            case RANDOM_EVENT.ITEM_GAIN_VIT:
            case RANDOM_EVENT.ITEM_GAIN_VIT2:
                val = DataGlobals.Instance.AdjustCurrentEquipment(Constants.EQUIPMENT_STAT.VITALITY, true, ref item);
                if (val == -1) break;
                msg = string.Format("You share your drink with a passing monk. He offers to train you and you gain [33ffff]+{0} Vitality[-] to your [ffcc33]{1}[-].", val, item);
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.CHIRP);
                break;

            case RANDOM_EVENT.ITEM_LOSE_VIT:
                val = DataGlobals.Instance.AdjustCurrentEquipment(Constants.EQUIPMENT_STAT.VITALITY, false, ref item);
                if (val == -1) break;
                msg = string.Format("An enthusiastic blacksmith asks if he can practice on your [ffcc33]{0}[-]. He accidentally gives it [33ffff]-{1} Vitality[-] and scurries off.", item, val);
                SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.RAIN);
                break;
        }
        // Matching the default text is how a skipped event is detected. Changing this string but
        // not the initial one would stop the wind sound.
        _label.text = msg;
        if (msg == "An eerie silence fills the area. Weird..")
            SoundGlobal.instance.PlayEventSound(Constants.SOUND_EFFECTS.WIND);
    }
    
    /// <summary>
    /// The wait is only for effect; the roll happens after it.
    /// </summary>
    IEnumerator _DelayEvent()
    {
        yield return new WaitForSeconds(0.5f); //as if the event is being randomized
        _RandomizeEvent();
    }
    IEnumerator _DelayEnableExit()
    {
        yield return new WaitForSeconds(2f);
        _exitButton.isEnabled = true;
    }
    /// <summary>
    /// Runs on every activation. It holds the exit disabled for two seconds, longer than the
    /// half-second event delay, so the result appears before the player can leave.
    /// </summary>
    void OnEnable()
    {
        _exitButton.isEnabled = false;
        StartCoroutine(_DelayEnableExit());
    }
    void OnDisable()
    {
        // A reshown panel stays blank until its new event is rolled.
        _label.text = string.Empty;
    }
}
