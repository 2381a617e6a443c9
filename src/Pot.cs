/*
 * Drives the result-screen cauldron. ResultScreenController resets it before each drop, and its
 * trigger starts the per-body shakes. After every body has popped, the controller calls Lift,
 * which saves the counted tokens and the coins. Lift then raises the pot, and the score,
 * collection and social panels slide in. The back button lowers the pot again, which leads to
 * Finish. FastGrow is a second route to Finish: it spends tokens, then replays growth on the main
 * field. Invoke timers chain these steps, so each step starts only when the previous delay has run
 * out.
 */
using UnityEngine;

public class Pot : MonoBehaviour {

	private const float LIFT_TO_FINISH_DELAY = 2f;
	private const float MOVEDOWN_TO_FINISH_DELAY = 0.3f;

	public FrontMostMask mask;
	public LengthBoosterController lengthBoosterController;

	//references
	private int _currentWormToken, _moneyAtStart, _currentProfit, _fastGrowAmount;
	private UIPanel _scorePanel, _collectionPanel, _socialPanel;
	private UILabel _wormTokenNumberLabel;
	private BiDirectionAnimationNumber _tokenTweener;
	private UILabel _moneyNumberLabel;
	private GameObject _lengthRecordNotifier;
	private GameObject _moneyRecordNotifier;
	private GameObject _newBodyNotifier;
	private Animator _animator;
	private TweenPosition _liftTweener;
	
	[HideInInspector]
	public MoneyRewardPanel _rewardPanel;
	
	
	//process
	private float _shakeDuration;

	void Awake () {
		BuildObjReference();
	}
	
	void Start () {
		lengthBoosterController.pot = this;
	}
	
	/// <summary>
	/// Every lookup uses fixed child names, so renaming a child in the prefab breaks Awake.
	/// Removing the handler before adding it keeps one subscription even if this runs twice.
	/// </summary>
	void BuildObjReference () {
		_scorePanel = transform.FindChild("ScorePanel").gameObject.GetComponent<UIPanel>();
		_wormTokenNumberLabel = _scorePanel.transform.FindChild("LengthLabel").FindChild("Number").gameObject.GetComponent<UILabel>();
		_tokenTweener = _wormTokenNumberLabel.gameObject.GetComponent<BiDirectionAnimationNumber>();
		_moneyNumberLabel = _scorePanel.transform.FindChild("Money").FindChild("Number").gameObject.GetComponent<UILabel>();
		_lengthRecordNotifier = _scorePanel.transform.FindChild("LengthLabel").FindChild("NewRecord").gameObject;
		_moneyRecordNotifier = _scorePanel.transform.FindChild("Money").FindChild("NewRecord").gameObject;
		_newBodyNotifier = _scorePanel.transform.FindChild("NewBody").FindChild("NewBody").gameObject;
		_collectionPanel = transform.FindChild("CollectionPanel").gameObject.GetComponent<UIPanel>();
		_socialPanel = transform.FindChild("SocialPanel").gameObject.GetComponent<UIPanel>();
		_animator = transform.FindChild("Bg_Cauldron").FindChild("RootAnimator").gameObject.GetComponent<Animator>();
		_liftTweener = gameObject.GetComponent<TweenPosition>();
		
		_rewardPanel = transform.FindChild("MoneyRewardPanel").gameObject.GetComponent<MoneyRewardPanel>();
		_rewardPanel.onCoinAnimationEnd -= OnCoinAnimationEnd;
		_rewardPanel.onCoinAnimationEnd += OnCoinAnimationEnd;
	}
	
	/// <summary>
	/// Called by ResultScreenController for each drop. Re-enabling the collider lets the next
	/// falling body hit OnTriggerEnter again.
	/// </summary>
	public void Reset () {
		transform.localPosition = _liftTweener.from;
		_liftTweener.enabled = false;
		
		_currentWormToken = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalWormTokens;
		_fastGrowAmount = 0;

		_moneyAtStart = GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin;
		_currentProfit = 0;
		
		_wormTokenNumberLabel.text = _currentWormToken.ToString();
		_moneyNumberLabel.text = string.Empty;
		_lengthRecordNotifier.SetActive(false);
		_moneyRecordNotifier.SetActive(false);
		_newBodyNotifier.SetActive(false);
		ResetPanelPosition();
		gameObject.collider.enabled = true;
	}
	
