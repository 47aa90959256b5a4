/*
 * Holds one player's tokens, experience, level, hp, progress and equipment, and pushes token and
 * level changes to the HUD through GuiGlobals. The constructor starts a new player at level 1 with
 * full hp, zero tokens and a random hero sprite. Reset restores those values and also clears the
 * equipment, inventory, progress and boss state. SetData loads a saved state from a
 * semicolon-separated string plus separately passed equipment and appearance, then redraws the
 * hero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerData
{
	/// <summary>
	/// Starting and reset hp; GetBaseHp exposes it.
	/// </summary>
	private const int maxHp = 40;

	public string id;
	public string spriteId;
	public ulong resource;
	public int experience;
	public int level;
	public int hp;
	public ulong bestScore;

	public CustomData custom;
	public GameData game;
	public List<string> unlocked;

	public EquipmentData headEquip;
	public EquipmentData armorEquip;
	public EquipmentData weaponEquip;

	public PlayerData(string name)
	{
		id = SystemInfo.deviceUniqueIdentifier;
		// The int Random.Range excludes the upper bound, so any entry of Heroes may be picked.
		spriteId = Constants.Heroes[UnityEngine.Random.Range(0, Constants.Heroes.Count)];
		experience = 0;
		resource = 0;
		level = 1;
		hp = maxHp;

		custom = new CustomData();
		game = new GameData();

		GuiGlobals.Instance.UpdateTokens(resource);
		GuiGlobals.Instance.UpdateLevels("" + level);

		custom.name = name;

		unlocked = new List<string>();
	}

	public void Reset()
	{
		experience = 0;
		resource = 0;
		level = 1;
		hp = maxHp;
		headEquip = null;
		weaponEquip = null;
		armorEquip = null;

		GuiGlobals.Instance.UpdateTokens(resource);
		GuiGlobals.Instance.UpdateLevels("" + level);
		GuiGlobals.Instance.EmptyAllInventory();
		GuiGlobals.Instance.ResetProgress();
		DataGlobals.Instance.SetBossDead(false);
	}

	public bool SetData(string gameData, CustomData heroData, int nlevel, int tokens, EquipmentData weapon, EquipmentData armor, EquipmentData headgear)
	{
		weaponEquip = weapon;
		// A missing piece of equipment blanks its sprite name in the caller's heroData object, so
		// the hero gets no sprite for that slot.
		if(weaponEquip == null) heroData.weaponSprite = string.Empty;

		armorEquip = armor;
		if(armorEquip == null) heroData.clothingSprite = string.Empty;

		headEquip = headgear;
		if(headEquip == null) heroData.headSprite = string.Empty;

		//id count token,exp,hp,kill,stage
		string[] split = gameData.Split(new char[] { ';' });

		// Fields are read by position: 0 tokens, 1 experience, 2 hp, 4 progress, 5 stage counter,
		// 6 stage id and 7 mode. Index 3 is not read, and the level comes from nlevel. A malformed
		// number throws before the hero is updated.
		resource = ulong.Parse(split[0]);
		experience = int.Parse(split[1]);
		level = nlevel;
		hp = int.Parse(split[2]);
		game = new GameData();
		game.currentProgress = int.Parse(split[4]);
		DataGlobals.Instance.SetArcadeStage(game.currentProgress);
		game.currentStageCounter = int.Parse(split[5]);
		DataGlobals.Instance.SetStagesCompleted(game.currentStageCounter);
		game.currentStageId = split[6];
		DataGlobals.Instance.SetStageId(game.currentStageId);
		string mode = split[7];
		// Any mode other than the exact text "Arcade" turns plus mode on.
		if(mode != "Arcade") {
			DataGlobals.Instance.SetPlusMode(true);
		} else {
			DataGlobals.Instance.SetPlusMode(false);
		}

		//make a deep copy of the CustomData
		custom = new CustomData(heroData.name, heroData.bangs, heroData.hair, heroData.hairColor, heroData.headSprite, heroData.clothingSprite, heroData.weaponSprite, heroData.skin.ToString(), heroData.gender);

		// The hero is rebuilt from the copied appearance; slots whose sprite name is empty keep
		// their setter uncalled.
		ContainerHero h = Game._hero.GetComponent<ContainerHero>();
		h.SetBody(Constants.Heroes[custom.skin], DataGlobals.Instance.GetSkinKey(custom.skin));
		h.SetFeaturesForHall(custom.hair, custom.bangs, custom.hairColor);
		if(custom.headSprite != string.Empty) h.SetHead(custom.headSprite);
		if(custom.clothingSprite != string.Empty) h.SetClothing(custom.clothingSprite);
		if(custom.weaponSprite != string.Empty) h.SetWeapon(custom.weaponSprite);

		GuiGlobals.Instance.UpdateLevels(level.ToString());
		GuiGlobals.Instance.UpdateTokens(resource);

		return true;
	}

	public int GetBaseHp()
	{
		return maxHp;
	}
}
