/*
 * Base for slot panes. Awake finds the item icon, the background sprite and the collider, sets
 * white as the base color, then calls the virtual Initialize so subclasses can find their own
 * children. The slot also records whether it is a memory, themed or preset card. SetInitColor sets
 * both the current background and the base color that subclasses return to.
 */
using UnityEngine;

public class PaneSlotBase : MonoBehaviour 
{
	protected UISprite _bg;
	protected UISprite _icon;
    protected Color _baseColor;
    protected BoxCollider _collider;
    private Constants.CARD_THEMES _theme;
	
	void Awake()
	{
		_icon = this.transform.FindChild("Item").GetComponent<UISprite>();
		_bg = this.transform.FindChild("Background").GetComponent<UISprite>();
        _collider = this.transform.GetComponent<BoxCollider>();
        _baseColor = Color.white;
        // Initialize must come after the lookups above, because subclasses may use them.
        Initialize();
    }

    public virtual void Initialize() { }

    // Update is called once per frame
    void Update () {}

    public void SetAsMemory()
    { _theme = Constants.CARD_THEMES.MEMORY; }

    public void SetAsThemed()
    { _theme = Constants.CARD_THEMES.THEMED; }

    public void SetAsPreset()
    { _theme = Constants.CARD_THEMES.PRESET; }

    public bool IsMemory()
    { return _theme == Constants.CARD_THEMES.MEMORY; }

    public bool IsPreset()
    { return _theme == Constants.CARD_THEMES.PRESET; }

	public string GetName()
	{ return _icon.spriteName; }

	public Color GetBGColor()
	{ return _bg.color; }
	
	public void SetBGColor(Color c)
	{ _bg.color = c; }
	
	public void SetSlotIcon(string name)
	{
		_icon.spriteName = name;
		_icon.MakePixelPerfect();
	}

    public void SetInitColor(Color c)
    {
        SetBGColor(c); 
        _baseColor = c;
    }

    public Color GetBaseColor()
    { return _baseColor; }
}
