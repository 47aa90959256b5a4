/*
 * Drives one flip-to-reveal tile. SetItem places an item sprite and a quantity label under a
 * clickable cover. Clicking the cover hides it and runs the one registered callback. ShowCover
 * puts the cover back and enables its button for another round. IsJackpot compares the revealed
 * sprite name with the jackpot icon and, on a match, plays a particle effect and a coin sound.
 */
using UnityEngine;

public class ChestObject : MonoBehaviour 
{
    private UISprite _hiddenSprite;
    private UISprite _coverSprite;
    private UIButton _chestButton;
    private UILabel _chestLabel;
    private VoidCallback _callback;
    private int _quantity = 0;
    private string _itemId = Constants.moneyIcon;

	void Awake()
	{
        _hiddenSprite = this.transform.FindChild("HiddenSprite").GetComponent<UISprite>();
        _coverSprite = this.transform.FindChild("CoverSprite").GetComponent<UISprite>();
        _chestLabel = this.transform.FindChild("QuantityLabel").GetComponent<UILabel>();
        // The button sits on the cover sprite, so hiding the cover in _OnClick also removes the
        // clickable area.
        _chestButton = _coverSprite.transform.GetComponent<UIButton>();
        EventDelegate.Add(_chestButton.onClick, _OnClick);
	}

	void Update () {}
	
	public void SetItem(string itemId, bool showHidden = true, bool showText = true, int quantity = 1)
	{
        _quantity = quantity;
        _itemId = itemId;
        // The label text is set even when showText hides it, so a later reveal shows the current
        // quantity.
        _chestLabel.text = quantity.ToString();
        _chestLabel.gameObject.SetActive(showText);
        _hiddenSprite.spriteName = _itemId;
        _hiddenSprite.MakePixelPerfect();
        _hiddenSprite.gameObject.SetActive(showHidden);
	}

    private void _OnClick()
    {
        _coverSprite.gameObject.SetActive(false);
        if (_callback != null)
            _callback();
    }

    /// <summary>
    /// Replaces any earlier callback rather than adding to it.
    /// </summary>
    public void AddCallback(VoidCallback cb)
    { _callback = cb; }

    public void ShowCover(bool b = true)
    {
        _coverSprite.gameObject.SetActive(true);
        _chestButton.isEnabled = true;
    }

    public bool IsJackpot()
    {
        if (_hiddenSprite.spriteName == Constants.jackpotIcon)
        {
            HelperGlobals.Instance.PlayEffect("Prefabs/Particles/MoneyGuess", _hiddenSprite.transform);
            SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.COIN_DROP);
            return true;
        }
        return false;
    }

    // This function is called when it's time to guess or try to flip the tile button.
    public void EnableButton(bool b = true)
    {
        // The check makes a call before Awake has found the button do nothing.
        if(_chestButton)
            _chestButton.isEnabled = b;
    }
}
