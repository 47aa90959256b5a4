/*
 * Plays the bonus round that follows a won arcade battle. The constructor starts a run and wins
 * the first stage, so each test begins on the chest screen with the battle's winnings as the
 * stake. ChestWith finds the chest hiding a given sprite and returns its cover to click. The tests
 * then check the multiplier label, the tokens paid and the return to the map.
 */
using UnityEngine;
using Xunit;

public class BonusTests : GameTest
{
	public BonusTests()
	{
		StartArcade();
		WinBattle();
	}

	/// <summary>
	/// Returns null when neither chest hides item.
	/// </summary>
	static string ChestWith(string item)
	{
		foreach (string side in new[] { "LeftChest", "RightChest" })
			if (Sprite(Bonus + "Chests/" + side + "/HiddenSprite") == item) return Bonus + "Chests/" + side + "/CoverSprite";
		return null;
	}

	[Fact]
	public void ABagDoublesTheWinningsAndExitPaysOutAndReturnsToTheMap()
	{
		int stake = int.Parse(Label(Bonus + "MoneyLabel"));
		ulong tokens = DataGlobals.Instance.GetTokens();
		Assert.Equal("x1", Label(Bonus + "MultiplierLabel"));
		Assert.True(Click(ChestWith("bag00")));
		Assert.False(Go(Bonus + "ExitButton").GetComponent<UIButton>().isEnabled);
		Host.Wait(1);
		Assert.Equal("x2", Label(Bonus + "MultiplierLabel"));
		// With a stake of 50, the label must end in "= [ff9933]100[-]", which is the doubled
		// amount inside its colour tag.
		Assert.EndsWith("= [ff9933]" + stake * 2 + "[-]", Label(Bonus + "MoneyLabel"));
		Assert.True(Active(Bonus + "Chests/LeftChest/CoverSprite"));
		Click(Bonus + "ExitButton");
		Host.Wait(2);
		Assert.Equal(tokens + (ulong)stake * 2, DataGlobals.Instance.GetTokens());
		Assert.False(Active(Bonus));
		Assert.False(Active(Battle));
		Assert.True(Active(Map + "ProgressSlider/MapIcons"));
		// The win on stage 1 enables icon 2, the next stage.
		Assert.True(Go(Map + "ProgressSlider/MapIcons").transform.GetChild(2).GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void AtX15TheRoundPaysOutOnceByItself()
	{
		int stake = int.Parse(Label(Bonus + "MoneyLabel"));
		ulong tokens = DataGlobals.Instance.GetTokens();
		for (int i = 0; i < 14; i++) { Click(ChestWith("bag00")); Host.Wait(1); }
		Assert.Equal("x15", Label(Bonus + "MultiplierLabel"));
		// Fourteen bags take the multiplier from x1 to x15. The exit click then fails because the
		// round has already paid out on its own.
		Assert.False(Click(Bonus + "ExitButton"));
		Host.Wait(2);
		// Each bag doubles the stake, so fourteen of them pay stake × 2^14 = stake × 16384.
		Assert.Equal(tokens + (ulong)stake * 16384, DataGlobals.Instance.GetTokens());
		Assert.True(Active(Map + "ProgressSlider/MapIcons"));
	}

	[Fact]
	public void MoneyLosesTheWinnings()
	{
		ulong tokens = DataGlobals.Instance.GetTokens();
		string money = ChestWith("money00");
		if (money == null)
		{
			// When no chest shows money, one bag round is played and the lookup is repeated.
			Click(ChestWith("bag00"));
			Host.Wait(1);
			money = ChestWith("money00");
		}
		Click(money);
		Host.Wait(3);
		Assert.Equal("[33ccff]0[-]", Label(Bonus + "MoneyLabel"));
		Assert.Equal(tokens, DataGlobals.Instance.GetTokens());
		Assert.True(Active(Map + "ProgressSlider/MapIcons"));
	}
}
