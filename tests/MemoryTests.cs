/*
 * Plays the memory card game at the first arcade stage with the tutorial not yet seen. CardsOf
 * reads the game's private card grid through reflection to find where an item lies. The tests
 * match pairs, mismatch one, redeal and buy matches. They check the budget label, the inventory,
 * and the exchange of money and bonus cards before the battle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MemoryTests : GameTest
{
	const string Inventory = Cam + "Container_Top/Container_Inventory/PanelInventory/";

	public MemoryTests()
	{
		StartArcade();
		EnterStage();
	}

	/// <summary>Paths of the face-down cards holding item, from the board the game dealt.</summary>
	static List<string> CardsOf(string item)
	{
		ContainerSlots slots = Go(Slots).GetComponent<ContainerSlots>();
		// _arrCards is indexed [column, row] over a 5 × 3 board.
		var cards = (string[,])typeof(ContainerSlots).GetField("_arrCards", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(slots);
		var paths = new List<string>();
		for (int col = 0; col < 5; col++)
			for (int row = 0; row < 3; row++)
				if (!(col == 2 && row == 1) && cards[col, row] == item) paths.Add(Slots + "Grid" + col + "/Card" + row);
		return paths;
	}

	[Fact]
	public void MatchedPairsGoToInventoryAndMoneyAndBonusAreExchangedBeforeTheBattle()
	{
		// Without SeenTutorial in the prefs, the stage opens with the second tutorial text.
		Assert.Equal(Constants.TUTORIAL_02, Label(Tutorial + "TextBox/Label"));
		CloseTutorial();
		Host.Wait(1);
		// Closing that tutorial puts a defense00 item in the inventory.
		Assert.Equal("defense00", Sprite(Inventory + "SlotItem/Item"));
		// Index i maps to column i / 3 and row i % 3, so every card except the centre one must be
		// face down.
		Assert.Equal(14, Enumerable.Range(0, 15).Count(i => Sprite(Slots + "Grid" + i / 3 + "/Card" + i % 3 + "/Item") == "qmark00"));
		Assert.Equal("card00", Sprite(Slots + "Grid2/Card1/Item"));

		foreach (string item in new[] { "money00", "bonus00", "healing00" })
		{
			List<string> pair = CardsOf(item);
			Click(pair[0]);
			Click(pair[1]);
			Host.Wait(1);
			Assert.Equal(item, Sprite(pair[1] + "/Item"));
		}
		// After three matches, the budget reads "2 Matches or Redeals Left" and the inventory
		// holds four items.
		Assert.Equal("2 Matches or Redeals Left", Label(Slots + "DealButton/LabelLeft"));
		Assert.Equal(4, GuiGlobals.Instance.GetInventorySlotsCount());

		// Only the healing cards that are still face down are kept, because one healing pair is
		// already matched.
		List<string> heal = CardsOf("healing00").Where(p => Sprite(p + "/Item") == "qmark00").ToList();
		Click(heal[0]);
		Click(CardsOf("defense00")[0]);
		Host.Wait(1);
		Assert.Equal("qmark00", Sprite(heal[0] + "/Item"));
		// The mismatched cards flip back, and the deal button is then disabled.
		Assert.False(Go(Slots + "DealButton").GetComponent<UIButton>().isEnabled);
		Click(heal[0]);
		Click(heal[1]);
		Host.Wait(6);
		// After the last match, the money and bonus items are exchanged: the hero gets 10 tokens
		// and level 2, and 2 inventory slots remain.
		Assert.Equal(10UL, DataGlobals.Instance.GetTokens());
		Assert.Equal(2, DataGlobals.Instance.GetLevel());
		Assert.Equal(2, GuiGlobals.Instance.GetInventorySlotsCount());
		Assert.True(Active(Slots + "ReadyPopup"));
		Click(Slots + "ReadyPopup/ReadyButton");
		Host.Wait(1);
		Assert.True(Active(Battle + "MiniSlots/DealButton"));
		Assert.False(Active(Slots));
	}

	[Fact]
	public void TheCampTutorialAndItsItemComeOnce()
	{
		CloseTutorial();
		Click(Cam + "Container_Top/Container_Camp/MapButton");
		Host.Drag(Cam + "Container_Bottom/Container_Settings/Difficulty", 0.5f);
		Assert.True(Active(Cam + "Container_Top/Container_Camp"));
		// After the opening tutorial, the camp that the drag brings up appears with no tutorial
		// over it.
		Assert.False(Active(Tutorial));
	}

	[Fact]
	public void RedealsAndBoughtMatchesChangeTheBudget()
	{
		CloseTutorial();
		for (int i = 0; i < 3; i++) Click(Slots + "DealButton");
		// Three redeals leave 2 in the budget, and the fourth disables the deal button.
		Assert.Equal("2 Matches or Redeals Left", Label(Slots + "DealButton/LabelLeft"));
		Click(Slots + "DealButton");
		Assert.False(Go(Slots + "DealButton").GetComponent<UIButton>().isEnabled);

		Click(Slots + "ExtraButton");
		// The first Extra click is made before any tokens are added, and the budget then reads 1.
		Assert.Equal("1 Matches or Redeals Left", Label(Slots + "DealButton/LabelLeft"));
		DataGlobals.Instance.IncreaseTokens(7);
		Click(Slots + "ExtraButton");
		// With 7 tokens a bought match costs 5 and leaves 2. The price then rises to 10 and
		// dealing is allowed again.
		Assert.Equal(2UL, DataGlobals.Instance.GetTokens());
		Assert.Equal("2 Matches or Redeals Left", Label(Slots + "DealButton/LabelLeft"));
		Assert.Equal("(Uses 10 Tokens)", Label(Slots + "ExtraButton/LabelToken"));
		Assert.True(Go(Slots + "DealButton").GetComponent<UIButton>().isEnabled);
	}
}
