/*
 * Tweens a fast-scroll arrow in or out according to the control camera's local y. While the child
 * "Root" is active and the camera is in Soil mode, FixedUpdate shows the arrow at or below
 * Y_THRESHOLD and hides it above. isLocked blocks only the isShown and isEnabled setters. Pause
 * and Resume save and restore Root's active state.
 */
using UnityEngine;

public class FastScrollPanel : MonoBehaviour 
{
	private static FastScrollPanel _instance;
	private bool _isShown = false;	//是否已經顯示箭頭

	private GameObject _root;

	private bool _isEnabledBeforePause;
	
	public bool isLocked;
	
#region 常數設定
	/// <summary>
	/// With -1200, a camera y of -1300 shows the arrow and -1100 hides it.
	/// </summary>
	public float Y_THRESHOLD = -1200f;
#endregion

	public static FastScrollPanel Instance
	{
		get{return _instance;}
	}

	public bool isShown 
	{
		get{
			return _isShown;
		}
		set{
			if (isLocked)
				return;
			
			if (_isShown == value)
				return;
			
			_isShown = value;
			if (_isShown == true)
				Show();
			else
				Hide();
		}
	}

	public bool isEnabled
	{
		get{
			if (_root == null)
				return false;
			return _root.activeInHierarchy;
		}
		set {
			if (isLocked)
				return;
			
			_root.SetActive(value);
		}
	}
	
	public void Pause()
	{
		_isEnabledBeforePause = isEnabled;
		isEnabled = false;
	}
	
	public void Resume()
	{
		if (isEnabled != true)
			isEnabled = _isEnabledBeforePause;
	}

	public void OnFastScrollPressed()
	{
		// Hide is called directly, so the arrow tweens out even while isLocked is set.
		Hide();
		CameraMover.Instance.ScrollToTop();
	}

	private void Show()
	{
		_isShown = true;
		transform.localScale = Vector3.zero;
		GetComponent<TweenScale>().PlayForward();
	}

	private void Hide()
	{
		_isShown = false;
		GetComponent<TweenScale>().PlayReverse();
	}

	void Awake ()
	{
		if (_instance == null)
			_instance = this;
		_root = transform.FindChild("Root").gameObject;
	}

	void FixedUpdate () 
	{
		if (!isEnabled)
			return;
        
        if (CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Soil)
        {
            // Deactivating Root stops this polling until something enables it again.
            isEnabled = false;
            return;
        }
        
		if (!_isShown)
		{
			Vector3 localPos = TouchDetect.Instance.ControlCamera.transform.localPosition;
			if (localPos.y <= Y_THRESHOLD)
			{
				Show();
			}
		}
	    
		if (_isShown)
		{
			float nowPosY = TouchDetect.Instance.ControlCamera.transform.localPosition.y;
			if (nowPosY > Y_THRESHOLD)
			{
				Hide();
			}
		}
	}

}
