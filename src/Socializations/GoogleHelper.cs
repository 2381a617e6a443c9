/*
 * Signs into Google Play Games through Unity's Social API and passes the result to LoginCallback
 * subscribers, logging the attempt and any failure to analytics when a manager is assigned.
 */
using UnityEngine;
using System;

namespace Socializations
{
	public class GoogleHelper : MonoBehaviour
	{
		public AnalyticManager analyticManager;
		
		/// <summary>
		/// Starts as an empty lambda, so OnGoogleLogin can invoke it with no null check even when
		/// nobody has subscribed.
		/// </summary>
		private System.Action<bool> _loginCallback = (bool success) => {};
		public event System.Action<bool> LoginCallback
		{
			add
			{
				_loginCallback += value;
			}
			remove
			{
				_loginCallback -= value;
			}
		}
		
		public string Id
		{
			get
			{
				return Social.localUser.id;
			}
		}

		public void Login()
		{
			if(analyticManager != null)	analyticManager.LogEvent("Account_Login", "Google", "Enter");
			
			GooglePlayGames.PlayGamesPlatform.Activate();
			Social.localUser.Authenticate(OnGoogleLogin);
		}

		private void OnGoogleLogin(bool success)
		{
			if(!success && analyticManager != null)	analyticManager.LogEvent("Account_Login", "Google", "SocialFailed");

			_loginCallback(success);
		}
	}
}
