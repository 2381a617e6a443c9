using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class ADController : MonoBehaviour
{
	public delegate void OnVideoCompleted(bool isSuccess);
	public OnVideoCompleted onVideoCompleted;
	
	public const string UNITY_AD_ID = "YOUR_UNITY_ADS_GAME_ID";
	private const string adUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";
	
	private BannerView _banner;
	
	//AdmobVideo
	private InterstitialAd _admobVideo;
	private const string admobVideoUnitID = "YOUR_ADMOB_VIDEO_UNIT_ID" ;
	
	private static ADController _instance;

	private bool _isSoundStatusSet = false;
	private bool _isMusicMutedBeforeVideo;
	private bool _isSFXMutedBeforeVideo;
	
	static ADController ()
	{
	}
	
	public static ADController Instance 
	{
		get{ return ADController._instance; }
	}
	
	void Awake()
	{
		// The first instance to wake keeps the singleton, and Instance stays null until some Awake
		// has run.
		if (ADController._instance == null)
			ADController._instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		//AdmobVideo
		_admobVideo = new InterstitialAd (admobVideoUnitID);
		_admobVideo.AdOpened += OnGoogleVideoStart;
		_admobVideo.AdClosed += OnGoogleVideoPlayFinished;

		AdRequest.Builder builder = new AdRequest.Builder ();
		AdRequest request = builder.AddKeyword ("game").Build ();

		if(Advertisement.isSupported)
		{
			Debug.Log("UnityAD supported!");
			Advertisement.allowPrecache  = true;
			Advertisement.Initialize (ADController.UNITY_AD_ID, false);
		}
		
	}

	public void ShowInterstitial()
	{
	}
	
	/// <summary>
	/// Any reachability other than NotReachable counts as online, which means a route exists, not
	/// that an ad will load.
	/// </summary>
	public bool isInternetAvailable()
	{
		bool isAvailable = false;
		
		switch(Application.internetReachability)
		{
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			isAvailable = true;
			break;
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			isAvailable = true;
			break;
		case NetworkReachability.NotReachable:
			isAvailable = false;
			break;
		}
		
		return isAvailable;
	}
	
	public void ShowVideo()
	{
		if (isInternetAvailable () == false) 
		{
			Debug.Log("ShowVideo failed: no internet connection");
			return;
		}
		
		// With no ad ready, the player gets a message and the method returns before muting, so
		// audio is left untouched.
		if(Advertisement.isReady())
		{
			Debug.Log("Show UnityAD");
			ShowOptions options = new ShowOptions ();
			options.pause = true;
			options.resultCallback = OnUnityADVideoCompleted;
			Advertisement.Show(null, options);
		}
		else
		{
			MessageBoxSetting setting = new MessageBoxSetting ();
			setting.message = LocalizationManager.Instance.GetText("AD_noADAvailable");
			MessageBox.Instance.Show (setting);
			return;
		}
		
		
		// keep background music mute status before showing video
		if (!_isSoundStatusSet)
		{
			//调用后台回调时候再次获取状态会受到视频游戏影响，因此只在第一次调用现实视频后记录当时的声音设置状态
			_isSoundStatusSet = true;
			Debug.Log("_isMusicMutedBeforeVideo: " + _isMusicMutedBeforeVideo);
			Debug.Log("_isSFXMutedBeforeVideo: " + _isSFXMutedBeforeVideo);
			_isMusicMutedBeforeVideo = AudioManager.Instance.isMusicMute;
			_isSFXMutedBeforeVideo = AudioManager.Instance.isSoundMute;
		}
		
		// mute music when showing video
		AudioManager.Instance.MuteMusic (true);
		AudioManager.Instance.MuteSound (true); 
	}
	
	// restore sound status after showing video
	public void RestoreSoundStatus()
	{
		AudioManager.Instance.MuteMusic (_isMusicMutedBeforeVideo);
		AudioManager.Instance.MuteSound (_isSFXMutedBeforeVideo);
	}
	
	// video callback
	public void OnVideoPlayFinished( double watchedTime, double totalTime )
	{	
		// Only settings that were unmuted before the video are turned back on, and ones the player
		// had muted stay muted.
		if (!_isMusicMutedBeforeVideo)
		{
			AudioManager.Instance.MuteMusic(false);
		}
		if (!_isSFXMutedBeforeVideo)
		{
			AudioManager.Instance.MuteSound (false); 
		}
		Debug.Log ("OnVideoPlayFinished: "+watchedTime+"/"+totalTime);
		bool isSuccess = false;
		// Success needs a nonzero total and a watched time equal to it within float precision, so
		// 29.5 of 30 seconds counts as failure.
		if (totalTime != 0 && Mathf.Approximately( (float)watchedTime, (float)totalTime))
		{
			isSuccess = true;
		}
		if (onVideoCompleted != null)
		{
			onVideoCompleted(isSuccess);
		}
	}

	public void OnGoogleVideoStart( object sender, System.EventArgs e)
	{
	}

	public void OnGoogleVideoPlayFinished( object sender, System.EventArgs e)
	{
	}
	
	/// UNITY AD
	
	public void OnUnityADVideoCompleted( ShowResult result )
	{
		// Only a finished video reports success; a skipped or failed one reports false.
		if (!_isMusicMutedBeforeVideo)
		{
			AudioManager.Instance.MuteMusic(false);
		}
		if (!_isSFXMutedBeforeVideo)
		{
			AudioManager.Instance.MuteSound (false); 
		} 
		Debug.Log ("OnUnityADVideoCompleted");
		if (onVideoCompleted != null) 
		{
			onVideoCompleted(result == ShowResult.Finished);
		}
	}

	public void ShowBanner()
	{
		//Create a 320x50 banner at the bottom of the screen.
		_banner = new BannerView (adUnitId, new AdSize(320,50), AdPosition.Bottom);
		
		// Load the banner with the request.
		_banner.LoadAd (createAdRequest());
	}
	
	private AdRequest createAdRequest()
	{
		AdRequest.Builder builder = new AdRequest.Builder ();
		return builder.AddKeyword ("game").Build ();
	}
	
	public void HideBanner()
	{
		// ShowBanner must have run first, otherwise _banner is null.
		_banner.Hide ();
	}
}
