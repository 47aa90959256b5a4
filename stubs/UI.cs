// Stand-in for the UI library (UI* widgets, EventDelegate, NGUITools, NGUIText, tweens). Widgets
// hold their values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only the callback is kept here; NGUI's EventDelegate can also hold a target and method name, and
/// can remove itself after one call.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();
	readonly Callback _callback;
	EventDelegate(Callback callback) { _callback = callback; }

	/// <summary>Adds the callback once: the same delegate twice is one entry.</summary>
	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if (list.Any(e => e._callback.Equals(callback))) return;
		list.Add(new EventDelegate(callback));
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate e in list.ToList()) e._callback();
	}
}

/// <summary>Anything with an alpha that TweenAlpha can fade.</summary>
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
	public override float alpha { get { return color.a; } set { color.a = value; } }
	public void SetDimensions(int w, int h) { width = w; height = h; }
	/// <summary>No art here, so the size stays as it is.</summary>
	public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = string.Empty;
	public int framesPerSecond = 30;
	public bool loop = true;
	public void Reset() { }
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;

	void OnClick()
	{
		if (enabled && isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public int group;
	public bool optionCanBeNone;
	bool _value;

	public bool value
	{
		get { return _value; }
		set
		{
			if (_value == value) return;
			_value = value;
			if (value && group != 0)
				foreach (UIToggle other in World.SceneObjects().SelectMany(o => o.components.OfType<UIToggle>()).ToList())
					if (other != this && other.group == group) other.value = false;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick()
	{
		if (!enabled) return;
		if (_value && group != 0 && !optionCanBeNone) return;
		value = !_value;
	}
}

public class UISlider : UIRect
{
	public delegate void OnDragFinished();
	public OnDragFinished onDragFinished;
	public int numberOfSteps;
	float _value, _alpha = 1f;
	/// <summary>Clamped to 0..1 and, with more than one step, held on the nearest of numberOfSteps even positions.</summary>
	public float value
	{
		get { return _value; }
		set
		{
			_value = float.IsNaN(value) ? 0f : Mathf.Clamp01(value);
			if (numberOfSteps > 1) _value = (float)Math.Round(_value * (numberOfSteps - 1)) / (numberOfSteps - 1);
		}
	}
	public override float alpha { get { return _alpha; } set { _alpha = value; } }
}

public class UIGrid : MonoBehaviour
{
	/// <summary>
	/// This stub only stores the flag. NGUI's UIGrid lays its children out again on its next update
	/// when the flag is set, then clears it. Here children keep their positions and the flag stays
	/// true.
	/// </summary>
	public bool repositionNow;
}

public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject;
	/// <summary>
	/// This stub only records the target. NGUI's UICenterOnChild also moves the scroll view so that
	/// the target ends up centered.
	/// </summary>
	public void CenterOn(Transform target) { centeredObject = target.gameObject; }
	/// <summary>
	/// NGUI's Recenter picks the child nearest the panel's center. This stub keeps whatever is
	/// already centered, otherwise takes the first child, and with no children leaves it null.
	/// </summary>
	public void Recenter()
	{
		if (transform.childCount > 0 && centeredObject == null) centeredObject = transform.GetChild(0).gameObject;
	}
}

/// <summary>
/// This is an empty component; NGUI's UICenterOnClick centers the clicked object.
/// </summary>
public class UICenterOnClick : MonoBehaviour { }

public class UIScrollView : MonoBehaviour { }

public static class NGUITools
{
	/// <summary>Instantiates the prefab (a blank object if null) under parent, at local zero, scale one.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab == null ? new GameObject("GameObject") : (GameObject)World.Clone(prefab, parent.transform);
		if (prefab == null) go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}
}

public static class NGUIText
{
	/// <summary>Reads rrggbb at offset.</summary>
	public static Color ParseColor(string text, int offset)
	{
		int Hex(int i) { return Convert.ToInt32(text.Substring(offset + i, 2), 16); }
		return new Color(Hex(0) / 255f, Hex(2) / 255f, Hex(4) / 255f);
	}
}

public abstract class UITweener : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public float duration = 1f;
	public float delay;
	float _elapsed;
	bool _playing;

	protected abstract void Sample(float t);
	protected abstract void Finish();

	public void Play()
	{
		_elapsed = 0f;
		_playing = true;
	}

	void Update()
	{
		if (!_playing) return;
		_elapsed += Time.deltaTime;
		if (_elapsed < delay) return;
		float t = duration <= 0f ? 1f : (_elapsed - delay) / duration;
		if (t < 1f) { Sample(t); return; }
		_playing = false;
		Finish();
		EventDelegate.Execute(onFinished);
	}

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.FindComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.delay = 0f;
		tween.Play();
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}

	protected override void Sample(float t) { transform.localPosition = Vector3.Lerp(from, to, t); }
	protected override void Finish() { transform.localPosition = to; }
}

public class TweenAlpha : UITweener
{
	public float from, to;

	UIRect Target { get { return gameObject.FindComponent<UIRect>(); } }
	float Current { get { return Target != null ? Target.alpha : to; } set { if (Target != null) Target.alpha = value; } }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.Current;
		tween.to = alpha;
		return tween;
	}

	protected override void Sample(float t) { Current = from + (to - from) * t; }
	protected override void Finish() { Current = to; }
}
