/*
 * Runs an options panel that toggles sound and music mute through AudioManager, opens social
 * pages, and links or unlinks a Facebook login. The panel root is the first child and slides in
 * and out with a TweenPosition. Hiding can record a pending action in linkDevice or linkFacebook.
 * Once the reverse tween finishes, OnPanelTweenFinished opens either the device link screen or a
 * Facebook confirmation box.
 */
using UnityEngine;
using System;
using GalnoVik.Login.Exceptions;
using GalnoVik.Login.Ids;
using GalnoVik.Login;
using Socializations;

public class OptionController : MonoBehaviour
{
	static private OptionController _instance;
	static public OptionController Instance
	{
		get
		{
			return _instance;
		}
	}

	#region -Life Cycle
	void Awake ()
	{		
		// Only the first instance becomes the static Instance, but every instance still caches its
		// own root below.
		if (_instance == null) {
			_instance = this;
		}
		
		// Requires at least one child transform, or GetChild throws.
		_root = transform.GetChild (0).gameObject;
	}
	#endregion
	
	public void RefreshAudioButtonStates ()
	{
		if (AudioManager.Instance.isSoundMute) {
			soundButton.sprite2D = disabledSoundButton;
		} else {
			soundButton.sprite2D = normalSoundButton;
		}
		
		if (AudioManager.Instance.isMusicMute) {
			musicButton.sprite2D = disabledMusicButton;
		} else {
			musicButton.sprite2D = normalMusicButton;
		}
	}
	
	public void OnSoundButtonClicked ()
	{
		// Logs bodyCount plus one, so a bodyCount of 4 is sent as "5".
		AnalyticManager.Instance.LogEvent ("Option_SFX", "Length", (BodyController.Instance.bodyCount + 1).ToString ());
		
		// Toggles by passing the negated current state, then reads the state back to choose the
		// sprite.
		AudioManager.Instance.MuteSound (!AudioManager.Instance.isSoundMute);
		
		if (AudioManager.Instance.isSoundMute) {
			soundButton.sprite2D = disabledSoundButton;
		} else {
			soundButton.sprite2D = normalSoundButton;
		}
	}

	public void OnMusicButtonClicked ()
	{
		AnalyticManager.Instance.LogEvent ("Option_BGM", "Length", (BodyController.Instance.bodyCount + 1).ToString ());
		
		AudioManager.Instance.MuteMusic (!AudioManager.Instance.isMusicMute);
		
		if (AudioManager.Instance.isMusicMute) {
			musicButton.sprite2D = disabledMusicButton;
		} else {
			musicButton.sprite2D = normalMusicButton;
		}
	}

	public void OnFacebookConnect ()
	{
		// Subscribes before Login so the result is caught even if it arrives during the call; the
		// handler unsubscribes itself.
		facebookHelper.LoginCallback += OnFacebookConnectResult;
		facebookHelper.Login ();		
	}
	
	private void OnFacebookConnectResult (bool success)
	{
		facebookHelper.LoginCallback -= OnFacebookConnectResult;
		
		// Updates the buttons whether or not the login succeeded.
		ResetFacebookStatus ();
		
		if (success) {
			GroundController.Instance.ResetFacebookFriend ();
			
			// Registers the Facebook id with the login manager. The friend list is reset after the
			// Facebook login and again when this connect succeeds, while failures are ignored.
			loginManager.Connect (
				facebookHelper.Id, 
				LoginSource.Facebook, 
				onSuccess: delegate (int statusCode, PlayerId playerId) {
				GroundController.Instance.ResetFacebookFriend ();
			},
				onFailed: delegate (int statusCode, int errorCode, string errorMessage) {
					
				}
			);
		}
	}
	
	public void OnFacebookPage ()
	{
		AnalyticManager.Instance.LogEvent ("Option_Follow_Fb", "Length", (BodyController.Instance.bodyCount + 1).ToString ());
		
		Application.OpenURL (ConstValue.FACEBOOK_LINK);
	}

