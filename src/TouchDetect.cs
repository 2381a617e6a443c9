/*
 * A full-screen NGUI touch surface. Its collider is sized to cover the screen, dragDirection
 * limits its UIDragCamera to vertical drags, and horizontal swipes go to BodyController when
 * canSwipe is set. It also runs an idle hint: the hint is scheduled IdleHintTime seconds after a
 * release or a switch into Soil mode, and any press or drag hides it. Start needs the
 * BodyController and CameraMover instances to exist, and disabling the collider stops press and
 * drag handling.
 */
using UnityEngine;

public class TouchDetect : MonoBehaviour {
	
	public enum EDragDirection
	{
		VERTICAL_LARGER_THERSHOLD = 0,
		VERTICAL,
		DISABLED,
		MAX
	}
	
	private static TouchDetect _instance;
	
	public UICamera ControlCamera;
	public Transform GroundTop;
	public Transform GroundPanel;
    public float IdleHintTime = 10.0f;
    public GameObject IdleHint;

	private UIDragCamera _dragCamera;
	private UIRoot _uiRoot;
	private UI2DSprite _slashSprite;
	private ScreenRaycaster _rayCaster;
	private SwipeRecognizer _swipeRecognizer;
	
	private EDragDirection _dragDirection;
    private bool _canPress = true;
    private bool _canDrag = true;
    private bool _canSwipe;
    private bool _isShowIdleHint;
    private bool _isDragging;
    
    public static TouchDetect Instance
    {
        get
        {
            return _instance;
        }
    }
    
    public EDragDirection dragDirection
    {
        get
        {
            return _dragDirection;
        }
        set
        {
            // The scale is applied before the field is stored. Both vertical values give a (0,1)
            // scale, while DISABLED and MAX give zero.
            SetCameraDraggableDirection(value);
            _dragDirection = value;  
        }
    }
    
    public bool canPress
    {
        set
        {
            _canPress = value;
        }
        get
        {
            return _canPress;
        }
    }
    
    public bool canSwipe
    {
        set
        {
            _canSwipe = value;
        }
        get
        {
            return _canSwipe;
        }
    }
    
