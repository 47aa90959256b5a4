/*
 * Fills a shop row for one piece of equipment, looked up by id or passed in directly. It picks the
 * male or female sprite by the player's gender and writes attack, defense, hp, cost, part, rating
 * and skill text into labels. It also enables the buy button. The sprite's Awake position is the
 * base, and clothing is drawn ten units higher. The getters hand back the current equipment,
 * button and cost.
 */
using UnityEngine;

public class PaneSellItem : MonoBehaviour 
{
    private UIButton _button;
    private UILabel _labelAtk, _labelDef, _labelCost, _labelHp, _labelName, _labelPart, _labelSkill, _labelRating, _labelSkillDesc;
	private UISprite _itemSprite;
    private string _id;
    private EquipmentData equip;
    private Vector3 _zeroVec = new Vector3(0, 0, 0);
    private Vector3 _clothVec = new Vector3(0, 0, 0);
    /// <summary>
    /// Holds 1 until an item is shown.
    /// </summary>
    private int _cost = 1;

	void Awake()
	{
        _button = this.transform.FindChild("Button").GetComponent<UIButton>();
        _labelAtk = this.transform.FindChild("LabelAtk").GetComponent<UILabel>();
        _labelCost = this.transform.FindChild("LabelCost").GetComponent<UILabel>();
        _labelDef = this.transform.FindChild("LabelDef").GetComponent<UILabel>();
        _labelHp = this.transform.FindChild("LabelHp").GetComponent<UILabel>();
        _labelName = this.transform.FindChild("LabelName").GetComponent<UILabel>();
        _labelPart = this.transform.FindChild("LabelPart").GetComponent<UILabel>();
        _labelSkill = this.transform.FindChild("LabelSkill").GetComponent<UILabel>();
        _labelRating = this.transform.FindChild("LabelRating").GetComponent<UILabel>();
        _labelSkillDesc = this.transform.FindChild("LabelSkillDesc").GetComponent<UILabel>();
        _itemSprite = this.transform.FindChild("Sprite").GetComponent<UISprite>();

        // Both positions come from the sprite's scene position; for example, a sprite at (0, 40,
        // 0) gives (0, 50, 0) for clothing.
        _zeroVec = _itemSprite.transform.localPosition;
        _clothVec = new Vector3(_zeroVec.x, _zeroVec.y + 10, _zeroVec.z);
	}


    public void UpdateInformation(string id)
    {
        _id = id;
        equip = DataGlobals.Instance.GetEquipment(id);
        UpdateInformation(equip);
    }

    public void UpdateInformation(EquipmentData equipData)
    {
        equip = equipData;

        // Any gender value other than "m" selects the female sprite.
        if (DataGlobals.Instance.GetGender() == "m")
            _itemSprite.spriteName = equip.male_sprite;
        else
            _itemSprite.spriteName = equip.female_sprite;

        _itemSprite.MakePixelPerfect();

        if (equip.part == "Clothing")
            _itemSprite.transform.localPosition = _clothVec;
        else
            _itemSprite.transform.localPosition = _zeroVec;

        _cost = equip.cost;
        _labelName.text = equip.name;
        _labelAtk.text = equip.attack.ToString();
        _labelCost.text = _cost.ToString();
        _labelDef.text = equip.defense.ToString();
        _labelHp.text = equip.hp.ToString();
        _labelPart.text = equip.part;

        // Without matching skill data both skill labels are cleared, so text from the previously
        // shown item does not linger.
        SkillData data = DataGlobals.Instance.GetSkillDataById(equip.skill);
        
        if (data != null)
        {
            _labelSkill.text = data.name;
            _labelSkillDesc.text = data.desc;
        }
        else
        {
            _labelSkill.text = string.Empty;
            _labelSkillDesc.text = string.Empty;
        }
        
        _labelRating.text = equip.rating.ToString();

        // Enabled on every update, so a button turned off elsewhere becomes usable again when the
        // row shows new equipment.
        _button.isEnabled = true;
    }

    public EquipmentData GetEquipmentData()
    { return equip; }

    public UIButton GetButtonObject()
    { return _button; }

    public int GetCost()
    { return _cost; }
}
