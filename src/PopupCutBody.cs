/*
 * Shows one harvested body at a time on the result screen. PlayBodyPopup moves the previous body
 * into the fade-out dock, swaps growing or rotten bodies to the bad or dead variant, adds the
 * body's price to the result money, and plays the dock tween. When that tween finishes,
 * PlayDiscoverEffect schedules Finish after _discoverAnimTime seconds. Finish then either hides
 * the new-body page and waits for its hidden event, or reports completion to
 * ResultScreenController directly. The parity of the integer in a body's object name sets its
 * facing and its drift direction.
 */
using UnityEngine;

public class PopupCutBody : MonoBehaviour {
	
	// conversion ratio between coin and efffect
	public static float COIN_TO_EFFECT_RATIO = 50f;
	
	// time that bad/rotten Body is presented
	private static float BAD_BODY_ANIMATION_DURATION = 2f;
	
	// Delay befor coin pop ups
	private static float POP_UP_MONEY_DELAY=0.1f;

	/// <summary>
	/// Each dock is expected to hold at most one child, always read through GetChild(0): the body
	/// dock holds the body on show, and the fade-out dock holds the previous one while it slides
	/// away.
	/// </summary>
	private Transform _bodyDock;
	private Transform _fadeOutBodyDock;
	private GameObject _discoverSFXRoot;

	private string SCORE_HINT_PREFAB_PATH = "GUI/ScoreHintLabel";
	
	// Animation time of discover
	private float _discoverAnimTime;
	
	// Special body and its animation properties
	private Body _currentBody;
	
	public TweenPosition normalBodyPositionTween;
	
	public  bool _isReversed=false;

	/// <summary>
	/// Money gained by the current popup; it is set in PlayBodyPopup and read 0.1 seconds later by
	/// DelayedCoinAnimation.
	/// </summary>
	int _currentPriceToBePlayed;
	
	NewBodyPage _newBodyPage;
	
	void Awake(){
		// References are resolved in Awake so they exist before any other object's Start can call
		// PlayBodyPopup.
		BuildObjReference ();
	}
	
	void Start(){
		_newBodyPage = NewBodyPage.Instance;
	}
	
	void BuildObjReference(){
		_bodyDock = transform.FindChild("BodyDock");
		_fadeOutBodyDock = transform.FindChild("FadeOutBodyDock");
		_discoverSFXRoot = transform.FindChild("SfxDiscover").gameObject;
	}
	
