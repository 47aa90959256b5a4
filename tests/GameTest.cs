using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as run/ does, in a fresh world with its own PlayerPrefs file, and fails
/// when the engine stand-in recorded an exception.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected const string Cam = "UI Root/Camera/";
	protected const string CharSelect = Cam + "Container_Center/Container_CharSelect/";
	readonly string _prefs = Path.GetTempFileName();

	protected GameTest(bool start = true, string prefs = null)
	{
		File.WriteAllText(_prefs, prefs ?? string.Empty);
		Environment.SetEnvironmentVariable("GAME_PLAYERPREFS", _prefs);
		Environment.SetEnvironmentVariable("GAME_SIGNED_OUT", null);
		UnityEngine.Random.InitState(7);
		if (start) Start();
	}

	/// <summary>A new run of the program: the game's static singletons are gone too.</summary>
	protected void Start()
	{
		foreach (Type t in typeof(Game).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly && !f.FieldType.IsValueType &&
				    (f.FieldType.Assembly == t.Assembly || f.FieldType.Assembly == typeof(GameObject).Assembly))
					f.SetValue(null, null);
		Host.Reset();
		Host.RegisterScene(Program.LoadScene);
		Host.LoadScene();
		Host.Wait(2);
	}

	protected static bool Click(string path) { return Host.Click(path.StartsWith("UI Root") ? path : Cam + path); }
	/// <summary>Clicks the inventory slot that holds item.</summary>
	protected static bool ClickInventory(string item)
	{
		foreach (Transform slot in Go(Cam + "Container_Top/Container_Inventory/PanelInventory").transform)
			if (slot.name == "SlotItem" && slot.GetComponent<PaneSlotItem>().GetName() == item) return Host.Click(slot.gameObject);
		return false;
	}

	protected static GameObject Go(string path) { return Host.Lookup(path.StartsWith("UI Root") ? path : Cam + path); }
	protected static bool Active(string path) { GameObject go = Go(path); return go != null && go.activeInHierarchy; }
	protected static string Label(string path) { return Go(path).GetComponent<UILabel>().text; }
	protected static string Sprite(string path) { return Go(path).GetComponent<UISprite>().spriteName; }

	protected const string Map = Cam + "Container_Center/Container_Map/";
	protected const string Slots = Cam + "Container_Top/Container_Slots/";
	protected const string Battle = Cam + "Container_Top/Container_Battle/";
	protected const string Tutorial = Cam + "Container_Center/Container_Tutorial/";

	protected static void StartArcade()
	{
		Click(CharSelect + "Loading/StartButton");
		Click(CharSelect + "PlayButton");
		Host.Wait(2);
	}

	protected static void StartEndless()
	{
		Click(CharSelect + "Loading/PlusButton");
		Click(CharSelect + "StoryPopup/OnwardButton");
		Click(CharSelect + "PlayButton");
		Host.Wait(2);
	}

	protected static void CloseTutorial()
	{
		Click(Tutorial + "TextBox/OkButton");
	}

	/// <summary>The map's enabled stage icon (arcade) or its top route (endless).</summary>
	protected static void EnterStage()
	{
		GameObject icons = Go(Map + "ProgressSlider/MapIcons");
		if (icons.activeInHierarchy)
		{
			foreach (Transform icon in icons.transform)
				if (icon.GetComponent<UIButton>().isEnabled && !icon.name.StartsWith("0 ")) { Click(Map + "ProgressSlider/MapIcons/" + icon.name); break; }
		}
		else Click(Map + (DataGlobals.Instance.GetCurrentStageId().StartsWith("0-") || DataGlobals.Instance.GetCurrentStageId().StartsWith("-") ? "Map/MapItemBottom" : "Map/MapItemTop"));
		Host.Wait(1);
	}

	/// <summary>Spends the memory budget on redeals and one try, then opens the battle.</summary>
	protected static void SkipMemory()
	{
		CloseTutorial();
		for (int i = 0; i < 4; i++) { Click(Slots + "DealButton"); Host.Wait(1.2f); }
		Click(Slots + "Grid0/Card0");
		Click(Slots + "Grid0/Card2");
		Host.Wait(5);
		Click(Slots + "ReadyPopup/ReadyButton");
		Host.Wait(1);
		CloseTutorial();
	}

	/// <summary>Deals, puts the given cards (suit sprite, symbol) in the rows and holds them all, then deals again.</summary>
	protected static void DealRows(params string[][] rows)
	{
		Click(Battle + "MiniSlots/DealButton");
		Host.Wait(1.5f);
		for (int col = 0; col < 5; col++)
			for (int row = 0; row < 3; row++)
			{
				string path = Battle + "MiniSlots/Grid" + col + "/Card" + row;
				if (row < rows.Length)
				{
					string[] card = rows[row][col].Split(' ');
					PaneSlotItem item = Go(path).GetComponent<PaneSlotItem>();
					item.SetSlotIcon(card[0]);
					item.SetLabel(card[1]);
				}
				Click(path);
			}
		Click(Battle + "MiniSlots/DealButton");
	}

	protected static readonly string[] RoyalFlush = { "spade00 10", "spade00 J", "spade00 Q", "spade00 K", "spade00 A" };
	protected static readonly string[] Nothing = { "heart00 2", "club00 4", "spade00 6", "heart00 8", "diamond00 J" };
	protected const string Bonus = Cam + "Container_Top/Container_Bonus/";

	/// <summary>From the map: the next stage, its memory match, and a royal straight flush.</summary>
	protected static void WinBattle()
	{
		EnterStage();
		SkipMemory();
		DealRows(RoyalFlush, Nothing, Nothing);
		Host.Wait(14);
	}

	public void Dispose()
	{
		File.Delete(_prefs);
		Assert.Empty(Host.Exceptions.Select(e => e.ToString()));
	}
}
