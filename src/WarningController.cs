/*
 * Shows short coloured status messages and two icons about body length and growing slots. The
 * icons' enabled flags hold the state. OnBodyTailed turns them on when a limit is hit. OnBodyCut,
 * OnBodyGrownUp and purchases turn them off and announce the freed room in green. Each event
 * handler does nothing while isEnabled is false, and all text goes through ShowWarningMsg, which
 * restarts the fade on each call.
 */
using UnityEngine;

public class WarningController : MonoBehaviour
{
    public bool isEnabled;

    private string MAX_LENGTH_REACHED_MSG = "Need more soil!";
    private string LENGTH_AVAILABLE_MSG = "Have place to grow!";
    private string LENGTH_UP_MSG = "Can be longer now!";
    private string SLOT_FULL_MSG = "Stomach full!";
    private string SLOT_AVAILABLE_MSG = "Stomach ready!";

    public string TIRED_MSG = "I'm tired,\ntaking a break...";
    public string TIRED_RECOVER_MSG = "Ready to EAT!";

    public string NOT_ENOUGH_MONDY = "Need more coin/gem!";

    private static WarningController _instance;

    public static WarningController Instance
    {
        get { return _instance; }
    }

    private UILabel _msgLabel;
    private UI2DSprite _slotFullIcon;
    private UI2DSprite _maxLengthReachedIcon;
    private TweenAlpha _tweenAlpha;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        BuildObjReference();
    }

    void Start()
    {
        // Clear runs before subscribing, so no icon or text is shown until the first event.
        Clear();
        RegisterDelegate();
    }

    private void BuildObjReference()
    {
        _msgLabel = this.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
        _tweenAlpha = _msgLabel.gameObject.GetComponent<TweenAlpha>();
        _slotFullIcon = this.transform.FindChild("Icons").FindChild("Slot").gameObject.GetComponent<UI2DSprite>();
        _maxLengthReachedIcon = this.transform.FindChild("Icons").FindChild("Length").gameObject.GetComponent<UI2DSprite>();
    }

    private void RegisterDelegate()
    {
        BodyController.Instance.onBodyTailed -= new BodyController.OnBodyTailedDelegate(OnBodyTailed);
        BodyController.Instance.onBodyTailed += new BodyController.OnBodyTailedDelegate(OnBodyTailed);
        BodyController.Instance.onBodyCut -= new BodyController.OnBodyCutDelegate(OnBodyCut);
        BodyController.Instance.onBodyCut += new BodyController.OnBodyCutDelegate(OnBodyCut);
        BodyController.Instance.onBodyGrownUp -= new BodyController.OnBodyGrownUp(OnBodyGrownUp);
        BodyController.Instance.onBodyGrownUp += new BodyController.OnBodyGrownUp(OnBodyGrownUp);
        ShopController.Instance.onItemBought -= OnItemBought;
        ShopController.Instance.onItemBought += OnItemBought;
    }

    public void Clear()
    {
        _slotFullIcon.enabled = false;
        _maxLengthReachedIcon.enabled = false;
        this._msgLabel.text = string.Empty;
    }

    public void OnBodyTailed(GameObject newBody)
    {
        if (!isEnabled)
            return;

        string msg = string.Empty;
        // Reaching the length limit, or passing it, counts as full.
        if (BodyController.Instance.bodyLength >= GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxBodyLength)
        {
            this._maxLengthReachedIcon.enabled = true;
            msg += MAX_LENGTH_REACHED_MSG;
        }

        // The slot check uses equality, so it fires only when growingCount is exactly the maximum.
        if (BodyController.Instance.growingCount == GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxGrowingBody)
        {
            this._slotFullIcon.enabled = true;
            if (msg.Length > 0)
            {
                msg += "\n";
            }
            msg += SLOT_FULL_MSG;
        }

        // Shown even when both checks fail; in that case the label is blanked and the fade
        // restarts.
        ShowWarningMsg(msg, Color.red);
    }

    public void OnBodyCut(GameObject cutBody)
    {
        if (!isEnabled)
            return;
        
        string msg = string.Empty;
        // Only limits that were flagged are reported, so a cut with nothing full shows no message.
        if (_maxLengthReachedIcon.enabled)
        {
            this._maxLengthReachedIcon.enabled = false;
            msg += LENGTH_AVAILABLE_MSG;
        }

        if (_slotFullIcon.enabled)
        {
            this._slotFullIcon.enabled = false;
            if (msg.Length > 0)
            {
                msg += "\n";
            }
            msg += SLOT_AVAILABLE_MSG;
        }

        if (msg.Length > 0)
        {
            ShowWarningMsg(msg, Color.green);
        }
    }

    public void OnBodyGrownUp(GameObject grownBody)
    {
        if (!isEnabled)
            return;

        if (this._slotFullIcon.enabled)
        {
            this._slotFullIcon.enabled = false;

            ShowWarningMsg(SLOT_AVAILABLE_MSG, Color.green);
        }
    }

    public void OnItemBought(ShopItemData item, ShopController.EBuyResult result)
    {
        if (!isEnabled)
            return;
        
        switch (item.itemType)
        {
            case ShopItemData.EItemType.LENGTH_UP:
                // Passing null works because OnBodyCut never reads its argument. It clears both
                // icons, and LENGTH_UP_MSG replaces its message at once.
                OnBodyCut(null);
                ShowWarningMsg(LENGTH_UP_MSG, Color.green);
                break;

            case ShopItemData.EItemType.SLOT_UP:
                // Reuses the grow-up path to clear the slot icon and show SLOT_AVAILABLE_MSG if
                // the icon was set; other item types do nothing.
                OnBodyGrownUp(null);
                break;
        }
    }

    /// <summary>
    /// Rebuilds the red text from the current icon flags without changing them, and runs even when
    /// isEnabled is false.
    /// </summary>
    public void RefreshMsg()
    {
        string msg = string.Empty;
        if (this._maxLengthReachedIcon.enabled)
        {
            msg += MAX_LENGTH_REACHED_MSG;
        }

        if (this._slotFullIcon.enabled)
        {
            if (msg.Length > 0)
            {
                msg += "\n";
            }
            msg += SLOT_FULL_MSG;
        }

        ShowWarningMsg(msg, Color.red);
    }

    public void ShowWarningMsg(string msg, Color fontColor)
    {
        Debug.Log("ShowWarningMsg");
        // Resetting before playing restarts the fade from its beginning on every call, even in the
        // middle of a fade.
        _tweenAlpha.ResetToBeginning();
        _tweenAlpha.PlayForward();
        // Alpha is forced to full so the new text starts fully visible.
        this._msgLabel.alpha = 1f;
        this._msgLabel.color = fontColor;
        this._msgLabel.text = msg;
    }
}
