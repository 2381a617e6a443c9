/*
 * Turns vertical drags on the ground into camera mode changes between Eating and Soil. In Soil
 * mode it passes the vertical part of smaller drags on to the touch controller, and presses go to
 * TouchDetect. The first instance to wake becomes Instance.
 */
using UnityEngine;

public class GroundDragDetect : MonoBehaviour {
	
	private static GroundDragDetect _instance;
	
	public static GroundDragDetect Instance
	{
		get
		{
			return _instance;
		}
	}
	
	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}
		
	private void OnDrag(Vector2 delta)
    {
	    switch (CameraMover.Instance.cameraMode)
        {
			case CameraMover.ECameraMode.Eating:
		        // The threshold is checked against one drag event's delta, so a slow drag whose
		        // per-event y stays under it never switches modes.
		        if (delta.y > InputController.Instance.DRAG_EAT_TO_SOIL_EXTRA_THRESHOLD)
                {
                    EnterSoilMode();
                }
			break;
			
			case CameraMover.ECameraMode.Soil:
                if (delta.y < -InputController.Instance.DRAG_EAT_TO_SOIL_EXTRA_THRESHOLD)
                {
                    LeaveSoilMode();
                }
                else
                {
                    // x is zeroed, so the common drag handler only ever receives vertical
                    // movement.
                    PassVectorToCommonDrag(new Vector2(0.0f, delta.y));
                }
			break;
		}
	}
	
	private void OnPress(bool pressed)
	{
        Debug.Log("OnGroundPress");
		TouchDetect.Instance.OnPress(pressed);
	}
    
    public void EnterSoilMode()
    {
        CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Soil;

    }

    public void LeaveSoilMode()
    {
        CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Eating;
    }

    private void PassVectorToCommonDrag(Vector2 delta)
    {
        InputController.Instance.touchController.gameObject.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }
}
