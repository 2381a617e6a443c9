// Stand-in for FingerGestures, written for this project's callers: the swipe directions, and the
// host's entry points that play a finger's swipe or pinch to the scene's gesture recognizers.
//
// Host entry points:
//   FingerGestures.Swipe(Vector2 from, Vector2 to)  a swipe between two screen points (pixels, origin
//     bottom left). Each active SwipeRecognizer whose ValidDirections hold the swipe's direction sends
//     "OnSwipe" with a SwipeGesture to its own object and to the gesture's Selection (the object
//     under the start point, found by the recognizer object's ScreenRaycaster, if it has one).
//   FingerGestures.Pinch(float delta)  a pinch (negative: fingers closing). Each active
//     PinchRecognizer sends "OnPinch" with a PinchGesture to its own object.
using System;
using UnityEngine;

public static class FingerGestures
{
	[Flags]
	public enum SwipeDirection
	{
		Right = 1,
		Left = 2,
		Up = 4,
		Down = 8,
		Horizontal = Right | Left,
		Vertical = Up | Down,
		All = Horizontal | Vertical
	}

	public static void Swipe(Vector2 from, Vector2 to)
	{
		Vector2 move = to - from;
		if (move.x == 0f && move.y == 0f)
		{
			return;
		}
		SwipeDirection direction;
		if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
		{
			direction = move.x > 0f ? SwipeDirection.Right : SwipeDirection.Left;
		}
		else
		{
			direction = move.y > 0f ? SwipeDirection.Up : SwipeDirection.Down;
		}
		foreach (var recognizer in UnityEngine.Object.FindObjectsOfType<SwipeRecognizer>())
		{
			if (recognizer == null || !recognizer.enabled || (recognizer.ValidDirections & direction) == 0)
			{
				continue;
			}
			var gesture = new SwipeGesture();
			gesture.StartPosition = from;
			gesture.Position = to;
			gesture.Direction = direction;
			gesture.Selection = recognizer.PickAt(from);
			recognizer.Send("OnSwipe", gesture);
		}
	}

	public static void Pinch(float delta)
	{
		foreach (var recognizer in UnityEngine.Object.FindObjectsOfType<PinchRecognizer>())
		{
			if (recognizer == null || !recognizer.enabled)
			{
				continue;
			}
			var gesture = new PinchGesture();
			gesture.Delta = delta;
			recognizer.Send("OnPinch", gesture);
		}
	}
}
