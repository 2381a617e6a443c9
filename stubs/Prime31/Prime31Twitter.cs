// Stand-in for Prime31's Twitter plugin for Android (TwitterAndroid, TwitterManager), written for this
// project's callers (src/TwitterShareAndroid.cs). The login dialog signs in a local user at once; a post
// is printed instead of sent. Each call raises its TwitterManager events after it returns, on the main
// thread (MainThread.Post), as the plugin's messages arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<string> requestDidFailEvent;

	internal static void RaiseLoginSucceeded(string username) { if (loginSucceededEvent != null) loginSucceededEvent(username); }
	internal static void RaiseLoginFailed(string error) { if (loginFailedEvent != null) loginFailedEvent(error); }
	internal static void RaiseRequestDidFinish(object response) { if (requestDidFinishEvent != null) requestDidFinishEvent(response); }
	internal static void RaiseRequestDidFail(string error) { if (requestDidFailEvent != null) requestDidFailEvent(error); }
}

public static class TwitterAndroid
{
	const string LocalUserName = "local_player";

	static bool initialized;
	static bool loggedIn;

	public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
	{
		initialized = true;
	}

	public static bool isLoggedIn()
	{
		return loggedIn;
	}

	/// <summary>Signs in the local user; fails before init.</summary>
	public static void showLoginDialog(bool useExternalBrowserForAuthentication)
	{
		MainThread.Post(() =>
		{
			if (!initialized)
			{
				TwitterManager.RaiseLoginFailed("Twitter is not initialized");
				return;
			}
			loggedIn = true;
			TwitterManager.RaiseLoginSucceeded(LocalUserName);
		});
	}

	public static void postStatusUpdate(string status)
	{
		Post(status, null);
	}

	public static void postStatusUpdate(string status, byte[] image)
	{
		Post(status, image);
	}

	/// <summary>Prints the post and answers with the posted tweet's text and author.</summary>
	static void Post(string status, byte[] image)
	{
		MainThread.Post(() =>
		{
			if (!loggedIn)
			{
				TwitterManager.RaiseRequestDidFail("Not logged in to Twitter");
				return;
			}
			Debug.Log("Twitter post: " + status + (image == null ? "" : " [image, " + image.Length + " bytes]"));
			var tweet = new Dictionary<string, object>
			{
				{ "text", status },
				{ "user", new Dictionary<string, object> { { "screen_name", LocalUserName } } },
			};
			TwitterManager.RaiseRequestDidFinish(tweet);
		});
	}
}
