/*
 * Central input hub. It forwards presses and releases to bribelixActController only while
 * canBribelixEats is true, and it locks or unlocks touch and mouse on every listed NGUI camera,
 * optionally with a timed unlock. It also holds the drag threshold that GroundDragDetect reads
 * through Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputController : MonoBehaviour {
    
	private static InputController _instance;
    
	public static InputController Instance
	{
		get
		{
			return _instance;
		}
	}
	
	public BribelixActController bribelixActController;
	public TouchDetect touchController;
    public List<UICamera> uiCamera;
    
    public float DRAG_EAT_TO_SOIL_EXTRA_THRESHOLD;
    
    private bool _canBribelixEats = true;
    public bool canBribelixEats
    {
        set
        {
            _canBribelixEats = value;
        }
        get
        {
            return _canBribelixEats;
        }
    }
		
	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}
	
	// Use this for initialization
	private void Start () {
		
	}
		
	public void OnBribelixPress()
	{
		if (_canBribelixEats)
		{
			bribelixActController.OnScreenPress();
		}
	}
		
	public void OnBribelixRelease()
	{
		if (_canBribelixEats)
		{
			bribelixActController.OnScreenRelease();
		}
	}
	
    public void LockInput()
    {
        // A plain lock cancels any pending timed unlock, so input stays locked until UnlockInput
        // is called.
        CancelInvoke("UnlockInput");
        for (int i = 0; i < uiCamera.Count; ++i)
        {
            uiCamera[i].useTouch = false;
            uiCamera[i].useMouse = false;
        }
    }

    public void LockInput(float autoUnlockDuration)
    {
        LockInput();
        // A duration of zero or less sets no timer. For example, LockInput(2) re-enables input
        // after about two seconds, and calling LockInput(5) in the meantime restarts the wait.
        if (autoUnlockDuration > 0)
        {
            Invoke("UnlockInput", autoUnlockDuration);
        }
    }
    
    public void UnlockInput()
    {
        for (int i = 0; i < uiCamera.Count; ++i)
        {
            uiCamera[i].useTouch = true;
            uiCamera[i].useMouse = true;
        }
    }
}
