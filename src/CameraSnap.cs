using UnityEngine;

public class CameraSnap : MonoBehaviour {

	/// <summary>
	/// Releasing in eating mode snaps to soil when y minus momentum falls below this, e.g. y -200
	/// with momentum 100 gives -300.
	/// </summary>
	public float SNAP_THRESHOLD_TO_SOIL = -250;
	public float SNAP_TREHSFOLD_TO_EATING = 500; //if the y of camera is greater than gorund top, snap to eating mode

	public float SNAP_CHECK_INTERVAL_TO_EATING = 0.2f;
	public float SNAP_CHECK_DELAY_AFTER_STOP = 1f;
	private float _lastCameraY;

	private UICamera _uiCamera;

	// Use this for initialization
	void Start () {
		_uiCamera = NGUITools.FindInParents<UICamera>(gameObject);


		// Removing first keeps the handler from being added twice.
		_uiCamera.gameObject.GetComponent<CameraStopDetector>().onCameraStopMoving -= CheckCameraStop;
		_uiCamera.gameObject.GetComponent<CameraStopDetector>().onCameraStopMoving += CheckCameraStop;
	}
	

	public void OnDrag ( Vector2 delta ){
		//This method is unused, since we check camera stop in CameraStopDetector, on onCameraStopMoving callback
	}
		 
	public void OnPress( bool isPressed ){

		//ignore press
		if(isPressed || CameraMover.Instance.isScrolling)
		{
			return;
		}

		if(CameraMover.Instance.cameraMode == CameraMover.ECameraMode.Eating)
		{
			//Put a fake mouse down on camera, set dragging state for smooth scrolling animation.
			_uiCamera.gameObject.GetComponent<UIDraggableCamera>().Press(true);

			if(TouchDetect.Instance.ControlCamera.transform.localPosition.y 
			   - _uiCamera.gameObject.GetComponent<UIDraggableCamera>().currentMomentum.y 
			   < SNAP_THRESHOLD_TO_SOIL
			   )
			{
				CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Soil;
			}
			else{
				CameraMover.Instance.ScrollToTop();
			}
		}
	}

	/// <summary>
	/// In soil mode, a stop at least SNAP_TREHSFOLD_TO_EATING above the ground top switches to
	/// eating.
	/// </summary>
	public void CheckCameraStop(){
		if(CameraMover.Instance.cameraMode == CameraMover.ECameraMode.Eating || CameraMover.Instance.cameraMode == CameraMover.ECameraMode.Menu)
			return;
		
		Vector3 pos = TouchDetect.Instance.ControlCamera.transform.localPosition;
		if( pos.y >= CameraMover.Instance.cameraGroundTop.localPosition.y + SNAP_TREHSFOLD_TO_EATING)
		{
			_uiCamera.gameObject.GetComponent<UIDraggableCamera>().Press(true);
			// Scrolling is cleared first, otherwise the mode change is refused.
			CameraMover.Instance.isScrolling = false;
			CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Eating;
			CancelInvoke("CheckCameraStop");
		}else{
			_lastCameraY = TouchDetect.Instance.ControlCamera.transform.localPosition.y;
		}
	}
	
	public void CheckAfterSpringFinish(){
		//Put a fake mouse down on camera, set dragging state for smooth scrolling animation.
		_uiCamera.gameObject.GetComponent<UIDraggableCamera>().Press(true);
		Vector3 pos = TouchDetect.Instance.ControlCamera.transform.localPosition;
		if( pos.y >= CameraMover.Instance.cameraGroundTop.localPosition.y + SNAP_TREHSFOLD_TO_EATING){
			if(CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Eating){
				CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Eating;
			}else{
				CameraMover.Instance.ScrollToTopWithoutLocking();
			}
		}else{
			CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Soil;
		}
	}
}
