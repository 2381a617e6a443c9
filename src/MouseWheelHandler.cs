/*
 * Treats a pinch with negative delta as a request to enter Soil mode, but only while the camera is
 * in Eating mode. Zero deltas and all other camera modes are ignored.
 */
using UnityEngine;

public class MouseWheelHandler : MonoBehaviour 
{
    private GameObject _touchDetect;

    public float WHEELING_DIATANCE = 70.0f;
	
    // Use this for initialization
    void Start()
    {
        _touchDetect = TouchDetect.Instance.gameObject;
    }
	

    public void OnPinch(PinchGesture gesture)
    {
        if (Mathf.Approximately(gesture.Delta, 0.0f))
        {
            return;
        }

        switch (CameraMover.Instance.cameraMode)
        {
            case CameraMover.ECameraMode.Eating:
                if (gesture.Delta < 0.0f)
                {
                    GroundDragDetect.Instance.EnterSoilMode();
                }
            break;
        }
    }
}
