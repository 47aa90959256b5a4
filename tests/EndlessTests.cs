/*
 * Exercises the endless map. It rerolls routes until a random event or a shop comes up, and checks
 * the route difficulty sliders and quick load, an item dropped in battle, and enemy stat growth as
 * stages are cleared. Every test starts in endless mode with the tutorial marked as seen.
 */
using UnityEngine;
using Xunit;

public class EndlessTests : GameTest
{
	const string Random = Cam + "Container_Center/Container_Random/";
	const string Drop = Cam + "Container_Top/ContainerDropEquip/Panel/";

	public EndlessTests() : base(prefs: "SeenTutorial\t1\n")
	{
		StartEndless();
	}

	[Fact]
	public void RandomEventAndShopRoutesOpenTheirScreens()
	{
		// The 1000 tokens pay for rerolls. The loop stops after 40 tries, so a run that never
		// draws a "-1" route fails the assert below rather than looping forever.
		DataGlobals.Instance.IncreaseTokens(1000);
		for (int i = 0; i < 40 && !DataGlobals.Instance.GetCurrentStageId().StartsWith("-1"); i++)
			Click(Map + "Map/ResetButton");
		Assert.StartsWith("-1", DataGlobals.Instance.GetCurrentStageId());
		Click(Map + "Map/MapItemTop");
		Host.Wait(1.5f);
		Assert.True(Active(Random));
		Assert.NotEqual(string.Empty, Label(Random + "Label"));
		// The exit button starts disabled and becomes clickable after another 1.5 seconds.
		Assert.False(Go(Random + "ExitButton").GetComponent<UIButton>().isEnabled);
		Host.Wait(1.5f);
		Assert.True(Click(Random + "ExitButton"));
		Assert.False(Active(Random));
		Assert.True(Active(Map + "Map/MapItemTop"));

		// One cleared stage is counted before rerolling for a "0-" route, whose top item opens the
		// shop.
		DataGlobals.Instance.IncreaseStageCompleted();
		for (int i = 0; i < 40 && !DataGlobals.Instance.GetCurrentStageId().StartsWith("0-"); i++)
			Click(Map + "Map/ResetButton");
		Click(Map + "Map/MapItemTop");
		Host.Wait(1.5f);
		const string Shop = Cam + "Container_Center/Container_Shop/";
		Assert.True(Active(Shop));
		string first = Label(Shop + "TopItem/LabelName");
		// Four page turns bring the list back to its first item, so the shop's paging wraps
		// around.
		for (int page = 0; page < 4; page++) Click(Shop + "NextPage");
		Assert.Equal(first, Label(Shop + "TopItem/LabelName"));
		Click(Shop + "ExitButton");
		Assert.True(Active(Map + "Map/MapItemTop"));
	}

	[Fact]
	public void RouteSlidersShowDifficultyAndQuickLoadKeepsARandomEventRoute()
	{
		DataGlobals.Instance.SetStageId("9-0:3-0");
		GuiGlobals.Instance.ShowMap(true, false);
		// For stage id "9-0:3-0", the top route's difficulty slider reads 1 and the bottom one
		// reads 0.25.
		Assert.Equal(1f, Go(Map + "Map/MapTopSlider/DifficultyM").GetComponent<UISlider>().value);
		Assert.Equal(0.25f, Go(Map + "Map/MapBotSlider/DifficultyM").GetComponent<UISlider>().value);
		DataGlobals.Instance.SetStageId("-1-0:2-0");
		// Quitting with a "-1" top route saved lets the reload below check that quick load keeps
		// it.
		Host.Quit();

		Start();
		Click(CharSelect + "LoadPopup/OkButton");
		Host.Wait(1);
		// After loading, the top route shows "-" and the bottom slider reads 0, and the top item
		// still opens the random event.
		Assert.Equal("-", Label(Map + "Map/MapTopSlider/Label"));
		Assert.Equal(0f, Go(Map + "Map/MapBotSlider/DifficultyM").GetComponent<UISlider>().value);
		Click(Map + "Map/MapItemTop");
		Host.Wait(1.5f);
		Assert.True(Active(Random));
	}

	[Fact]
	public void ADroppedItemIsComparedAndOkEquipsIt()
	{
		EnterStage();
		SkipMemory();
		GuiGlobals.Instance.ResetSlots(5);
		// Drops are tried up to 30 times, stopping once Container_Characters holds at least 12
		// children.
		for (int i = 0; i < 30 && Go(Cam + "Container_Top/Container_Characters").transform.childCount < 12; i++)
			GuiGlobals.Instance.TryDropRandomItem();
		Host.Wait(5);
		Assert.True(Active(Drop));
		Assert.False(Active(Drop + "Equipped"));
		// The comparison shows an attack difference of 0 in white and no Equipped marker.
		Assert.Equal("[ffffff]0[-]", Label(Drop + "Atk"));
		Click(Drop + "OkButton");
		Assert.False(Active(Drop));
		// The item may land in any of three slots, so any one of them being filled passes.
		Assert.NotNull(DataGlobals.Instance.GetEquipped("RightHand") ?? DataGlobals.Instance.GetEquipped("Head") ?? DataGlobals.Instance.GetEquipped("Clothing"));
	}

	[Fact]
	public void WinningClearsTheStageAndRaisesEnemiesPerLoop()
	{
		WinBattle();
		Assert.Equal(1, DataGlobals.Instance.GetStagesCompleted());
		Click(Bonus + "ExitButton");
		Host.Wait(2);
		Assert.Equal("Stages Cleared: [ffcc66]1[-]", Label(Map + "Map/LabelCount"));

		Assert.Equal(14, DataGlobals.Instance.GetEnemyHp("wolf00"));
		// Setting 2 × (stage count − 2) + 1 stages completed, one past two loops, must give tier
		// 3.
		DataGlobals.Instance.SetStagesCompleted(2 * (DataGlobals.Instance.GetStageCount() - 2) + 1);
		Assert.Equal(3, DataGlobals.Instance.GetTier());
		// wolf: 14 + ceil(14 * (2 * 0.17 * 8 + 2 * 0.005 * 17)); a slime (exp under 15) also gains (5 / 2 + 2 * 2) * 2
		Assert.Equal(14 + 41, DataGlobals.Instance.GetEnemyHp("wolf00"));
		// At tier 3 the wolf's attack rises from 6 to 22.
		Assert.Equal(6 + 16, DataGlobals.Instance.GetEnemyAttack("wolf00"));
		Assert.Equal(5 + 12 + 15, DataGlobals.Instance.GetEnemyHp("slime00"));
		Assert.Equal(3 + 14 + 8, DataGlobals.Instance.GetEnemyAttack("slime00"));
	}
}
