// Stand-in for FingerGestures' recognizer components (SwipeRecognizer, PinchRecognizer,
// ScreenRaycaster), written for this project's callers. FingerGestures.Swipe / Pinch drive them.
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
	/// <summary>The object under the screen point, through this object's ScreenRaycaster (none without one).</summary>
	internal GameObject PickAt(Vector2 screenPosition)
	{
		var raycaster = GetComponent<ScreenRaycaster>();
		RaycastHit hit;
		if (raycaster != null && raycaster.enabled && raycaster.Raycast(screenPosition, out hit))
		{
			return hit.collider.gameObject;
		}
		return null;
	}

	/// <summary>Sends the gesture to this object, then to the gesture's selection if that is another object.</summary>
	internal void Send(string messageName, Gesture gesture)
	{
		gameObject.SendMessage(messageName, gesture, SendMessageOptions.DontRequireReceiver);
		if (gesture.Selection != null && gesture.Selection != gameObject)
		{
			gesture.Selection.SendMessage(messageName, gesture, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class SwipeRecognizer : GestureRecognizer
{
	public FingerGestures.SwipeDirection ValidDirections = FingerGestures.SwipeDirection.All;
}

public class PinchRecognizer : GestureRecognizer
{
}

public class ScreenRaycaster : MonoBehaviour
{
	/// <summary>The cameras to look through, in order (Camera.main when empty).</summary>
	public Camera[] Cameras;

	internal bool Raycast(Vector2 screenPosition, out RaycastHit hit)
	{
		var cameras = Cameras != null && Cameras.Length > 0 ? Cameras : new[] { Camera.main };
		foreach (var camera in cameras)
		{
			if (camera != null && camera.enabled && Physics.Raycast(camera.ScreenPointToRay(screenPosition), out hit))
			{
				return true;
			}
		}
		hit = new RaycastHit();
		return false;
	}
}
