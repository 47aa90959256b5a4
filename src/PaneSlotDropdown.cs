/*
 * A selectable slot whose background switches between cyan and the base color on each click.
 * Unlock shows the slot by taking the icon name from the game object's name and making the
 * background fully opaque.
 */
using UnityEngine;

public class PaneSlotDropdown : PaneSlotBase 
{
    private bool _isUnlocked = false;
    private bool _isSelected = false;

    public bool IsUnlocked
    {
        get { return this._isUnlocked; }
        set { this._isUnlocked = value; }
    }

	void Start () {}
	
	// Update is called once per frame
	void Update () {}

    public void Unlock()
    {
        _icon.spriteName = this.gameObject.name;
        _bg.alpha = 1.0f;
        this.IsUnlocked = true;
    }

    void OnClick()
    { SelectThis(); }

    public void SelectThis()
    {
        if(!_isSelected)
        {
            _bg.color = Color.cyan;
            _isSelected = true;
        }
        else
        {
            _bg.color = _baseColor;
            _isSelected = false;
        }
    }
}