	/// <summary>
	/// Runs the shake at triple speed for a set time. Cancelling first leaves only one pending
	/// stop, including a short stop queued by an earlier PotShake.
	/// </summary>
	public void PotShakeRepeat (float duration) {
		_animator.speed = 3;
		_shakeDuration = duration;
		PotShake();
		
		CancelInvoke("StopShake");
		Invoke("StopShake", _shakeDuration);
	}
	
	/// <summary>
	/// A single shake only happens when no timed shake is running, that is when the duration is
	/// zero. It then stops itself after 0.167 seconds.
	/// </summary>
	public void PotShake () {
		_animator.enabled = true;

		if(Mathf.Approximately(_shakeDuration, 0)){
			Invoke("StopShake", 0.167f);
		}
	}
	
	/// <summary>
	/// Called once per body shake, so the label ends at the saved tokens plus the number of bodies.
	/// </summary>
	public void IncrementLengthDisplay() {
		_currentWormToken ++;
		_wormTokenNumberLabel.text = string.Empty + _currentWormToken;
	}

	public void StopShake () {
		_animator.speed = 1;
		_shakeDuration = 0;
		
		_animator.enabled = false;
	}
	
	/// <summary>
	/// The pot collider turns off at the first hit, so only one body starts the shake chain.
	/// </summary>
	void OnTriggerEnter (Collider other) {
		gameObject.collider.enabled = false;
		ResultScreenController.Instance.StartToShake();
	}

	
	/// <summary>
	/// Reached after the last body popup. The label already holds the tokens plus one per body, so
	/// it is parsed back into the saved total. The pot first jumps to the tween start, and
	/// DelayedLift plays the tween 0.3 seconds later.
	/// </summary>
	public void Lift (){
		Debug.Log("Lift");

		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalWormTokens = int.Parse(_wormTokenNumberLabel.text);
		GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin += ResultScreenController.Instance.totalResult.money;
		_moneyNumberLabel.text = string.Empty + ResultScreenController.Instance.totalResult.money;
		lengthBoosterController.Refresh();
		_lengthRecordNotifier.SetActive(false);
		_newBodyNotifier.SetActive(false);
		transform.localPosition = _liftTweener.from;
		Invoke("DelayedLift", MOVEDOWN_TO_FINISH_DELAY);
	}

	public void DelayedLift () {
		_liftTweener.enabled = true;
		_liftTweener.ResetToBeginning();
		_liftTweener.PlayForward();
	}
	
	public void OnCoinAnimationEnd (string coinName) {
		_currentProfit ++;
		// Each finished coin adds COIN_TO_EFFECT_RATIO, so with a ratio of 5, three coins show
		// start plus 15, up to the coins the cut paid and never below the coins once paid.
		ResultScreenController.Instance.moneyLabel.text = string.Empty + Mathf.Max(_moneyAtStart + Mathf.Min(_currentProfit * PopupCutBody.COIN_TO_EFFECT_RATIO, ResultScreenController.Instance.totalResult.money), GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin).ToString();
	}
	
	/// <summary>
	/// Runs at the end of the lift tween in either direction. Going forward, it opens the panels.
	/// Going in reverse, it ends the screen after 0.3 seconds.
	/// </summary>
	public void OnLiftOver () {
		if(_liftTweener.direction == AnimationOrTween.Direction.Forward){
			ToCollectionPanel();
		}else{
			Invoke ("Finish", MOVEDOWN_TO_FINISH_DELAY);
		}
	}
	
	/// <summary>
	/// Puts the score panel at the origin and the collection panel at the spot where the score
	/// panel's tween ends.
	/// </summary>
	public void ResetPanelPosition () {
		_scorePanel.transform.localPosition = Vector3.zero;
		_collectionPanel.transform.localPosition = _scorePanel.gameObject.GetComponent<TweenPosition>().to;
	}
	
