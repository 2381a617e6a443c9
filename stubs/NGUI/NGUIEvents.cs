// Stand-in for NGUI's event system (UICamera, UIButton, UIEventListener, EventDelegate) and its drag
// helpers (UIDraggableCamera, UIDragCamera, UIDragObject), written for this project's callers.
//
// The host feeds the finger in through UICamera's static methods; each sends NGUI's messages to the
// named object with SendMessage (DontRequireReceiver), so scripts and UIEventListener get them:
//   UICamera.Press(go, screenPos)    OnPress(true) to go; go becomes the pressed object
//   UICamera.Drag(go, delta)         OnDrag(delta) to go (delta in screen pixels); a drag of the
//                                    pressed object means its release is no click
//   UICamera.Release(go, screenPos)  OnPress(false) to the pressed object (go when none), then
//                                    OnClick to it if released on it without dragging, or OnDrop(pressed)
//                                    to go if released elsewhere
//   UICamera.Tap(go, screenPos)      Press then Release: a click
// Each returns false and sends nothing when no finger could reach go (UICamera.CanReach): go is
// inactive, its collider is disabled, or the UICameras that see its layer are all switched off
// (useTouch and useMouse false, or disabled). With no active UICamera every object is reachable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public bool useMouse = true;
	public bool useTouch = true;

	static GameObject pressed;
	static bool dragged;

	/// <summary>Whether a finger could touch the object now.</summary>
	public static bool CanReach(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		var col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		var cams = FindObjectsOfType<UICamera>();
		if (cams.Length == 0) return true;
		int mask = 1 << go.layer;
		return cams.Any(c => c.enabled && (c.useTouch || c.useMouse) && (c.camera == null || (c.camera.cullingMask & mask) != 0));
	}

	static void Notify(GameObject go, string message, object arg)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	public static bool Press(GameObject go, Vector2 screenPos)
	{
		if (!CanReach(go)) return false;
		pressed = go;
		dragged = false;
		Notify(go, "OnPress", true);
		return true;
	}

	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!CanReach(go)) return false;
		if (go == pressed && delta != Vector2.zero) dragged = true;
		Notify(go, "OnDrag", delta);
		return true;
	}

	public static bool Release(GameObject go, Vector2 screenPos)
	{
		var target = ReferenceEquals(pressed, null) ? go : pressed;
		bool click = !dragged && target == go;
		pressed = null;
		dragged = false;
		if (target == null || !target.activeInHierarchy) return false;
		Notify(target, "OnPress", false);
		if (click && CanReach(go)) Notify(go, "OnClick", null);
		else if (go != target && CanReach(go)) Notify(go, "OnDrop", target);
		return true;
	}

	public static bool Tap(GameObject go, Vector2 screenPos)
	{
		if (!Press(go, screenPos)) return false;
		return Release(go, screenPos);
	}
}

/// <summary>Runs its onClick list when clicked, while enabled.</summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Enabled and its collider (if any) on; setting it switches the collider.</summary>
	public bool isEnabled
	{
		get
		{
			var col = collider;
			return enabled && (col == null || col.enabled);
		}
		set
		{
			var col = collider;
			if (col != null) col.enabled = value;
			else enabled = value;
		}
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

/// <summary>Code's way to hear an object's events: UIEventListener.Get(go).onClick += ...</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject obj);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;
	public ObjectDelegate onDrop;

	public static UIEventListener Get(GameObject go)
	{
		return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
	}

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	void OnDrop(GameObject obj) { if (onDrop != null) onDrop(gameObject, obj); }
}