	public void PlayBodyPopup(GameObject bodyObj){
		int TweenGroupID = 0;
		// Money is read before any price is added, so the difference taken below is exactly what
		// this body earned.
		int moneyBefore = ResultScreenController.Instance.totalResult.money;
		// The old body must leave the body dock before the new one is parented, so GetChild(0)
		// keeps meaning the current body.
		PlayBodyFadeOut();
		
		//increase total length
		ResultScreenController.Instance.totalResult.length += 1;
		
		bodyObj.SetActive(true);
		
		_currentBody = bodyObj.GetComponent<Body>();
		
		// The end of the pop tween is pointed at the ordinary discover path rather than the
		// new-body burst.
		EventDelegate.Remove(_bodyDock.gameObject.GetComponent<UIPlayTween>().onFinished, PlayNewBodyPostEffect);
		EventDelegate.Add(_bodyDock.gameObject.GetComponent<UIPlayTween>().onFinished, PlayDiscoverEffect);
		
		bool collection_body_is_new_record=false;
		
 		AudioManager.Instance.Play(AudioManager.ESFXType.BribelixJumpFromPot,false);
		
		// Body Special status
		// Fetch bad or rotten body animations
		//Body growing or rotten
		if(_currentBody.IsGrowing || _currentBody.IsRotten){
			// Rotten is tested first, so a body that is both growing and rotten becomes the dead
			// variant.
			if(_currentBody.IsRotten){
				_currentBody.bodyAnimatorController.Set("Body_Common03_Dead");

				//change search body data into data of dead
				_currentBody.bodyData = GameDataCenter.Instance.BodyData.GetDataFromBodyID("Body_Common03_Dead");
				
				// The collection check runs after bodyData is replaced, so it checks the dead or
				// bad variant, not the original body.
				collection_body_is_new_record = CollectionController.Instance.CheckIsNewCollection (_currentBody);
			}else{
				_currentBody.bodyAnimatorController.Set("Body_Common02_Bad");
				
				_currentBody.bodyData = GameDataCenter.Instance.BodyData.GetDataFromBodyID("Body_Common02_Bad");
				
				collection_body_is_new_record = CollectionController.Instance.CheckIsNewCollection (_currentBody);
			}
			
			//Bad/rot already in collection
			if(!collection_body_is_new_record){
				_currentBody.bodyAnimatorController.SetDrawingOrder(100);
				_currentBody.Freeze();
				
				_currentBody.bodyAnimatorController.tailDock.GetComponent<SpriteRenderer>().enabled = true;
				
				// Add virtual money of body depens on type of body
				if(_currentBody.IsGrowing){
					// Growing is tested first, so a body that is both growing and rotten shows as
					// dead but is paid ImmatureBodyPrice.
					ResultScreenController.Instance.totalResult.money+=GameDataCenter.Instance.BribelixData.bribelixData.ImmatureBodyPrice;// Fixed rule of money
				}else if(_currentBody.IsRotten){
					ResultScreenController.Instance.totalResult.money+=GameDataCenter.Instance.BribelixData.bribelixData.RottenBodyPrice;// Fixed rule of money
				}
				
				// Finish is scheduled 2 seconds after the pop tween ends, which leaves the
				// bad-discover animation on screen for that time.
				_discoverAnimTime= BAD_BODY_ANIMATION_DURATION;
				_currentBody.bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.discover_bad);
				
				_isReversed =false;
			}
			
		}else{//different treatment of normal body or rotten body
			collection_body_is_new_record = CollectionController.Instance.CheckIsNewCollection (_currentBody);	
		}
		
		bodyObj.GetComponent<Body>().	bodyAnimatorController.SetDrawingOrder(50);
		
		//Body normal
		if(!_currentBody.IsGrowing && !_currentBody.IsRotten){
			//Add virtual money of body depens on type of body
			ResultScreenController.Instance.totalResult.money+= _currentBody.bodyData.sellingPrice;
			
			// Zero makes PlayDiscoverEffect skip the discover animation and schedule Finish with
			// no delay.
			_discoverAnimTime = 0;
			
			_currentBody.bodyAnimatorController.tailDock.GetComponent<SpriteRenderer>().enabled = true;//just show
			
			//Body normal but discovery
			_currentBody.bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.NONE);
			_currentBody.bodyAnimatorController._animator.speed=1000;
			
