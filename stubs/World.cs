// Stand-in for the engine's scene runtime: attaching components with their blank serialized
// references, the lifecycle callbacks, coroutines, Invoke, destruction, cloning and scene reload.
// Every callback that throws is logged and recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(float at, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)>();
		static readonly List<(float at, Object target)> destroys = new List<(float, Object)>();
		static readonly List<Component> sceneStarts = new List<Component>();
		internal static Action sceneLoader;
		internal static bool reloadPending;
		internal static readonly List<Exception> Exceptions = new List<Exception>();

		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo found))
				methods[(type, name)] = found = LookUp(type, name);
			return found;
		}

		static MethodInfo LookUp(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(All | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
				if (m != null) return m;
			}
			return null;
		}

		internal static void Record(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		/// <summary>Calls a lifecycle or message method by name, if the component has it.</summary>
		internal static void Call(Component c, string method, params object[] args)
		{
			MethodInfo m = FindMethod(c.GetType(), method);
			if (m == null || m.GetParameters().Length != args.Length) return;
			try { m.Invoke(c, args); }
			catch (Exception e) { Record(e); }
		}

		/// <summary>GetComponent attaches as a scene component; AddComponent follows the engine's rules.</summary>
		internal static Component Attach(GameObject go, Type type, bool fromScene)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.Bind(go);
			go.components.Add(c);
			FillReferences(c);
			if (go.isAsset) return c;
			c.sceneLoaded = fromScene;
			if (fromScene || go.activeInHierarchy) Awake(c);
			if (fromScene) sceneStarts.Add(c);
			return c;
		}

		/// <summary>
		/// Public reference fields left null are filled here. A GameObject field gets the shared
		/// blank prefab named after the field. A field of a concrete component type gets a new
		/// component of that type, attached to the same object as if loaded with the scene. Unity
		/// leaves a reference that was never assigned null.
		/// </summary>
		static void FillReferences(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(c) != null) continue;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, Prefab(f.Name));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
					f.SetValue(c, Attach(c.gameObject, f.FieldType, true));
			}
		}

		static void Awake(Component c)
		{
			c.awoken = true;
			if (!(c is MonoBehaviour)) return;
			Call(c, "Awake");
			if (!c.destroyed && c.gameObject.activeInHierarchy && ((Behaviour)c).enabled) Call(c, "OnEnable");
		}

		/// <summary>The shared blank prefab asset of that name, not in the scene.</summary>
		internal static GameObject Prefab(string name)
		{
			if (!prefabs.TryGetValue(name, out GameObject go)) prefabs[name] = go = new GameObject(name, true);
			return go;
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (GameObject o in ActiveHierarchy(go).ToList())
			{
				foreach (Component c in o.components.ToList())
				{
					if (!(c is MonoBehaviour mb) || c.destroyed) continue;
					if (nowActive)
					{
						if (!c.awoken) Awake(c);
						else if (mb.enabled) Call(c, "OnEnable");
					}
					else if (c.awoken)
					{
						StopCoroutines(mb, null);
						if (mb.enabled) Call(c, "OnDisable");
					}
				}
			}
		}

		static IEnumerable<GameObject> Hierarchy(GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.children.ToList())
				foreach (GameObject o in Hierarchy(t.gameObject)) yield return o;
		}

		static IEnumerable<GameObject> ActiveHierarchy(GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.children.ToList())
				if (t.gameObject.activeSelfValue)
					foreach (GameObject o in ActiveHierarchy(t.gameObject)) yield return o;
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return roots.ToList().SelectMany(Hierarchy);
		}

		internal static GameObject Find(string path)
		{
			string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
			// A root that is not found is created under that name. Unity's GameObject.Find instead
			// gives null for a missing object.
			GameObject root = roots.FirstOrDefault(r => r.name == parts[0]) ?? new GameObject(parts[0]);
			return parts.Length == 1 ? root : root.transform.FindChild(parts[1]).gameObject;
		}

		// ---------------- coroutines and Invoke ----------------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
				object y = co.routine.Current;
				// Only WaitForSeconds delays here; any other yielded value resumes on the next
				// frame. Unity instead waits for a yielded coroutine to finish, and
				// WaitForEndOfFrame resumes later in the same frame.
				co.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds - 1e-4f : Time.time + 1e-4f;
			}
			catch (Exception e) { co.done = true; Record(e); }
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner && (name == null || co.name == name)) co.done = true;
		}

		internal static void Invoke(MonoBehaviour target, string method, float delay)
		{
			invokes.Add((Time.time + delay - 1e-4f, target, method));
		}

		// ---------------- destruction and cloning ----------------
		internal static void DestroyLater(Object o, float t)
		{
			if (!ReferenceEquals(o, null)) destroys.Add((Time.time + t - 1e-4f, o));
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is Component c && !(c is Transform))
			{
				Kill(c);
				c.gameObject.components.Remove(c);
				return;
			}
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go == null) { o.destroyed = true; return; }
			foreach (GameObject x in Hierarchy(go).ToList())
				foreach (Component comp in x.components.ToList()) Kill(comp);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			roots.Remove(go);
			foreach (GameObject x in Hierarchy(go).ToList()) x.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && c.awoken)
			{
				StopCoroutines(mb, null);
				if (c.gameObject.activeInHierarchy && mb.enabled) Call(c, "OnDisable");
				Call(c, "OnDestroy");
			}
			c.destroyed = true;
		}

		internal static void Keep(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.kept = true;
		}

		internal static Object Clone(Object original, Transform parent)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject copy = CopyTree(source, map);
			if (parent != null) copy.transform.SetParentOnly(parent);
			foreach (var pair in map.ToList())
			{
				if (!(pair.Key is Component from) || from is Transform) continue;
				Component to = (Component)pair.Value;
				// Only public fields are carried to the copy here. Unity's Instantiate also copies
				// private fields marked SerializeField, which stay at their defaults in this
				// stub's clones.
				foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					object v = f.GetValue(from);
					if (v is IList list && v.GetType().IsGenericType)
					{
						IList copyList = (IList)Activator.CreateInstance(v.GetType());
						foreach (object item in list) copyList.Add(item != null && map.TryGetValue(item, out object m) ? m : item);
						v = copyList;
					}
					f.SetValue(to, v != null && map.TryGetValue(v, out object mapped) ? mapped : v);
				}
			}
			foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				if (c.gameObject.activeInHierarchy) Awake(c);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.activeSelfValue = source.activeSelfValue;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.Bind(copy);
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map).transform.SetParentOnly(copy.transform);
			return copy;
		}

		// ---------------- the frame ----------------
		internal static void Frame()
		{
			Time.Advance();
			StartAdded();
			foreach (Component c in Behaviours().ToList())
				if (!c.destroyed && IsLive(c)) Call(c, "Update");
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done || co.resumeAt > Time.time) continue;
				if (co.owner.destroyed) { co.done = true; continue; }
				Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
			foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
			{
				invokes.Remove(inv);
				if (!inv.target.destroyed) Call(inv.target, inv.method);
			}
			foreach (Component c in Behaviours().ToList())
				if (!c.destroyed && IsLive(c)) Call(c, "LateUpdate");
			EndOfFrame();
		}

		/// <summary>Starts the enabled components added since the last step.</summary>
		internal static void StartAdded()
		{
			foreach (Component c in Behaviours().Where(c => !c.started && !c.sceneLoaded).ToList())
				Start(c);
		}

		static bool IsLive(Component c)
		{
			return c.awoken && c.started && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy;
		}

		static IEnumerable<Component> Behaviours()
		{
			return SceneObjects().SelectMany(o => o.components.ToList()).Where(c => c is MonoBehaviour && c.awoken);
		}

		static void Start(Component c)
		{
			if (c.started || c.destroyed) return;
			if (!c.sceneLoaded && (!c.gameObject.activeInHierarchy || !((Behaviour)c).enabled)) return;
			c.started = true;
			Call(c, "Start");
		}

		/// <summary>Scene components start at the end of the step that materialized them.</summary>
		internal static void EndOfFrame()
		{
			while (sceneStarts.Count > 0)
			{
				List<Component> batch = sceneStarts.ToList();
				sceneStarts.Clear();
				foreach (Component c in batch) if (c is MonoBehaviour) Start(c); else c.started = true;
			}
			foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
			{
				destroys.Remove(d);
				DestroyNow(d.target);
			}
			if (reloadPending)
			{
				reloadPending = false;
				foreach (GameObject root in roots.ToList()) if (!root.kept) DestroyNow(root);
				sceneLoader?.Invoke();
				EndOfFrame();
			}
		}

		internal static void Message(string method, params object[] args)
		{
			foreach (Component c in Behaviours().ToList())
				if (!c.destroyed && c.gameObject.activeInHierarchy) Call(c, method, args);
		}

		/// <summary>Empties the world: a fresh process, as far as the engine is concerned.</summary>
		internal static void Clear()
		{
			roots.Clear(); prefabs.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			sceneStarts.Clear(); Exceptions.Clear(); reloadPending = false; sceneLoader = null;
			Time.Reset();
		}
	}
}
