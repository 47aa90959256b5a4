/*
 * Shows a high-score entry. SetHeroGraphic dresses the hero from a CustomData record and keeps its
 * name, and SetHeroText writes that name with a score, so it must come after SetHeroGraphic.
 */
using UnityEngine;

public class PaneHighScore : MonoBehaviour 
{
	private ContainerHero _hero;
	private UILabel _name;
	private string _nameStr;
	
	void Awake()
	{
		_hero = this.transform.FindChild("Hero").GetComponent<ContainerHero>();
        _name = this.transform.FindChild("Text").GetComponent<UILabel>();
	}

	// Update is called once per frame
	void Update () {}

	public void SetHeroGraphic(CustomData custom)
	{
		_nameStr = custom.name;
		_hero.SetBody(Constants.Heroes[custom.skin], DataGlobals.Instance.GetSkinKey(custom.skin));
		_hero.SetBangs(custom.bangs);
		_hero.SetClothing(custom.clothingSprite);
		_hero.SetHair(custom.hair);
		_hero.SetHairColor(custom.hairColor);
		_hero.SetHead(custom.headSprite);
		_hero.SetWeapon(custom.weaponSprite);
	}

	public void SetHeroText(int score)
	{
		// For example, name "Hero" and score 120 give "Hero - 120".
		_name.text = _nameStr + " - " + score.ToString();
	}

}
