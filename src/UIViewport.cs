using UnityEngine;

/// <summary>
/// This script allows you to override a camera's viewport rect, setting it to be a sub-rectangle bounded by the two
/// specified transforms. If you need to create a viewport as an example for a 3D preview, simply create two 4x3 squares
/// using the NGUI/Create/Image menu option, set up their positions as desired, then turn them off. Attach this script
/// to a normal camera and you will get a viewport of the camera's output inside that rectangle.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// Screen y grows upward, so br.y is the bottom edge. Example: on an 800x600 screen, tl
			// (200,450) and br (600,150) give rect (0.25, 0.25, 0.5, 0.5).
			Rect port = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// Orthographic size scales with the viewport height, so fullSize 1 and height 0.5 give
			// 0.5.
			float size = fullSize * port.height;

			if (port != mCam.rect) mCam.rect = port;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