	public void OnTwitterPage ()
	{
		AnalyticManager.Instance.LogEvent ("Option_Follow_Twitter", "Length", (BodyController.Instance.bodyCount + 1).ToString ());
		
		Application.OpenURL (ConstValue.TWITTER_LINK);
	}

	public void OnFacebookSyncButtonClicked ()
	{
	}
	
	public void Show ()
	{
		linkDevice = false;
		linkFacebook = false;
		
		_root.SetActive (true);
		
		// Snaps to the tween's start position so playing forward always slides in from there, even
		// after an interrupted tween.
		_root.transform.localPosition = _root.GetComponent <TweenPosition> ().from;
		
		_root.GetComponent <TweenPosition> ().PlayForward ();
		
		AnalyticManager.Instance.LogEvent ("Press_Icon_Option", "Length", (BodyController.Instance.bodyCount + 1).ToString ());
		
		ResetFacebookStatus ();
	}
	
	public void Hide ()
	{
		_root.GetComponent <TweenPosition> ().PlayReverse ();
	}
	
	public void OnPanelTweenFinished ()
	{
		// This callback fires at the end of both directions, so only a finished hide deactivates
		// the panel and runs pending actions.
		if (_root.GetComponent <TweenPosition> ().direction != AnimationOrTween.Direction.Reverse)
			return;
		
		_root.SetActive (false);
		
		// A pending device link takes precedence over a Facebook link. Each flag is cleared before
		// acting so it triggers only once.
		if (linkDevice) {
			linkDevice = false;
			
			analyticManager.LogEvent ("Option_Link", "Enter");
			
			linkController.Show ();
		} else if (linkFacebook) {
			linkFacebook = false;
			
			MessageBoxSetting messageSetting = new MessageBoxSetting ();
			messageSetting.type = MessageBoxSetting.EMessageBoxType.TWO_BUTTONS;
			messageSetting.title = LocalizationManager.Instance.GetText ("Option_Link_Friend_Title");
			messageSetting.message = LocalizationManager.Instance.GetText ("Option_Link_Friend_Message");
			messageSetting.onButtonPressed = delegate {
				analyticManager.LogEvent ("Option_Facebook", "Connect");
				OnFacebookConnect ();
			};
			messageSetting.onNoButtonPressed = delegate {	
				// Declining the prompt reopens the options panel.
				Show ();
			};
			
			MessageBox.Instance.Show (messageSetting);
		}
	}

	
	public void OnLinkDevice ()
	{
		linkDevice = true;
		
		Hide ();
	}
	
	public void OnLinkFacebook ()
	{
		// When already logged in, the button disconnects at once without hiding. Otherwise the
		// connect prompt waits until the hide tween ends.
		if (facebookHelper.Logined) {
			analyticManager.LogEvent ("Option_Facebook", "Disconnect");
			
			facebookHelper.Logout ();
			
			ResetFacebookStatus ();
			
			GroundController.Instance.ResetFacebookFriend ();
		} else {
			linkFacebook = true;
			
			Hide ();
		}			
	}
	
	private void ResetFacebookStatus ()
	{
		// Keeps exactly one of the two Facebook buttons active, matching the login state.
		normalFacebookButton.gameObject.SetActive (facebookHelper.Logined == false);
		disabledFacebookButton.gameObject.SetActive (facebookHelper.Logined);
	}
	
	public UI2DSprite soundButton;
	public UI2DSprite musicButton;
	public UI2DSprite facebookButton;
	
	public Sprite normalSoundButton;
	public Sprite disabledSoundButton;
	public Sprite normalMusicButton;
	public Sprite disabledMusicButton;
	public UI2DSprite normalFacebookButton;
	public UI2DSprite disabledFacebookButton;
	
	[SerializeField]
	private FacebookHelper facebookHelper;
	[SerializeField]
	private LoginManager loginManager;
	[SerializeField]
	private AnalyticManager analyticManager;
	
	[SerializeField]
	private LinkDeviceController linkController;
	
	private GameObject _root;
	
	private bool linkDevice;
	private bool linkFacebook;
}
