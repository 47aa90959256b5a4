// Stand-in for the engine host's input: load the scene
// through the registered loader, step game time, click, drag, pause, quit and show what the screen
// displays. Used by the start (run/) and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Host
	{
		public static List<Exception> Exceptions { get { return World.Exceptions; } }

		public static void RegisterScene(Action loader) { World.sceneLoader = loader; }

		public static void LoadScene() { World.sceneLoader(); }

		public static GameObject Prefab(string name) { return World.Prefab(name); }

		public static void Wait(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / Time.step));
			for (int i = 0; i < frames; i++) World.Frame();
		}

		/// <summary>The object on that path, without materializing it; null when there is none.</summary>
		public static GameObject Lookup(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			Transform t = World.roots.FirstOrDefault(r => r.name == parts[0])?.transform;
			for (int i = 1; i < parts.Length && t != null; i++)
				t = t.children.FirstOrDefault(c => c.gameObject.name == parts[i]);
			return t?.gameObject;
		}

		/// <summary>Sends OnPress(true), OnPress(false) and OnClick, unless the object can't be clicked.</summary>
		public static bool Click(string path) { return Click(Lookup(path)); }

		public static bool Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			BoxCollider box = go.FindComponent<BoxCollider>();
			UIButton button = go.FindComponent<UIButton>();
			if ((box != null && !box.enabled) || (button != null && (!button.enabled || !button.isEnabled))) return false;
			foreach (Component c in go.components.ToList()) if (c is MonoBehaviour) World.Call(c, "OnPress", true);
			foreach (Component c in go.components.ToList()) if (c is MonoBehaviour) World.Call(c, "OnPress", false);
			foreach (Component c in go.components.ToList()) if (c is MonoBehaviour) World.Call(c, "OnClick");
			return true;
		}

		/// <summary>Drags a slider to the value, then finishes the drag.</summary>
		public static bool Drag(string path, float value)
		{
			UISlider slider = Lookup(path)?.FindComponent<UISlider>();
			if (slider == null || !slider.gameObject.activeInHierarchy) return false;
			slider.value = value;
			try { slider.onDragFinished?.Invoke(); }
			catch (Exception e) { World.Record(e); }
			return true;
		}

		public static void Pause()
		{
			World.Message("OnApplicationPause", true);
			PlayerPrefs.Save();
			World.Message("OnApplicationPause", false);
		}

		/// <summary>Starts what hasn't started yet first: the engine starts a loaded scene before its first frame.</summary>
		public static void Quit()
		{
			World.StartAdded();
			World.EndOfFrame();
			World.Message("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>The active objects under path (all roots when null), with what each displays.</summary>
		public static string Show(string path = null)
		{
			var sb = new StringBuilder();
			IEnumerable<GameObject> tops = path == null ? World.roots.ToList() : new[] { Lookup(path) }.Where(g => g != null);
			foreach (GameObject go in tops) Describe(go, 0, sb);
			return sb.ToString();
		}

		static void Describe(GameObject go, int depth, StringBuilder sb)
		{
			if (!go.activeSelf) return;
			sb.Append(new string(' ', depth * 2)).Append(go.name);
			foreach (Component c in go.components)
			{
				if (c is UILabel l && l.text != string.Empty) sb.Append("  label \"").Append(l.text.Replace("\n", "\\n")).Append('"');
				if (c is UISprite s && s.spriteName != string.Empty) sb.Append("  sprite ").Append(s.spriteName);
				if (c is UIToggle t) sb.Append(t.value ? "  [on]" : "  [off]");
				if (c is UISlider sl) sb.Append("  slider ").Append(sl.value.ToString("0.00"));
				if (c is UIButton b && (!b.enabled || !b.isEnabled)) sb.Append("  (disabled)");
				if (c is UIRect r && r.alpha < 1f) sb.Append("  alpha ").Append(r.alpha.ToString("0.00"));
			}
			sb.Append('\n');
			foreach (Transform child in go.transform.children) Describe(child.gameObject, depth + 1, sb);
		}

		/// <summary>Starts over with an empty world, as a new run of the program would.</summary>
		public static void Reset()
		{
			World.Clear();
			Resources.Clear();
			PlayerPrefs.Reload();
			Social.Reset();
		}
	}
}
