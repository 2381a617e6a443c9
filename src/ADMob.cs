/*
 * Shows a top banner ad and logs its lifecycle to DebugLabel. Start creates the banner, loads it
 * with the request from createAdRequest and subscribes the logging handlers. It then schedules
 * ShowBanner five seconds later, and ShowBanner reschedules itself every five seconds while
 * bannerView is null. _isBannerRegistered pairs the subscription with the unsubscription in
 * OnDestroy.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class ADMob : MonoBehaviour {

	public BannerView bannerView;
	/// <summary>
	/// True only between RegisterBannerDelegate and UnregisterBannerDelegate, so handlers are never
	/// added twice or removed without having been added.
	/// </summary>
	bool _isBannerRegistered;
	// Use this for initialization
	void Start ()  {

		DebugLabel.Instance.Append("ADMob start");

		RequestBanner ();
		// Must come after RequestBanner, since registration dereferences bannerView.
		RegisterBannerDelegate ();
		// Invoke finds the method by its name string, so renaming ShowBanner stops this call
		// without a compile error.
		Invoke("ShowBanner", 5.0f);
	}

	void OnDestroy () {
		// Clean up banner ad
		UnregisterBannerDelegate();
	}

	public void ShowBanner(){
		if(bannerView == null){
			DebugLabel.Instance.Append("wait banner...");
			Invoke("ShowBanner", 5.0f);
			return;
		}
			bannerView.Show ();
	}

	public void RequestBanner () {
		string adUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";
		// Each call creates a new view, and RegisterBannerDelegate attaches to whichever view
		// bannerView holds at that moment.
		bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
		DebugLabel.Instance.Append("RequestBanner: " + adUnitId);
		bannerView.LoadAd (createAdRequest ());
	}

	private AdRequest createAdRequest(){
		AdRequest.Builder builder = new AdRequest.Builder ();

		// Registers the simulator and one device id as test devices, then adds a keyword,
		// demographic targeting, a not-child-directed tag and a color_bg extra before building.
		AdRequest request = builder.AddTestDevice(AdRequest.TestDeviceSimulator)
				.AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
				.AddKeyword("game")
				.SetGender(Gender.Male)
				.SetBirthday(new DateTime(1985, 1, 1))
				.TagForChildDirectedTreatment(false)
				.AddExtra("color_bg", "9B30FF")
				.Build ();
		// The null case is only logged; the request is returned either way.
		if (request == null) {
			DebugLabel.Instance.Append ("createAdRequest, it's null!");
		} else {
			DebugLabel.Instance.Append ("createAdRequest");
		}
		return request;
	}

	#region Banner callback handlers
	void RegisterBannerDelegate () {	
		if(_isBannerRegistered){
			return;
		}
		
		bannerView.AdLoaded += HandleAdLoaded;
		bannerView.AdFailedToLoad += HandleAdFailedToLoad;
		bannerView.AdOpened += HandleAdOpened;
		bannerView.AdClosing += HandleAdClosing;
		bannerView.AdClosed += HandleAdClosed;
		bannerView.AdLeftApplication += HandleAdLeftApplication;

		_isBannerRegistered = true;
	}

	void UnregisterBannerDelegate () {
		if(!_isBannerRegistered){
			return;
		}
		
		bannerView.AdLoaded -= HandleAdLoaded;
		bannerView.AdFailedToLoad -= HandleAdFailedToLoad;
		bannerView.AdOpened -= HandleAdOpened;
		bannerView.AdClosing -= HandleAdClosing;
		bannerView.AdClosed -= HandleAdClosed;
		bannerView.AdLeftApplication -= HandleAdLeftApplication;

		_isBannerRegistered = false;
	}

	public void HandleAdLoaded (object sender, EventArgs args) {
		DebugLabel.Instance.Append("HandleAdLoaded");
	}
	
	public void HandleAdFailedToLoad (object sender, EventArgs args) {
		DebugLabel.Instance.Append("HandleAdFailedToLoad");
	}

	public void HandleAdOpened (object sender, EventArgs args) {
		DebugLabel.Instance.Append("HandleAdOpened");

	}

	public void HandleAdClosing (object sender, EventArgs args) {
		DebugLabel.Instance.Append("HandleAdClosing");

	}
	
	public void HandleAdClosed (object sender, EventArgs args) {
		DebugLabel.Instance.Append("HandleAdClosed");
	}
	
	public void HandleAdLeftApplication (object sender, EventArgs args) {
		DebugLabel.Instance.Append("HandleAdLeftApplication");
	}
	#endregion

}
