/*
 * Holds a card's suit and value and converts them once, at construction, into the symbol and icon
 * strings that the two getters return.
 */
using UnityEngine;

public class CardObject 
{
	public Constants.SUITS _suit;
	public int             _value;
	
	private string _symbol;
	private string _icon;  
	
	public CardObject (Constants.SUITS suit, int value) 
	{
		_suit  = suit;
		_value = value;
		_symbol = Constants.GetSymbolFromNumber (_value);
		_icon   = Constants.GetStringFromSuit( _suit );
	}
		
	public string GetSymbol() 
	{
		return _symbol;
	}
		
	public string GetIcon() 
	{
		return _icon;
	}
}
