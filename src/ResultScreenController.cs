/*
 * Runs the result screen. Cut bodies are stacked under one root and dropped into the pot. The
 * pot's trigger starts a timed shake for each body, and then bodies pop one at a time until the
 * root is empty, which makes the pot lift. The order is AttachResult, then WholeBodyDropDown after
 * half a second, which calls Show and Pot.Reset. The shake and popup steps that follow are driven
 * by the pot and the popup callbacks. Hide gives control back to the main field.
 */
using UnityEngine;
using Socializations;

public class ResultScreenController : MonoBehaviour {
	
	public const int BODY_DRAWING_ORDER = 100;
	private const float SWITCH_CAMERA_DELAY = 0.5f;
	private const float DROP_DURATION_BASE = 1.7f;
	private const float DROP_DURATION_PER_BODY = 0.26f;


	public GameObject mainCameraObject;

	//references
	private static ResultScreenController _instance;
	public static ResultScreenController Instance{
		get{
			return _instance;
		}
	}
	private GameObject _mainBGObj, _cameraObj;
	private float _defaultWholeBodyRootY;
	
	[HideInInspector]
	public Pot _pot;
	
	private Transform _wholeBodyRoot;
	private PopupCutBody _popupCutBody;

	public UILabel moneyLabel;
	public UILabel recordLabel;

	public SocialPanel _socialPanel;
	
	//process
	private float _lowestBodyY;
	private int bodyCount, _shakeCount;

	public CutResultTotalData totalResult = new CutResultTotalData();

	void Awake () {
		if(_instance == null){
			_instance = this;
		}
		
		BuildObjReference();
	}
	
	void Start () {
	}
	
	void Update () {
	}
	
	void BuildObjReference () {
		_mainBGObj = transform.FindChild("BG").gameObject;
		_cameraObj = transform.FindChild("Camera").gameObject;
		
		_wholeBodyRoot = _mainBGObj.transform.FindChild("WholeBodyRoot");
		_defaultWholeBodyRootY = _wholeBodyRoot.transform.localPosition.y;
		_pot = _mainBGObj.transform.FindChild("Pot").gameObject.GetComponent<Pot>();
		_popupCutBody = _mainBGObj.transform.FindChild("PopupBody").gameObject.GetComponent<PopupCutBody>();
	}
	
	/// <summary>
	/// Turns off the main camera and turns on the result background and camera. The money label
	/// starts at the saved coins. The record label shows the stored record plus one.
	/// </summary>
	public void Show () {
		PressMenuController.Instance.menuType = PressMenuController.EMenuType.Result;
		
		ADController.Instance.HideBanner();
		TouchDetect.Instance.IdleHint.SetActive(false);
		
		mainCameraObject.camera.enabled = false;
		_mainBGObj.SetActive(true);
		_cameraObj.SetActive(true);
		_popupCutBody.Clear();
		totalResult.Clear();

		moneyLabel.text = string.Empty + GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin;
		ResultScreenBackButton.Instance.onPressed = null;
		recordLabel.text = string.Empty + (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord + 1).ToString();
	}

	public void Hide () {
		PressMenuController.Instance.menuType = PressMenuController.EMenuType.None;
		
		ADController.Instance.ShowBanner();
		TouchDetect.Instance.IdleHint.SetActive(true);
		TouchDetect.Instance.HideIdleHint();
		
		mainCameraObject.camera.enabled = true;
		_mainBGObj.SetActive(false);
		_cameraObj.SetActive(false);
		
		TouchDetect.Instance.canDrag = true;
		
		BodyController.Instance.OnCutResultFinish();
		TouchDetect.Instance.gameObject.collider.enabled = true;
	}

	/// <summary>
	/// Walks the list backward. The last body sits at the root origin, and each earlier one sits
	/// below its neighbour by its sprite height. With three bodies 2 units tall, the last body is
	/// at y 0, the middle at -2 and the first at -4, so _lowestBodyY ends at -4. Only the first
	/// body gets a collider and a rigidbody without gravity, so only it can set off the pot
	/// trigger.
	/// </summary>
	public void AttachResult (System.Collections.Generic.List<GameObject> bodyList) {
		for(int i=bodyList.Count-1; i>=0; i--){
			GameObject body = bodyList[i];
			body.layer = gameObject.layer;
			NGUITools.SetChildLayer(body.transform, gameObject.layer);
			body.transform.parent = _wholeBodyRoot;
			
			if(i == bodyList.Count - 1){
				body.transform.localPosition = Vector3.zero;
			}else{
				body.transform.localPosition = bodyList[i+1].transform.localPosition - new Vector3(0, body.GetComponent<Body>().sprite.bounds.size.y, 0);
			}

			body.GetComponent<Body>().bodyAnimatorController._animator.enabled = false;
			body.GetComponent<Body>().bodyAnimatorController._animator.transform.localScale = Vector3.one;
			body.GetComponent<Body>().bodyAnimatorController.SetDrawingOrder(BODY_DRAWING_ORDER);
			
			body.transform.localScale = Vector3.one;
			_lowestBodyY = body.transform.localPosition.y;
			
			if(i == 0){
				body.collider.enabled = true;
				body.AddComponent<Rigidbody>().useGravity = false;
			}else{
				body.collider.enabled = false;
			}
		}
		
		Invoke("WholeBodyDropDown", SWITCH_CAMERA_DELAY);
	}
	
