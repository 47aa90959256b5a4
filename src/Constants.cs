/*
 * Holds the game's shared constants, enums, sprite names and user-facing text, plus pure
 * switch-based helpers that convert between enums or card values and their strings. Most
 * converters have an inverse (suit, card symbol, slot category), so changing a string in one
 * direction means changing it in the other. The only state is a few public static fields (_delta,
 * realExtraSpins, DefaultParticlePosition and the lists), which any caller can change and which
 * keep their values for the life of the app domain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Constants {
	public const int maxSteps = 30, maxSpins = 3, maxMatches = 5,
	maxRows = 7, maxTurns = 10;
	public const float sizeOfSlot = 26, sizeOfSlot_adj = 32,
	maxDelta = 8, minDelta = 1;
	/// <summary>
	/// Equals ulong.MaxValue, 2^64 − 1.
	/// </summary>
	public const ulong MAX_LONG = 18446744073709551615;

	/*Sprite filenames*/
	public const string bonusIcon = "bonus00",
		wildIcon = "card00", expIcon = "exp00", moneyIcon = "money00",
		defenseIcon = "defense00", healingIcon = "healing00", criticalIcon = "critical00",
		jackpotIcon = "bag00", elementIcon = "element00", questionIcon = "qmark00",
		cardIcon = "card00", randomStage = "random00";

	public enum SUITS {
		WILD,CLUB,SPADE,HEART,DIAMOND
	}

	/// <summary>
	/// Values rise with poker hand strength, so hands can be ranked by comparing their integer
	/// values; ERROR sorts below everything.
	/// </summary>
	public enum HAND_TYPE
	{
		ERROR = -1,
		NONE = 0,
		ACE_HIGH = 1,
		PAIR = 2,
		TWO_PAIR = 3,
		TRIO = 4,
		STRAIGHT = 5,
		FLUSH = 6,
		FULL_HOUSE = 7,
		QUADRA = 8,
		STRAIGHT_FLUSH = 9,
		ROYAL_STRAIGHT_FLUSH = 10
	}

	public enum SOUND_EFFECTS {
		HIT_NORMAL,
		HIT_CRITICAL,
		HIT_DIE,
		DEFEND,
		HEAL,
		COIN_DROP,
		COIN_LONG,
		MATCH_MADE,
		ITEM_GET,
		WIN,
		LOSE,
		CHIRP,
		RAIN,
		WIND
	}

	// Used to determine which animation of the hero to play
	public const int ANIM_IDLE = 0, ANIM_ATTACK = 1;

	public enum ATTACK_TYPE {
		NORMAL, DEFEND, CRITICAL,
		HEAL, SKILL, CLUB_SKILL,
		HEART_SKILL
	}

	/// <summary>
	/// Types of hair and weapon to unlock
	/// </summary>
	public enum UNLOCKABLES {
		WEAPON, HAIR
	}

	public enum SlotCategory {
		DEFAULT,  // reserved for not chosen yet
		ATTACK, RESOURCE, HEAL, DEFENSE, 
		BUFF, SPECIAL, SKILL, PREPARE
	}

	public enum EQUIPMENT_STAT {
		ATTACK,
		DEFENSE,
		VITALITY
	}

	public enum BATTLE_PHASE {
		HERO_PHASE,
		ENEMY_PHASE
	}

	public enum SPIN_PHASE {
		PRE_PASS, FIRST_PASS, SECOND_PASS, POST_PASS
	}

	public enum CARD_THEMES {
		DEFAULT, PRESET, THEMED, MEMORY
	}

	public enum MODE {
		ARCADE, ENDLESS
	}

	/// <summary>
	/// Each pattern is a single bit, so patterns combine with bitwise OR, e.g. PATTERN1 | PATTERN3
	/// = 1 + 4 = 5. ALL (0x1FF) sets the nine low bits, which is every pattern from PATTERN1 to
	/// PATTERN9.
	/// </summary>
	public enum Pattern {
		NONE = 0,
		PATTERN1 = 1 << 0,
		PATTERN2 = 1 << 1,
		PATTERN3 = 1 << 2,
		PATTERN4 = 1 << 3,
		PATTERN5 = 1 << 4,
		PATTERN6 = 1 << 5,
		PATTERN7 = 1 << 6,
		PATTERN8 = 1 << 7,
		PATTERN9 = 1 << 8,
		ALL = 0x1FF,
	};
	
	public static float _delta = 6f;
	
	// Position to set the particles to after instantiating a particle
	public static Vector3 DefaultParticlePosition = new Vector3(0, 0, -10f);
	public static int realExtraSpins = 0;

	public static List<string> Heroes = new List<string>() {
		"idle_l_00", "idle_f_00", "idle_d_00"
	};

	/// <summary>
	/// Indexed by ANIM_IDLE (0 → "idle") and ANIM_ATTACK (1 → "attack"), so the list order must
	/// match those constants.
	/// </summary>
	public static List<string> HeroAnimations = new List<string>() {
		"idle", "attack"
	};
	
	/// <summary>
	/// Holds three five-element lists, valid indices 0–2, each repeating a single value.
	/// </summary>
	public static List<int>[] PatternCodes = new List<int>[]
	{
		new List<int>() {0,0,0,0,0}, new List<int>() {1,1,1,1,1}, new List<int>() {2,2,2,2,2}
	};

	static Dictionary<string, int> firstLookup;

	static Dictionary<string, int> secondLookup;
	
	static Dictionary<string, int> thirdLookup;

	/// <summary>
	/// NONE, ERROR and any undefined cast value fall to the default text.
	/// </summary>
	public static string GetHandResultString (HAND_TYPE hand)
	{
		switch (hand) {
		case HAND_TYPE.ACE_HIGH:
			return "Ace High";
		case HAND_TYPE.PAIR:
			return "Pair";
		case HAND_TYPE.TWO_PAIR:
			return "Two Pairs";
		case HAND_TYPE.TRIO:
			return "Three of a Kind";
		case HAND_TYPE.STRAIGHT:
			return "Straight";
		case HAND_TYPE.FLUSH:
			return "Flush";
		case HAND_TYPE.FULL_HOUSE:
			return "Full House";
		case HAND_TYPE.QUADRA:
			return "Four of a Kind";
		case HAND_TYPE.STRAIGHT_FLUSH:
			return "Straight Flush";
		case HAND_TYPE.ROYAL_STRAIGHT_FLUSH:
			return "Royal Straight Flush";
		default:
			return "Nothing ):";
		}
	}

	/// <summary>
	/// WILD and any undefined value map to questionIcon, which GetSuitFromString turns back into
	/// WILD through its default branch.
	/// </summary>
	public static string GetStringFromSuit (SUITS suit)
	{
		switch (suit) {
		case SUITS.CLUB: 
			return "club00";
		case SUITS.SPADE: 
			return "spade00";
		case SUITS.HEART: 
			return "heart00";
		case SUITS.DIAMOND: 
			return "diamond00";
		default:
			return questionIcon;
		}
	}

	/// <summary>
	/// Matching is exact and case-sensitive; null, "Club00" or wildIcon ("card00") all return WILD.
	/// </summary>
	public static SUITS GetSuitFromString (string suit)
	{
		switch (suit) {
		case "club00": 
			return SUITS.CLUB;
		case "spade00": 
			return SUITS.SPADE;
		case "heart00": 
			return SUITS.HEART;
		case "diamond00": 
			return SUITS.DIAMOND;
		default:
			return SUITS.WILD;
		}
	}

	/// <summary>
	/// Face cards use 11–14 with the ace high at 14; other numbers pass through as digits, e.g. 10
	/// → "10", 1 → "1".
	/// </summary>
	public static string GetSymbolFromNumber (int n)
	{
		switch (n) {
		case 11:
			return "J";
		case 12:
			return "Q";
		case 13:
			return "K";
		case 14:
			return "A";
		default:
			return n.ToString ();
		}
	}

	/// <summary>
	/// Inverse of GetSymbolFromNumber for "J", "Q", "K" and "A". Anything else goes to
	/// Convert.ToInt32, so "10" → 10, null → 0, and a non-numeric string such as "j" throws
	/// FormatException.
	/// </summary>
	public static int GetValueFromSymbol (string s)
	{
		switch (s) {
		case "J":
			return 11;
		case "Q":
			return 12;
		case "K":
			return 13;
		case "A":
			return 14;
		default:
			return Convert.ToInt32 (s);
		}
	}

	public static string GetStringFromCategory (SlotCategory category)
	{
		switch (category) {
		case SlotCategory.ATTACK:
			return "attack";
		case SlotCategory.RESOURCE:
			return "resource";
		case SlotCategory.HEAL:
			return "heal";
		case SlotCategory.DEFENSE:
			return "defense";
		case SlotCategory.BUFF:
			return "buff";
		case SlotCategory.SPECIAL:
			return "special";
		case SlotCategory.SKILL:
			return "skill";
		case SlotCategory.PREPARE:
			return "prepare";
		default:
			return "default";
		}
	}

	/// <summary>
	/// The default label shares the ATTACK branch, so unknown or null strings become ATTACK. This
	/// means "default" from GetStringFromCategory(DEFAULT) does not round-trip to DEFAULT.
	/// </summary>
	public static SlotCategory GetCategoryFromString (string category)
	{
		switch (category) {
		case "attack":
		default:
			return SlotCategory.ATTACK;
		case "resource":
			return SlotCategory.RESOURCE;
		case "heal":
			return SlotCategory.HEAL;
		case "defense":
			return SlotCategory.DEFENSE;
		case "buff":
			return SlotCategory.BUFF;
		case "special":
			return SlotCategory.SPECIAL;
		case "skill":
			return SlotCategory.SKILL;
		case "prepare":
			return SlotCategory.PREPARE;
		}
	}


	/// <summary>
	/// Special strings
	/// </summary>
	public const string NOT_CONNECTED_GOOGLE 
		= "You have to be connected to Game Services to view scores";
	/// <summary>
	/// These message strings are const, so their text is copied into each referencing assembly at
	/// compile time, and any callers in other assemblies must be rebuilt after an edit.
	/// </summary>
	public const string CANNOT_CONNECT_GOOGLE 
		= "Cannot connect to game services. Leaderboards, "
			+"achievements, and other data may not be saved.";
	public const string FAILED_QUICKLOAD
		= "There was an error loading your previous game.";


	public const string TUTORIAL_02
		= "Tap to match two item cards and gain power ups!"
			+"\nHere's a defense item for you to start with.";
	public const string TUTORIAL_01_A = "Click on the DEAL button to reveal your cards! Each ROW represents a single hand.";
	public const string TUTORIAL_01_B = "Click on the cards you want to hold and then click DEAL again.";
	public const string TUTORIAL_03 = "Unused items are added as earned tokens.";
	public const string TUTORIAL_04 = "The shop is now open. Different items are stocked after every stage, so check back.";
}
