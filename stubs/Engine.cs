// Stand-in for the game engine's object model (namespace UnityEngine): objects, components,
// transforms, the lifecycle and coroutines. Not the engine itself:
// nothing is drawn, and the world is one static scene driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object o) { World.DestroyLater(o, 0f); }
		public static void Destroy(Object o, float t) { World.DestroyLater(o, t); }
		public static void DestroyImmediate(Object o) { World.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o) { World.Keep(o); }

		public static Object Instantiate(Object original) { return World.Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = World.Clone(original, null);
			GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
			// Only the position is applied here and the rotation argument is ignored, whereas
			// Unity also sets the clone's rotation.
			if (go != null) go.transform.position = position;
			return copy;
		}
	}

	public class UnityException : Exception { }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool isAsset;
		internal bool kept;
		public Transform transform { get; }

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			transform = new Transform();
			transform.Bind(this);
			components.Add(transform);
			if (!asset) World.roots.Add(this);
		}

		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			if (!isAsset && was != activeInHierarchy) World.ActiveChanged(this, value);
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			Component found = components.FirstOrDefault(c => type.IsInstanceOfType(c));
			// When the object has no component of the type, this stub falls back to World.Attach
			// and returns its result, where Unity's GetComponent returns null.
			return found ?? World.Attach(this, type, true);
		}
		public T AddComponent<T>() where T : Component { return (T)World.Attach(this, typeof(T), false); }

		internal T FindComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public static GameObject Find(string path) { return World.Find(path); }
	}

	public class Component : Object
	{
		GameObject _gameObject;
		internal bool awoken, started, sceneLoaded;
		internal void Bind(GameObject go) { _gameObject = go; }

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (awoken && gameObject.activeInHierarchy) World.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = World.FindMethod(GetType(), methodName);
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value ?? m.GetParameters()[0].DefaultValue };
			return World.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(string methodName) { World.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { World.StopCoroutines(this, null); }
		public void Invoke(string methodName, float time) { World.Invoke(this, methodName, time); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal float resumeAt;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		/// <summary>Angles recorded by RotateAroundLocal; nothing uses them.</summary>
		public float recordedAngle;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 world = position;
				Vector3 scale = lossyScale;
				SetParentOnly(value);
				position = world;
				Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		internal void SetParentOnly(Transform value)
		{
			bool was = gameObject.activeInHierarchy;
			if (_parent != null) _parent.children.Remove(this);
			else World.roots.Remove(gameObject);
			_parent = value;
			if (_parent != null) _parent.children.Add(this);
			else if (!gameObject.isAsset) World.roots.Add(gameObject);
			if (!gameObject.isAsset && was != gameObject.activeInHierarchy) World.ActiveChanged(gameObject, !was);
		}

		public Vector3 lossyScale
		{
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = Vector3.Scale(localScale, p) + localPosition;
			return _parent == null ? local : _parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = (_parent == null ? p : _parent.InverseTransformPoint(p)) - localPosition;
			return new Vector3(Div(local.x, localScale.x), Div(local.y, localScale.y), Div(local.z, localScale.z));
		}

		/// <summary>
		/// The axis is ignored and neither rotation nor position changes, since this Transform
		/// keeps no rotation at all; Unity turns the transform about the local axis.
		/// </summary>
		public void RotateAroundLocal(Vector3 axis, float angle) { recordedAngle += angle; }

		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		/// <summary>Finds the child on a '/' path, or materializes a blank active one there.</summary>
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (next == null)
				{
					// Unity's FindChild returns null for a missing path, but here each missing
					// step becomes a new empty object, an asset when this one is, with no
					// component but its Transform.
					GameObject go = new GameObject(part, gameObject.isAsset);
					go.transform.SetParentOnly(t);
					next = go.transform;
				}
				t = next;
			}
			return t;
		}
	}
}
