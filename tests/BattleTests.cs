/*
 * Drives a battle stage through the test host. It deals rigged card rows and waits out the
 * animations, and uses inventory items by clicking them. It also calls the battle screen's private
 * hand-ranking and damage methods by reflection to pin their results. Assertions read labels,
 * active flags and the game's global state.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Constants;

public class BattleTests : GameTest
{
	const string Characters = Cam + "Container_Top/Container_Characters/";
	const string Inventory = Cam + "Container_Top/Container_Inventory/PanelInventory/";
	/// <summary>
	/// Two nines and three unrelated cards make a PAIR, worth 1 damage with the starting equipment.
	/// </summary>
	static readonly string[] Pair = { "heart00 9", "club00 9", "spade00 2", "heart00 5", "diamond00 7" };

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test and each one
	/// starts from a fresh arcade stage past the memory step.
	/// </summary>
	public BattleTests()
	{
		StartArcade();
		EnterStage();
		SkipMemory();
	}

	/// <summary>
	/// Looked up anew on each use from the battle object's path.
	/// </summary>
	ContainerBattle Screen { get { return Go(Battle).GetComponent<ContainerBattle>(); } }

	[Fact]
	public void AWinningDealDropsTokensGivesExperienceAndOpensTheBonus()
	{
		// The enemy bar starts full at 5/5. The royal flush row empties it to 0/5, and the win
		// raises the hero to level 2.
		Assert.Equal("5/5", Label(Characters + "EnemyBar/Label"));
		DealRows(RoyalFlush, Pair, Nothing);
		Host.Wait(2.5f);
		Assert.Equal("Royal Straight Flush", Label(Battle + "MiniSlots/Message1/Label"));
		Host.Wait(12);
		Assert.Equal("0/5", Label(Characters + "EnemyBar/Label"));
		Assert.Equal(1, GuiGlobals.Instance.GetProgressAmount());
		Assert.Equal(2, DataGlobals.Instance.GetLevel());
		Assert.Equal("2", Label(Cam + "Container_Top/Panel_Menu/Label/Level"));
		Assert.True(DataGlobals.Instance.GetTokens() >= 1024);
		Assert.True(Active(Cam + "Container_Top/Container_Bonus"));
		Assert.Equal(0, GuiGlobals.Instance.GetInventorySlotsCount());
	}

	[Fact]
	public void TheEnemyAnswersAndTheDefenseItemBlocks()
	{
		DealRows(Nothing, Nothing, Nothing);
		Host.Wait(9);
		int hp = DataGlobals.Instance.GetPlayerHp();
		// The enemy's answer to an empty deal may cost the hero anywhere from 1 to 4 of 40 hit
		// points, so only that range is asserted.
		Assert.InRange(hp, 36, 39);
		Assert.Equal(hp + "/40", Label(Characters + "HeroBar/Label"));
		Assert.Equal("DEAL", Label(Battle + "MiniSlots/DealButton/Label"));

		Click(Battle + "MiniSlots/DealButton");
		Host.Wait(1.5f);
		// The defense item leaves the inventory and stays in the battle's item slot for the next
		// deal. That deal may then cost at most 1 hit point.
		Assert.True(ClickInventory("defense00"));
		Assert.Equal("defense00", Go(Battle + "PaneSlotItem").GetComponent<PaneSlotItem>().GetName());
		Assert.Equal(0, GuiGlobals.Instance.GetInventorySlotsCount());
		Click(Battle + "MiniSlots/DealButton");
		Host.Wait(9);
		Assert.True(DataGlobals.Instance.GetPlayerHp() >= hp - 1);
	}

	[Fact]
	public void HealingItemHealsAtOnce()
	{
		GuiGlobals.Instance.SendAttack(20, "hero", ATTACK_TYPE.NORMAL);
		GuiGlobals.Instance.AddSlotToInventory("healing00", true);
		Host.Wait(1);
		Click(Battle + "MiniSlots/DealButton");
		Host.Wait(1.5f);
		Assert.True(ClickInventory("healing00"));
		Host.Wait(1);
		Assert.Equal(36, DataGlobals.Instance.GetPlayerHp());
		// Unlike the defense item, the healing item takes effect at once and does not stay in the
		// item slot.
		Assert.False(Active(Battle + "PaneSlotItem"));
	}

	/// <summary>
	/// Builds cards from "suit value" strings with the Constants parsers and runs the screen's
	/// private _EvaluateHand on them. If the method is renamed, evaluate is null and the Invoke
	/// call throws.
	/// </summary>
	HAND_TYPE Rank(params string[] cards)
	{
		var hand = new List<CardObject>();
		foreach (string card in cards)
		{
			string[] c = card.Split(' ');
			hand.Add(new CardObject(GetSuitFromString(c[0]), GetValueFromSymbol(c[1])));
		}
		MethodInfo evaluate = typeof(ContainerBattle).GetMethod("_EvaluateHand", BindingFlags.NonPublic | BindingFlags.Instance);
		return (HAND_TYPE)evaluate.Invoke(Screen, new object[] { hand });
	}

	[Fact]
	public void HandsRankFromPairToRoyalStraightFlush()
	{
		Assert.Equal(HAND_TYPE.ROYAL_STRAIGHT_FLUSH, Rank(RoyalFlush));
		Assert.Equal(HAND_TYPE.STRAIGHT_FLUSH, Rank("heart00 9", "heart00 5", "heart00 7", "heart00 6", "heart00 8"));
		Assert.Equal(HAND_TYPE.QUADRA, Rank("heart00 7", "club00 7", "spade00 7", "diamond00 7", "heart00 2"));
		Assert.Equal(HAND_TYPE.FULL_HOUSE, Rank("heart00 K", "club00 3", "spade00 K", "diamond00 3", "heart00 3"));
		Assert.Equal(HAND_TYPE.FLUSH, Rank("club00 2", "club00 5", "club00 9", "club00 J", "club00 7"));
		Assert.Equal(HAND_TYPE.STRAIGHT, Rank("heart00 4", "club00 5", "spade00 6", "diamond00 7", "heart00 8"));
		// An ace also counts low, so A-2-3-4-5 is a straight.
		Assert.Equal(HAND_TYPE.STRAIGHT, Rank("heart00 A", "club00 2", "spade00 3", "diamond00 4", "heart00 5"));
		Assert.Equal(HAND_TYPE.TRIO, Rank("heart00 Q", "club00 Q", "spade00 Q", "diamond00 4", "heart00 5"));
		Assert.Equal(HAND_TYPE.TWO_PAIR, Rank("heart00 Q", "club00 Q", "spade00 4", "diamond00 4", "heart00 5"));
		Assert.Equal(HAND_TYPE.PAIR, Rank(Pair));
		Assert.Equal(HAND_TYPE.ACE_HIGH, Rank("heart00 A", "club00 3", "spade00 6", "diamond00 8", "heart00 10"));
		Assert.Equal(HAND_TYPE.NONE, Rank(Nothing));
		// Four cards, even four aces, rank as ERROR rather than QUADRA.
		Assert.Equal(HAND_TYPE.ERROR, Rank("heart00 A", "club00 A", "spade00 A", "diamond00 A"));
		Assert.Equal("Four of a Kind", GetHandResultString(HAND_TYPE.QUADRA));
	}

	/// <summary>Scores one row of the board, as _DelayEvaluate does.</summary>
	int Damage(string[] row, out ATTACK_TYPE type, out int defense, out int gold, out int heal)
	{
		var hand = new List<PaneSlotItem>();
		for (int col = 0; col < 5; col++)
		{
			PaneSlotItem item = Screen.GetItem(col, 0);
			string[] card = row[col].Split(' ');
			item.SetSlotIcon(card[0]);
			item.SetLabel(card[1]);
			hand.Add(item);
		}
		object[] args = { hand, 0, ATTACK_TYPE.NORMAL, 0, 0, 0 };
		int damage = (int)typeof(ContainerBattle).GetMethod("_CalculateMagicNumberDamage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Screen, args);
		type = (ATTACK_TYPE)args[2];
		defense = (int)args[3];
		gold = (int)args[4];
		heal = (int)args[5];
		return damage;
	}

	[Fact]
	public void DamageFollowsAttackHandRankDefenseAndSuitSkills()
	{
		ATTACK_TYPE type;
		int defense, gold, heal;
		Click(Battle + "MiniSlots/DealButton");
		Assert.Equal(1, Damage(Pair, out type, out defense, out gold, out heal));
		Assert.Equal(11, Damage(RoyalFlush, out type, out defense, out gold, out heal));
		Assert.Equal(0, Damage(Nothing, out type, out defense, out gold, out heal));

		// Equipment changes persist within the test: each sword replaces the previous one, and
		// sword5c stays equipped for the rest of it.
		DataGlobals.Instance.ReplaceEquipment("RightHand", DataGlobals.Instance.GetEquipment("sword1b"), false);
		Assert.Equal(6 + 1, Damage(Pair, out type, out defense, out gold, out heal));
		Assert.Equal(ATTACK_TYPE.SKILL, type);
		DataGlobals.Instance.ReplaceEquipment("RightHand", DataGlobals.Instance.GetEquipment("sword2a"), false);
		Assert.Equal(9, Damage(Pair, out type, out defense, out gold, out heal));
		Assert.Equal((ATTACK_TYPE.HEART_SKILL, 5), (type, heal));
		DataGlobals.Instance.ReplaceEquipment("RightHand", DataGlobals.Instance.GetEquipment("sword2b"), false);
		Damage(Pair, out type, out defense, out gold, out heal);
		Assert.Equal((ATTACK_TYPE.CLUB_SKILL, 5), (type, defense));
		DataGlobals.Instance.ReplaceEquipment("RightHand", DataGlobals.Instance.GetEquipment("sword5c"), false);
		Damage(Pair, out type, out defense, out gold, out heal);
		Assert.Equal(14, gold);
		Damage(Nothing, out type, out defense, out gold, out heal);
		Assert.Equal(0, gold);

		GuiGlobals.Instance.ResetSlots(5);
		Assert.Equal(2, DataGlobals.Instance.GetEnemyDefense(GuiGlobals.Instance.GetEnemyId()));
		Assert.Equal(18 - 1, Damage(Pair, out type, out defense, out gold, out heal));
		Assert.Equal(0, Damage(Nothing, out type, out defense, out gold, out heal));
		GuiGlobals.Instance.AddSlotToInventory("critical00", true);
		Host.Wait(1);
		Assert.True(ClickInventory("critical00"));
		// The critical item doubles the pair's damage, from 17 to 34.
		Assert.Equal(34, Damage(Pair, out type, out defense, out gold, out heal));
	}
}
