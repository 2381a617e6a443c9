/*
 * Controls the creature's head: it tweens the mouth open and shut, eats food, runs the multi-step
 * growing sequence and plays the bomb effect. Mouth opening is a ratio, computed from the face's
 * local Y against baseline values captured once in Start. ChangeMouthOpenRatio kills the running
 * tweens on four child transforms and starts new ones whose durations scale with the distance
 * moved. Growing is a callback chain: PlayGrowingEffects locks input and pauses tweens;
 * FixedUpdate watches the animator; then GrowingEffectEnd, PlayBodyPopEffect,
 * ContinueBodyGrowingEffect and EndEffect run once per queued body until FinishGrowingEffect
 * restores input. Flags for stomach full, length cap, resting cooldown and a full gauge gate
 * CanOpenMouth and CanEatFeed.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class HeadController : MonoBehaviour {
	/// <summary>
	/// Raised at the very end of a successful Eat, after the count, HUD and FeedController are
	/// updated. Having no subscriber is allowed because of the null check.
	/// </summary>
	public delegate void OnFoodEaten(GameObject food);
	public OnFoodEaten onFoodEaten;

	/// <summary>
	/// Raised by OnBombEffectEnds, which PlayBombEffects schedules EXPLOSION_ANIM_DURATION seconds
	/// after it starts.
	/// </summary>
	public delegate void OnBombEffectEnd();
	public OnBombEffectEnd onBombEffectEnd;

	/// <summary>
	/// Full animator state paths. GetInitialValues hashes them, and FixedUpdate compares the
	/// current state hash against them to detect when a growing animation starts and ends. They
	/// must match the animator's state names exactly.
	/// </summary>
	private const string GROWING_ANIMATOR_STATE_NAME = "Base Layer.Anim_Bribelix_Growing";
	private const string GROWING_LONG_ANIMATOR_STATE_NAME = "Base Layer.Anim_Bribelix_GrowingNormal";
	
	public const float EXPLOSION_ANIM_DURATION = 2.833f;		// in secs
	/// <summary>
	/// Wait used by EndEffect before starting the next queued body when no new-collection page is
	/// shown.
	/// </summary>
	public const float DELAY_BETWEEN_CONTINUOUS_GROW = 0.5f;	// in secs
	/// <summary>
	/// Upward travel of the bomb damage label, added to its start position in BombShake.
	/// </summary>
	public const float NUMBER_FLYING_Y_DISTANCE = 200f;

	// The position of the mouth in several states
	public enum EMoveState
	{
		UP,
		DOWN,
		NONE
	}

	// enum names should refer to animator parameters name
	public enum EAnimatorParam
	{
		/// <summary>
		/// Each member's ToString() is passed as an animator bool name, so renaming a member
		/// changes which animator parameter is set.
		/// </summary>
		full, eat, swallow, growing, growingNormal, cap, normal, explosion, MAX
	}
	
	// Singleton
	private static HeadController _instance;
	/// <summary>
	/// Awake only assigns the first instance, so a later HeadController never replaces it.
	/// </summary>
	public static HeadController Instance { get {return _instance; } }
	
	
	/// <summary>
	/// ChangeMouthOpenRatio sets this to UP or DOWN. It returns to NONE when the face tween
	/// completes, or at once when no movement is needed.
	/// </summary>
	public EMoveState moveState = EMoveState.NONE;
	/// <summary>
	/// Seconds to travel the full ratio range upward before the head speed factor is applied. With
	/// factor 1, going from 0 to 0.8 takes 0.8 seconds.
	/// </summary>
	public float HEAD_UP_DURATION = 1f;
	public float HEAD_DOWN_DURATION = 2f;
	/// <summary>
	/// Every accepted target is clamped to this value, so OpenMouth's request for 1 ends at 0.8.
	/// </summary>
	public float MAX_MOUTH_RATIO = 0.80f;		// Bribelix's mouth cannot reach larger value
	
	private Transform _bribelixHeadFace;
	private Transform _bribelixHeadUpperMouth;		// N/A for this update
	private Transform _bribelixHeadMidMouth;			// N/A for this update
	private Transform _bribelixHeadLowerMouth;		// N/A for this update
	/// <summary>
	/// Eaten count per feed ID. Eat increments it, MinusGrowUpCount subtracts a feed's GrowUpCount,
	/// and ResetFeedGroupEatenCount seeds zeros for the current pack.
	/// </summary>
	public Dictionary<string, int> FeedEatenCountDict = new Dictionary<string, int>();
	private Transform _bribelixHeadMiddle;
	private Transform _bombEffectOnBody;
	public UILabel bombFlyingText;

	/// <summary>
	/// EnterRestingCD sets this and FinishRestingCD clears it. While it is set, opening the mouth
	/// and eating are refused.
	/// </summary>
	private bool _isInRestingCD = false;
	private bool _isStomachFull = false;
	private bool _isCapReached = false;
	private bool _isEatGaugeFull = false;
	private bool _isPlayingBombEffect = false;
	private bool _isInitialized = false;

	private Animator _animator;
	public bool tutorialLockInput;

	/// <summary>
	/// Filled once in GetInitialValues. All mouth ratio math measures offsets from these baseline
	/// positions and scales.
	/// </summary>
	public BribelixTransformInfo autoDetectedTransformInfo = new BribelixTransformInfo();

	#region Public variables
	/// <summary>
	/// Ratio that splits mouth motion into two phases. Below it, only the mouth sprite's Y scale
	/// changes. Above it, the mouth and lower lips slide by MouthHeight times the excess.
	/// </summary>
	public float MOUTH_MID_SIZE_RATIO = 0.5f;
	#endregion

	#region Private var for ratio cal
	private Transform _bribelixHeadMouthCollisionArea;
	private Transform _bribelixHeadMouth;
	private Transform _bribelixHeadLipsDown;
	#endregion

	/// <summary>
	/// Holds the clamped target and the real time of the last tweened change.
	/// </summary>
	private float _lastMouthRatio;
	private float _lastChangeMouthRatioTime;

	/// <summary>
	/// Bodies waiting for their growing animation. EndEffect removes the front entry each pass, and
	/// the chain repeats until the list is empty.
	/// </summary>
	private List<Transform> _targetBodyTransformList;
	/// <summary>
	/// State hashes that FixedUpdate compares against the animator's current state.
	/// </summary>
	private int growingStateHash;
	private int longGrowingStateHash;
	/// <summary>
	/// isCheckingAnimEnd enables FixedUpdate's watch. isTargetAnimStarted records whether a growing
	/// state has been entered yet.
	/// </summary>
	private bool isCheckingAnimEnd;
	private bool isSetBackGrowing;
	private bool isTargetAnimStarted;
	/// <summary>
	/// True from PlayGrowingEffects until FinishGrowingEffect. It suppresses IsEatGaugeFull's
	/// animator updates and blocks eating.
	/// </summary>
	private bool _isPlayingTailEffects;
	/// <summary>
	/// Hint states saved before the growing sequence hides both hints, and restored in
	/// FinishGrowingEffect.
	/// </summary>
	private bool _isBetterFoodHintEnabled;
	private bool _isGrowLimitHintEnabled;

	public bool IsStomachFull {
		get {
			return _isStomachFull;
		} set {
			// Only a real transition acts. Setting true closes the mouth through WaitingStomach,
			// and repeating the same value does nothing.
			if (value == _isStomachFull) {
				return;
			}

			if (value == true) {
				WaitingStomach();
			} else {
				StopWaitingStomach();
			}
			// Assigned after the transition call, so during WaitingStomach the getter still
			// returns the old value.
			_isStomachFull = value;
		}
	}

	public bool IsInRestingCD {
		get {
			return _isInRestingCD;
		} set {
			_isInRestingCD = value;
		}
	}

	public bool IsCapReached {
		get {
			return _isCapReached;
		} set {
			_isCapReached = value;
			// The hint is updated on every assignment, even when the value is unchanged.
			HeadHint.Instance.EnableHint(HeadHint.EHintType.CAP, value);
		}
	}

	public bool IsEatGaugeFull{
		get {
			return _isEatGaugeFull;
		} set {
			_isEatGaugeFull = value;
			// During the growing sequence only the flag is stored. FinishGrowingEffect later
			// reassigns the property to itself to apply the animator change.
			if (_isPlayingTailEffects) {
				return;
			}
			if (value == true) {
				// Full sets both eat and full. Clearing sets full to false and normal to true, but
				// leaves eat as it was.
				_animator.SetBool(EAnimatorParam.eat.ToString(), true);
				_animator.SetBool(EAnimatorParam.full.ToString(), true);
			} else {
				_animator.SetBool(EAnimatorParam.full.ToString(), false);
				_animator.SetBool(EAnimatorParam.normal.ToString(), true);
			}
		}
	}

	/// <summary>
	/// The world position of the collision area of the Bribelix's mouth.
	/// </summary>
	public Vector3 MouthPosition {
		get {
			// Before Start has built the references, this returns the world origin.
			if (_bribelixHeadMouthCollisionArea == null) {
				return Vector3.zero;
			}
			return _bribelixHeadMouthCollisionArea.transform.position;
		}
	}

	#region Event handler
	/// <summary>
	/// This is to reset the mouth state after the items which affecting mouth state bought, and the mouth will be recovered
	/// </summary>
	/// <param name="itemData">The item that bought.</param>
	/// <param name="result">If the bought result returns featChanges</param>
	public void OnItemBought(ShopItemData itemData, ShopController.EBuyResult result) {
		Debug.Log("On item bought: " + itemData.ID + "; " + result);
		// Relies on enum ordering: FAILED_UNKNOWN and every value declared after it count as
		// failures, so success results must be declared before it.
		if (result >= ShopController.EBuyResult.FAILED_UNKNOWN) {
			return;
		}

		switch (itemData.itemType) {
		// Slot and mature purchases clear stomach full, length purchases clear the cap, and every
		// other item type is ignored.
		case ShopItemData.EItemType.SLOT_UP:
		case ShopItemData.EItemType.MATURE_NOW :
			if (IsStomachFull) {
				IsStomachFull = false;
			}
			break;
		case ShopItemData.EItemType.LENGTH_UP :
			if (IsCapReached) {
				IsCapReached = false;
			}
			break;
		}
	}


	public void OnBodyTailed(GameObject bodyObj) {
		// Only sets the cap. It is cleared by OnBodyCut or a LENGTH_UP purchase.
		if (BodyController.Instance.bodyLength >= GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxBodyLength) {
			IsCapReached = true;
		}
	}

	/// <summary>
	/// Handler for when a body is grown up, when the feed that has already caused the bribelix to enter stomach full state
	/// this will reset the stomach full state.
	/// </summary>
	/// <param name="bodyObj">The body just grown up</param>
	public void OnBodyMature(GameObject bodyObj) {
		if (IsStomachFull) {
			IsStomachFull = false;
		}
	}

	/// <summary>
	/// Cutting the body clears both the stomach-full and the cap state.
	/// </summary>
	public void OnBodyCut(GameObject bodyObj) {
		if (IsStomachFull) {
			IsStomachFull = false;
		}
		if (IsCapReached) {
			IsCapReached = false;
		}
	}
	#endregion

	#region Init funcs
	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
	}
	/// <summary>
	/// Order matters: references must exist before GetInitialValues reads them. _isInitialized is
	/// set last, so CanOpenMouth refuses until setup is complete.
	/// </summary>
	void Start() {
		BuildObjReference();

		RegisterDelegate();

		ResetFeedGroupEatenCount();

		GetInitialValues();	
		_isInitialized = true;
	}

	private void BuildObjReference() {
		// Fixed hierarchy path. Unity's FindChild returns null for a missing child, so the next
		// call in the chain throws.
		Transform allBribelixBody = transform.FindChild("RootScale").FindChild("RootAnimator").FindChild("RootPosition").FindChild("RootScale");
		_bribelixHeadFace = allBribelixBody.FindChild("BribelixHeadFace");
		_bribelixHeadMouth = allBribelixBody.FindChild("BribelixHeadMouth");
		_bribelixHeadMouthCollisionArea = _bribelixHeadMouth.FindChild("BribelixHeadMouth_Main");
		_bribelixHeadLipsDown = allBribelixBody.FindChild("AnchorLips_Down");
		_bribelixHeadMiddle = allBribelixBody.transform.FindChild("BribelixHeadMiddle");
		_animator = transform.FindChild("RootScale").FindChild("RootAnimator").gameObject.GetComponent<Animator>();
		_bombEffectOnBody = transform.FindChild("Sfx_BombEffect");
	}

	private void RegisterDelegate() {
		// Removing before adding keeps a handler from being subscribed twice if this runs again.
		ShopController.Instance.onItemBought -= OnItemBought;
		ShopController.Instance.onItemBought += OnItemBought;

		BodyController.Instance.onBodyGrownUp -= OnBodyMature;
		BodyController.Instance.onBodyGrownUp += OnBodyMature;

		BodyController.Instance.onBodyCut -= OnBodyCut;
		BodyController.Instance.onBodyCut += OnBodyCut;

		BodyController.Instance.onBodyTailed -= OnBodyTailed;
		BodyController.Instance.onBodyTailed += OnBodyTailed;
	}

	private void GetInitialValues() {
		// The collision sprite's height is the local distance that GetCurrentRatio maps to ratio
		// 1.
		autoDetectedTransformInfo.MouthHeight = _bribelixHeadMouthCollisionArea.gameObject.GetComponent<SpriteRenderer>().sprite.bounds.size.y;
		autoDetectedTransformInfo.MinFaceY = _bribelixHeadFace.transform.localPosition.y;
		autoDetectedTransformInfo.MinLowerLipsY = _bribelixHeadLipsDown.transform.localPosition.y;
		autoDetectedTransformInfo.MinMouthY = _bribelixHeadMouth.transform.localPosition.y;
		Transform imgTrans = _bribelixHeadMiddle.transform.FindChild("BribelixHeadMiddle_Img");
		float imgHeight = imgTrans.gameObject.GetComponent<SpriteRenderer>().sprite.bounds.size.y;
		autoDetectedTransformInfo.MinHeadMiddleScaleY = _bribelixHeadMiddle.transform.localScale.y;
		// Scale at which the middle stretches by one mouth height. For example, mouth height 2 and
		// image height 4 give 2/4 + 1 = 1.5.
		autoDetectedTransformInfo.MaxHeadMiddleScaleY = autoDetectedTransformInfo.MouthHeight / imgHeight + 1;

		growingStateHash = Animator.StringToHash(GROWING_ANIMATOR_STATE_NAME);
		longGrowingStateHash = Animator.StringToHash(GROWING_LONG_ANIMATOR_STATE_NAME);
		Debug.Log("longGrowingStateHash: " + longGrowingStateHash);
	}

	public void ResetFeedGroupEatenCount() {
		// Adds zero entries only for IDs not already present, so existing counts survive. A
		// missing pack or ID list leaves the dictionary as it is.
		FeedPackData currentFeedPack = GameDataCenter.Instance.FeedPackData.GetFeedPackByID(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFeedPackID);
		if(currentFeedPack == null || currentFeedPack.feedDataIDList == null) {
			return;
		}

		for(int i = 0; i < currentFeedPack.feedDataIDList.Count; ++i) {
			if(!FeedEatenCountDict.ContainsKey(currentFeedPack.feedDataIDList[i])) {
				FeedEatenCountDict.Add(currentFeedPack.feedDataIDList[i], 0);
			}
		}
	}

	#endregion


	#region Public Methods
	/// <summary>
	/// Tweened over time rather than applied instantly.
	/// </summary>
	public bool ChangeMouthOpenRatio(float targetRatio) {
		return ChangeMouthOpenRatio(targetRatio, false);
	}

	public float GetCurrentRatio() {
		// Face offset over mouth height. A face 1 unit above MinFaceY with MouthHeight 2 gives
		// 0.5.
		return (_bribelixHeadFace.transform.localPosition.y - autoDetectedTransformInfo.MinFaceY) / autoDetectedTransformInfo.MouthHeight;
	}

	/// <summary>
	/// Returns false, doing nothing, for targets outside 0 to 1, and otherwise clamps to
	/// MAX_MOUTH_RATIO. It kills existing tweens on all four parts so they don't fight the new
	/// ones. Each tween lasts the speed factor times the distance it covers, so every part arrives
	/// together. Returns true even when nothing needs to move.
	/// </summary>
	[ExecuteInEditMode]
	public bool ChangeMouthOpenRatio(float _targetRatio, bool isChangeImmediately) {
		if (_targetRatio > 1f || _targetRatio < 0f) {
			return false;
		}
		float targetRatio = Mathf.Clamp(_targetRatio, 0f, MAX_MOUTH_RATIO);

		// These kills stop earlier tweens, including a face tween whose OnComplete would otherwise
		// reset moveState later.
		HOTween.Kill(_bribelixHeadFace);
		HOTween.Kill(_bribelixHeadLipsDown);
		HOTween.Kill(_bribelixHeadMouth);
		HOTween.Kill(_bribelixHeadMiddle);
		
		float currentRatio = GetCurrentRatio();
		float moveSpeedFactor = 0f;
		// Staying put or moving down uses the slower down duration.
		if (currentRatio >= targetRatio) {
			moveSpeedFactor = HEAD_DOWN_DURATION;
		} else {
			moveSpeedFactor = HEAD_UP_DURATION;
		}
		// A speed factor of 2 halves every duration. For example, 2 s for a full closing becomes 1
		// s.
		moveSpeedFactor = moveSpeedFactor / GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentHeadSpeedFactor;

		float moveRatio = Mathf.Abs(currentRatio - targetRatio);
		// Returns early without starting tweens or updating _lastMouthRatio.
		if (Mathf.Approximately(moveRatio, 0)) {
			moveState = EMoveState.NONE;
			return true;
		}
		
		if (currentRatio > targetRatio) {
			moveState = EMoveState.DOWN;
		} else {
			moveState = EMoveState.UP;
		}

		float duration = 0f;
		float delay = 0f;
		
		// With isChangeImmediately, duration and delay stay 0, so each tween jumps straight to its
		// end value.
		if (!isChangeImmediately) {
			duration = (moveSpeedFactor * moveRatio);
		}

		// Only the face tween carries OnComplete. It spans the whole distance, so it finishes
		// together with any delayed phase.
		HOTween.To(_bribelixHeadFace, duration, new TweenParms()
			           .Prop("localPosition", new Vector3(_bribelixHeadFace.transform.localPosition.x, 
		                                                  autoDetectedTransformInfo.MinFaceY + autoDetectedTransformInfo.MouthHeight * (targetRatio), 
		                                                 _bribelixHeadFace.transform.localPosition.z))
			           .Ease(EaseType.Linear)
			           .OnComplete(OnChangeComplete));


		if (!isChangeImmediately) {
			duration = (moveSpeedFactor * moveRatio);
		}
		HOTween.To(_bribelixHeadMiddle, duration, new TweenParms()
			           .Prop("localScale", new Vector3(_bribelixHeadMiddle.transform.localScale.x,
		                                               autoDetectedTransformInfo.MinHeadMiddleScaleY + (autoDetectedTransformInfo.MaxHeadMiddleScaleY - autoDetectedTransformInfo.MinHeadMiddleScaleY) * (targetRatio), 
		                                               _bribelixHeadMiddle.transform.localScale.z))
			           .Ease(EaseType.Linear));

		// Four cases, depending on whether the current and target ratios lie below
		// MOUTH_MID_SIZE_RATIO. When both are below, only the mouth Y scale changes, and it is set
		// equal to the ratio.
		if (currentRatio < MOUTH_MID_SIZE_RATIO) {
			if (targetRatio < MOUTH_MID_SIZE_RATIO) {
				if (!isChangeImmediately) {
					duration = (moveSpeedFactor * moveRatio);
				}
				HOTween.To(_bribelixHeadMouth, duration, new TweenParms()
					           .Prop("localScale", new Vector3(_bribelixHeadMouth.localScale.x, targetRatio, _bribelixHeadMouth.localScale.z))
					           .Ease(EaseType.Linear));
			} else {
				if (!isChangeImmediately) {
					// Crossing upward: the scale grows to the midpoint first, then the lips and
					// mouth slide after a delay. For current 0.2, target 0.8 and factor 1, scaling
					// takes 0.3 s, sliding starts at 0.3 s for 0.3 s, and the face takes 0.6 s.
					duration = (moveSpeedFactor * (targetRatio - MOUTH_MID_SIZE_RATIO));
					delay = (moveSpeedFactor * (MOUTH_MID_SIZE_RATIO - currentRatio));
				}
				HOTween.To(_bribelixHeadLipsDown, duration, new TweenParms()
					           .Prop("localPosition", new Vector3(_bribelixHeadLipsDown.transform.localPosition.x, 
					                                              autoDetectedTransformInfo.MinLowerLipsY + autoDetectedTransformInfo.MouthHeight * (targetRatio - MOUTH_MID_SIZE_RATIO), 
					                                              _bribelixHeadLipsDown.transform.localPosition.z))
					           .Delay(delay)
					           .Ease(EaseType.Linear));

				if (!isChangeImmediately) {
					duration = (moveSpeedFactor * (MOUTH_MID_SIZE_RATIO - currentRatio));
				}
				HOTween.To(_bribelixHeadMouth, duration, new TweenParms()
					           .Prop("localScale", new Vector3(_bribelixHeadMouth.localScale.x, MOUTH_MID_SIZE_RATIO, _bribelixHeadMouth.localScale.z))
					           .Ease(EaseType.Linear));

				if (!isChangeImmediately) {
					duration = (moveSpeedFactor * (targetRatio - MOUTH_MID_SIZE_RATIO));
					delay = (moveSpeedFactor * (MOUTH_MID_SIZE_RATIO - currentRatio));
				}
				// Scale and position are tweened on the same _bribelixHeadMouth as two separate tweens
				// on different properties, so both run together.
				HOTween.To(_bribelixHeadMouth, duration, new TweenParms()
					           .Prop("localPosition", new Vector3(_bribelixHeadMouth.localPosition.x, 
					                                              autoDetectedTransformInfo.MinMouthY + autoDetectedTransformInfo.MouthHeight * (targetRatio - MOUTH_MID_SIZE_RATIO), 
					                                              _bribelixHeadMouth.localPosition.z))
					           .Delay(delay)
					           .Ease(EaseType.Linear));
			}
		} else {
			// Crossing downward reverses the order: the lips and mouth slide back to baseline
			// first, then the scale shrinks after a delay. For current 0.8 and target 0.2, each
			// phase takes 0.3 s.
			if (targetRatio < MOUTH_MID_SIZE_RATIO) {
				if (!isChangeImmediately) {
					duration = (moveSpeedFactor * (currentRatio - MOUTH_MID_SIZE_RATIO));
				}
				HOTween.To(_bribelixHeadLipsDown, duration, new TweenParms()
					           .Prop("localPosition", new Vector3(_bribelixHeadLipsDown.transform.localPosition.x, 
					                                              autoDetectedTransformInfo.MinLowerLipsY, 
					                                              _bribelixHeadLipsDown.transform.localPosition.z))
					           .Ease(EaseType.Linear));

				if (!isChangeImmediately) {
					duration = (moveSpeedFactor * (currentRatio - MOUTH_MID_SIZE_RATIO));
				}
				HOTween.To(_bribelixHeadMouth, duration, new TweenParms()
					           .Prop("localPosition", new Vector3(_bribelixHeadMouth.localPosition.x, 
					                                              autoDetectedTransformInfo.MinMouthY, 
					                                              _bribelixHeadMouth.localPosition.z))
					           .Ease(EaseType.Linear));
				
				if (!isChangeImmediately) {
					duration = (moveSpeedFactor * (MOUTH_MID_SIZE_RATIO - targetRatio));
					delay = (moveSpeedFactor * (currentRatio - MOUTH_MID_SIZE_RATIO));
				}
				HOTween.To(_bribelixHeadMouth, duration, new TweenParms()
					           .Prop("localScale", new Vector3(_bribelixHeadMouth.localScale.x, targetRatio, _bribelixHeadMouth.localScale.z))
					           .Delay(delay)
					           .Ease(EaseType.Linear));
			} else {
				// Both ratios at or above the midpoint: only the lips and mouth positions move,
				// and the mouth scale is left alone.
				if (!isChangeImmediately) {
					duration = (moveSpeedFactor * moveRatio);
				}
				HOTween.To(_bribelixHeadLipsDown, duration, new TweenParms()
					           .Prop("localPosition", new Vector3(_bribelixHeadLipsDown.transform.localPosition.x, 
					                                              autoDetectedTransformInfo.MinLowerLipsY + autoDetectedTransformInfo.MouthHeight * (targetRatio - MOUTH_MID_SIZE_RATIO), 
					                                              _bribelixHeadLipsDown.transform.localPosition.z))
					           .Ease(EaseType.Linear));

				if (!isChangeImmediately) {
					duration = (moveSpeedFactor * moveRatio);
				}
				HOTween.To(_bribelixHeadMouth, duration, new TweenParms()
					           .Prop("localPosition", new Vector3(_bribelixHeadMouth.localPosition.x, 
					                                              autoDetectedTransformInfo.MinMouthY + autoDetectedTransformInfo.MouthHeight * (targetRatio - MOUTH_MID_SIZE_RATIO), 
					                                              _bribelixHeadMouth.localPosition.z))
					           .Ease(EaseType.Linear));
			}
		}

		_lastMouthRatio = targetRatio;
		_lastChangeMouthRatioTime = Time.realtimeSinceStartup;
		return true;
	}

	
	/// <summary>
	/// Face tween completion handler, which marks the mouth as no longer moving.
	/// </summary>
	public void OnChangeComplete () {
		moveState = EMoveState.NONE;
	}

	/// <summary>
	/// Opens the mouth. The state is updated in the next update.
	/// Make sure informing animator about this state.
	/// </summary>
	/// <returns><c>true</c>, if mouth was opened, <c>false</c> otherwise.</returns>
	public bool OpenMouth() {
		// CanOpenMouth can show a warning message as a side effect of refusing.
		if (!CanOpenMouth()) {
			return false;
		}
		
		AudioManager.Instance.Play(AudioManager.ESFXType.OpenMouth, false);

		_animator.SetBool(EAnimatorParam.eat.ToString(), true);
		// Restarts the open timer. Keeping the mouth open for maxOpenDuration seconds triggers
		// EnterRestingCD, which closes it and starts the cooldown.
		CancelInvoke("EnterRestingCD");
		Invoke("EnterRestingCD", GameDataCenter.Instance.BribelixData.bribelixData.maxOpenDuration);
		
		return ChangeMouthOpenRatio(1f);
	}
	
	public bool CloseMouth() {
		// The close sound plays only when opening would be allowed. The tween to 0 and the timer
		// cancellation always happen.
		if (CanOpenMouth()) {
			AudioManager.Instance.Play(AudioManager.ESFXType.CloseMouth, false);
		}
		CancelInvoke("EnterRestingCD");
		return ChangeMouthOpenRatio(0f);
	}

	/// <summary>
	/// The food item is eaten by Bribelix.
	/// </summary>
	/// <param name="targetFood">The eaten food.</param>
	public bool Eat(GameObject targetFood) {
		if (!CanEatFeed()) {
			return false;
		}

		AudioManager.Instance.Play(AudioManager.ESFXType.EatFood, false);

		FoodFly feedFly = targetFood.GetComponent<FoodFly>();
		// Stops the food's flight tweens before hiding it, so it no longer moves.
		HOTween.Kill(targetFood);
		feedFly.Hide();

		// Unseen IDs get an entry so the read below does not throw.
		if (!FeedEatenCountDict.ContainsKey(feedFly.feedData.staticData.ID)) {
			FeedEatenCountDict[feedFly.feedData.staticData.ID] = 0;
		}
		int feedEatenCount = FeedEatenCountDict[feedFly.feedData.staticData.ID];
		// Pre-increment: a stored count of 2 becomes 3, and 3 is both stored and sent to the HUD.
		FeedEatenCountDict[feedFly.feedData.staticData.ID] = ++ feedEatenCount;
		HudController.Instance.SetEatenCount(feedFly.feedData, feedEatenCount, feedFly.feedData.staticData.GrowUpCount);

		FeedController.Instance.OnFeedEaten(targetFood);

		if (onFoodEaten != null) {
			onFoodEaten(targetFood);
		}
		return true;
	}

	public void PlaySwallowEffects() {
		_animator.SetBool(EAnimatorParam.swallow.ToString(), true);
	}

	/// <summary>
	/// Starts the growing sequence. It locks input, saves and hides two hints, pauses all HOTween
	/// tweens and feed spawning, and disables touches. It then chooses the long animation when more
	/// than one body is queued or when forced. The list is kept and consumed by EndEffect.
	/// </summary>
	public void PlayGrowingEffects(List<Transform> bodyTransformList, bool forcePlayLongAnimation = false) {
		InputController.Instance.LockInput();
		_isBetterFoodHintEnabled = HeadHint.Instance.isHintEnabled(HeadHint.EHintType.NEED_NEW_FOOD); 
		HeadHint.Instance.EnableHint(HeadHint.EHintType.NEED_NEW_FOOD, false);
		_isGrowLimitHintEnabled = HeadHint.Instance.isHintEnabled(HeadHint.EHintType.GROW_LIMIT);
		HeadHint.Instance.EnableHint(HeadHint.EHintType.GROW_LIMIT, false);
		AudioManager.Instance.Play(AudioManager.ESFXType.LevelUpTwist, false);
		_isPlayingTailEffects = true;
		// Global pause of HOTween tweens, undone by HOTween.Play in FinishGrowingEffect.
		HOTween.Pause();
		FeedSpawnController.Instance.Pause();
		TouchDetect.Instance.gameObject.collider.enabled = false;
		TouchDetect.Instance.DisableIdleHint();
		_targetBodyTransformList = bodyTransformList;
		isCheckingAnimEnd = true;
		isTargetAnimStarted = false;
		_animator.SetBool(EAnimatorParam.swallow.ToString(), true);

		if (bodyTransformList.Count > 1 || forcePlayLongAnimation) {
			_animator.SetBool(EAnimatorParam.growing.ToString(), true);
		} else {
			_animator.SetBool(EAnimatorParam.growingNormal.ToString(), true);
		}

		HudController.Instance.growBarGauge.FlashBar();
		// Each queued body is frozen and collapsed to zero Y scale, so PlayBodyPopEffect can later
		// pop it back to full size.
		for (int i = 0; i < _targetBodyTransformList.Count; ++i) {
			_targetBodyTransformList[i].gameObject.GetComponent<Body>().Freeze();
			_targetBodyTransformList[i].gameObject.GetComponent<Body>().bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.NONE);
			_targetBodyTransformList[i].localScale = new Vector3(1, 0, 1);
		}
	}

	/// <summary>
	/// A two-phase watch. First it waits for the animator to enter either growing state, then
	/// clears both trigger bools so the state is not re-entered, and returns so the end check waits
	/// for a later tick. Once the state leaves both hashes, GrowingEffectEnd runs.
	/// </summary>
	private void FixedUpdate() {
		if (isCheckingAnimEnd) {
			if (!isTargetAnimStarted) {
				if (_animator.GetCurrentAnimatorStateInfo(0).nameHash == growingStateHash ||
					_animator.GetCurrentAnimatorStateInfo(0).nameHash == longGrowingStateHash) {
					isTargetAnimStarted = true;
					_animator.SetBool(EAnimatorParam.growing.ToString(), false);
					_animator.SetBool(EAnimatorParam.growingNormal.ToString(), false);
					return;
				}
			}

			if (isTargetAnimStarted) {
				if (_animator.GetCurrentAnimatorStateInfo(0).nameHash != growingStateHash &&
					_animator.GetCurrentAnimatorStateInfo(0).nameHash != longGrowingStateHash) {
					isTargetAnimStarted = false;
					GrowingEffectEnd();
				}
			}
		}
	}

	/// <summary>
	/// Processes the body at the front of the queue. This method is reached from FixedUpdate, from
	/// a delayed Invoke, or as the new-body page's hidden handler. With an empty or null list, it
	/// only resets the animator.
	/// </summary>
	public void GrowingEffectEnd() {
		isCheckingAnimEnd = false;
		_animator.SetBool(EAnimatorParam.growing.ToString(), false);
		_animator.SetBool(EAnimatorParam.growingNormal.ToString(), false);
		_animator.SetBool(EAnimatorParam.normal.ToString(), true);

		if (_targetBodyTransformList == null || _targetBodyTransformList.Count == 0) {
			return;
		}

		PressMenuController.Instance.gameObject.GetComponent<TweenPosition>().enabled = true;
		PressMenuController.Instance.gameObject.GetComponent<TweenPosition>().PlayForward();

		CameraMover.Instance.ScrollToSoilPosition(_targetBodyTransformList[0]);

		// Shifts the body up half its sprite height and the tail root up a full height.
		// PlayBodyPopEffect subtracts these same amounts, so a height of 2 gives offsets of 1 and
		// 2 that are later undone.
		_targetBodyTransformList[0].gameObject.GetComponent<Body>()._tweener.enabled = false;
		_targetBodyTransformList[0].localPosition += new Vector3(0f, _targetBodyTransformList[0].gameObject.GetComponent<Body>().sprite.sprite.bounds.size.y / 2f, 0f);
		BodyController.Instance._tailRoot.transform.localPosition += new Vector3(0f, _targetBodyTransformList[0].gameObject.GetComponent<Body>().sprite.sprite.bounds.size.y, 0f);
		// Waits for the camera scroll to finish before the pop.
		Invoke("PlayBodyPopEffect", CameraMover.Instance.CAMERA_SCROLL_DURATION);
	}

	public void PlayBodyPopEffect() {
		if (FastScrollPanel.Instance != null) {
			FastScrollPanel.Instance.isEnabled = false;
			FastScrollPanel.Instance.isLocked = true;
		}
		HudController.Instance.growBarGauge.StopFlash();
		TotalBodyScore.Instance.TweenOut();
		HudController.Instance.growBarGauge.SetBar(0, 1);

		// Targets that undo the offsets added in GrowingEffectEnd.
		Vector3 targetBodyPosition = _targetBodyTransformList[0].localPosition - new Vector3(0f, _targetBodyTransformList[0].gameObject.GetComponent<Body>().sprite.sprite.bounds.size.y / 2f, 0f);
		Vector3 tailRootPosition = BodyController.Instance._tailRoot.transform.localPosition - new Vector3(0f, _targetBodyTransformList[0].gameObject.GetComponent<Body>().sprite.sprite.bounds.size.y, 0f);
		float delay = 0f;
		Body targetBody = _targetBodyTransformList[0].gameObject.GetComponent<Body>();
		// Animated bodies snap to their final scale and position, then continue through
		// OnStretchAnimEnd. Other bodies tween elastically for 2 seconds, after which
		// ContinueBodyGrowingEffect is invoked.
		if (targetBody.isAnimatedBody) {
			_targetBodyTransformList[0].localScale = Vector3.one;
			_targetBodyTransformList[0].localPosition = targetBodyPosition;
			BodyController.Instance._tailRoot.transform.localPosition = tailRootPosition;
			targetBody.bodyAnimatorController.onAnimationEnd -= OnStretchAnimEnd;
			targetBody.bodyAnimatorController.onAnimationEnd += OnStretchAnimEnd;
			targetBody.bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.stretch);
		} else {
			HOTween.To(_targetBodyTransformList[0], 2f, new TweenParms()
				.Prop("localScale", Vector3.one)
				.Ease(EaseType.EaseOutElastic));

			HOTween.To(_targetBodyTransformList[0], 2f, new TweenParms()
				.Prop("localPosition", targetBodyPosition)
				.Ease(EaseType.EaseOutElastic));

			HOTween.To(BodyController.Instance._tailRoot.transform, 2f, new TweenParms()
				.Prop("localPosition", tailRootPosition)
				.Ease(EaseType.EaseOutElastic));

			delay = 2f;
			Invoke("ContinueBodyGrowingEffect", delay);
		}
	}

	public void OnStretchAnimEnd(AnimatedBodyController.EBodyAnimationState state) {
		Body targetBody = _targetBodyTransformList[0].gameObject.GetComponent<Body>();
		TotalBodyScore.Instance.PlayTailBodyScore(_targetBodyTransformList[0].gameObject);
		// Unsubscribes itself so this handler runs once for this body.
		targetBody.bodyAnimatorController.onAnimationEnd -= OnStretchAnimEnd;
		targetBody.PlayBillboardPop();
		ContinueBodyGrowingEffect();
	}

	public void ContinueBodyGrowingEffect() {
		AudioManager.Instance.Play(AudioManager.ESFXType.GrowBody, false);
		Body targetBody = _targetBodyTransformList[0].gameObject.GetComponent<Body>();
		// Only non-animated bodies get their tweener re-enabled and played.
		if (targetBody.isAnimatedBody) {
		} else {
			_targetBodyTransformList[0].gameObject.GetComponent<Body>()._tweener.enabled = true;
			_targetBodyTransformList[0].gameObject.GetComponent<Body>()._tweener.PlayForward();
		}
		EndEffect();
	}

	public void EndEffect() {
		// The front body is captured before RemoveAt, so the collection checks below refer to the
		// body that just grew.
		Body targetBody = _targetBodyTransformList[0].gameObject.GetComponent<Body>();
		NewBodyPage.Instance.onPageHidden -= GrowingEffectEnd;
		_targetBodyTransformList[0].gameObject.GetComponent<Body>().enabled = true;
		_targetBodyTransformList[0].gameObject.GetComponent<Body>().Resume(0.2f);
		_targetBodyTransformList.RemoveAt(0);

		// With more bodies queued, either a new-collection page appears with GrowingEffectEnd as
		// its hidden handler, or the next body starts after DELAY_BETWEEN_CONTINUOUS_GROW. With
		// none left, FinishGrowingEffect runs either directly or when the page hides. Input is
		// unlocked only while the page is shown.
		if (_targetBodyTransformList.Count != 0) {
			if (CollectionController.Instance.CheckIsNewCollection(targetBody)) {
				NewBodyPage.Instance.SetMask(1f);
				NewBodyPage.Instance.onPageHidden -= GrowingEffectEnd;
				NewBodyPage.Instance.onPageHidden += GrowingEffectEnd;
				NewBodyPage.Instance.isNewInSoil = true;
				NewBodyPage.Instance.ShowNewTag(true);
				NewBodyPage.Instance.ShowInfo(targetBody.bodyData, 1f);
				InputController.Instance.UnlockInput();
			} else {
				Invoke("GrowingEffectEnd", DELAY_BETWEEN_CONTINUOUS_GROW);
			}
		} else {
			if (CollectionController.Instance.CheckIsNewCollection(targetBody)) {
				NewBodyPage.Instance.SetMask(1f);
				NewBodyPage.Instance.onPageHidden -= FinishGrowingEffect;
				NewBodyPage.Instance.onPageHidden += FinishGrowingEffect;
				NewBodyPage.Instance.isNewInSoil = true;
				NewBodyPage.Instance.ShowNewTag(true);
				NewBodyPage.Instance.ShowInfo(targetBody.bodyData, 1f);
				InputController.Instance.UnlockInput();
			} else {
				FinishGrowingEffect();
			}
		}
	}
	
	/// <summary>
	/// Reverses PlayGrowingEffects: it resumes spawning and tweens, closes the mouth, re-enables
	/// touch, restores the saved hints and scrolling, and reports the length. It ends with a
	/// one-second input lock.
	/// </summary>
	public void FinishGrowingEffect() {
		NewBodyPage.Instance.onPageHidden -= FinishGrowingEffect;
		FeedSpawnController.Instance.Resume();
		HOTween.Play();
		CloseMouth();
		TouchDetect.Instance.gameObject.collider.enabled = true;
		TouchDetect.Instance.IdleHint.SetActive(true);

		_isPlayingTailEffects = false;
		// Reassigns the property to itself so its setter applies the animator state now that
		// _isPlayingTailEffects is false.
		IsEatGaugeFull = _isEatGaugeFull;

		var tutorialParm = new Dictionary<string, string>();
		tutorialParm["Length"] = BodyController.Instance.bodyCount.ToString();
		TutorialController.Instance.Trigger(TutorialController.ETutorialTriggerTiming.GROWING_EFFECT_FINISHED, tutorialParm);
		AnalyticManager.Instance.LogEvent("Playfield_Animation_Levelup", "Length", (BodyController.Instance.bodyCount + 1).ToString());

		HeadHint.Instance.EnableHint(HeadHint.EHintType.NEED_NEW_FOOD, _isBetterFoodHintEnabled);
		HeadHint.Instance.EnableHint(HeadHint.EHintType.GROW_LIMIT, _isGrowLimitHintEnabled);
		if (FastScrollPanel.Instance != null) {
			FastScrollPanel.Instance.isLocked = false;
			FastScrollPanel.Instance.isEnabled = true;
		}

		// Saves on every fifth length. A bodyCount of 4 gives 5 % 5 == 0, so a save happens.
		if ((BodyController.Instance.bodyCount + 1) % 5 == 0) {
			SaveDataCenter.Instance.CheckAndSave();
		}

		InputController.Instance.LockInput(1f);
	}

	public void MinusGrowUpCount(FoodFly feed) {
		// Subtracts one growth's worth of eaten feed. A count of 7 with GrowUpCount 5 becomes 2. A
		// missing ID makes the dictionary indexer throw.
		int feedEatenCount = Instance.FeedEatenCountDict[feed.feedData.staticData.ID];
		FeedEatenCountDict[feed.feedData.staticData.ID] = feedEatenCount - feed.feedData.staticData.GrowUpCount;
		HudController.Instance.SetEatenCount(feed.feedData, feedEatenCount - feed.feedData.staticData.GrowUpCount, feed.feedData.staticData.GrowUpCount);
	}

	/// <summary>
	/// Checks whether Bribelix is able to open his mouth and return the test result.
	/// This is called in the controller that control head states.
	/// </summary>
	/// <returns><c>true</c>, if can open mouth, <c>false</c> otherwise.</returns>
	public bool CanOpenMouth() {
		// Checks run in order. Resting shows the tired message, and stomach full or cap refreshes
		// the warning text. The later checks refuse silently.
		if (!_isInitialized) {
			return false;
		}
		if (_isInRestingCD) {
			WarningController.Instance.ShowWarningMsg(WarningController.Instance.TIRED_MSG, Color.red);
			return false;
		}
		if (_isStomachFull) {
			WarningController.Instance.RefreshMsg();
			return false;
		}
		if (_isCapReached) {
			WarningController.Instance.RefreshMsg();
			return false;
		}

		if (_isEatGaugeFull) {
			return false;
		}
		if (CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Eating) {
			return false;
		}
		if (tutorialLockInput) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checks whether Bribelix is able to eat feed. This means the head controller can accept the feed.
	/// </summary>
	/// <returns><c>true</c>, if can eat feed, <c>false</c> otherwise.</returns>
	public bool CanEatFeed() {
		// Unlike CanOpenMouth, this does not check the cap or the tutorial lock. It also refuses
		// during the bomb effect, during growing, and while the mouth ratio is approximately zero.
		if (_isPlayingBombEffect || _isStomachFull || _isInRestingCD || _isEatGaugeFull || CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Eating
		    || Mathf.Approximately(0f, GetCurrentRatio())	// No eat if mouth is closed
		    || _isPlayingTailEffects) {                    // No eat if the bribelix is playing some growing effect
			return false;
		}
		return true;
	}
	#endregion
	
	#region Private Method
	private void WaitingStomach() {
		// Closes the mouth without the close sound and without cancelling the open timer.
		ChangeMouthOpenRatio(0.0f);
	}
	
	private void StopWaitingStomach() {
	}
	
	/// <summary>
	/// Called when the open timer expires. CloseMouth runs before the flag is set, so the close
	/// sound can still play. Recovery is scheduled after restingTimeForOpeningOverMax seconds.
	/// </summary>
	private void EnterRestingCD() {
		CloseMouth();
		_isInRestingCD = true;
		WarningController.Instance.ShowWarningMsg(WarningController.Instance.TIRED_MSG, Color.red);
		Invoke("FinishRestingCD", GameDataCenter.Instance.BribelixData.bribelixData.restingTimeForOpeningOverMax);
	}
	
	private void FinishRestingCD() {
		WarningController.Instance.ShowWarningMsg(WarningController.Instance.TIRED_RECOVER_MSG, Color.green);
		_isInRestingCD = false;
	}

	public void PlayBombEffects(int damage) {	

		TouchDetect.Instance.DisableIdleHint();
		_isPlayingBombEffect = true;
		_animator.SetBool(EAnimatorParam.explosion.ToString(), true);

		// Adjust the effect pos according to top body number
		int topBodyOffsetFromBribelix = 0;
		// Damage of 0, or damage reaching the whole length, places the effect at offset 0.
		// Otherwise it uses length minus damage, so length 10 and damage 3 give 7.
		if(damage == 0 || damage >= BodyController.Instance.bodyLength)
			topBodyOffsetFromBribelix = 0;
		else
			topBodyOffsetFromBribelix = BodyController.Instance.bodyLength - damage;

		_bombEffectOnBody.transform.position = new Vector3(_bombEffectOnBody.transform.position.x, GroundController.Instance.GetSoilFromLength(topBodyOffsetFromBribelix).transform.position.y, _bombEffectOnBody.transform.position.z);

		Invoke("OnBombEffectEnds", EXPLOSION_ANIM_DURATION);
	}

	public void OnBombEffectEnds() {
		_isPlayingBombEffect = false;
		if (onBombEffectEnd != null) {
			onBombEffectEnd();
		}
	}

	/// <summary>
	/// Clears the explosion bool separately from OnBombEffectEnds, which only resets the flag and
	/// raises the event.
	/// </summary>
	public void EndBombBribelixAnimation() {
		_animator.SetBool(EAnimatorParam.explosion.ToString(), false);
		_animator.SetBool(EAnimatorParam.normal.ToString(), true);
	}

	public void BombShake(int damage) {
		_bombEffectOnBody.gameObject.SetActive(true);
		_bombEffectOnBody.GetComponent<ParticleSystem>().Play();
		HeadAnimationTriggers.Instance.OnBombShake();

		bombFlyingText.gameObject.SetActive(true);
		// The label reads a minus sign, the damage, then the length unit. It starts at the
		// effect's local height and travels NUMBER_FLYING_Y_DISTANCE upward from there.
		bombFlyingText.text = "-" + damage + GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure;
		bombFlyingText.transform.localPosition = new Vector3(bombFlyingText.transform.localPosition.x, _bombEffectOnBody.transform.localPosition.y, 0f);
		bombFlyingText.gameObject.GetComponent<TweenPosition>().from = bombFlyingText.transform.localPosition;
		bombFlyingText.gameObject.GetComponent<TweenPosition>().to = bombFlyingText.transform.localPosition + new Vector3(0f, NUMBER_FLYING_Y_DISTANCE, 0f);
		// Rewinds the tween before playing, so the label restarts from the new from position on
		// every shake.
		bombFlyingText.gameObject.GetComponent<TweenPosition>().ResetToBeginning();
		bombFlyingText.gameObject.GetComponent<TweenPosition>().PlayForward();
	}

	public void OnBombTextFinished() {
		bombFlyingText.text = string.Empty;
	}
	#endregion
}
