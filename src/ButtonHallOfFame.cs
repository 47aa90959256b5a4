/*
 * Fills one hall-of-fame entry. Initialize finds the child hero container, the score and level
 * labels and a fallback sprite. UpdateHero then either dresses the hero from a CustomData record
 * and writes the score and level, or, when the record is null, hides the hero and shows the sprite
 * instead.
 */
using UnityEngine;

public class ButtonHallOfFame : MonoBehaviour
{
    private ContainerHero _hero;
    private UILabel _score;
    private UILabel _level;
    private UISprite _sprite;

    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        _hero = this.transform.FindChild("Hero").GetComponent<ContainerHero>();
        _hero.ForceInit();

        _score = this.transform.FindChild("Score").GetComponent<UILabel>();
        _level = this.transform.FindChild("Level").GetComponent<UILabel>();
        _sprite = this.transform.FindChild("Sprite").GetComponent<UISprite>();
    }

    private void Update() { }

    public void UpdateScore(string s)
    { _score.text = s; }

    public void UpdateLevel(string s)
    { _level.text = "Level " + s; }

    public void UpdateHero(CustomData data, string s, string l)
    {
        // Covers calls made while the object has never been active: Awake has not run then, so the
        // fields are still null.
        if (_hero == null)
            Initialize();

        // A null record leaves the score and level labels unchanged.
        if (data == null)
        {
            _hero.gameObject.SetActive(false);
            _sprite.gameObject.SetActive(true);
            return;
        }

        _hero.SetBody(Constants.Heroes[data.skin], DataGlobals.Instance.GetSkinKey(data.skin));
        _hero.SetFeaturesForHall(data.hair, data.bangs, data.hairColor);

        // An empty sprite name skips its setter, so the hero keeps whatever head, clothing or
        // weapon it already showed.
        if (data.headSprite != string.Empty)
            _hero.SetHead(data.headSprite);

        if (data.clothingSprite != string.Empty)
            _hero.SetClothing(data.clothingSprite);

        if (data.weaponSprite != string.Empty)
            _hero.SetWeapon(data.weaponSprite);

        _hero.gameObject.SetActive(true);
        _sprite.gameObject.SetActive(false);

        UpdateScore(s);
        UpdateLevel(l);
    }

    public void Show(bool b = true)
    { this.gameObject.SetActive(b); }
}