			// The object name must parse as an integer, or int.Parse throws. For example, "4"
			// faces normally and its tween ends at from.x+100 with a -25 tilt, while "7" is
			// mirrored and ends at from.x-100 with a +25 tilt.
			if((int.Parse (bodyObj.name))%2==0){//normal even scenario
				_currentBody.bodyAnimatorController.transform.localScale = Vector3.one;
				normalBodyPositionTween.to = new Vector3(normalBodyPositionTween.from.x+100,normalBodyPositionTween.to.y,normalBodyPositionTween.to.z);
				normalBodyPositionTween.gameObject.GetComponent<TweenRotation>().to= 
					new Vector3(normalBodyPositionTween.gameObject.GetComponent<TweenRotation>().to.x,normalBodyPositionTween.gameObject.GetComponent<TweenRotation>().to.y,-25);
			}else{//odd scenario
				_currentBody.bodyAnimatorController.transform.localScale = new Vector3(-1,1,1);// reflect
				
				normalBodyPositionTween.to = new Vector3(normalBodyPositionTween.from.x - 100,
					normalBodyPositionTween.to.y,
					normalBodyPositionTween.to.z);
				normalBodyPositionTween.gameObject.GetComponent<TweenRotation>().to= 
					new Vector3(normalBodyPositionTween.gameObject.GetComponent<TweenRotation>().to.x,normalBodyPositionTween.gameObject.GetComponent<TweenRotation>().to.y,25);
			}
		}
		
		// Reparenting resets local position, scale and rotation so the body starts at the dock's
		// origin.
		bodyObj.transform.parent = _bodyDock;
		bodyObj.transform.localPosition = Vector3.zero;
		bodyObj.transform.localScale = Vector3.one;
		bodyObj.transform.localEulerAngles = Vector3.zero;
		
		//Enable for Animation
		_currentBody.bodyAnimatorController.tailDock.gameObject.SetActive(true);
		_currentBody.bodyAnimatorController.headDock.gameObject.SetActive(true);
		
		// For example, with 300 before and a selling price of 150, 150 is stored and the coin
		// popup is invoked. A new bad or dead record adds 0, so no popup appears.
		_currentPriceToBePlayed = ResultScreenController.Instance.totalResult.money - moneyBefore;
		if(_currentPriceToBePlayed > 0){
			Invoke("DelayedCoinAnimation", POP_UP_MONEY_DELAY);
		}
		
		_bodyDock.gameObject.GetComponent<UIPlayTween>().tweenGroup = TweenGroupID;
		// Plays tween group 0 forward; its finish triggers the handler registered above.
		_bodyDock.gameObject.GetComponent<UIPlayTween>().Play(true);
	}
	
	//Invoke to play pop text, if there are any money earn
	public void DelayedCoinAnimation(){
		
		
		//Prepare required coins to increase scores
		ResultScreenController.Instance._pot._rewardPanel.PrepareCoinAnimation((int)(_currentPriceToBePlayed/COIN_TO_EFFECT_RATIO));
		
		//Initialize and show the cute effect of number indicating higher score merits
		GameObject moneyHintPrefab = Instantiate( ( GameObject )Resources.Load(SCORE_HINT_PREFAB_PATH) ) as GameObject;
		// The hint is attached to this popup at its origin.
		moneyHintPrefab.transform.parent =  this.transform;
		moneyHintPrefab.transform.localPosition = Vector3.zero;
		moneyHintPrefab.transform.localScale = Vector3.one;
		
		// Growing bodies are also passed as rotten to the hint.
		bool isRotten = false;
		if(_currentBody.IsGrowing || _currentBody.IsRotten){
			isRotten = true;
		}
		moneyHintPrefab.GetComponent<CutScoreHint>().SetNumber(_currentPriceToBePlayed,null,1,isRotten,false);
		
	}
	
	public void PlayBodyFadeOut(){
		// This runs before PlayBodyPopup rewrites normalBodyPositionTween.to, so the fade starts
		// where the previous body's tween ended.
		_fadeOutBodyDock.GetComponent<TweenPosition>().from = normalBodyPositionTween.to;
		
		if(_bodyDock.transform.childCount!=0){
			if(_fadeOutBodyDock.transform.childCount!=0){
				// DestroyImmediate removes the child at once; a deferred Destroy would leave it as
				// GetChild(0) when the moved body is read below.
				DestroyImmediate(_fadeOutBodyDock.transform.GetChild(0).gameObject);
			}
			_bodyDock.transform.GetChild(0).parent = _fadeOutBodyDock;
			_fadeOutBodyDock.transform.GetChild(0).localPosition = Vector3.zero;
			// Order 200 draws the leaving body above the incoming one, which is set to 50.
			_fadeOutBodyDock.transform.GetChild(0).gameObject.GetComponent<Body>().	bodyAnimatorController.SetDrawingOrder(200);
			// The same parity rule keeps the leaving body drifting in the direction it faced.
			if((int.Parse(_fadeOutBodyDock.transform.GetChild(0).gameObject.name))%2==0){
				_fadeOutBodyDock.GetComponent<TweenPosition>().to = new Vector3(_fadeOutBodyDock.GetComponent<TweenPosition>().from.x+100,
					_fadeOutBodyDock.GetComponent<TweenPosition>().to.y,
					_fadeOutBodyDock.GetComponent<TweenPosition>().to.z);
			}else{
				_fadeOutBodyDock.GetComponent<TweenPosition>().to = new Vector3(_fadeOutBodyDock.GetComponent<TweenPosition>().from.x-100,
					_fadeOutBodyDock.GetComponent<TweenPosition>().to.y,
					_fadeOutBodyDock.GetComponent<TweenPosition>().to.z);
			}
		}
		// The tween restarts even when the body dock was empty and nothing was moved.
		_fadeOutBodyDock.GetComponent<TweenPosition>().ResetToBeginning();
		_fadeOutBodyDock.GetComponent<TweenPosition>().PlayForward();
	}
	
	public void PlayDiscoverEffect(){
		_currentBody.bodyAnimatorController.tailDock.gameObject.SetActive(true);
		// Near-zero time (normal bodies) skips the discover animation, and Finish still runs
		// immediately.
		if(Mathf.Approximately(_discoverAnimTime,0)){
		}else{
			_currentBody.bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.discover);
		}
		if(_discoverAnimTime>=0){
			Invoke("Finish" , _discoverAnimTime);
		}
	}
	
	public void PlayNewBodyPreEffect(){
		ResultScreenController.Instance._pot.PotShakeRepeat(2);
	}
	
	/// <summary>
	/// PlayDiscoverEffect schedules Finish, which is cancelled at once; completion instead comes
	/// from the new-body page's close button, wired 3 seconds later.
	/// </summary>
	public void PlayNewBodyPostEffect(){
		//--do bursting effect on the new body cut
		_discoverSFXRoot.SetActive(true);
		
		PlayDiscoverEffect();		
		CancelInvoke("Finish");
		Invoke("HideNewbodyEffect" , 3f);
	}
	
	public void HideNewbodyEffect(){
		
		//discover effect off
		_discoverSFXRoot.SetActive(false);
		_newBodyPage.ShowInfo(_currentBody.bodyData);
		// Clearing first leaves Finish as the only close handler, even across repeated popups.
		_newBodyPage.closeButton.onClick.Clear();
		_newBodyPage.closeButton.onClick.Add(new EventDelegate(this,"Finish"));
		
	}
	
	public void Finish (){
		
		if(_newBodyPage.isVisible){
			// Removing before adding keeps a single subscription no matter how often Finish runs.
			_newBodyPage.onPageHidden -= Finish_AfterNewbodyPageHidden;
			_newBodyPage.onPageHidden += Finish_AfterNewbodyPageHidden;
			
			_newBodyPage.Hide ();
			
			_currentBody.gameObject.SetActive(false);
		}else{
			// When the page is not shown, only growing or rotten bodies are hidden; normal bodies
			// stay in the dock until the next popup fades them out.
			if(_currentBody.IsRotten || _currentBody.IsGrowing){
				_currentBody.gameObject.SetActive(false);
			}
			ResultScreenController.Instance.SingleBodyPopupFinished();
		}
	}
	
	//separate out because either it is called by function after page is hid/
	//or sends out delegate and call when page is invisible
	public void Finish_AfterNewbodyPageHidden(){
		ResultScreenController.Instance.ResetCamera();
		ResultScreenController.Instance.SingleBodyPopupFinished();
	}
	
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear(){
		if(_fadeOutBodyDock.transform.childCount!=0){
			DestroyImmediate(_fadeOutBodyDock.transform.GetChild(0).gameObject);
		}
		if(_bodyDock.transform.childCount!=0){
			DestroyImmediate(_bodyDock.transform.GetChild(0).gameObject);
		}
	}
}
