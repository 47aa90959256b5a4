// Stand-in for the engine's services (namespace UnityEngine): time, logging, the application,
// PlayerPrefs in a file, Resources from files beside the program, and the devices, which only print.
// Not the engine: there is no screen, speaker or pointer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public const float step = 1f / 60f;
		static int _frames;
		public static float time { get { return _frames * step; } }
		/// <summary>
		/// Time here is the frame count times a fixed 1/60 s step, so deltaTime never varies and
		/// time moves only when the host steps frames, unlike Unity's measured frame time.
		/// </summary>
		public static float deltaTime { get { return step; } }
		internal static void Advance() { _frames++; }
		internal static void Reset() { _frames = 0; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }
		public static bool isLoadingLevel { get { return false; } }
		public static string loadedLevelName { get { return "Main"; } }
		public static float GetStreamProgressForLevel(string levelName) { return 1f; }
		/// <summary>Reloads the scene at the end of this frame through the registered loader.</summary>
		public static void LoadLevel(int index) { World.reloadPending = true; }
		/// <summary>
		/// Only prints a line and the program keeps running, while Unity's Application.Quit ends a
		/// built player.
		/// </summary>
		public static void Quit() { Console.WriteLine("Application.Quit"); }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Returns the machine name, not the per-device identifier Unity provides.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
	}

	public static class Input
	{
		/// <summary>
		/// Always the origin, and GetMouseButtonDown is always false, so no pointer input reaches
		/// the game in this stub.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButtonDown(int button) { return false; }
	}

	/// <summary>Kept in a text file: GAME_PLAYERPREFS names it, else PlayerPrefs.txt beside the program.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;

		static string FilePath
		{
			get
			{
				return Environment.GetEnvironmentVariable("GAME_PLAYERPREFS")
					?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
			}
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) _values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
				}
				return _values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static int GetInt(string key)
		{
			return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
		}
		public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
		public static string GetString(string key) { return Values.TryGetValue(key, out string v) ? v : string.Empty; }
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}
		/// <summary>Forgets what is in memory, so the next read loads the file again.</summary>
		internal static void Reload() { _values = null; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public class AudioClip : Object
	{
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
	}

	/// <summary>Loads Resources/&lt;path&gt;.&lt;ext&gt; beside the program; a missing file gives null.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			if (_loaded.TryGetValue(path, out Object cached)) return cached;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName(path);
			Object asset = null;
			if (File.Exists(file + ".csv")) asset = new TextAsset { name = name, text = File.ReadAllText(file + ".csv") };
			else if (File.Exists(file + ".txt")) asset = new TextAsset { name = name, text = File.ReadAllText(file + ".txt") };
			else if (File.Exists(file + ".wav")) asset = new AudioClip { name = name };
			else if (File.Exists(file + ".prefab")) asset = new GameObject(name, true);
			if (asset != null) _loaded[path] = asset;
			return asset;
		}

		internal static void Clear() { _loaded.Clear(); }
	}

	/// <summary>Prints one line naming the clip instead of sounding it.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		public void Play()
		{
			isPlaying = clip != null;
			Console.WriteLine("Sound: play " + (clip != null ? clip.name : "nothing"));
		}
		public void PlayOneShot(AudioClip oneShot)
		{
			isPlaying = oneShot != null;
			Console.WriteLine("Sound: play once " + (oneShot != null ? oneShot.name : "nothing"));
		}
		public void Stop()
		{
			if (isPlaying) Console.WriteLine("Sound: stop " + (clip != null ? clip.name : "nothing"));
			isPlaying = false;
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Returns the point unchanged, where Unity maps screen pixels through the camera's
		/// projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public class BoxCollider : Behaviour { }

	public class Material : Object
	{
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		public void SetColor(string property, Color color) { _colors[property] = color; }
	}

	public class Renderer : Behaviour
	{
		Material _material;
		public Material sharedMaterial { get { return _material ?? (_material = new Material()); } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];
		public void Clear()
		{
			vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0];
			triangles = new int[0]; colors = new Color[0];
		}
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;
		public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } }
	}
}
