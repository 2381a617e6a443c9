/*
 * Shows the body length and plays a level-up tween when it changes. RefreshLength writes bodyCount
 * + 1 to the label and remembers bodyCount. When the camera switches to Eating with a different
 * count, Play runs after PLAY_DELAY, and Play also runs whenever SaveDataCenter finishes loading.
 * Play starts this object's tweens and restarts the parent's position tween, and OnTweenFinish
 * reports the shown length to the tutorial and raises onTweenFinish.
 */
#region using

using UnityEngine;
using System.Collections.Generic;

#endregion

public class LengthLabelLevelUpTween : MonoBehaviour
{
	public delegate void OnLengthLabelTweenFinish();
	public delegate void OnLengthLabelTweenStart();
	public OnLengthLabelTweenFinish onTweenFinish;
	public OnLengthLabelTweenStart onTweenStart;
	
	public TweenPosition _parentTweener;
	private UILabel _uiLabel;
	public UIPlayTween _tweener;
	
    private static LengthLabelLevelUpTween _instance;
	
	private int _oldCount;

    public static LengthLabelLevelUpTween Instance
    {
        get
        {
            return _instance;
        }
    }

    private float PLAY_DELAY = 0.3f;

    public bool isEnabled = true;

	public bool isPlaying;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        
        _tweener = gameObject.GetComponent<UIPlayTween>();
        _parentTweener = transform.parent.gameObject.GetComponent<TweenPosition>();
        _uiLabel = transform.FindChild("Label").gameObject.GetComponent<UILabel>();
    }

    // Use this for initialization
    void Start()
    {
		RefreshLength();
		
		CameraMover.Instance.onCameraModeChange -= OnCameraModeChange;
		CameraMover.Instance.onCameraModeChange += OnCameraModeChange;
		
		SaveDataCenter.Instance.onLoadComplete -= Play;
		SaveDataCenter.Instance.onLoadComplete += Play;
    }

	/// <summary>
	/// Refreshs the length.
	/// </summary>
	public void RefreshLength()
    {
		_uiLabel.text = string.Empty + (BodyController.Instance.bodyCount + 1).ToString();
		
		// _oldCount changes only here, so until RefreshLength runs again, each switch to Eating
		// replays the tween.
		_oldCount = BodyController.Instance.bodyCount;
    }
	
	public void OnCameraModeChange(CameraMover.ECameraMode mode)
	{
		// A switch to Eating with an unchanged count also falls through to the else branch and
		// releases the tutorial input lock.
		if (mode == CameraMover.ECameraMode.Eating && _oldCount != BodyController.Instance.bodyCount)
		{
			if (isEnabled)
			{
				Invoke("Play", PLAY_DELAY);
			}
		}
		else
		{
			HeadController.Instance.tutorialLockInput = false;
		}
	}
	
	public void Play()
	{
		isPlaying = true;		
		
    	_tweener.Play(true);
		
		_parentTweener.ResetToBeginning();
		_parentTweener.PlayForward();
		
		if (onTweenStart != null)
		{
			onTweenStart();
		}
	}
	
	public void OnTweenFinish()
	{
		isPlaying = false;
		
		Debug.Log("OnLengthLabelTweenFinish: "+(int.Parse(_uiLabel.text) - 1));
		Dictionary<string, string> data = new Dictionary<string, string>();
		// The label holds count + 1, so subtracting one gives the count: a label of "6" reports
		// Length "5".
		data["Length"] = (int.Parse(_uiLabel.text) - 1).ToString();
		TutorialController.Instance.Trigger(TutorialController.ETutorialTriggerTiming.LENGTH_TWEEN_FINISH, data);
		
		if (onTweenFinish != null)
		{
			onTweenFinish();
		}
	}

}
