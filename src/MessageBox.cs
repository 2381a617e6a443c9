/*
 * Pops up a titled message box in one of two layouts and wires its buttons and the HUD mask to the
 * caller's callbacks. A MessageBoxSetting picks the layout, whose enum name is the child object to
 * show, and supplies the text and button callbacks. Show swaps layouts, slides the box in with its
 * TweenPosition and makes the mask visible beneath it. Hide plays the slide backwards, and
 * OnBoxReverseTweenFinished then turns the box and mask off and signals the tutorial.
 */
using UnityEngine;

public class MessageBoxSetting
{
    /// <summary>
    /// Show finds the layout child by this value's name, so the layout objects are named NORMAL and
    /// TWO_BUTTONS.
    /// </summary>
    public enum EMessageBoxType
    {
        NORMAL,
        TWO_BUTTONS,
        MAX
    }

	//--------------------------------------------------
	// variables
	//--------------------------------------------------

    public EMessageBoxType type;
    public MessageBoxInput.OnButtonPressed onButtonPressed;
    public MessageBoxInput.OnButtonReleased onButtonReleased;
    public MessageBoxInput.OnButtonPressed onNoButtonPressed;
    public MessageBoxInput.OnButtonReleased onNoButtonReleased;

    public string title = string.Empty;
    public string message = string.Empty;
    public string price = string.Empty;
}

public class MessageBox : MonoBehaviour
{
	private static MessageBox _instance;

	private MessageBoxInput _OKInput;
    private MessageBoxInput _NoInput;

	private GameObject _boxRoot;
	private UILabel _messageLabel;
	private UILabel _titleLabel;
	private MessageBoxSetting _lastSetting;

	public static MessageBox Instance
	{
		get
		{
			return _instance;
		}
	}

	//--------------------------------------------------
	// event handler
	//--------------------------------------------------
	void Awake()
    {
		if (_instance == null)
		{
            _instance = this;
		}
    }

    public void Show(MessageBoxSetting setting)
    {
        if (setting == null)
        {
            return;
        }

        if (_lastSetting != null)
        {
            transform.FindChild(_lastSetting.type.ToString()).gameObject.SetActive(false);
        }
        _boxRoot = transform.FindChild(setting.type.ToString()).gameObject;
        _messageLabel = _boxRoot.transform.FindChild("Message").gameObject.GetComponent<UILabel>();
        _titleLabel = _boxRoot.transform.FindChild("Title").gameObject.GetComponent<UILabel>();

        switch (setting.type)
        {
            case MessageBoxSetting.EMessageBoxType.NORMAL:
            {
                _OKInput = _boxRoot.transform.FindChild("Button").gameObject.GetComponent<MessageBoxInput>();
                // With one button, releasing on the mask also closes the box; the two-button
                // layout clears this, so only its buttons answer.
                HudController.Instance.mask.onMaskReleased = Instance.Hide;
                break;
            }

            case MessageBoxSetting.EMessageBoxType.TWO_BUTTONS:
            {
                _OKInput = _boxRoot.transform.FindChild("OKButton").gameObject.GetComponent<MessageBoxInput>();
                _NoInput = _boxRoot.transform.FindChild("NoButton").gameObject.GetComponent<MessageBoxInput>();
                
                _NoInput.onButtonPressed = setting.onNoButtonPressed;
                if (setting.onNoButtonReleased != null)
                {
                    _NoInput.onButtonReleased = setting.onNoButtonReleased;
                }
                else
                {
                    // Without a No release handler, No closes the box, as OK does by default
                    // below.
                    _NoInput.onButtonReleased = Instance.Hide;
                }

                HudController.Instance.mask.onMaskReleased = null;
                break;
            }
        }

        HudController.Instance.mask.onMaskPressed = null;

        _boxRoot.SetActive(true);
        _boxRoot.transform.localPosition = _boxRoot.GetComponent<TweenPosition>().from;
        _boxRoot.GetComponent<TweenPosition>().PlayForward();
        _messageLabel.text = setting.message;
        _titleLabel.text = setting.title;
        // Mask.Hide clears its callbacks, so the ones set above survive until the box closes and
        // the mask is hidden.
        HudController.Instance.mask.isVisible = true;
		// Set after the mask is shown, one above the mask's order, so the box draws over the mask.
		GetComponent<UIPanel>().sortingOrder = HudController.Instance.mask.sortOrder + 1;
		_OKInput.onButtonPressed = setting.onButtonPressed;
        if (setting.onButtonReleased == null)
        {
            _OKInput.onButtonReleased = Instance.Hide;
        }
        else
        {
            _OKInput.onButtonReleased = setting.onButtonReleased;
        }

        _lastSetting = setting;
    }

    public void Show()
    {
        // Reopens the last box with the same setting; before any Show it does nothing, because a
        // null setting returns early.
        Show(_lastSetting);
    }

    public void Hide()
    {
        _boxRoot.GetComponent<TweenPosition>().PlayReverse();
    }

    public void OnBoxReverseTweenFinished()
    {
        // Returns unless the tween last ran in reverse, so finishing the opening slide leaves the
        // box up.
        if (_boxRoot.GetComponent<TweenPosition>().direction != AnimationOrTween.Direction.Reverse)
        {
            return;
        }

        _boxRoot.SetActive(false);
        HudController.Instance.mask.isVisible = false;
        TutorialController.Instance.Trigger(TutorialController.ETutorialTriggerTiming.MESSAGE_BOX_CLOSE, null);
	}
}
