/*
 * Covers the map screens with the tutorial marked as seen. It checks the arcade stage icons and
 * stats, crossed-out passed stages, and the endless routes with their rising reroll price. It also
 * checks the boss story popup with its heal, shop and onward buttons, the camp's token heal, and
 * the difficulty slider during the memory game.
 */
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
	public MapTests() : base(prefs: "SeenTutorial\t1\n") { }

	[Fact]
	public void ArcadeMapShowsGridStatsAndNextStage()
	{
		StartArcade();
		Transform icons = Go(Map + "ProgressSlider/MapIcons").transform;
		Assert.Equal(DataGlobals.Instance.GetStageCount(), icons.childCount);
		// At the start only icon 1 is enabled. Icon 0 shows the question-mark sprite, and icon 2
		// stays disabled until a win.
		Assert.True(icons.GetChild(1).GetComponent<UIButton>().isEnabled);
		Assert.False(icons.GetChild(2).GetComponent<UIButton>().isEnabled);
		Assert.Equal("qmark00", icons.GetChild(0).FindChild("Item").GetComponent<UISprite>().spriteName);
		Assert.Equal("40/ 40", Label(Map + "CharStats/HpLabel"));
		Assert.Equal("10 XP", Label(Map + "CharStats/ExpLabel"));
		Assert.Equal("1", Label(Map + "CharStats/AtkLabel"));
		Assert.False(Active(Map + "Map/MapItemTop"));
	}

	[Fact]
	public void PassedStagesAreCrossedAndShopOpensAfterAWin()
	{
		StartArcade();
		Click(Map + "ProgressSlider/MapIcons/" + Go(Map + "ProgressSlider/MapIcons").transform.GetChild(1).name);
		Host.Wait(1);
		// Moving the arcade stage to 2 after entering stage 1 marks icon 1 with its X, enables
		// icons 3 and 0, and shows the shop.
		DataGlobals.Instance.SetArcadeStage(2);
		GuiGlobals.Instance.ShowMap(true, true);
		Host.Wait(1);
		Transform icons = Go(Map + "ProgressSlider/MapIcons").transform;
		Assert.True(icons.GetChild(1).FindChild("X").gameObject.activeSelf);
		Assert.True(icons.GetChild(3).GetComponent<UIButton>().isEnabled);
		Assert.True(icons.GetChild(0).GetComponent<UIButton>().isEnabled);
		Assert.True(Active(Map + "ProgressSlider/Shop"));
	}

	[Fact]
	public void PlusButtonOpensEndlessRoutesWithReroll()
	{
		Assert.True(Go(CharSelect + "Loading/PlusButton").GetComponent<UIButton>().isEnabled);
		StartEndless();
		Assert.True(DataGlobals.Instance.IsPlusMode());
		Assert.True(Active(Map + "Map/MapItemTop"));
		Assert.True(Active(Map + "Map/MapItemBottom"));
		// Endless mode shows the two routes instead of the arcade progress slider.
		Assert.False(Active(Map + "ProgressSlider"));
		Assert.Equal("Stages Cleared: [ffcc66]0[-]", Label(Map + "Map/LabelCount"));
		Assert.Equal("1", Label(Map + "Map/LabelDiff"));
		string stageId = DataGlobals.Instance.GetCurrentStageId();
		Assert.Matches(@"^-?\d+-\d+:\d+-\d+$", stageId);

		DataGlobals.Instance.IncreaseTokens(10);
		Click(Map + "Map/ResetButton");
		// The first reroll costs 1 token (10 to 9), and the label then prices the next one at 5.
		Assert.Equal(9UL, DataGlobals.Instance.GetTokens());
		Assert.Equal("(Uses 5 Tokens)", Label(Map + "Map/ResetButton/LabelToken"));
		Click(Map + "Map/ResetButton");
		Assert.Equal(4UL, DataGlobals.Instance.GetTokens());
		Click(Map + "Map/ResetButton");
		// With only 4 tokens the third reroll does nothing. After 6 more make 10, it spends all of
		// them.
		Assert.Equal(4UL, DataGlobals.Instance.GetTokens());
		DataGlobals.Instance.IncreaseTokens(6);
		Click(Map + "Map/ResetButton");
		Assert.Equal(0UL, DataGlobals.Instance.GetTokens());

		DataGlobals.Instance.SetStagesCompleted(DataGlobals.Instance.GetStageCount() - 2);
		Host.Quit();
		Start();
		Click(CharSelect + "LoadPopup/OkButton");
		Host.Wait(1);
		// After reloading with stage count − 2 stages completed, the reroll price label shows 30
		// tokens.
		Assert.Equal("(Uses 30 Tokens)", Label(Map + "Map/ResetButton/LabelToken"));
	}

	[Fact]
	public void TheBossStageOpensTheStoryPopupWithHealShopAndOnward()
	{
		const string Story = Slots + "StoryPopup/";
		StartArcade();
		DataGlobals.Instance.SetArcadeStage(DataGlobals.Instance.GetStageCount() - 2);
		DataGlobals.Instance.IncreaseTokens(10);
		GuiGlobals.Instance.ShowMap(true, true);
		EnterStage();
		// Entering the boss stage brings progress to 100% and opens the story popup before the
		// memory game.
		Assert.Equal(100, GuiGlobals.Instance.GetProgressPercent());
		Assert.True(Active(Story));
		// Healing is refused while HP is full.
		Assert.False(Click(Story + "HealButton"));
		Assert.True(Click(Story + "ShopButton"));
		Assert.True(Active(Cam + "Container_Center/Container_Shop"));
		Click(Cam + "Container_Center/Container_Shop/ExitButton");

		DataGlobals.Instance.SetHpAfterBattle(10);
		EnterStage();
		// At 10 HP the heal restores full HP and takes all 10 tokens. A second try is then
		// refused.
		Assert.True(Click(Story + "HealButton"));
		Assert.Equal(DataGlobals.Instance.GetPlayerMaxHp(), DataGlobals.Instance.GetPlayerHp());
		Assert.Equal(0UL, DataGlobals.Instance.GetTokens());
		Assert.False(Click(Story + "HealButton"));
		Assert.True(Click(Story + "OnwardButton"));
		Assert.False(Active(Story));
		SkipMemory();
		int max = DataGlobals.Instance.GetPlayerMaxHp();
		// The battle's hero bar then shows the healed HP as max/max.
		Assert.Equal(max + "/" + max, Label(Cam + "Container_Top/Container_Characters/HeroBar/Label"));
	}

	[Fact]
	public void CampHealsForLevelTimesTwoTokens()
	{
		StartArcade();
		// 11 experience raises the hero to level 2, so the camp price is 2 × 2 = 4 tokens.
		DataGlobals.Instance.IncreaseExperienceFromBonus(11);
		DataGlobals.Instance.SetHpAfterBattle(10);
		DataGlobals.Instance.IncreaseTokens(3);
		DataGlobals.Instance.SetArcadeStage(1);
		GuiGlobals.Instance.ShowMap(true, true);
		Assert.True(Active(Map + "Map/CampButton"));
		Assert.Equal("(Uses 4 Tokens)", Label(Map + "Map/CampButton/LabelToken"));
		Click(Map + "Map/CampButton");
		// Three tokens are not enough, so HP stays at 10.
		Assert.Equal(10, DataGlobals.Instance.GetPlayerHp());
		DataGlobals.Instance.IncreaseTokens(2);
		Click(Map + "Map/CampButton");
		Assert.Equal(DataGlobals.Instance.GetPlayerMaxHp(), DataGlobals.Instance.GetPlayerHp());
		// With 5 tokens the heal costs 4 and leaves 1, and the camp button is then disabled.
		Assert.Equal(1UL, DataGlobals.Instance.GetTokens());
		Assert.False(Go(Map + "Map/CampButton").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void DifficultySliderDealsNewMemoryCardsAndShowsCamp()
	{
		StartArcade();
		EnterStage();
		CloseTutorial();
		Click(Cam + "Container_Top/Container_Camp/MapButton");
		Assert.False(Active(Cam + "Container_Top/Container_Camp"));
		Click(Slots + "Grid0/Card0");
		Assert.NotEqual("qmark00", Sprite(Slots + "Grid0/Card0/Item"));
		// Dragging the difficulty slider to the middle turns the revealed card back to qmark00 and
		// opens the camp.
		Assert.True(Host.Drag(Cam + "Container_Bottom/Container_Settings/Difficulty", 0.5f));
		Assert.Equal("qmark00", Sprite(Slots + "Grid0/Card0/Item"));
		Assert.True(Active(Cam + "Container_Top/Container_Camp"));

		// The seen camp tutorial was not shown, so closing the credits gives no defense item.
		Click(Cam + "Container_Top/Panel_Menu/Settings");
		Click(Cam + "Container_Top/Panel_Menu/ContainerSettings/CreditsButton");
		CloseTutorial();
		Assert.Equal(0, GuiGlobals.Instance.GetInventorySlotsCount());
	}
}
