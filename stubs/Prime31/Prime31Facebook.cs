// Stand-in for Prime31's Facebook plugin for Android (FacebookAndroid, FacebookManager, P31Error, Json)
// and the Facebook result shapes its callers decode (FacebookMeResult, FacebookFriendsResult,
// FacebookFriend), written for this project's callers. It signs in to the same local session and graph
// file as the FB SDK stand-in; each call raises its FacebookManager events after it returns, on the main
// thread (MainThread.Post), as the plugin's messages arrive. A new run (Engine.Reset) drops their handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
	public enum FacebookSessionLoginBehavior
	{
		SSOAndFallback,
	}

	public enum FacebookSessionDefaultAudience
	{
		Everyone,
		Friends,
	}

	public class P31Error
	{
		public P31Error(string message)
		{
			this.message = message;
		}

		public string message { get; private set; }

		public override string ToString()
		{
			return message;
		}
	}

	public static class FacebookManager
	{
		static FacebookManager()
		{
			Engine.Resetting += () => loginFailedEvent = null;
			Engine.Resetting += () => preLoginSucceededEvent = null;
			Engine.Resetting += () => sessionOpenedEvent = null;
			Engine.Resetting += () => graphRequestCompletedEvent = null;
			Engine.Resetting += () => graphRequestFailedEvent = null;
			Engine.Resetting += () => reauthorizationSucceededEvent = null;
			Engine.Resetting += () => reauthorizationFailedEvent = null;
		}

		public static event Action<P31Error> loginFailedEvent;
		public static event Action preLoginSucceededEvent;
		public static event Action sessionOpenedEvent;
		public static event Action<object> graphRequestCompletedEvent;
		public static event Action<object> graphRequestFailedEvent;
		public static event Action reauthorizationSucceededEvent;
		public static event Action<P31Error> reauthorizationFailedEvent;

		internal static void RaiseLoginFailed(P31Error error) { if (loginFailedEvent != null) loginFailedEvent(error); }
		internal static void RaisePreLoginSucceeded() { if (preLoginSucceededEvent != null) preLoginSucceededEvent(); }
		internal static void RaiseSessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
		internal static void RaiseReauthorizationSucceeded() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
		internal static void RaiseReauthorizationFailed(P31Error error) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(error); }
	}

	public static class FacebookAndroid
	{
		public static void init(bool printDebugOutput)
		{
		}

		/// <summary>There is no Facebook app to sign in through here, so every behaviour signs in the same way.</summary>
		public static void setSessionLoginBehavior(FacebookSessionLoginBehavior behavior)
		{
		}

		public static bool isSessionValid()
		{
			return LocalGraph.SignedInId != null;
		}

		/// <summary>Signs in the local graph's user: preLoginSucceeded, then sessionOpened; loginFailed when the graph has no such user.</summary>
		public static void login()
		{
			MainThread.Post(() =>
			{
				string error;
				if (LocalGraph.SignIn(out error) == null)
				{
					FacebookManager.RaiseLoginFailed(new P31Error(error));
					return;
				}
				FacebookManager.RaisePreLoginSucceeded();
				FacebookManager.RaiseSessionOpened();
			});
		}

		/// <summary>Grants the permissions to an open session; fails without one.</summary>
		public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
		{
			MainThread.Post(() =>
			{
				if (!isSessionValid()) FacebookManager.RaiseReauthorizationFailed(new P31Error("No open Facebook session"));
				else FacebookManager.RaiseReauthorizationSucceeded();
			});
		}

		/// <summary>Prints what the dialog would post.</summary>
		public static void showDialog(string dialogType, Dictionary<string, string> options)
		{
			var fields = options == null ? "" : string.Join(", ", options.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Facebook dialog " + dialogType + " (" + fields + ")");
		}
	}

	public static class Json
	{
		/// <summary>The object as T: a JSON string, or a decoded value (dictionaries and lists), mapped by field name.</summary>
		public static T decodeObject<T>(object jsonOrDecoded)
		{
			if (jsonOrDecoded == null) return default(T);
			string json = jsonOrDecoded as string ?? Facebook.MiniJSON.Json.Serialize(jsonOrDecoded);
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}

/// <summary>The "/me" answer: the signed-in user's profile.</summary>
public class FacebookMeResult
{
	public class Place
	{
		public string id;
		public string name;
	}

	public string id;
	public string name;
	public string first_name;
	public string last_name;
	public string username;
	public string email;
	public string gender;
	public string locale;
	public string link;
	public float timezone;
	public bool verified;
	public string updated_time;
	public Place location;
	public Place hometown;
}

/// <summary>The "/me/friends" answer.</summary>
public class FacebookFriendsResult
{
	public List<FacebookFriend> data;
}

[Serializable]
public class FacebookFriend
{
	public string id;
	public string name;
}
