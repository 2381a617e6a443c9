// The host's finger: turns the input commands into the events the game's input libraries deliver
// (NGUI's UICamera messages, FingerGestures' swipe and pinch, the keyboard into UIInput).
using UnityEngine;

namespace Host
{
	public static class Finger
	{
		public static void Tap(GameObject go)
		{
			Reached(UICamera.Tap(go, Vector2.zero), go);
		}

		public static void Press(GameObject go)
		{
			Reached(UICamera.Press(go, Vector2.zero), go);
		}

		public static void Release(GameObject go)
		{
			Reached(UICamera.Release(go, Vector2.zero), go);
		}

		public static void Drag(GameObject go, Vector2 delta)
		{
			Reached(UICamera.Drag(go, delta), go);
		}

		static void Reached(bool reached, GameObject go)
		{
			if (!reached) Debug.Log("(no finger reaches " + go.name + ")");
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
			go.GetComponent<UIInput>().value = text;
		}

		public static bool Touchable(GameObject go)
		{
			return (go.GetComponent<Collider>() != null || go.GetComponent<UIButton>() != null) && UICamera.CanReach(go);
		}
	}
}