/// <summary>
/// One entry of a click or finish list: a method named on a script (found by reflection, public or
/// not, with no parameter or one, which gets its type's default), or a callback given by code.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	[NonSerialized] Callback callback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { callback = call; }
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	bool Matches(Callback call) { return callback != null && callback.Equals(call); }

	public bool Execute()
	{
		if (callback != null)
		{
			callback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		MethodInfo m = null;
		for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
			m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(x => x.Name == methodName && x.GetParameters().Length <= 1)
				.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
		if (m == null)
		{
			Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
			return false;
		}
		var ps = m.GetParameters();
		var args = ps.Length == 0 ? new object[0] : new[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
		try { m.Invoke(target, args); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		return true;
	}

	/// <summary>Runs every entry of the list, in order (entries added meanwhile wait for the next run).</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (var d in list.ToList())
		{
			if (d == null) continue;
			try { d.Execute(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		var existing = list.FirstOrDefault(d => d != null && d.Matches(callback));
		if (existing != null) return existing;
		var ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list != null && list.RemoveAll(d => d != null && d.Matches(callback)) > 0;
	}
}

/// <summary>
/// A camera moved by finger drags (Drag), gliding on after release by its momentum and springing back
/// inside rootForBounds' widgets when it ends outside. currentMomentum points the way the finger went,
/// in local units: the camera will still glide by -currentMomentum (it dies down while the finger holds).
/// </summary>
public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;
	public Vector2 scale = Vector2.one;
	public float momentumAmount = 35f;
	public Vector2 currentMomentum;
	bool pressed;

	/// <summary>A finger down stops the glide and any spring; a finger up lets the camera glide or spring back.</summary>
	public void Press(bool isPressed)
	{
		pressed = isPressed;
		if (isPressed)
		{
			currentMomentum = Vector2.zero;
			var sp = GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
		}
		else if (ConstrainToBounds())
		{
			currentMomentum = Vector2.zero;
		}
	}

	/// <summary>The finger moved delta screen pixels: the view follows it.</summary>
	public void Drag(Vector2 delta)
	{
		var move = new Vector2(delta.x * scale.x, delta.y * scale.y) * NGUITools.PixelSize(gameObject);
		transform.localPosition -= new Vector3(move.x, move.y, 0f);
		currentMomentum = Vector2.Lerp(currentMomentum, move * (momentumAmount * 0.01f), 0.5f);
	}

	void Update()
	{
		if (currentMomentum == Vector2.zero) return;
		var step = currentMomentum * (1f - Mathf.Exp(-9f * Time.unscaledDeltaTime));
		currentMomentum -= step;
		if (pressed) return; // a held finger only damps the momentum
		transform.localPosition -= new Vector3(step.x, step.y, 0f);
		if (currentMomentum.magnitude < 0.5f || ConstrainToBounds()) currentMomentum = Vector2.zero;
	}

	/// <summary>Springs the camera back when the screen shows past the bounds; true if it had to.</summary>
	bool ConstrainToBounds()
	{
		if (rootForBounds == null || transform.parent == null) return false;
		Bounds b;
		if (!NGUITools.WidgetBounds(transform.parent, rootForBounds, out b)) return false;
		float h = NGUITools.PixelSize(gameObject) * Screen.height;
		var half = new Vector2(h * Screen.width / Screen.height, h) * 0.5f;
		var pos = transform.localPosition;
		var target = pos;
		if (scale.x != 0f) target.x = Fit(pos.x, b.min.x + half.x, b.max.x - half.x);
		if (scale.y != 0f) target.y = Fit(pos.y, b.min.y + half.y, b.max.y - half.y);
		if ((target - pos).sqrMagnitude < 0.0001f) return false;
		SpringPosition.Begin(gameObject, target, 13f);
		return true;
	}

	static float Fit(float value, float min, float max)
	{
		if (min > max) return (min + max) * 0.5f;
		return Mathf.Clamp(value, min, max);
	}
}

/// <summary>Passes presses and drags on its object to a draggable camera, while enabled.</summary>
public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnPress(bool isPressed)
	{
		if (enabled && draggableCamera != null) draggableCamera.Press(isPressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggableCamera != null) draggableCamera.Drag(delta);
	}
}

/// <summary>Moves target (its own transform when unset) with the drags on its object, along dragMovement.</summary>
public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public Vector3 dragMovement = Vector3.one;

	void OnDrag(Vector2 delta)
	{
		if (!enabled) return;
		var t = target != null ? target : transform;
		var move = delta * NGUITools.PixelSize(gameObject);
		t.localPosition += new Vector3(move.x * dragMovement.x, move.y * dragMovement.y, 0f);
	}
}
