/*
 * Runs the shop screen. A stock of equipment is drawn into _shopItems and shown two at a time, top
 * and bottom, across pages that wrap both ways. Clicking an affordable item stores it in _currId
 * and opens a popup comparing it with what is equipped in the same part. Confirming spends the
 * tokens, equips the item and adds it to _boughtItems, which keeps its button disabled until the
 * next restock. The stock must be filled before any page update, since that indexes the list
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContainerShop : MonoBehaviour 
{
    private PaneSellItem _topItem;
    private PaneSellItem _botItem;

    private UIButton _topButton;
    private UIButton _botButton;

    private UIButton _exitButton;
    private UIButton _prevButton;
    private UIButton _nextButton;

    private int _currPage;
    /// <summary>
    /// Holds the item being considered while the popup is open; it is null otherwise.
    /// </summary>
    private EquipmentData _currId;

    private UIButton _buyButton;
    private UIButton _cancelButton;
    private GameObject _popup;

    private UILabel _rating;
    private UILabel _rating2;
    private UISprite _equipped;
    private UISprite _equipped2;

    private UILabel _atk;
    private UILabel _atk2;
    private UILabel _def;
    private UILabel _def2;
    private UILabel _hp;
    private UILabel _hp2;

    private List<EquipmentData> _shopItems;
    /// <summary>
    /// Cleared on every restock, so a purchase only locks items in the current stock.
    /// </summary>
    private List<EquipmentData> _boughtItems;
    void Awake()
    {
        _topItem = this.transform.FindChild("TopItem").GetComponent<PaneSellItem>();
        _botItem = this.transform.FindChild("BotItem").GetComponent<PaneSellItem>();

        _exitButton = this.transform.FindChild("ExitButton").GetComponent<UIButton>();
        EventDelegate.Add(_exitButton.onClick, _OnExitClick);

        _prevButton = this.transform.FindChild("PrevPage").GetComponent<UIButton>();
        EventDelegate.Add(_prevButton.onClick, PrevPage);
        _nextButton = this.transform.FindChild("NextPage").GetComponent<UIButton>();
        EventDelegate.Add(_nextButton.onClick, NextPage);

        _popup = this.transform.FindChild("Popup").gameObject;
        _buyButton = _popup.transform.FindChild("OkButton").GetComponent<UIButton>();
        _cancelButton = _popup.transform.FindChild("CancelButton").GetComponent<UIButton>();
        EventDelegate.Add(_buyButton.onClick, _OnBuyClick);
        EventDelegate.Add(_cancelButton.onClick, _OnCancelClick);

        //popup
        _rating = _popup.transform.FindChild("Rating").GetComponent<UILabel>();
        _equipped = _popup.transform.FindChild("Equipped").GetComponent<UISprite>();

        _rating2 = _popup.transform.FindChild("Rating2").GetComponent<UILabel>();
        _equipped2 = _popup.transform.FindChild("Equipped2").GetComponent<UISprite>();

        _atk = _popup.transform.FindChild("Atk").GetComponent<UILabel>();
        _atk2 = _popup.transform.FindChild("Atk2").GetComponent<UILabel>();
        _def = _popup.transform.FindChild("Def").GetComponent<UILabel>();
        _def2 = _popup.transform.FindChild("Def2").GetComponent<UILabel>();
        _hp = _popup.transform.FindChild("Hp").GetComponent<UILabel>();
        _hp2 = _popup.transform.FindChild("Hp2").GetComponent<UILabel>();

        _shopItems = new List<EquipmentData>();
        _boughtItems = new List<EquipmentData>();

        _popup.SetActive(false);
    }

    void Start () {

        // Wired in Start, which runs after every Awake in the scene.
        _topButton = _topItem.GetButtonObject();
        _botButton = _botItem.GetButtonObject();

        EventDelegate.Add(_topButton.onClick, _OnTopClick);
        EventDelegate.Add(_botButton.onClick, _OnBotClick);
    }

	void Update () { }

    public void ShowShopScreen(bool b=true)
    {
        // In plus mode, every call rebuilds the stock with four pages, whether showing or hiding,
        // and IsRandom follows the visibility. Outside plus mode, the stock is left unchanged.
        if (DataGlobals.Instance.IsPlusMode())
        {
            RandomizeShopItems(4);
            if (b)
                PlayerPrefs.SetInt("IsRandom", 1);
            else
                PlayerPrefs.SetInt("IsRandom", 0);
        }
        this.gameObject.SetActive(b);
        if (b) SoundGlobal.instance.PlayMenuMusic();
    }

    public void RandomizeShopItems(int pages = 3)
    {
        _shopItems.Clear();
        _boughtItems.Clear();

        //2 items per page
        List<int> usedIndexes = new List<int>();
        // Two items per page, so the default three pages fill six slots.
        for (int i = 0; i < pages*2; i++)
        {
            if(!DataGlobals.Instance.IsPlusMode())
            {
                // Passing the indexes already drawn lets the rating-based pick avoid repeats
                // within one stock. The index maps to an equipment id, then to its data.
                int rndEqId = DataGlobals.Instance.GetEquipmentIndexByRating(usedIndexes);
                _shopItems.Add(DataGlobals.Instance.GetEquipment(DataGlobals.Instance.GetEquipId(rndEqId)));
                usedIndexes.Add(rndEqId);
            } else
            {
                _shopItems.Add(DataGlobals.Instance.GetStageBasedEquipment());
            }
        }
        // A new stock starts on its first page, which every list of at least one page has.
        _currPage = 0;
        _UpdateInformationByPage();
    }

    protected void NextPage()
    {
        // Count / 2 is the page count. With six items the pages are 0 to 2, and Next from 2 wraps
        // to 0.
        if (_shopItems.Count / 2 > _currPage + 1)
            _currPage++;
        else
            _currPage = 0;

        _UpdateInformationByPage();
    }

    protected void PrevPage()
    {
        // Prev from page 0 wraps to the last page, which is 2 with six items.
        if (_currPage == 0)
            _currPage = (_shopItems.Count / 2) - 1;
        else
            _currPage--;

        _UpdateInformationByPage();
    }

    protected void _UpdateInformationByPage()
    {
        // Page p shows items 2p and 2p+1.
        EquipmentData dTop = _shopItems[_currPage*2];
        EquipmentData dBot = _shopItems[(_currPage*2) + 1];

        _topItem.UpdateInformation(dTop);
        _botItem.UpdateInformation(dBot);

        // Bought items stay visible, but their buy buttons are disabled.
        if (_boughtItems.Contains(dTop))
            _topItem.GetButtonObject().isEnabled = false;
        else
            _topItem.GetButtonObject().isEnabled = true;

        if (_boughtItems.Contains(dBot))
            _botItem.GetButtonObject().isEnabled = false;
        else
            _botItem.GetButtonObject().isEnabled = true;
    }

    void _OnExitClick()
    {
        // Leaving hides any open comparison and switches back from the menu music started on show
        // to battle music.
        GuiGlobals.Instance.ShowMap();
        _popup.SetActive(false);
        this.gameObject.SetActive(false);
        SoundGlobal.instance.PlayBattleMusic();
    }
    void _UpdateEquipped()
    {
        _UpdateEquipped(_currId);
    }
    void _UpdateEquipped(EquipmentData newEquip)
    {
        // The fields ending in 2 show the candidate. The sprite follows the player's gender, and f
        // selects the female art.
        _rating2.text = string.Empty + newEquip.rating;
        if (DataGlobals.Instance.GetGender() == "f")
            _equipped2.spriteName = newEquip.female_sprite;
        else
            _equipped2.spriteName = newEquip.male_sprite;

        // GetEquipped gives the item in the same part, or null when that slot is empty.
        EquipmentData eq = DataGlobals.Instance.GetEquipped(newEquip.part);
        if (eq != null)
        {
            _rating.text = string.Empty + eq.rating;
            if(DataGlobals.Instance.GetGender() == "f")
                _equipped.spriteName = eq.female_sprite;
            else
                _equipped.spriteName = eq.male_sprite;

            // For each stat, the larger value is green, the smaller red and equal values white. A
            // candidate attack of 5 against an equipped 3 paints 5 green and 3 red.
            if (newEquip.attack > eq.attack) { _atk.text = "[ff0000]" + eq.attack + "[-]"; _atk2.text = "[00ff00]" + newEquip.attack + "[-]"; }
            else if (newEquip.attack < eq.attack) { _atk2.text = "[ff0000]" + newEquip.attack + "[-]"; _atk.text = "[00ff00]" + eq.attack + "[-]"; }
            else { _atk2.text = "[ffffff]" + newEquip.attack + "[-]"; _atk.text = "[ffffff]" + eq.attack + "[-]"; }

            if (newEquip.defense > eq.defense) { _def.text = "[ff0000]" + eq.defense + "[-]"; _def2.text = "[00ff00]" + newEquip.defense + "[-]"; }
            else if (newEquip.defense < eq.defense) { _def2.text = "[ff0000]" + newEquip.defense + "[-]"; _def.text = "[00ff00]" + eq.defense + "[-]"; }
            else { _def2.text = "[ffffff]" + newEquip.defense + "[-]"; _def.text = "[ffffff]" + eq.defense + "[-]"; }

            if (newEquip.hp > eq.hp) { _hp.text = "[ff0000]" + eq.hp + "[-]"; _hp2.text = "[00ff00]" + newEquip.hp + "[-]"; }
            else if (newEquip.hp < eq.hp) { _hp2.text = "[ff0000]" + newEquip.hp + "[-]"; _hp.text = "[00ff00]" + eq.hp + "[-]"; }
            else { _hp2.text = "[ffffff]" + newEquip.hp + "[-]"; _hp.text = "[ffffff]" + eq.hp + "[-]"; }

            _equipped.gameObject.SetActive(true);
            _rating.gameObject.SetActive(true);
        }
        else
        {
            // With an empty slot, the current side is hidden and reads 0, and any positive
            // candidate stat is green.
            _equipped.gameObject.SetActive(false);
            _rating.gameObject.SetActive(false);

            _atk.text = "[ffffff]0[-]";
            _def.text = "[ffffff]0[-]";
            _hp.text = "[ffffff]0[-]";

            if (newEquip.attack > 0) _atk2.text = "[00ff00]" + newEquip.attack + "[-]"; else _atk2.text = "[ffffff]" + newEquip.attack + "[-]";
            if (newEquip.defense > 0) _def2.text = "[00ff00]" + newEquip.defense + "[-]"; else _def2.text = "[ffffff]" + newEquip.defense + "[-]";
            if (newEquip.hp > 0) _hp2.text = "[00ff00]" + newEquip.hp + "[-]"; else _hp2.text = "[ffffff]" + newEquip.hp + "[-]";
        }
        _equipped.MakePixelPerfect();
        _equipped2.MakePixelPerfect();

    }

    void _OnTopClick() {
        // The popup opens only if the player can afford the item; otherwise the click does
        // nothing.
        if (DataGlobals.Instance.HasEnoughResource(_topItem.GetCost()))
        {
            _currId = _topItem.GetEquipmentData();
            _UpdateEquipped();
            _popup.SetActive(true);
        }
    }
    void _OnBotClick() {
        if (DataGlobals.Instance.HasEnoughResource(_botItem.GetCost()))
        {
            _currId = _botItem.GetEquipmentData();
            _UpdateEquipped();
            _popup.SetActive(true);
        }
    }
    
    void _OnBuyClick()
    {       
        EquipmentData eq = _currId;

        //check if has enough tokens
        ulong buyPrice = System.Convert.ToUInt64(eq.cost);
        // DecreaseTokens reports whether payment went through. Only then is the item recorded and
        // equipped, and the page refreshed to disable its button.
        if(DataGlobals.Instance.DecreaseTokens(buyPrice))
        {
            _boughtItems.Add(_currId);
            DataGlobals.Instance.ReplaceEquipment(eq.part, _currId, true);
            _UpdateInformationByPage();
        }          
        // Runs on success or failure, closing the popup and clearing _currId.
        _OnCancelClick();
    }

    void _OnCancelClick()
    {
        _popup.SetActive(false);
        _currId = null;
    }
}
