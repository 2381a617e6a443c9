// The host's finger: turns the input commands into the events the game's input libraries deliver
// (NGUI's UICamera messages, FingerGestures' swipe and pinch).
using UnityEngine;

namespace Host
{
	public static class Finger
	{
		public static void Tap(GameObject go)
		{
			Press(go);
			Release(go, true);
		}

		public static void Press(GameObject go)
		{
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}

		public static void Release(GameObject go, bool click)
		{
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (click) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		public static void Drag(GameObject go, Vector2 delta)
		{
			go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}

		public static void Swipe(Vector2 from, Vector2 to)
		{
			FingerGestures.Swipe(from, to);
		}

		public static void Pinch(float delta)
		{
			FingerGestures.Pinch(delta);
		}

		public static void Type(GameObject go, string text)
		{
		}

		public static bool Touchable(GameObject go)
		{
			var collider = go.GetComponent<Collider>();
			return go.activeInHierarchy && collider != null && collider.enabled;
		}
	}
}
