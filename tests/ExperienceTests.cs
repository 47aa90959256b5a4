/*
 * Adds experience from a bonus and from a kill. It checks the levels gained, the experience left
 * to the next level, the full heal on level up, the max HP and the level label.
 */
using Xunit;

public class ExperienceTests : GameTest
{
	[Fact]
	public void ExperienceFillsEachLevelInTurnAndHealsOnLevelUp()
	{
		StartArcade();
		EnterStage();
		GuiGlobals.Instance.IncreaseExperienceFromBonus(4);
		DataGlobals.Instance.SetHpAfterBattle(10);
		// 4 and then 30 experience make 34, enough for level 3, which is the value returned; the
		// next level needs 45.
		Assert.Equal(3, GuiGlobals.Instance.IncreaseExperienceFromBonus(30));
		Assert.Equal(34, DataGlobals.Instance.GetExperience());
		Assert.Equal(45 - 34, DataGlobals.Instance.GetExperienceToNext());
		Assert.Equal(DataGlobals.Instance.GetPlayerMaxHp(), DataGlobals.Instance.GetPlayerHp());
		// Max HP grows from 40 at level 1 to 43 at level 3.
		Assert.Equal(40 + 2 + 1, DataGlobals.Instance.GetPlayerMaxHp());
		Assert.Equal("3", Label(Cam + "Container_Top/Panel_Menu/Label/Level"));

		DataGlobals.Instance.SetStagesCompleted(3);
		DataGlobals.Instance.ReplaceEquipment("RightHand", DataGlobals.Instance.GetEquipment("sword4a"), false);
		int before = DataGlobals.Instance.GetExperience();
		DataGlobals.Instance.IncreaseExperience("slime00");
		// With three stages cleared and sword4a equipped, a slime kill adds 18 experience.
		Assert.Equal(12 + 2 + 4, DataGlobals.Instance.GetExperience() - before);
	}
}