	/// <summary>
	/// Clears the back button so it cannot lower the pot while the panels move. ToSocialPanel sets
	/// it again half a second later.
	/// </summary>
	public void ToCollectionPanel () {
		ResultScreenBackButton.Instance.onPressed = null;
		_collectionPanel.gameObject.GetComponent<CollectionPanel>().RefreshStatus();
		_scorePanel.gameObject.GetComponent<TweenPosition>().PlayForward();
		_collectionPanel.gameObject.GetComponent<UIPlayTween>().tweenGroup = 1;
		_collectionPanel.gameObject.GetComponent<UIPlayTween>().Play(true);
		Invoke ("ToSocialPanel", 0.5f);
	}
	
	public void ToSocialPanel () {
		_socialPanel.gameObject.GetComponent<UIPlayTween>().tweenGroup = 1;
		_socialPanel.gameObject.GetComponent<UIPlayTween>().Play(true);
		
		_collectionPanel.gameObject.GetComponent<UIPlayTween>().tweenGroup = 0;
		_collectionPanel.gameObject.GetComponent<UIPlayTween>().Play(true);
		ResultScreenBackButton.Instance.onPressed = MoveDown;
	}
	
	public void MoveDown () {
		_liftTweener.PlayReverse();
	}
	
	/// <summary>
	/// The token label counts down from the old total to the new one. The sound repeats every 0.1
	/// seconds until the tweener reports it is done. For example, a price of 30 with 100 tokens
	/// saves 70, and 70 is where the count stops.
	/// </summary>
	public void FastGrow (LengthBoosterData growData) {
		InputController.Instance.LockInput();
		
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalWormTokens -= growData.price;
		_tokenTweener.SetNumber(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalWormTokens);
		_fastGrowAmount = growData.length;
		
		InvokeRepeating("PlayTokenMinusSFX", 0, 0.1f);
		_tokenTweener.onSetFinished -= FadeOut;
		_tokenTweener.onSetFinished += FadeOut;
	}

	public void PlayTokenMinusSFX () {
		AudioManager.Instance.Play(AudioManager.ESFXType.GemCollect, false);
	}
	
	/// <summary>
	/// Runs once, when the token count finishes. It then removes itself. Finish waits the full lift
	/// tween duration plus its delay, the same time as the mask fade.
	/// </summary>
	public void FadeOut () {
		if(IsInvoking("PlayTokenMinusSFX")){
			CancelInvoke("PlayTokenMinusSFX");
			AudioManager.Instance.Play(AudioManager.ESFXType.GemSpend, false);
		}
		_tokenTweener.onSetFinished -= FadeOut;
		
		InputController.Instance.LockInput();
		
		AnalyticManager.Instance.LogEvent ("Playfield_Result_Retry", "Length", (BodyController.Instance.bodyCount + 1).ToString());
		
		mask.FadeOut(_liftTweener.duration + _liftTweener.delay);
		Invoke ("Finish", _liftTweener.duration + _liftTweener.delay);
	}
	
	/// <summary>
	/// Returns to the main field. The grow step runs only when FastGrow set a length. Length-up
	/// effects and food stay off until 5 seconds after the grow starts.
	/// </summary>
	public void Finish () {
		InputController.Instance.UnlockInput();
		
		ResultScreenBackButton.Instance.onPressed = null;

		ResultScreenController.Instance.Hide();
		BodyController.Instance.SetTailPosition();
		CameraMover.Instance.ScrollToTop();
		
		if(_fastGrowAmount > 0){
			LengthLabelLevelUpTween.Instance.RefreshLength();
			LengthLabelLevelUpTween.Instance.isEnabled = false;
			FoodPoolController.Instance.gameObject.SetActive(false);
			Invoke("FastGrowAfterFinish", 0.5f);
		}
	}
	
	public void FastGrowAfterFinish () {
		Debug.Log("FastGrowAfterFinish");
		FoodFunctionController.Instance.FastGrowByTokens (_fastGrowAmount);
		Invoke("FastGrowAnimationFinished", 5f);
	}
	
	public void FastGrowAnimationFinished () {
		LengthLabelLevelUpTween.Instance.isEnabled = true;
		FoodPoolController.Instance.gameObject.SetActive(true);
	}
}