    public bool canDrag
    {
        get
        {
            return _canDrag;
        }
        set
        {
            _canDrag = value;
            // Drag may be toggled before Start has found the UIDragCamera, in which case only the
            // flag changes.
            if (_dragCamera != null)
            {
                _dragCamera.enabled = value;
            }
        }
    }

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}
	
	private void Start () 
	{
        RegisterDelegates();
		// These references must exist before the collider sizing and swipe setup below use them,
		// and the dragDirection setter also needs _dragCamera.
		BuildObjReference();
        SetColliderSize();
		AdjustSwipeRecognizer();
		
		dragDirection = EDragDirection.VERTICAL_LARGER_THERSHOLD;
	}

    private void RegisterDelegates()
    {
        // Unsubscribing first keeps a single subscription if the handlers are registered again.
        BodyController.Instance.onBodyTailed -= OnBodyTailed;
        BodyController.Instance.onBodyTailed += OnBodyTailed;
        BodyController.Instance.onBodyCut -= OnBodyCut;
        BodyController.Instance.onBodyCut += OnBodyCut;

        CameraMover.Instance.onCameraModeChange -= OnCameraModeChanged;
        CameraMover.Instance.onCameraModeChange += OnCameraModeChanged;
    }

    private void BuildObjReference()
    {
        _uiRoot = this.transform.root.gameObject.GetComponent<UIRoot>();
        _dragCamera = this.gameObject.GetComponent<UIDragCamera>();
        _rayCaster = this.gameObject.GetComponent<ScreenRaycaster>();
        _swipeRecognizer = this.gameObject.GetComponent<SwipeRecognizer>();
    }

    private void SetColliderSize()
    {
        BoxCollider collider = (BoxCollider)this.collider;
        // Converts screen pixels into NGUI virtual units using the root's active height. For
        // example, on a 1920x1080 screen with activeHeight 720 the ratio is about 0.667, so the
        // collider becomes 1280 by 720.
        float pixelRatio = (float)_uiRoot.activeHeight / Screen.height;
        collider.size = new Vector3(Screen.width * pixelRatio, _uiRoot.activeHeight, 0.0f);
    }
	
	private void AdjustSwipeRecognizer()
	{
		_rayCaster.Cameras = new Camera[] {ControlCamera.camera};
		// Only horizontal swipes are recognized, while vertical motion goes through the drag
		// camera, whose scale is limited to y.
		_swipeRecognizer.ValidDirections = FingerGestures.SwipeDirection.Horizontal;
	}
	
	private void SetCameraDraggableDirection(EDragDirection direction)
	{
		Vector2 scale = Vector2.zero;
		
		switch (direction)
		{
		case EDragDirection.VERTICAL_LARGER_THERSHOLD:
			scale = new Vector2(0.0f, 1.0f);
			break;
		case EDragDirection.VERTICAL:
			scale = new Vector2(0.0f, 1.0f);
			break;
		case EDragDirection.DISABLED:
			scale = Vector2.zero;
			break;
		default:
			scale = Vector2.zero;
			break;
		}
		
		_dragCamera.draggableCamera.scale = scale;
	}
	
	private void OnDrag(Vector2 delta)
    {
        if (!this.gameObject.collider.enabled)
        {
            return;
        }
        // Any drag cancels the pending hint and hides a visible one, and the release through
        // OnPress schedules it again.
        CancelInvoke("ShowIdleHint");
        if (_isShowIdleHint)
        {
            HideIdleHint();
        }
			
	}

    public void OnPress(bool pressed)
    {
        if (!this.gameObject.collider.enabled)
        {
            return;
        }
       
        if (pressed)
        {
           CancelInvoke("ShowIdleHint");
            if (_isShowIdleHint)
            {
                HideIdleHint();
            }
        }
        else
        {
            EnableIdleHint();
        }
    }

    public void DisableIdleHint()
    {
        CancelInvoke("ShowIdleHint");
        IdleHint.SetActive(false);
    }
    
    public void EnableIdleHint()
    {
        CancelInvoke("ShowIdleHint");
        // With the collider off, nothing is scheduled and the hint object is left as it is.
        if (!this.gameObject.collider.enabled)
        {
            return;
        }
        
        // Brings back the hint that DisableIdleHint put away.
        IdleHint.SetActive(true);
        Invoke("ShowIdleHint", IdleHintTime);
    }
    
    public void OnCameraModeChanged( CameraMover.ECameraMode mode)
    {
        if (mode != CameraMover.ECameraMode.Soil)
        {
            HideIdleHint();
            return;
        }
        // Entering Soil schedules the hint without cancelling a call that is already pending, and
        // ShowIdleHint's own checks prevent it from being shown twice.
        Invoke("ShowIdleHint", IdleHintTime);
    }

    public void ShowIdleHint()
    {
        if (_isShowIdleHint)
        {
            return;
        }

        // A delayed call may arrive after the camera has left Soil mode, and this check drops it.
        if (CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Soil)
        {
            return;
        }
		_isShowIdleHint = true;
        // HideIdleHint only reverses the tween and leaves the Animator enabled.
        IdleHint.GetComponent<Animator>().enabled = true;
        IdleHint.GetComponent<TweenPosition>().PlayForward();
    }

    public void HideIdleHint()
    {
        if (!_isShowIdleHint)
        {
            return;
        }
		_isShowIdleHint = false;
        IdleHint.GetComponent<TweenPosition>().PlayReverse();
    }
	
	public void OnSwipe(SwipeGesture gesture)
    {
        if (canSwipe)
        {
            BodyController.Instance.gameObject.SendMessage("OnSwipe", gesture, SendMessageOptions.DontRequireReceiver);
        }
	}
    
    public void OnBodyTailed(GameObject newBodyObj)
    {
    }
    
    public void OnBodyCut(GameObject newBodyObj)
    {
    }
}
