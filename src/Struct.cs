/*
 * Plain data holders for hero appearance, run progress, stats, equipment sets, equipment,
 * appearance features, stages, enemies and skills. Constructors that take numeric fields as
 * strings parse them with int.Parse, so a non-numeric value throws. SkillData instead skips an
 * empty value and leaves it at 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CustomData
{
	public string name;
	public string bangs;
	public string hair;
	public int skin;
	/// <summary>
	/// The "m" and "ffffff" defaults survive only with the parameterless constructor, since the
	/// other one overwrites every field.
	/// </summary>
	public string gender = "m";
	public string hairColor = "ffffff";
	public string headSprite;
	public string clothingSprite;
	public string weaponSprite;

	public CustomData() { }
	public CustomData(string n, string b, string h, string hc, string hs, string c, string w, string s, string g)
	{
		name = n;
		bangs = b;
		hair = h;
		// Skin arrives as text and is parsed; PlayerData passes skin.ToString() when it copies an
		// existing object.
		skin = int.Parse(s);
		hairColor = hc;
		headSprite = hs;
		clothingSprite = c;
		weaponSprite = w;
		gender = g;
	}
}

public class GameData
{
	public int currentProgress;
	public int currentStageCounter;
	public string currentStageId;
	public bool isPlusMode;

	public GameData() { }
}

public class StatData
{
	public string category;
	public int value;
	public int level;

	public StatData(string c, int v, int l)
	{
		category = c;
		value = v;
		level = l;
	}
}

public class SetData
{
	public string warrior;
	public string archer;
	public string mage;

	private int level = 0;

	public SetData(string w, string a, string m, int l)
	{
		warrior = w;
		archer = a;
		mage = m;
		level = l;
	}
}

public class EquipmentData
{
	public string male_sprite;
	public string female_sprite;
	public string classtype;
	public int attack;
	public int defense;
	public int hp;
	public int cost;
	public string part;
	public string name;
	public string skill;
	public int rating;
	public string set_name;
	public string hide_f;
	public string hide_m;
	public string locked;

	/// <summary>
	/// Parameters follow the alphabetical order of the field names, not their declaration order;
	/// attack, cost, defense, hp and rating are parsed as ints.
	/// </summary>
	public EquipmentData(string a, string ct, string c, string d, string f, string hf, string hm, string h, string l, string m, string n, string p, string r, string sn, string s)
	{
		attack = int.Parse(a);
		classtype = ct;
		cost = int.Parse(c);
		defense = int.Parse(d);
		female_sprite = f;
		hide_f = hf;
		hide_m = hm;
		hp = int.Parse(h);
		locked = l;
		male_sprite = m;
		name = n;
		part = p;
		rating = int.Parse(r);
		set_name = sn;
		skill = s;
	}

	/// <summary>
	/// Leaves every number at 0 and every string null.
	/// </summary>
	public EquipmentData() { }
}

public class FeatureData
{
	public string sprite_name;
	public string part;
	public string visible;
	public string unlock;
	public string set_name;
	public string gender;
}

public class StageData
{
	public List<string> background;
	public List<string> enemy;
	public int difficulty;
	public int level;

	public StageData(string bg, string e, int d, int lvl)
	{
		background = _ParseList(bg);
		enemy = _ParseList(e);
		difficulty = d;
		level = lvl;
	}

	protected List<string> _ParseList(string list)
	{
		List<string> split = new List<string>();

		// Only carriage returns at either end are trimmed, so a line from CRLF text loses its
		// trailing \r while spaces are kept.
		list = list.Trim(new char[] {'\r'});
		// Each ';' starts a new entry, so "a;b;" gives a, b and an empty string, and an empty
		// input gives one empty entry.
		string[] arrSplit = list.Split(new char[] {';'});

		for (int j = 0; j < arrSplit.Length; j++)
		{
			split.Add(arrSplit[j]);
		}

		return split;
	}
}

public class EnemyData
{
	public string sprite;
	public string element;
	public int hp;
	public int attack;
	public int defense;
	public string drop;
	public int quantity;
	public int chance;
	public string special;
	public int exp;

	public EnemyData(string s, string e, int h, int a, int d, string dr, int q, int c, string sp, int ex)
	{
		sprite = s;
		element = e;
		hp = h;
		attack = a;
		defense = d;
		drop = dr;
		quantity = q;
		chance = c;
		special = sp;
		exp = ex;
	}
}

public class SkillData
{
	public string name;
	public string sprite;
	public string desc;
	public int value1;
	public string modifier1;
	public int value2;
	public string modifier2;

	public SkillData(string n, string s, string d, string m1, string v1, string m2, string v2)
	{
		name = n;
		sprite = s;
		desc = d;
		modifier1 = m1;
		// An empty value is skipped and stays 0 rather than throwing.
		if(v1 != string.Empty) value1 = int.Parse(v1);
		modifier2 = m2;
		if(v2 != string.Empty) value2 = int.Parse(v2);
	}
}
