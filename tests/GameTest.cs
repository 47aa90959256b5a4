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
	protected static GameObject Go(string path) { return Host.Lookup(path.StartsWith("UI Root") ? path : Cam + path); }
	protected static bool Active(string path) { GameObject go = Go(path); return go != null && go.activeInHierarchy; }
	protected static string Label(string path) { return Go(path).GetComponent<UILabel>().text; }
	protected static string Sprite(string path) { return Go(path).GetComponent<UISprite>().spriteName; }

	public void Dispose()
	{
		File.Delete(_prefs);
		Assert.Empty(Host.Exceptions.Select(e => e.ToString()));
	}
}
