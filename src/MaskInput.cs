/*
 * Forwards the mask's press and release to the callbacks on HudController's mask, doing nothing
 * while it is locked.
 */
using UnityEngine;

public class MaskInput : MonoBehaviour 
{
	//--------------------------------------------------
	// variables
	//--------------------------------------------------
	private Mask _controller;

	//--------------------------------------------------
	// event handler
	//--------------------------------------------------
	
	void Start()
	{
		// Read in Start, after every Awake, so HudController.Instance and its mask are already
		// set.
		_controller = HudController.Instance.mask;
	}

	//--------------------------------------------------
	// delegate 
	//--------------------------------------------------	
	public void OnPress(bool isPressed)
	{
		if (_controller.isLocked)
			return; // It's locked so ignore the events
		if (_controller.onMaskPressed != null)
		{
			if (isPressed)
			{
				_controller.onMaskPressed();
			}	
		}
		
		if (_controller.onMaskReleased != null)
		{
			if (!isPressed)
			{
				_controller.onMaskReleased();
			}
		}
	}
}
