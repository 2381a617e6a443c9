// Stand-in for Unity Ads (UnityEngine.Advertisements), written for this project's callers.
// No video is fetched: a shown video "plays" for VideoSeconds of simulated real time, then reports
// ShowResult.Finished through the show options' resultCallback.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		/// <summary>Pause the game (Time.timeScale 0) while the video plays.</summary>
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// <summary>How long a video plays, in seconds of real (unscaled) simulated time.</summary>
		public const float VideoSeconds = 3f;

		public static bool allowPrecache;

		static bool _initialized;

		public static bool isSupported
		{
			get { return true; }
		}

		public static void Initialize(string appId, bool testMode)
		{
			_initialized = true;
			Debug.Log("Unity Ads initialized: " + appId);
		}

		/// <summary>Ready once initialized and while no video is playing.</summary>
		public static bool isReady()
		{
			return _initialized && !VideoPlayer.IsPlaying();
		}

		public static void Show(string zoneId, ShowOptions options)
		{
			if (!isReady())
			{
				Debug.Log("Unity Ads: not ready, no video shown");
				return;
			}
			VideoPlayer.Play(options);
		}
	}

	/// <summary>A hidden object that plays a video on simulated real time and then reports its result.</summary>
	class VideoPlayer : MonoBehaviour
	{
		static VideoPlayer _instance;

		ShowOptions _options;
		float _endAt;
		float _timeScaleBefore;

		public static bool IsPlaying()
		{
			return Alive() && _instance._options != null;
		}

		/// <summary>False before the first video and after the engine has forgotten the scene (Engine.Reset).</summary>
		static bool Alive()
		{
			return _instance != null && _instance.gameObject != null;
		}

		public static void Play(ShowOptions options)
		{
			if (!Alive())
			{
				var go = new GameObject("UnityAdsPlayer");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<VideoPlayer>();
			}
			_instance._options = options ?? new ShowOptions();
			_instance._endAt = Time.realtimeSinceStartup + Advertisement.VideoSeconds;
			if (_instance._options.pause)
			{
				_instance._timeScaleBefore = Time.timeScale;
				Time.timeScale = 0f;
			}
			Debug.Log("Unity Ads: video playing");
		}

		void Update()
		{
			if (_options == null || Time.realtimeSinceStartup + 1e-4f < _endAt)
				return;
			var options = _options;
			_options = null;
			if (options.pause)
				Time.timeScale = _timeScaleBefore;
			Debug.Log("Unity Ads: video finished");
			if (options.resultCallback != null)
				options.resultCallback(ShowResult.Finished);
		}
	}
}
