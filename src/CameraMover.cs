/*
 * Owns the camera mode and every tweened camera scroll. Setting cameraMode runs SetCameraMode,
 * which is ignored during a scroll. Otherwise it switches HUD, drag, collider and touch input for
 * the old-to-new transition, then stores the mode and raises onCameraModeChange. Scroll methods
 * set isScrolling, which disables UIDragCamera, block touch and tween the draggable camera with
 * HOTween, while completion callbacks restore input and clear isScrolling. The soil scroll methods
 * write _cameraMode directly, skipping SetCameraMode.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class CameraMover : MonoBehaviour {

	public delegate void OnCameraModeChange(ECameraMode mode);
	public delegate void OnCameraScrollToSoilComplete();

	/// <summary>
	/// CAMERA_SCROLL_DURATION starts at this value; CameraDraggingDynamicMomentum overwrites it for
	/// a fling and resets it to this constant.
	/// </summary>
	public const float CAMERA_SCROLL_DURATION_DEFAULT = 0.2f;
	private const float CAMERA_UNLOCK_DELAY_AFTER_SCROLLING = 0.1f;

	[Header("Camera Related")]
	public FrontMostMask FrontMostMaskObj;
	public OnCameraModeChange onCameraModeChange;
	public OnCameraScrollToSoilComplete onCameraScrollToSoilComplete;

	public enum ECameraMode{
		Eating,
		Soil,
		Menu,
		InGUI,
		/// <summary>
		/// MAX is the starting value of _cameraMode, so the first SetCameraMode from ResetCamera
		/// matches none of the transition branches and only runs the enable and HUD steps.
		/// </summary>
		MAX
	}


	[Header("Screen Limit")]
	public Transform cameraGroundTop;

	[Header("Background")]
	public SoilModeMask soilModeMask;

	public float CAMERA_SCROLL_DURATION = CAMERA_SCROLL_DURATION_DEFAULT;

	/// <summary>
	/// While true, UIDragCamera is disabled so user drags cannot move the camera during a tween;
	/// before Start has found the component, only the flag changes.
	/// </summary>
	public bool isScrolling{
		get{ return _isScrolling;}
		set{ 
			if(_dragCamera != null){
				_dragCamera.enabled = !value;
			}
			_isScrolling = value;
		}
	}

	/// <summary>
	/// Writing this field directly skips the drag toggle in the setter.
	/// </summary>
	public bool _isScrolling = false;

	private static CameraMover _instance;
	public static CameraMover Instance{
		get{ return _instance;}
	}


	public ECameraMode cameraMode{
		get{ return _cameraMode;}
		set{ SetCameraMode(value);}
	}

	/// <summary>
	/// Writing this field directly, as the scroll methods do, skips SetCameraMode and the
	/// onCameraModeChange event.
	/// </summary>
	public ECameraMode _cameraMode = ECameraMode.MAX;

	private UIDragCamera _dragCamera;

	private Vector3 _originalCameraPosition = Vector3.zero;

	void Awake () {
		if(_instance == null){
			_instance = this;
		}
	}

	// Use this for initialization
	void Start () {
		// Must run first, since ResetCamera uses _dragCamera.
		BuildObjReference();
		ResetCamera();
	}

	void BuildObjReference(){
		_dragCamera = this.gameObject.GetComponent<UIDragCamera>();
	}

	public void ResetCamera(){
		SetCameraMode(ECameraMode.Eating);
		ScrollToTop();
	}

	public void ImmediatelyRepositionCamera(){
		// Kills any running scroll, applies a fake press and jumps the camera to the origin
		// without touching isScrolling or the mode.
		HOTween.Kill(_dragCamera.draggableCamera.transform);
		_dragCamera.draggableCamera.Press(true);
		_dragCamera.draggableCamera.transform.localPosition = Vector3.zero;
	}

	void SetCameraMode(ECameraMode newMode){
		// Mode changes requested during a scroll are dropped, not queued; callers that must switch
		// mid-scroll, as CameraSnap.CheckCameraStop does, clear isScrolling first.
		if(isScrolling){
			return;
		}

		if(newMode == ECameraMode.Menu){
			//disable TotalBodyScore obj
			TotalBodyScore.Instance.gameObject.SetActive(false);

			//disable drag
			_dragCamera.enabled = false;

			//disable eat collider
			collider.enabled = false;
		}
		else{
			//enable TotalBodyScore obj
			TotalBodyScore.Instance.gameObject.SetActive(true);
			
			//enable drag
			_dragCamera.enabled = true;
			
			//enable eat collider
			collider.enabled = true;
		}

		//HUD

		if(newMode == ECameraMode.Eating){
			HudController.Instance.ShowClock();
			TotalBodyScore.Instance.TweenIn();
		}
		else if(newMode == ECameraMode.Soil){
			//don't need to show soil clock at cruren UI
			FastScrollPanel.Instance.isEnabled = true;
			TotalBodyScore.Instance.TweenOut();
		}
		else{
			HudController.Instance.HideClock();
			TotalBodyScore.Instance.TweenOut();
		}


		//Press menu
		//if new mode is soil, the press menu will hide up-ward automatically
		if(_cameraMode != ECameraMode.Menu && newMode == ECameraMode.Menu){
			//disable all touch
			InputController.Instance.touchController.canPress = false;
			InputController.Instance.touchController.canSwipe = false;
		}
		else if(_cameraMode == ECameraMode.Menu && newMode != ECameraMode.Menu){
			// Leaving Menu restores pressing only; swiping comes back when a soil scroll
			// completes.
			InputController.Instance.touchController.canPress = true;
		}
		else if(_cameraMode == ECameraMode.Eating && newMode == ECameraMode.Soil)
		{
			// Eating to Soil slides the press menu out, shows the soil mask, blocks presses and
			// keeps only the vertical momentum. It then starts the scroll to the ground top, which
			// sets isScrolling after this method's own check has passed.
			PressMenuController.Instance.gameObject.GetComponent<TweenPosition>().enabled = true;
			PressMenuController.Instance.gameObject.GetComponent<TweenPosition>().PlayForward();
			soilModeMask.isEnabled = true;
			InputController.Instance.touchController.canPress = false;
			//momentum to damp: copy from CameraController.cs
			_dragCamera.draggableCamera.currentMomentum = new Vector2(0, _dragCamera.draggableCamera.currentMomentum.y);
			
			ScrollToEarthTop();
		
		}
		else if(_cameraMode == ECameraMode.Soil && newMode == ECameraMode.Eating){
			// Soil to Eating fires the tutorial trigger, slides the press menu back, hides the
			// mask and scrolls to the top.
			TutorialController.Instance.Trigger(TutorialController.ETutorialTriggerTiming.CAMERA_BACK_TO_EAT, null);

			PressMenuController.Instance.gameObject.GetComponent<TweenPosition>().enabled = true;
			PressMenuController.Instance.gameObject.GetComponent<TweenPosition>().PlayReverse();
			soilModeMask.isEnabled = false;
			
			ScrollToTop();
		}

		// Stored only after the branches, because they compare the old mode with newMode.
		_cameraMode = newMode;

		if(onCameraModeChange != null){
			onCameraModeChange(_cameraMode);
		}
	}


	#region CameraMotion
	public void ScrollToTop(){
		// Does nothing while any tween runs on the camera, including a fling or another scroll,
		// and in that case isScrolling is not set.
		if(HOTween.IsTweening(_dragCamera.draggableCamera.transform)){
			return;
		}

		isScrolling = true;

		//Put a fake mouse down on camera, set dragging state for smooth scrolling animation.
		_dragCamera.draggableCamera.Press(true);
		InputController.Instance.touchController.dragDirection = TouchDetect.EDragDirection.VERTICAL_LARGER_THERSHOLD;
		InputController.Instance.touchController.canSwipe = false;

		// TimeScaleIndependentUpdate keeps the scroll at its real duration whatever Time.timeScale
		// is.
		HOTween.To(_dragCamera.draggableCamera.transform, CAMERA_SCROLL_DURATION, 
		           new TweenParms().Prop("localPosition", Vector3.zero).UpdateType(UpdateType.TimeScaleIndependentUpdate)
		           .OnComplete(OnScrollToTopComplete)
		  );
	}

	public void ScrollToTopWithoutLocking()
	{
		// Tweens to the origin without setting isScrolling, blocking input or adding a completion
		// callback, so dragging stays enabled and no unlock is scheduled.
		_dragCamera.draggableCamera.Press(true);
		
		HOTween.To(_dragCamera.draggableCamera.transform, CAMERA_SCROLL_DURATION, 
		           new TweenParms().Prop("localPosition", Vector3.zero).UpdateType(UpdateType.TimeScaleIndependentUpdate)
		);
	}
	
	//change the screen's focus to the designated growing body, with growingOrder as offset of serial growing queue.
	public void ScrollToGrowingBody(int growingOrder){
		//check the offset.
		if(BodyController.Instance.GrowingBodyList == null || growingOrder >= BodyController.Instance.GrowingBodyList.Count 
		   || growingOrder < 0){
			// Rejects a null list or an order outside 0 to Count - 1 without scrolling.
			Debug.LogError("Invalid growing body order: " + growingOrder);
			return;
		}

		isScrolling = true;
		// Unlike ScrollToSoilPosition, this raises no onCameraModeChange and leaves touch input as
		// it is.
		_cameraMode = ECameraMode.Soil;

		Transform targetTransform = BodyController.Instance.GrowingBodyList[growingOrder].transform;

		// Tweens world position to the target's height, with x and z at 0.
		HOTween.To(_dragCamera.draggableCamera.transform, CAMERA_SCROLL_DURATION, 
		           new TweenParms().Prop("position", new Vector3(0, targetTransform.position.y, 0)).UpdateType(UpdateType.TimeScaleIndependentUpdate)
		           .OnComplete(OnScrollToBottomComplete)
		);
	}

	public void ScrollToSoilPosition(Transform targetPosition)
	{
		isScrolling = true;
		_cameraMode = ECameraMode.Soil;

		if(onCameraModeChange != null){
			onCameraModeChange(_cameraMode);
		}

		//disable all touch
		InputController.Instance.touchController.canPress = false;
		InputController.Instance.touchController.canSwipe = false;
		
		HOTween.To (_dragCamera.draggableCamera.transform, CAMERA_SCROLL_DURATION,
				    new TweenParms ().Prop ("position", new Vector3 (0, targetPosition.position.y, 0)).UpdateType (UpdateType.TimeScaleIndependentUpdate)
					.OnComplete (OnScrollToBottomComplete)
		);
	}

	public void ScrollToNextGrowingBody(){
		if(BodyController.Instance.NextGrowUpBody.Value == null){
			Debug.LogError("Error: try to scroll to next growing body failed.");
			return;
		}

		isScrolling = true;

		//disable all touch
		InputController.Instance.touchController.canPress = false;
		InputController.Instance.touchController.canSwipe = false;

		_cameraMode = ECameraMode.Soil;
		
		Transform targetTransform = BodyController.Instance.NextGrowUpBody.Value.transform;
		
		HOTween.To(_dragCamera.draggableCamera.transform, CAMERA_SCROLL_DURATION, 
		           new TweenParms().Prop("position", new Vector3(0, targetTransform.position.y, 0)).UpdateType(UpdateType.TimeScaleIndependentUpdate)
		           .OnComplete(OnScrollToBottomComplete)
		           );
	}

	public void ScrollToBottom()
	{
		isScrolling = true;

		//disable all touch
		InputController.Instance.touchController.canPress = false;
		InputController.Instance.touchController.canSwipe = false;

		_cameraMode = ECameraMode.Soil;
		
		// Target y is the screen height minus the camera bound height: with a bound of 5000 and a
		// resolution height of 1136, the camera ends at y = -3864.
		HOTween.To(_dragCamera.draggableCamera.transform, CAMERA_SCROLL_DURATION, 
		           new TweenParms().Prop("localPosition", new Vector3(0, -GroundController.Instance.CameraBound.height + Screen.currentResolution.height, 0)).UpdateType(UpdateType.TimeScaleIndependentUpdate)
		           .OnComplete(OnScrollToBottomComplete)
		           );
	}

	private void ScrollToEarthTop(){
		Debug.Log("Scroll To earthtop");
		//disable camera snap
		gameObject.GetComponent<CameraSnap>().CancelInvoke();
		gameObject.GetComponent<CameraSnap>().enabled = false;

		//as scrolling
		isScrolling = true;

		//disable all touch
		InputController.Instance.touchController.canPress = false;
		InputController.Instance.touchController.canSwipe = false;
		
		//move to cameraGroundTop, NOT TO 0
		HOTween.To(_dragCamera.draggableCamera.transform, CAMERA_SCROLL_DURATION, 
		           new TweenParms().Prop("position", cameraGroundTop.transform.position)
			.OnComplete(OnScrollToEarthTopComplete)
		);
	}

	#endregion


	#region SCenes warp
	public void WarpToMenu(GameObject target){
		// Warps are instant: a 0.3 second flash covers a direct jump, with no tween and no mode
		// change.
		FrontMostMaskObj.Flash(0.3f);
		_dragCamera.draggableCamera.transform.position = target.transform.position;
	}

	public void WarpToEatingMode(){
		// Goes through the setter, so the mode stays unchanged while scrolling even though the
		// jump below still happens.
		cameraMode = ECameraMode.Eating;
		FrontMostMaskObj.Flash(0.3f);
		_dragCamera.draggableCamera.transform.position = Vector3.zero;
	}

	void ScrollLeaveMenuUI(){
		InputController.Instance.touchController.dragDirection = TouchDetect.EDragDirection.VERTICAL_LARGER_THERSHOLD;
		HOTween.To(_dragCamera.draggableCamera.transform, CAMERA_SCROLL_DURATION, 
				   new TweenParms().Prop("position", _originalCameraPosition)
		           );
	}
	#endregion



	#region CameraMotionCallback
	void OnScrollToTopComplete(){
		//camera will be still when mouse is down. cause the snapping won't work unless release the mouse, relase the drag. refer to UnityNGUI
		this.Invoke("UnlockScrolling", CAMERA_UNLOCK_DELAY_AFTER_SCROLLING);

		_dragCamera.draggableCamera.Press(false);

		InputController.Instance.touchController.canPress = true;
	}

	void OnScrollToEarthTopComplete()
	{
		// Unlocks at once here, not after the delay used by the other completions.
		UnlockScrolling();
		//re-enable camera snap
		gameObject.GetComponent<CameraSnap>().enabled = true;

		//move in x direction from left outer to x = 0
		_dragCamera.draggableCamera.transform.localPosition =
			new Vector3(0, _dragCamera.draggableCamera.transform.localPosition.y, _dragCamera.draggableCamera.transform.localPosition.z);
		InputController.Instance.touchController.dragDirection = TouchDetect.EDragDirection.VERTICAL;
		InputController.Instance.touchController.canSwipe = true;
	}

	void OnScrollToBottomComplete(){
		//camera will be still when mouse is down. cause the snapping won't work unless release the mouse
		this.Invoke("UnlockScrolling", CAMERA_UNLOCK_DELAY_AFTER_SCROLLING);
		InputController.Instance.touchController.dragDirection = TouchDetect.EDragDirection.VERTICAL;
		InputController.Instance.touchController.canSwipe = true;

		FastScrollPanel.Instance.isEnabled = true;

		// Raised after every tween that ends in this callback: growing body, soil position, next
		// body and bottom.
		if(onCameraScrollToSoilComplete != null){
			onCameraScrollToSoilComplete();
		}
	}
	


	public void UnlockScrolling(){
		isScrolling = false;
	}
	#endregion
}
