/*
 * A slot item with two press modes. Memory and preset slots report their column and row to the
 * stored callback on release. Draggable slots save their position on press and follow the pointer
 * while dragged. On release they notify GuiGlobals with the icon name, hide, and snap back. Other
 * slots report a press on release. The item also tracks a held marker, a quantity label and a
 * cached Y used by MoveYTo and MoveYBy.
 */
using UnityEngine;

public class PaneSlotItem : PaneSlotBase 
{
	private float positionY;
    private UICenterOnClick _script;
    private Vector3 _savedPosition;

	private bool _isCenter;
	private bool _isDraggable;
    private bool _isDragging;

	protected UILabel _quantity;
    private UILabel _held;

    private CardObject _cardInfo;
    private int _col;
    private int _row;
    private ReturnTwoIntCallback _callback;

    public override void Initialize()
    {
        _quantity = this.transform.FindChild("Label").GetComponent<UILabel>();
        _held = this.transform.FindChild("Held").GetComponent<UILabel>();
        _script = this.transform.GetComponent<UICenterOnClick>();
        // Initialize runs from the base Awake, so this is the position at wake-up; each drag later
        // replaces it.
        _savedPosition = this.transform.localPosition;
    }

	// Update is called once per frame
	void Update () {}

    public void SetCardInfo(CardObject card)
    { _cardInfo = card; }

    public CardObject GetCardInfo()
    { return _cardInfo; }

    public bool IsHeld()
    { return _held.gameObject.activeSelf; }

    public void ToggleHold()
    {
        if (_held.gameObject.activeSelf)
        {
            _held.gameObject.SetActive(false);
        }
        else
        {
            _held.gameObject.SetActive(true);
        }
    }

	public void UpdateY()  { positionY = this.transform.localPosition.y; }

	public void MoveYTo(float f)
	{
		SetYPos(f);
		this.transform.localPosition = new Vector3(0, positionY, this.transform.localPosition.z);
	}

	/// <summary>
	/// Adds to the cached Y, not the current transform. For example, cached 20 and f = -5 move the
	/// item to y 15, with x set to 0.
	/// </summary>
	public void MoveYBy(float f)
	{
		SetYPos(positionY + f);
		this.transform.localPosition = new Vector3(0, positionY, this.transform.localPosition.z);
	}

	public void SetYPos(float f) { positionY = f; }
	
	public float GetYPos() { return positionY; }

	void OnEnable() { positionY = this.transform.localPosition.y; }

	public bool IsDraggable() { return _isDraggable; }

	public void SetDraggable(bool b) { _isDraggable = b; }

    public void ActivateCollider(bool b) { _collider.enabled = b; }

    /// <summary>
    /// With changeColor false only the collider changes. Otherwise the slot turns white when
    /// enabled or gray when disabled, and that color also becomes the base color.
    /// </summary>
    public void Enable(bool b = true, bool changeColor = true)
    {
        ActivateCollider(b);

        if (!changeColor)
            return;
        
        if(b)
            SetInitColor(Color.white);
        else
            SetInitColor(Color.gray);
    }

    public void SetIndexAndCallback(int grid, int index, ReturnTwoIntCallback cb)
    {
        _col = grid;
        _row = index;
        _callback = cb;
    }

    void OnClick()  { }

    public virtual void _OnPress(bool isPressed) 
	{ 
        if (this.IsMemory() || this.IsPreset())
        {
            if (!isPressed)
            {
                // Assumes SetIndexAndCallback has stored a callback before the first release.
                _callback(_col, _row);
            }
        }
        else
        {
            // The _isDragging check keeps a repeated press from overwriting the saved start
            // position.
            if (isPressed && _isDraggable && !_isDragging)
            {
                _savedPosition = this.transform.localPosition;
                _isDragging = true;
            }

            if (!isPressed && _isDraggable)
            {
                _isDragging = false;

                if (_isDraggable)
                {
                    // The released slot is hidden and moved back to where the drag began, ready to
                    // be shown again in its place.
                    GuiGlobals.Instance.ReleasedSlotItem(_icon.spriteName);
                    this.gameObject.SetActive(false);
                    this.transform.localPosition = _savedPosition;
                }
            }
            else if (!isPressed)
                this._OnItemPress();
        }
	}
	
	void OnPress(bool isPressed)  { _OnPress(isPressed); }

    void _OnItemPress() { GuiGlobals.Instance.PressedSlotItem(_icon.spriteName); }

    void OnDrag(Vector2 delta)
    {
        if (_isDragging)
        {
            // The camera turns the screen pointer into a world point, and writing that to the
            // world position makes the item follow the pointer.
            Vector3 mousePosition = GuiGlobals.Instance.GetCamera().ScreenToWorldPoint(Input.mousePosition);
            transform.position = mousePosition;
        }
    }

    void OnDrop(GameObject drag)
    {
    }

	public void SetCentered(bool b) { _isCenter = b; }
	
	public bool IsCentered() { return _isCenter; }

	public void SetLabel(string text) { _quantity.text = text; }
	
	public int GetValue() { return Constants.GetValueFromSymbol(_quantity.text); }
	
	public int GetQuantity() 
	{
		// An empty label counts as one item; any other text is parsed as an integer, so "3" gives
		// 3.
		if (_quantity.text == null || _quantity.text == string.Empty)
			return 1;

		return System.Int32.Parse(_quantity.text); 
	}
}
