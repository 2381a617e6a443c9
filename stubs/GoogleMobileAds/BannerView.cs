// Stand-in for Google Mobile Ads' banner and interstitial ads (GoogleMobileAds.Api), written for this project's callers.
// No ad is fetched: a banner shows once loaded, keeps its shown/hidden state in isShown, and prints a line on each change.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);

		public int width;
		public int height;

		public AdSize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<EventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		public string adUnitId;
		public AdSize size;
		public AdPosition position;

		/// <summary>True while the banner is on screen (the host and tests read it).</summary>
		public bool isShown;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			this.adUnitId = adUnitId;
			this.size = size;
			this.position = position;
		}

		/// <summary>Shows the banner at once, as a loaded banner does, and reports AdLoaded on the next frame.</summary>
		public void LoadAd(AdRequest request)
		{
			Show();
			AdsRunner.NextFrame(() =>
			{
				if (AdLoaded != null)
					AdLoaded(this, EventArgs.Empty);
			});
		}

		public void Show()
		{
			isShown = true;
			Debug.Log("AdMob banner shown: " + adUnitId + " (" + position + ")");
		}

		public void Hide()
		{
			isShown = false;
			Debug.Log("AdMob banner hidden: " + adUnitId);
		}
	}

	/// <summary>An interstitial that is created and listened to but never loaded or shown by the callers.</summary>
	public class InterstitialAd
	{
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosed;

		public string adUnitId;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}
	}

	/// <summary>A hidden object that runs the ads' callbacks on the next frame, as the native plugin would.</summary>
	class AdsRunner : MonoBehaviour
	{
		static AdsRunner _instance;

		Action _pending;

		public static void NextFrame(Action action)
		{
			// A runner whose object the engine has forgotten (Engine.Reset) is replaced.
			if (_instance == null || _instance.gameObject == null)
			{
				var go = new GameObject("GoogleMobileAdsRunner");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<AdsRunner>();
			}
			_instance._pending += action;
		}

		void Update()
		{
			var actions = _pending;
			_pending = null;
			if (actions != null)
				actions();
		}
	}
}
