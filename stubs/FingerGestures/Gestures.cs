// Stand-in for FingerGestures' gesture events (Gesture, SwipeGesture, PinchGesture), written for this
// project's callers.
using UnityEngine;

public class Gesture
{
	/// <summary>Where the finger is now (screen pixels).</summary>
	public Vector2 Position { get; internal set; }

	/// <summary>Where the finger began (screen pixels).</summary>
	public Vector2 StartPosition { get; internal set; }

	/// <summary>The object under the start point, when the recognizer has a ScreenRaycaster.</summary>
	public GameObject Selection { get; internal set; }
}

public class SwipeGesture : Gesture
{
	public FingerGestures.SwipeDirection Direction { get; internal set; }
}

public class PinchGesture : Gesture
{
	/// <summary>Change of the fingers' gap since the last event (negative: closing).</summary>
	public float Delta { get; internal set; }
}
