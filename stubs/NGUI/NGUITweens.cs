// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha, TweenRotation),
// SpringPosition and UIPlayTween, written for this project's callers. A tween runs while it is enabled:
// each Update moves its factor by the frame's time (unscaled when ignoreTimeScale) over its duration,
// after its delay; a Once tween ends exactly at `to` (at `from` when played in reverse), switches
// itself off and runs onFinished, then eventReceiver's callWhenFinished.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AnimationOrTween;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
	public enum Trigger { OnClick, OnPress, OnPressTrue, OnPressFalse }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	float factor;
	float sign = 1f;
	bool started;
	float startTime;
	internal readonly List<Action> whenFinished = new List<Action>();

	/// <summary>How far along the tween is, 0 (from) to 1 (to).</summary>
	public float tweenFactor { get { return factor; } set { factor = Mathf.Clamp01(value); } }

	/// <summary>Which way the last play went.</summary>
	public Direction direction { get { return sign < 0f ? Direction.Reverse : Direction.Forward; } }

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!started)
		{
			started = true;
			startTime = now + delay;
		}
		if (now + 1e-5f < startTime) return;

		factor += (duration > 0f ? delta / duration : 1f) * sign;
		if (style == Style.Loop)
		{
			if (factor > 1f || factor < 0f) factor -= Mathf.Floor(factor);
		}
		else if (style == Style.PingPong)
		{
			if (factor > 1f)
			{
				factor = 1f - (factor - Mathf.Floor(factor));
				sign = -sign;
			}
			else if (factor < 0f)
			{
				factor = -factor;
				factor -= Mathf.Floor(factor);
				sign = -sign;
			}
		}
		if (style == Style.Once && (sign > 0f ? factor >= 1f : factor <= 0f))
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);
			Finish();
		}
		else Sample(factor, false);
	}

	void Finish()
	{
		started = false;
		enabled = false;
		EventDelegate.Execute(onFinished);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		var once = whenFinished.ToList();
		whenFinished.Clear();
		foreach (var a in once) a();
	}

	public void Play(bool forward)
	{
		sign = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Plays the other way from where it stands (forward from the start).</summary>
	public void Toggle()
	{
		sign = factor > 0f ? -sign : 1f;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction (from, or to when reversed), delay included.</summary>
	public void ResetToBeginning()
	{
		started = false;
		factor = sign < 0f ? 1f : 0f;
		Sample(factor, false);
	}

	/// <summary>Sets the value for the given factor through the tween's method.</summary>
	public void Sample(float f, bool isFinished)
	{
		f = Mathf.Clamp01(f);
		float v = f;
		if (f > 0f && f < 1f)
		{
			switch (method)
			{
				case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f)); break;
				case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * f); break;
				case Method.EaseInOut: v = f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI); break;
				case Method.BounceIn: v = 1f - Bounce(1f - f); break;
				case Method.BounceOut: v = Bounce(f); break;
			}
		}
		OnUpdate(v, isFinished);
	}

	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	protected abstract void OnUpdate(float f, bool isFinished);

	/// <summary>The object's tween of type T (added when missing), set to play once forward from the start.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		var comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.started = false;
		comp.factor = 0f;
		comp.sign = 1f;
		comp.style = Style.Once;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	/// <summary>Ends a Begin at once when its duration is zero.</summary>
	protected void EndIfInstant()
	{
		if (duration > 0f) return;
		Sample(1f, true);
		enabled = false;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f, bool isFinished) { transform.localPosition = from * (1f - f) + to * f; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		var t = Begin<TweenPosition>(go, duration);
		t.from = go.transform.localPosition;
		t.to = pos;
		t.EndIfInstant();
		return t;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f, bool isFinished) { transform.localScale = from * (1f - f) + to * f; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		var t = Begin<TweenScale>(go, duration);
		t.from = go.transform.localScale;
		t.to = scale;
		t.EndIfInstant();
		return t;
	}
}

/// <summary>Fades the alpha of the widget or panel on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float f, bool isFinished)
	{
		var rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = from * (1f - f) + to * f;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		var t = Begin<TweenAlpha>(go, duration);
		var rect = go.GetComponent<UIRect>();
		t.from = rect != null ? rect.alpha : 1f;
		t.to = alpha;
		t.EndIfInstant();
		return t;
	}
}

/// <summary>Turns the object between two sets of euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f, bool isFinished) { transform.localRotation = Quaternion.Euler(from * (1f - f) + to * f); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		var t = Begin<TweenRotation>(go, duration);
		t.from = go.transform.localEulerAngles;
		t.to = rot.eulerAngles;
		t.EndIfInstant();
		return t;
	}
}

/// <summary>Pulls the object to target, faster with more strength; when there, switches off and reports.</summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength = 10f;
	public bool worldSpace;
	public bool ignoreTimeScale;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		var pos = worldSpace ? transform.position : transform.localPosition;
		pos = Vector3.Lerp(pos, target, 1f - Mathf.Exp(-strength * dt));
		bool done = (pos - target).sqrMagnitude < 0.01f;
		if (done) pos = target;
		if (worldSpace) transform.position = pos;
		else transform.localPosition = pos;
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		var sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>
/// Plays the tweens of tweenGroup on tweenTarget (its own object when unset; with its active children's
/// when includeChildren) on its trigger or on Play, and runs onFinished once all of them have ended.
/// </summary>
public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay;
	public bool includeChildren;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	int playId;
	int running;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Play(true);
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnPress) Play(isPressed);
		else if ((trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed)) Play(true);
	}

	public void Play(bool forward)
	{
		var go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.activeInHierarchy) return;
		var tweens = (includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>())
			.Where(t => t.tweenGroup == tweenGroup).ToList();
		int id = ++playId;
		running = tweens.Count;
		if (tweens.Count == 0)
		{
			EventDelegate.Execute(onFinished);
			return;
		}
		bool fwd = playDirection == Direction.Reverse ? !forward : forward;
		foreach (var tw in tweens)
		{
			tw.whenFinished.Add(() =>
			{
				if (id == playId && --running == 0) EventDelegate.Execute(onFinished);
			});
			if (playDirection == Direction.Toggle) tw.Toggle();
			else
			{
				tw.Play(fwd);
				if (resetOnPlay) tw.ResetToBeginning();
			}
		}
	}
}
