/*
 * Controls a full-screen mask panel and hands its press and release to whoever registered
 * callbacks. Making it visible turns on the Black child and locks it for
 * LOCK_DURATION_AFTER_VISIBLE seconds. MaskInput checks isLocked before calling the callbacks, and
 * hiding clears both callbacks. It also exposes the panel's sorting order, alpha and local z, so
 * callers can layer their own panels against it.
 */
using UnityEngine;

public class Mask : MonoBehaviour
{
	//--------------------------------------------------
	// define
	//--------------------------------------------------
	public delegate void OnMaskPressed();
    public delegate void OnMaskReleased();

	private const float LOCK_DURATION_AFTER_VISIBLE = 0.3f;

	//--------------------------------------------------
	// variables
	//--------------------------------------------------
	private UIPanel _panel;
	private GameObject _maskObj;
	
	private int _lastSortOrder;

    private bool _isVisible;      // current visibility

    private OnMaskPressed _onMaskPressed;
    private OnMaskReleased _onMaskReleased;
    
    public bool isLocked;

    /// <summary>
    /// Sort order property of UIPanel. default 0, more forward
    /// </summary>
    public int sortOrder
    {
        get
        {
            if (_panel == null)
            {
                return 0;
            }
            return _panel.sortingOrder;
        }
        set
        {
            if (_panel == null)
            {
                return;
            }
            // Only one previous value is kept: starting from 5, setting 10 then 20 leaves 10 for
            // RevertSortOrder, and 5 is lost.
            _lastSortOrder = _panel.sortingOrder;
            _panel.sortingOrder = value;
        }
    }
    
    public void RevertSortOrder()
    {
    	// Expects the UIPanel found in Awake to exist.
    	_panel.sortingOrder = _lastSortOrder;
    }

    /// <summary>
    /// Alpha property of UIPanel.
    /// </summary>
    public float alpha
    {
        get
        {
            if (_panel == null)
            {
                // -1 lies outside the usual 0 to 1 alpha range, so callers can tell that no panel
                // was found.
                return -1;
            }
            return _panel.alpha;
        }
        set
        {
            if (_panel == null)
            {
                return;
            }
            _panel.alpha = value;
        }
    }


    /// <summary>
    /// Local z of gameobject
    /// </summary>
    public float z
    {
        get
        {
            return transform.localPosition.z;
        }
        set
        {
            transform.localPosition = new Vector3(transform.localPosition.x,
                                                    transform.localPosition.y,
                                                    value);
        }
    }

    public bool isVisible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            // Assigning the current value does nothing, so a second show does not re-lock the mask
            // and a second hide does not clear callbacks again.
            if (value == _isVisible)
            {
                return;
            }

            _isVisible = value;

            if (_isVisible)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
    }

    public OnMaskPressed onMaskPressed
    {
        get
        {
            return _onMaskPressed;
        }
        set
        {
            _onMaskPressed = value;
        }
    }

    public OnMaskReleased onMaskReleased
    {
        get
        {
            return _onMaskReleased;
        }
        set
        {
            _onMaskReleased = value;
        }
    }

	//--------------------------------------------------
	// event handler
	//--------------------------------------------------

    public void Awake()
    {
        Initialize();
    }

	//--------------------------------------------------
    // private methods
    //--------------------------------------------------

    private void Initialize()
    {
        // Both lookups run in Awake, so other objects' Start methods can already use the
        // properties and isVisible.
        _panel = gameObject.GetComponent<UIPanel>();

        _maskObj = transform.FindChild("Black").gameObject;

    }

    private void Show()
    {
    	isLocked = true;
        _maskObj.SetActive(true);
        
        //Unlock after a while to prevent clicking too fast
        BribelixUtilInstance.Instance.TimeIndependentInvoke(Unlock, LOCK_DURATION_AFTER_VISIBLE);
        
    }
    
    public void Unlock()
    {
    	isLocked = false;
    }

    private void Hide()
    {
        // Callbacks last for one showing only; whoever shows the mask again must assign them
        // again.
        _onMaskPressed = null;
        _onMaskReleased = null;
        _maskObj.SetActive(false);
    }
}
