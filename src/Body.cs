/*
 * A body segment that grows on a soil slot and reacts to player input. StartGrowing shows either a
 * static sprite or an animated controller, reads the growing time from level data and schedules
 * UpdateGrowingTime once per second; each tick lowers the time left, updates the label and gauge,
 * and calls FinishGrowing at zero. Taps while growing call MatureBoost to cut the time, and a gem
 * purchase through ShowMatureNow and BuyMatureNow finishes growth at once. Pause cancels the tick
 * and Resume subtracts the paused time and realigns the ticks. GetDynamicData and LoadDynamicData
 * save and restore the countdown and the soil's mold timers as times relative to now.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class Body : MonoBehaviour, IPauseable {

    private const string GROWING_BODY_BILLBOARD_PATH = "Art/Other/UIUnder_GrowingTip";
    private const float BOOST_TWEEN_DURATION = 0.1f;
    private const string ROTTEN_BODY_SPRITE = "Bribelix/BribelixBodyRotten";
    /// <summary>
    /// Seconds between growth ticks; it is both the first delay and the repeat rate of
    /// UpdateGrowingTime, and Resume adds it back when realigning the countdown.
    /// </summary>
    private const float UPDATE_GROWING_TIME_INTERVAL = 1f;

    public bool _isAnimatedBody = false;
    public AnimatedBodyController bodyAnimatorController = null;
    private SpriteRenderer _spriteRenderer = null;
    /// <summary>
    /// The setter also enables or disables the controller component, so bodyAnimatorController must
    /// already be set by Awake.
    /// </summary>
    public bool isAnimatedBody
    {
        get { return _isAnimatedBody; }
        set
        {
            _isAnimatedBody = value;
            bodyAnimatorController.enabled = value;
        }
    }
    /// <summary>
    /// When animated, the renderer comes from the controller; otherwise it is the renderer on the
    /// "Sprite" child.
    /// </summary>
    public SpriteRenderer sprite
    {
        get { return isAnimatedBody ? bodyAnimatorController.sprite : _spriteRenderer; }
    }
    public int SpriteOrder
    {
        get { return sprite.renderer.sortingOrder; }
        set
        {
            Debug.Log("SpriteOrder is set: " + value + " is animated? " + isAnimatedBody);
            if (!isAnimatedBody)
            {
                _spriteRenderer.sortingOrder = value;
            }
            else
            {
                bodyAnimatorController.SetDrawingOrder(value);
            }
        }
    }
    /// <summary>
    /// False when the button root is absent; because it reads activeInHierarchy, an inactive parent
    /// also gives false even if the root itself is active.
    /// </summary>
    public bool isMatureNowVisible
    {
        get
        {
            if (_matureNowRoot == null)
            {
                return false;
            }
            return _matureNowRoot.activeInHierarchy;
        }
        set
        {
            if (_matureNowRoot != null)
            {
                _matureNowRoot.SetActive(value);
            }
        }
    }
    public BodyData bodyData = null;
    public BodyDynamicData bodyDynamicData = null;

    public bool IsGrowing = false;
    public bool IsRotten = false;
    public TimeFormatText cdLabel = null;
    public GameObject cdGauge = null;
    public BodyCutBonus comboBonus = null;
    public Vector2 screenPos = Vector2.zero;
    public Soil soil = null;
    private Vector3 GROWING_BODY_BILLBOARD_POSITION = new Vector3(0f, -186f, -80f);
    /// <summary>
    /// Message text shown in the purchase box opened by ShowMatureNow.
    /// </summary>
    public string BUY_MATURE_NOW = string.Empty;
    /// <summary>
    /// Stays -1 until StartGrowing assigns the slot index.
    /// </summary>
    public int Index = -1;
    private GameObject _matureNowRoot = null;
    private GameObject _cutLineRoot = null;
    private Vector3 _originalScale = Vector3.one;

    /// <summary>
    /// TweenScale on the sprite child, found in Awake; MatureBoost tweens its transform to its `to`
    /// scale.
    /// </summary>
    public TweenScale _tweener = null;
    private BodyMatureNowButton _matureNowButton = null;
    private UILabel _cutLineDepthLabel = null;

    private bool _isInitialized = false;
    public int _fullGrowingTime = 60;
    /// <summary>
    /// Kept as a float because Resume and LoadDynamicData subtract fractional durations.
    /// </summary>
    public float _growingTimeLeft = 0f;
    private GameObject _growingBillBoard = null;
    /// <summary>
    /// Set by OnDrag so that releasing after a drag moves the camera instead of boosting.
    /// </summary>
    private bool _isPressInterrupted = false;
    /// <summary>
    /// Realtime of the last accepted boost click, used by OnPress to ignore fast repeats.
    /// </summary>
    private float _lastClickTime = 0f;

    /// <summary>
    /// Chains a combo from a neighbouring body. With selling price 100 and ratios [0.1, 0.2, 0.5],
    /// a neighbour at combo 1 gives ComboNumber 2 and ExtraBonus (int)(100*0.2)=20, not max. Combo
    /// 3 gives 50 and max. Combo 4 and above stay capped at the last ratio and also count as max.
    /// </summary>
    public bool CheckCombo(Body anotherBody)
    {
        if (IsGrowing
            || anotherBody.IsGrowing
            || anotherBody.bodyData.id != this.bodyData.id
            || bodyData.ComboBonusRatio == null
            || bodyData.ComboBonusRatio.Count == 0)
        {
            // Any growing body, a different id or an empty ratio list breaks the chain, so an
            // existing bonus component is removed.
            if (comboBonus != null)
            {
                Destroy(comboBonus);
            }
            return false;
        }

        if (comboBonus == null)
        {
            comboBonus = gameObject.AddComponent<BodyCutBonus>();
        }

        if (anotherBody.comboBonus != null)
        {
            comboBonus.ComboNumber = anotherBody.comboBonus.ComboNumber + 1;
        }
        else
        {
            comboBonus.ComboNumber = 1;
        }

        if (comboBonus.ComboNumber <= bodyData.ComboBonusRatio.Count)
        {
            // The cast truncates the product, so 100 * 0.15 gives 15 and 99 * 0.1 gives 9.
            comboBonus.ExtraBonus = (int)(bodyData.sellingPrice * bodyData.ComboBonusRatio[comboBonus.ComboNumber - 1]);
            if (comboBonus.ComboNumber == bodyData.ComboBonusRatio.Count)
            {
                comboBonus.IsMaxCombo = true;
            }
            else
            {
                comboBonus.IsMaxCombo = false;
            }
        }
        else
        {
            comboBonus.ExtraBonus = (int)(bodyData.sellingPrice * bodyData.ComboBonusRatio[bodyData.ComboBonusRatio.Count - 1]);
            comboBonus.IsMaxCombo = true;
        }
        
        return true;
    }

    /// <summary>
    /// Expects children named "Sprite" and "GrowUpNOWButton" and an assigned cdGauge. The gauge is
    /// hidden until growing starts.
    /// </summary>
    void Awake() 
    {
        _spriteRenderer = transform.FindChild("Sprite").gameObject.GetComponent<SpriteRenderer>();
        bodyAnimatorController = transform.FindChild("Sprite").gameObject.GetComponent<AnimatedBodyController>();
        _matureNowRoot = transform.FindChild("GrowUpNOWButton").gameObject;
        cdGauge.SetActive(false);
        _tweener = _spriteRenderer.gameObject.GetComponent<TweenScale>();
    }
	void Start ()
    {
        PauseManager.Instance.targetList.Add(this.gameObject);
        DetectScreenPos();
        SetMatureNowPrice();
    }
    /// <summary>
    /// Unlinks this body from its soil and clears any mold there, so the slot does not point to a
    /// destroyed body.
    /// </summary>
    void OnDestroy()
    {
        PauseManager.Instance.targetList.Remove(this.gameObject);
        if (soil != null)
        {
            soil.body = null;
            if (soil.isMolding)
            {
                soil.CleanMolding();
            }
        }
    }
    /// <summary>
    /// Projects the body to screen space with the camera that renders its layer, then adds that
    /// camera's local y to the result. If no camera is found, _isInitialized stays false and
    /// OnSlash tries again.
    /// </summary>
    private void DetectScreenPos()
    {
        Camera targetCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        if (targetCamera == null)
        {
            return;
        }

        screenPos = targetCamera.WorldToScreenPoint(transform.position);
        screenPos.y += targetCamera.transform.localPosition.y;

        _isInitialized = true;
    }
    private void SetMatureNowPrice()
    {
        // Takes the first button found, including inactive children; an empty result would throw
        // here.
        _matureNowButton = _matureNowRoot.GetComponentsInChildren<BodyMatureNowButton>(true)[0];
        _matureNowButton.SetPrice(GameDataCenter.Instance.BribelixData.bribelixData.defaultMatureNowGemPrice);
    }

    /// <summary>
    /// The object name is set to the index string, which FinishGrowing and EndAnimation parse back
    /// and which is passed to BodyController. Links soil and body both ways and hides the knife at
    /// that index.
    /// </summary>
    public void StartGrowing(int index,
                             BodyData data)
    {
        name = string.Empty + index;
        transform.localScale = Vector3.one;
        this.Index = index;
        this.bodyData = data;
        this.soil = GroundController.Instance.GetSoilFromLength(index);
        this.soil.body = this;
        GroundController.Instance.SetKnifeVisible(Index, false);
        _originalScale = sprite.transform.localScale;

        IsGrowing = true;
        // A body with an Image uses the static sprite; otherwise it uses the animated controller
        // keyed by data.img.
        if (bodyData.Image != null)
        {
            sprite.enabled = true;
            sprite.sprite = bodyData.Image;
            isAnimatedBody = false;
        }
        else
        {
            sprite.enabled = false;
            bodyAnimatorController.Set(data.img);
            bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.NONE);
            isAnimatedBody = true;
        }
        _fullGrowingTime = BodyController.Instance.GetCurrentBribelixLevelData().GrowingTime;
        cdLabel.SetTimeInSecond(_fullGrowingTime);
        _growingTimeLeft = _fullGrowingTime;
        cdGauge.SetActive(true);
        cdGauge.GetComponent<UI2DSprite>().fillAmount = 0f;
        // Cancelling first stops a restart from stacking a second repeating tick.
        CancelInvoke("UpdateGrowingTime");
        InvokeRepeating("UpdateGrowingTime", UPDATE_GROWING_TIME_INTERVAL, UPDATE_GROWING_TIME_INTERVAL);
        isMatureNowVisible = true;
        _tweener.enabled = true;
        _tweener.PlayForward();
    }
    public void PlayBillboardPop()
    {
    }
    /// <summary>
    /// With a full time of 60, the first tick leaves 59 and tweens the gauge to 1/60. Animated
    /// bodies switch to growing2 once under 40 seconds and to growing3 once under 20; above 40 the
    /// state is left unchanged.
    /// </summary>
    public void UpdateGrowingTime()
    {		
        _growingTimeLeft--;

        if (_growingTimeLeft > 0)
        {
            cdLabel.SetTimeInSecond((int)_growingTimeLeft);
            HOTween.To(cdGauge.GetComponent<UI2DSprite>(), 1, new TweenParms().Prop("fillAmount", (_fullGrowingTime - _growingTimeLeft)/_fullGrowingTime));

            if(isAnimatedBody)
            {
                if(_growingTimeLeft < _fullGrowingTime / 3f)
                {
                    bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.growing3);
                }
                else if(_growingTimeLeft < _fullGrowingTime * 2.0 / 3f)
                {
                    bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.growing2);
                }
            }
        }
        else
        {
            FinishGrowing();
        }
    }
    /// <summary>
    /// Reached from a tick, a boost, a purchase, Resume or LoadDynamicData. An animated tail body
    /// (index equal to bodyCount - 1) shows its dock, and the others go underground. Then tweens
    /// and scheduled calls stop, the UI hides, the tint is applied and the controller is told by
    /// name.
    /// </summary>
    public void FinishGrowing()
    {
        if(isAnimatedBody)
        {
            //underground, if is tailbody: show dock
            if (Int32.Parse(name) == BodyController.Instance.bodyCount - 1)
            {
                bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.NONE);
                bodyAnimatorController.tailDock.gameObject.SetActive(true);
            }
            else
            {
                bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.underground);
            }
        }
            
        _tweener.enabled = false;
        HOTween.Kill(_tweener.transform);
        CancelInvoke("FinishGrowing");
        CancelInvoke("UpdateGrowingTime");
        isMatureNowVisible = false;
        cdLabel.Clear();
        cdGauge.SetActive(false);
        IsGrowing = false;
        sprite.color = bodyData.Tint;
        BodyController.Instance.BodyGrowingFinish(name);
    }
    /// <summary>
    /// Resets the animation and the sprite scale; like FinishGrowing, it shows the dock only on the
    /// tail body.
    /// </summary>
    public void EndAnimation()
    {
        bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.NONE);
        sprite.transform.localScale = Vector3.one;

        if (Int32.Parse(name) == BodyController.Instance.bodyCount - 1)
        {
            //tailbody: show dock
            bodyAnimatorController.tailDock.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// A swipe counts only when its start and current points lie on opposite sides of screenPos.x
    /// and its direction has a horizontal part. For example, with x at 300, a swipe from 250 to 350
    /// is forwarded, but one from 250 to 280 is ignored.
    /// </summary>
    public void OnSlash(SwipeGesture gesture)
    {
        if (!_isInitialized)
        {
            DetectScreenPos();
        }
        Vector2 gestureStartPosition = gesture.StartPosition;
        if(gestureStartPosition.x>screenPos.x == gesture.Position.x > screenPos.x || (gesture.Direction & FingerGestures.SwipeDirection.Horizontal) == 0)
        {
            return;
        }
        if (TouchDetect.Instance.canSwipe)
        {
            BribelixActController.Instance.OnSlashSwipe(gesture, name);
        }
    }
    /// <summary>
    /// Presses always go to TouchDetect and the draggable camera. A release becomes a boost only
    /// while growing, with the button visible and no drag since the press; any other release is
    /// passed to the camera instead.
    /// </summary>
    public void OnPress(bool isPress)
    {
        if (!TouchDetect.Instance.gameObject.collider.enabled)
        {
            return;
        }
        TouchDetect.Instance.gameObject.SendMessage("OnPress", isPress, SendMessageOptions.DontRequireReceiver);

        if(isPress)
        {
            _isPressInterrupted = false;
            TouchDetect.Instance.ControlCamera.gameObject.GetComponent<UIDraggableCamera>().Press(isPress);
        }
        else if(!IsGrowing || !isMatureNowVisible || _isPressInterrupted)
        {
            TouchDetect.Instance.ControlCamera.gameObject.GetComponent<UIDraggableCamera>().Press(isPress);
        }
        else
        {
            // Releases within CLICK_LOCK_DURATION of the last accepted boost are dropped, and they
            // do not reset the timer.
            if (Time.realtimeSinceStartup - _lastClickTime < GameDataCenter.Instance.BribelixData.bribelixData.CLICK_LOCK_DURATION)
            {
                return;
            }
            _lastClickTime = Time.realtimeSinceStartup;
            MatureBoost();
        }
    }
    public void ShowMatureNow()
    {
        MessageBoxSetting setting = new MessageBoxSetting();
        setting.message = BUY_MATURE_NOW;
        setting.price = string.Empty + GameDataCenter.Instance.BribelixData.bribelixData.defaultMatureNowGemPrice;
        setting.onButtonReleased = BuyMatureNow;
        MessageBox.Instance.Show(setting);
    }
    /// <summary>
    /// Example: full 60, 40 left, 5 per click gives 35 left, and the gauge tweens to 25/60 over
    /// 0.2s. The local countdown and BodyController are both reduced by the same amount, and growth
    /// finishes when the time reaches zero or less.
    /// </summary>
    public void MatureBoost()
    {
        BodyController.Instance.BodyGrowingBoost(name, GameDataCenter.Instance.BribelixData.bribelixData.MATURE_BOOST_AMOUNT_PER_CLICK);
        _growingTimeLeft -= GameDataCenter.Instance.BribelixData.bribelixData.MATURE_BOOST_AMOUNT_PER_CLICK;
        if(isAnimatedBody)
        {
            bodyAnimatorController.BoostOneShot();
        }
        else
        {
            // Kills the running scale tween so repeated clicks restart the pop from the current
            // scale.
            HOTween.Kill(_tweener.transform);
            HOTween.To(_tweener.transform, BOOST_TWEEN_DURATION, new TweenParms().Prop("localScale", _tweener.to));
        }

        cdLabel.SetTimeInSecond((int)_growingTimeLeft);
        HOTween.Kill(cdGauge.GetComponent<UI2DSprite>());
        HOTween.To(cdGauge.GetComponent<UI2DSprite>(), 0.2f, new TweenParms().Prop("fillAmount", (_fullGrowingTime - _growingTimeLeft) / _fullGrowingTime));

        if (_growingTimeLeft <= 0)
        {
            FinishGrowing();
        }
    }
    /// <summary>
    /// Marks the press as interrupted even when TouchDetect's collider is off; the camera drag
    /// happens only when it is on.
    /// </summary>
    public void OnDrag(Vector2 delta)
    {
        _isPressInterrupted = true;
        if (TouchDetect.Instance.gameObject.collider.enabled)
        {
            TouchDetect.Instance.ControlCamera.gameObject.GetComponent<UIDraggableCamera>().Drag(delta);
        }
    }
    /// <summary>
    /// Hides the box first. If growth finished while the box was open, nothing is bought.
    /// </summary>
    public void BuyMatureNow()
    {
        MessageBox.Instance.Hide();
        if (!IsGrowing)
        {
            return;
        }
        ShopController.EBuyResult result = ShopController.Instance.Buy(GameDataCenter.Instance.ShopData.itemDict[ShopItemData.EItemType.MATURE_NOW.ToString()]);
        // Any result ordered at or below SUCCESS in the enum counts as a purchase and finishes
        // growth.
        if (result <= ShopController.EBuyResult.SUCCESS)
        {		
            FinishGrowing();
        }
    }
    public void Pause()
    {
        CancelInvoke("UpdateGrowingTime");
    }
    /// <summary>
    /// Example: 10 left, paused 3.4 leaves 6.6, so FinishGrowing is scheduled in 6.6s. The floor is
    /// 6 and the rest 0.6, so the time is set to 7 and the first tick at 0.6s brings it to 6; later
    /// whole-second ticks then reach 0 at 6.6s.
    /// </summary>
    public void Resume(float pauseDuration)
    {
        if (IsGrowing)
        {		
            _growingTimeLeft -= pauseDuration;
            CancelInvoke("FinishGrowing");
            if (_growingTimeLeft <= 0) 
            {
                _growingTimeLeft = 0;
                FinishGrowing();
            }
            else
            {
                Invoke("FinishGrowing", _growingTimeLeft);
				
                int flooredGrowingTimeLeft = Mathf.FloorToInt(_growingTimeLeft);
                float restTimeForFirstUpdate = _growingTimeLeft - flooredGrowingTimeLeft;
                _growingTimeLeft = flooredGrowingTimeLeft + UPDATE_GROWING_TIME_INTERVAL;
                InvokeRepeating("UpdateGrowingTime", restTimeForFirstUpdate, UPDATE_GROWING_TIME_INTERVAL);
            }
        }
    }

    /// <summary>
    /// Mold and rot times are stored relative to now. A rotten body stores zeros, and a molding one
    /// has no mold time left. Needs a linked soil.
    /// </summary>
    public BodyDynamicData GetDynamicData()
    {
        BodyDynamicData data = new BodyDynamicData();
        data.ID = bodyData.id;
        data.index = Index;
        data.growingTimeLeft = _growingTimeLeft;

        if (IsRotten)
        {
            data.moldStatus = BodyDynamicData.EMoldStatus.ROTTEN;
            data.moldTimeLeft = 0f;
            data.rottenTimeLeft = 0f;
        }
        else if (soil.isMolding)
        {
            data.moldStatus = BodyDynamicData.EMoldStatus.MOLDING;
            data.moldTimeLeft = 0f;
            data.rottenTimeLeft = soil.rottenTimeStamp - Time.realtimeSinceStartup;
        }
        else
        {
            data.moldStatus = BodyDynamicData.EMoldStatus.NORMAL;
            data.moldTimeLeft = soil.startMoldTimeStamp - Time.realtimeSinceStartup;
            data.rottenTimeLeft = soil.rottenTimeStamp - Time.realtimeSinceStartup;
        }

        return data;
    }
    public void LoadDynamicData(BodyDynamicData data)
    {
        LoadDynamicData(data, 0f);
    }
    /// <summary>
    /// offsetToStartup is the time already elapsed, taken off the saved countdown. StartGrowing
    /// resets all timers first, and a non-positive result finishes at once. CeilToInt then rounds,
    /// for example 12.3 up to 13, so the ticks count whole seconds. Relative mold times become
    /// absolute realtimeSinceStartup stamps on the soil.
    /// </summary>
    public void LoadDynamicData(BodyDynamicData data, float offsetToStartup)
    {
        CancelInvoke();
        StartGrowing(data.index, GameDataCenter.Instance.BodyData.GetDataFromBodyID(data.ID));
        _growingTimeLeft = data.growingTimeLeft - offsetToStartup;

        if (_growingTimeLeft <= 0)
        {
            _growingTimeLeft = 0f;
            FinishGrowing();
        }
        _growingTimeLeft = Mathf.CeilToInt(_growingTimeLeft);
        
        switch (data.moldStatus)
        {
            case BodyDynamicData.EMoldStatus.NORMAL:
                soil.isMolding = false;
                soil.startMoldTimeStamp = Time.realtimeSinceStartup + data.moldTimeLeft;
                soil.rottenTimeStamp = Time.realtimeSinceStartup + data.rottenTimeLeft;
                break;
            case BodyDynamicData.EMoldStatus.MOLDING:
                soil.isMolding = true;
                soil.startMoldTimeStamp = 0f;
                soil.rottenTimeStamp = Time.realtimeSinceStartup + data.rottenTimeLeft;
                break;
            case BodyDynamicData.EMoldStatus.ROTTEN:
                soil.isMolding = false;
                soil.startMoldTimeStamp = 0f;
                soil.rottenTimeStamp = 0f;
                break;
        }
    }

    /// <summary>
    /// Stops all scheduled calls and shows the dead animation. IsRotten makes GetDynamicData save
    /// the ROTTEN status.
    /// </summary>
    public void Rotten()
    {
        CancelInvoke();
        bodyAnimatorController.Set("Body_Common03_Dead");
        cdLabel.Clear();
        IsGrowing = false;
        IsRotten = true;
    }
    /// <summary>
    /// Stops timers and hides the countdown UI but leaves IsGrowing as it was.
    /// </summary>
    public void Freeze()
    {
        CancelInvoke();
        cdGauge.SetActive(false);
        cdLabel.Clear();
    }
}