	/// <summary>
	/// Raises the root by the depth of the stack, so with a lowest body at -4 the root moves up 4
	/// units. The fall time grows with the number of bodies: 1.7 + 0.26 × 3 = 2.48 seconds for
	/// three.
	/// </summary>
	public void WholeBodyDropDown () {
		Show();
		
		_wholeBodyRoot.gameObject.SetActive(true);
		
		
		AudioManager.Instance.Play(AudioManager.ESFXType.BribelixDropToPot, false);
		BodyController.Instance.ResetBodyToRemoveRootPosition();
		
		_wholeBodyRoot.transform.localPosition = new Vector3(_wholeBodyRoot.transform.localPosition.x, _defaultWholeBodyRootY - _lowestBodyY, _wholeBodyRoot.transform.localPosition.z);
		_wholeBodyRoot.gameObject.GetComponent<TweenPosition>().from = _wholeBodyRoot.transform.localPosition;
		_wholeBodyRoot.gameObject.GetComponent<TweenPosition>().duration = DROP_DURATION_BASE + DROP_DURATION_PER_BODY * _wholeBodyRoot.transform.childCount;
		_wholeBodyRoot.gameObject.GetComponent<TweenPosition>().ResetToBeginning();
		_wholeBodyRoot.gameObject.GetComponent<TweenPosition>().PlayForward();
		
		bodyCount = _wholeBodyRoot.childCount;
		_shakeCount = bodyCount;
		
		_pot.Reset();
		
	}
	
	/// <summary>
	/// Runs one shake at once, then one every 0.26 seconds, matching the per-body drop time. The
	/// guard ignores later trigger hits while shakes are still running.
	/// </summary>
	public void StartToShake () {
		if(IsInvoking("BodyInPotShake")) return;
		Debug.Log("StartToShake@" + Time.realtimeSinceStartup + "/" + DROP_DURATION_PER_BODY + "/" + Time.timeScale);
		InvokeRepeating("BodyInPotShake", DROP_DURATION_PER_BODY, DROP_DURATION_PER_BODY);
		BodyInPotShake();
	}
	
	/// <summary>
	/// After as many shakes as bodies dropped, the pot collider turns off and the popup loop
	/// begins.
	/// </summary>
	public void BodyInPotShake () {
		_shakeCount --;
		
		_pot.PotShake();
		_pot.IncrementLengthDisplay();
		
		if(_shakeCount == 0){
			_pot.gameObject.collider.enabled = false;
			
			CancelInvoke("BodyInPotShake");
			PopupNextBody();
		}
	}
	
	/// <summary>
	/// Loops through SingleBodyPopupFinished. The pot lifts only when the root has no children
	/// left.
	/// </summary>
	public void PopupNextBody () {
		if(_wholeBodyRoot.childCount == 0){
			_popupCutBody.PlayBodyFadeOut();
			PopupBodyFinished();
		}else{
			_popupCutBody.PlayBodyPopup(_wholeBodyRoot.GetChild(0).gameObject);
		}
	}
	
	public void PlayNewbodyCameraTween () {
		_cameraObj.GetComponent<TweenPosition>().PlayForward();
	}
	
	public void ResetCamera () {
		_cameraObj.GetComponent<TweenPosition>().enabled = false;
		_cameraObj.transform.localPosition = Vector3.zero;
	}
	
	public void SingleBodyPopupFinished () {
		PopupNextBody();
	}
	
	public void PopupBodyFinished () {
		_pot.Lift();
	}

	/// <summary>
	/// Locks input for 2 seconds. The message fills in the stored record plus one, with the length
	/// unit, and the link.
	/// </summary>
	public void ShareFacebook () {
		InputController.Instance.LockInput(2f);
		FacebookHelper.instance.postMessageWithLink(LocalizationManager.Instance
		                                            .GetText("Share_Length_Fb")
		                                            .Replace("[best]", (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord + 1).ToString() + GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure)
		                                            .Replace("(url)", "http://link.example/game"),
		                                            "http://link.example/game", string.Empty, null);
		
		AnalyticManager.Instance.LogEvent ("Playfield_Result_Fb", "Length", (BodyController.Instance.bodyCount + 1).ToString());
	}

	public void ShareTwitter () {
		InputController.Instance.LockInput(2f);

		string message = LocalizationManager.Instance
			.GetText("Share_Length_Twitter")
				.Replace("[best]", (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord + 1).ToString() + GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure)
				.Replace("(url)", "http://link.example/game");

		Twitter.Instance.AndroidShare(message, null);

		AnalyticManager.Instance.LogEvent ("Playfield_Result_Twitter", "Length", (BodyController.Instance.bodyCount + 1).ToString());
	}
}
