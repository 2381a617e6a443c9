// Stand-in for NGUI's widgets, labels, panels, grid, scroll view, input and popup list (and NGUITools),
// written for this project's callers. Nothing is drawn: each keeps the state its callers set and read;
// UIGrid places its children, UIScrollView moves its panel, UIInput shows its value on its label.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Base of widgets and panels: what TweenAlpha fades.</summary>
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;
	public Pivot pivot = Pivot.Center;

	public override float alpha
	{
		get { return color.a; }
		set { color = new Color(color.r, color.g, color.b, value); }
	}

	/// <summary>The widget's rectangle in its own space: (x, y) is the bottom-left corner.</summary>
	internal Rect LocalRect()
	{
		float px = pivot == Pivot.TopLeft || pivot == Pivot.Left || pivot == Pivot.BottomLeft ? 0f
			: pivot == Pivot.TopRight || pivot == Pivot.Right || pivot == Pivot.BottomRight ? 1f : 0.5f;
		float py = pivot == Pivot.BottomLeft || pivot == Pivot.Bottom || pivot == Pivot.BottomRight ? 0f
			: pivot == Pivot.TopLeft || pivot == Pivot.Top || pivot == Pivot.TopRight ? 1f : 0.5f;
		return new Rect(-px * width, -py * height, width, height);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public Color effectColor = Color.black;
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
	public float fillAmount = 1f;

	/// <summary>Sizes the widget to its sprite's pixels.</summary>
	public void MakePixelPerfect()
	{
		if (sprite2D == null) return;
		width = Mathf.RoundToInt(sprite2D.rect.width);
		height = Mathf.RoundToInt(sprite2D.rect.height);
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : UIRect
{
	[SerializeField] float alphaValue = 1f;
	public int sortingOrder;
	public Vector2 clipOffset;

	public override float alpha
	{
		get { return alphaValue; }
		set { alphaValue = Mathf.Clamp01(value); }
	}

	/// <summary>Rebuilds the panel's draw calls in NGUI; nothing is drawn here.</summary>
	public void Refresh() { }
}

/// <summary>The UI's root: activeHeight is the virtual screen height the UI is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 1280;

	public int activeHeight { get { return manualHeight > 0 ? manualHeight : Screen.height; } }
}

/// <summary>Places its children in cells on Start, Reposition() or repositionNow.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic }
	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;
	public OnReposition onReposition;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>The children in the grid's order (by name when sorted), inactive ones included.</summary>
	List<Transform> Children()
	{
		var list = transform.Cast<Transform>().ToList();
		if (sorting == Sorting.Alphabetic) list = list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
		return list;
	}

	public Transform GetChild(int index) { return Children()[index]; }

	public void AddChild(Transform child)
	{
		child.parent = transform;
		Reposition();
	}

	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (var t in Children())
		{
			if (hideInactive && !t.gameObject.activeSelf) continue;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null) onReposition();
	}
}

/// <summary>Scrolls by moving its transform and shifting its panel's clip the other way.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	Vector3 startPosition;
	Vector2 startClipOffset;

	void Awake()
	{
		startPosition = transform.localPosition;
		var panel = GetComponent<UIPanel>();
		if (panel != null) startClipOffset = panel.clipOffset;
	}

	/// <summary>Back to where the view started, with the clip offset it started with.</summary>
	public void ResetPosition()
	{
		transform.localPosition = startPosition;
		var panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset = startClipOffset;
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		var panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>A finger's drag of delta pixels, along the view's movement.</summary>
	public void Drag(Vector2 delta)
	{
		var d = delta * NGUITools.PixelSize(gameObject);
		if (movement == Movement.Horizontal) d.y = 0f;
		else if (movement == Movement.Vertical) d.x = 0f;
		MoveRelative(new Vector3(d.x, d.y, 0f));
	}
}

/// <summary>Passes the drags on its object to a scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnDrag(Vector2 delta)
	{
		if (enabled && scrollView != null) scrollView.Drag(delta);
	}
}

/// <summary>A text field: value shows on the label (defaultText when empty); the host types through value and Submit.</summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	[SerializeField] string valueText = "";
	[SerializeField] string defaultTextValue = "";

	public string value
	{
		get { return valueText; }
		set
		{
			if (value == null) value = "";
			bool changed = value != valueText;
			valueText = value;
			UpdateLabel();
			if (changed) EventDelegate.Execute(onChange);
		}
	}

	public string text { get { return value; } set { this.value = value; } }

	public string defaultText
	{
		get { return defaultTextValue; }
		set
		{
			defaultTextValue = value;
			UpdateLabel();
		}
	}

	public void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(valueText) ? defaultTextValue : valueText;
	}

	/// <summary>The keyboard's done key: runs the onSubmit list.</summary>
	public void Submit() { EventDelegate.Execute(onSubmit); }
}

/// <summary>A drop-down list: keeps its items and the chosen value, and runs onChange when the value changes.</summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string valueText;

	public string value
	{
		get { return valueText; }
		set
		{
			if (valueText == value) return;
			valueText = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public static class NGUITools
{
	/// <summary>The component on the object or its nearest parent that has one, active or not.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (var t = trans; t != null; t = t.parent)
		{
			var c = t.gameObject.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	/// <summary>Sets the layer of every object under t (not t itself).</summary>
	public static void SetChildLayer(Transform t, int layer)
	{
		foreach (Transform child in t)
		{
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}

	/// <summary>Fits the object's box collider around the widgets under it.</summary>
	public static void UpdateWidgetCollider(GameObject go)
	{
		var box = go == null ? null : go.GetComponent<BoxCollider>();
		if (box == null) return;
		Bounds b;
		if (!WidgetBounds(go.transform, go.transform, out b)) return;
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
	}

	/// <summary>The camera that draws the layer: a UICamera's first, then any enabled camera.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (var ui in UnityEngine.Object.FindObjectsOfType<UICamera>())
		{
			var cam = ui.camera;
			if (cam != null && cam.enabled && (cam.cullingMask & mask) != 0) return cam;
		}
		return Camera.allCameras.FirstOrDefault(c => (c.cullingMask & mask) != 0);
	}

	/// <summary>Local units per screen pixel for objects under a UIRoot (1 without one).</summary>
	internal static float PixelSize(GameObject go)
	{
		var root = FindInParents<UIRoot>(go);
		return root == null ? 1f : (float)root.activeHeight / Screen.height;
	}

	/// <summary>The box around the active widgets under content, in relativeTo's space.</summary>
	internal static bool WidgetBounds(Transform relativeTo, Transform content, out Bounds bounds)
	{
		bounds = new Bounds();
		bool any = false;
		foreach (var w in content.GetComponentsInChildren<UIWidget>())
		{
			var r = w.LocalRect();
			foreach (var corner in new[] { new Vector3(r.xMin, r.yMin, 0f), new Vector3(r.xMax, r.yMax, 0f), new Vector3(r.xMin, r.yMax, 0f), new Vector3(r.xMax, r.yMin, 0f) })
			{
				var p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(corner));
				if (!any) bounds = new Bounds(p, Vector3.zero);
				else bounds.Encapsulate(p);
				any = true;
			}
		}
		return any;
	}
}
