/*
 * Shows a rate-us popup through a singleton. Show pauses game time, turns off the idle hint,
 * unlocks input and tweens the panel in. Each button logs the decision and calls Hide, which
 * reverses the tween. HideAfterTween restores time and deactivates the panel only after that
 * reverse. Once OK is pressed, Show returns at once for the rest of this instance's life.
 */
using UnityEngine;

public class RateReminder : MonoBehaviour {
	
	public const string RATE_URL = "http://goo.gl/Ysiib1";

	private static RateReminder _instance;
	public static RateReminder Instance
	{
		get{
			return _instance;
		}
	}
	
	public GameObject _root;
	private bool _isIdleHintShow;
	
	public bool isRateusPressed;
	
	void Awake(){
		// The first instance is kept; later ones never replace it.
		if(_instance == null)
			_instance = this;
	}
	
	public void Show () {
		if(isRateusPressed)	return;
		
		Time.timeScale = 0f;

		//Disable IdleHint
		TouchDetect.Instance.DisableIdleHint();
		
		InputController.Instance.UnlockInput();

		_root.SetActive(true);
		
		//Play Tween
		_root.transform.localPosition = _root.GetComponent<TweenPosition>().from;
		_root.GetComponent<TweenPosition>().PlayForward();
		
		//Log Analytic
		//	Rate_us popup
		AnalyticManager.Instance.LogEvent("Rateus_Popup","Length",(BodyController.Instance.bodyCount + 1).ToString());

		//Pause scrolling panel
		if(FastScrollPanel.Instance != null){
			FastScrollPanel.Instance.Pause();
		}
	}

	public void Hide () {
		_root.GetComponent<TweenPosition>().PlayReverse();
	}
	
	public void HideAfterTween () {
		// After the forward show tween this does nothing, so only closing restores time.
		if(_root.GetComponent<TweenPosition>().direction == AnimationOrTween.Direction.Reverse){
			
			Time.timeScale = 1f;
			
			//Disable RateReminder
			_root.SetActive(false);

			//Unpause scrolling panel
			if(FastScrollPanel.Instance != null){
				FastScrollPanel.Instance.isEnabled = true;
			}
		}
	}
	
	public void OnOKButtonClicked(){
		isRateusPressed = true;

		//Log Analytic
		//	Rate_us popup
		AnalyticManager.Instance.LogEvent("Rateus_Action","Decision","Yes");

		// Opens RATE_URL externally before the panel tweens away.
		Application.OpenURL(RATE_URL);
		Hide ();
	}
	public void OnNoButtonClicked(){
		//Log Analytic
		//	Rate_us popup
		AnalyticManager.Instance.LogEvent("Rateus_Action","Decision","No");
		
		Hide ();
	}
	
	public void OnBackgroundClicked(){
		//Log Analytic
		//	Rate_us popup
		AnalyticManager.Instance.LogEvent("Rateus_Action","Decision","No");
		
		Hide ();
	}
}
