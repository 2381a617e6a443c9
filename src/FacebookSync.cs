/*
 * Connects the Android Facebook plugin to a Parse-backed leaderboard: it logs in, asks for publish
 * permissions, fetches the player's profile and friend list, and uploads or downloads scores.
 * Reading scores runs GetFriendList, which first logs in or fetches the profile if either is
 * missing, then requests friends with a retry timer running; OnFacebookGetAppFriendListComplete
 * builds facebookLeaderboardUserDict, RequestFBFriendScores asks Parse for the records, and
 * OnFBFriendScores prunes the dictionary and hands it over. Writing goes SetLeaderBoard, then
 * getMe if needed, then ParseSendScore, with the data cached so it can be resent after a login.
 * myFacebookResult, the cached update, the friend id list and _isSendingScore are shared across
 * these callbacks. Outcomes reach LeaderboardSync.Instance through its delegates, each checked for
 * null before the call.
 */
using UnityEngine;
using System.Collections.Generic;
using Socializations;
using Prime31;

public class FacebookSync : MonoBehaviour
{
	/// <summary>
	/// Lets Init run its registration once; Start calls Init, and an earlier Init call makes that
	/// call a no-op.
	/// </summary>
	public bool isInitialized = false;
	/// <summary>
	/// Keyed by Facebook id. It is rebuilt when a friend list arrives, then gets score records
	/// attached and is pruned to users that have one.
	/// </summary>
	public Dictionary<string, FacebookLeaderboardUser> facebookLeaderboardUserDict = new Dictionary<string, FacebookLeaderboardUser>();
	
	/// <summary>
	/// Set inside Reauth before the request goes out, so later prelogin events don't ask for
	/// permissions again while it stays true.
	/// </summary>
	public bool isReauthed = false;

	/// <summary>
	/// With the 4 s first delay and the 2 s interval, ticks fall at 4, 6, 8, 10 and 12 s; the first
	/// four call getFriends and the fifth gives up.
	/// </summary>
	const int MAX_FRIENDLIST_RETRY_COUNT = 5;
	const float FRIENDLIST_RETRY_INTERVAL = 2.0f;
	
	int _friendListRetryCount = 0;
	/// <summary>
	/// Ids sent to Parse for the score lookup; the player's own id is appended just before the
	/// request.
	/// </summary>
	List<string> _fbFriendIDList = new List<string>();
	/// <summary>
	/// Last data given to SetLeaderBoard, kept so ReSendSetLeaderBoard can replay a send that a
	/// login interrupted and so ParseSendScore can read it after getMe.
	/// </summary>
	private FacebookLeaderboardSingleData _cachedLeaderboardUpdate = null;
	public FacebookMeResult myFacebookResult = null;
	/// <summary>
	/// True while a Parse score upload is pending; only OnParseSendScoreComplete clears it.
	/// </summary>
	public bool _isSendingScore = false;
	
	
	void Awake()
	{
	}
	
	public void Init()
	{
		if(isInitialized) return;
		
		RegisterDelegates();
		
		isInitialized = true;
	}

	void Start()
	{
		Init();
	}

	private void RegisterDelegates()
	{
		// Make sure we don't have the delegate defined twice
		FacebookManager.loginFailedEvent -= OnLoginFailed;
		FacebookManager.preLoginSucceededEvent -= PreloginSuccess;
		
		FacebookManager.sessionOpenedEvent -= OnSessionOpened;
		FacebookManager.graphRequestCompletedEvent -= OnGraphSuccess;
		FacebookManager.graphRequestFailedEvent -= OnGraphFailed;
		
		FacebookManager.reauthorizationFailedEvent -= OnReauthFailed;
		FacebookManager.reauthorizationSucceededEvent -= OnReauthSuccessed;

		FacebookManager.loginFailedEvent += OnLoginFailed;
		FacebookManager.preLoginSucceededEvent += PreloginSuccess;
		FacebookManager.sessionOpenedEvent += OnSessionOpened;
		FacebookManager.graphRequestCompletedEvent += OnGraphSuccess;
		FacebookManager.graphRequestFailedEvent += OnGraphFailed;
		FacebookManager.reauthorizationFailedEvent += OnReauthFailed;
		FacebookManager.reauthorizationSucceededEvent += OnReauthSuccessed;
	}

	// The plugin's events outlive the scene: a destroyed component's handlers are removed.
	void OnDestroy()
	{
		FacebookManager.loginFailedEvent -= OnLoginFailed;
		FacebookManager.preLoginSucceededEvent -= PreloginSuccess;
		FacebookManager.sessionOpenedEvent -= OnSessionOpened;
		FacebookManager.graphRequestCompletedEvent -= OnGraphSuccess;
		FacebookManager.graphRequestFailedEvent -= OnGraphFailed;
		FacebookManager.reauthorizationFailedEvent -= OnReauthFailed;
		FacebookManager.reauthorizationSucceededEvent -= OnReauthSuccessed;
	}

	public void PreloginSuccess()
	{
		Debug.Log("PreloginSuccess");

		if(!isReauthed) Reauth();
	}

	public void TestSendLeaderScore()
	{
		Debug.Log("TestSendLeaderScore");
		
		ShareStatus();
	}
	
	public void Reauth()
	{
		isReauthed = true;

		string[] publishPermissions = new string[] {
			"publish_actions", 
			"user_friends", 
			"email",
		};

		// Asks for publish and friend permissions with a friends-only default audience; the
		// outcome arrives through the reauthorization events handled by OnReauthSuccessed and
		// OnReauthFailed.
		FacebookAndroid.reauthorizeWithPublishPermissions(publishPermissions, FacebookSessionDefaultAudience.Friends);
	}

	void ShareStatus()
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>
		{
			{ "link", "http://www.google.com" },
			{ "name", "link name goes here" },
			{ "picture", "http://prime31.com/assets/images/prime31logo.png" },
			{ "caption", "the caption for the image is here" }
		};

		// Opens the plugin's feed dialog with fixed placeholder values; within this class only
		// TestSendLeaderScore calls it.
		FacebookAndroid.showDialog( "stream.publish", parameters );
	}

	public void GetFriendList_AfterReauth(bool isSuccessed)
	{
		if(isSuccessed)	GetFriendList();
		else Debug.LogError("Reauth failed. Unable to get friend list.");
	}

	public void GetFriendList_AfterGetMe(string error, FacebookMeResult result)
	{
		myFacebookResult = result;
		
		// A null or empty error counts as success. The result is stored either way, and a failure
		// is reported without retrying.
		if(error == null || error.Length == 0) GetFriendList();
		else if(LeaderboardSync.Instance.onLeaderBoardGetFinished != null) LeaderboardSync.Instance.onLeaderBoardGetFinished("fb get me failed", null);
	}

	public void GetFriendList()
	{
		// This checks LeaderboardSync's copy of the profile, not this class's field; when it is
		// absent, a login starts and no friend request is made on this call.
		if(LeaderboardSync.Instance.myFacebookResult == null)
		{
			FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSOAndFallback);
			FacebookAndroid.login();

			return;
		}

		// Friends can only be requested once this class holds the player's profile; the getMe
		// callback re-enters this method when the profile came, else reports the failure.
		if(myFacebookResult == null)
		{
			FacebookHelper.instance.getMe(GetFriendList_AfterGetMe);
			return;
		}

		Debug.Log("Requesting friendList...");
		
		// Both outcomes go to OnFacebookGetAppFriendListComplete; the JSON is decoded into
		// FacebookFriendsResult only when there is no error.
		FacebookHelper.instance.graphRequest("v2.1/me/friends", (error, obj) =>
		{
			if (error != null)
			{
				OnFacebookGetAppFriendListComplete(error, null);
			}
			else
			{
				OnFacebookGetAppFriendListComplete(null, Json.decodeObject<FacebookFriendsResult>(obj));
			}
		});

		// Armed right after the request is issued; whichever response reaches
		// OnFacebookGetAppFriendListComplete first cancels the timer there.
		_friendListRetryCount = 0;
		InvokeRepeating("GetFriendList_retry", 4.0f, FRIENDLIST_RETRY_INTERVAL);
	}

	public void GetFriendList_retry()
	{
		// Incremented before the check, so with a limit of 5 the fifth tick reports failure and
		// stops the timer.
		_friendListRetryCount++;

		// Check if retry count exceeded.
		if(_friendListRetryCount >= MAX_FRIENDLIST_RETRY_COUNT)
		{
			Debug.LogError("Get friendlist failed: retry count exceeded.");
			
			if(LeaderboardSync.Instance.onLeaderBoardGetFinished != null)
			{
				LeaderboardSync.Instance.onLeaderBoardGetFinished("fb get friend list failed", null);
			}

			CancelInvoke("GetFriendList_retry");
		}
		else	// Retry
		{
			// Retries go through getFriends rather than the graph path, but report into the same
			// completion handler.
			FacebookHelper.instance.getFriends(OnFacebookGetAppFriendListComplete);
		}
	}

	public void LoginAndReauthFacebook()
	{
		// A login starts only when there is no valid session; with a valid one this call does
		// nothing.
		if(!FacebookAndroid.isSessionValid())
		{
			FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSOAndFallback);
			FacebookAndroid.login();
		}
	}
	
	public void SetLeaderBoard(FacebookLeaderboardSingleData data)
	{
		// Cached before the session check so the login branch can be replayed later with the same
		// data.
		_cachedLeaderboardUpdate = data;

		Debug.Log("Set Android Leaderboard");

		if(!FacebookAndroid.isSessionValid())
		{
			Debug.Log("FB session invalid");

			FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSOAndFallback);
			FacebookAndroid.login();
		}
		else
		{
			Debug.Log("FB session valid");

			Debug.Log("SetLeaderBoard: " + _cachedLeaderboardUpdate.maxLength + "," + _cachedLeaderboardUpdate.collection + " on " + _cachedLeaderboardUpdate.type);

			// The profile id is the key Parse stores the score under, so the profile is fetched
			// first when it is missing.
			if(myFacebookResult == null)
			{
				FacebookHelper.instance.getMe(SendScore_AfterGetMe);
			}
			else
			{
				ParseSendScore();
			}
		}
	}
	
	public void SendScore_AfterGetMe(string error, FacebookMeResult result)
	{
		myFacebookResult = result;
		
		// The profile is stored even on error; only a null or empty error goes on to send.
		if(error == null || error.Length == 0) ParseSendScore();
		else Debug.Log("get me failed");
	}

	public void ReSendSetLeaderBoard(bool isSuccessed)
	{
		if(isSuccessed)
		{
			Debug.Log("ReSendSetLeaderBoard");
			
			// Replays the whole SetLeaderBoard path, so the session is checked again before
			// sending.
			SetLeaderBoard(_cachedLeaderboardUpdate);
		}
		else
		{
			Debug.Log("get me failed");
		}
	}

	public void OnGetMe(string error, FacebookMeResult result)
	{
		if(error == null || error.Length == 0)
		{
			Debug.Log("OnGetMe: " + result.id);
		}
		else
		{
			Debug.Log("OnGetMe failed");
		}
		
		// Stored even after an error, and LeaderboardSync is notified whatever the outcome.
		myFacebookResult = result;
		
		if(LeaderboardSync.Instance.onGetMyFacebookResult != null)
		{
			LeaderboardSync.Instance.onGetMyFacebookResult();
		}
	}

	public void PrintMe()
	{
		if(myFacebookResult == null) return;

		Debug.Log("My data: ");

		Debug.Log("1: " + myFacebookResult.gender);
		Debug.Log("2: " + myFacebookResult.locale);
		
		if(myFacebookResult.location != null) Debug.Log("3: " + myFacebookResult.location.name);
		if(myFacebookResult.hometown != null) Debug.Log("4: " + myFacebookResult.hometown.name);
		
		Debug.Log("5: " + myFacebookResult.timezone);
		Debug.Log("6: " + myFacebookResult.verified);
		Debug.Log("7: " + myFacebookResult.username);
		Debug.Log("8: " + myFacebookResult.link);
		Debug.Log("9: " + myFacebookResult.first_name);
		Debug.Log("10: " + myFacebookResult.last_name);
		Debug.Log("11: " + myFacebookResult.updated_time);
	}

	public void ParseSendScore()
	{
		Debug.Log("ParseSendScore: " + myFacebookResult.id + " on level " + _cachedLeaderboardUpdate.type + ": " + _cachedLeaderboardUpdate.maxLength + ", email: " + _cachedLeaderboardUpdate.email);

		// The log above runs on every call. The guard drops a send that overlaps a pending one,
		// while the data stays in the cache.
		if(_isSendingScore) return;

		_isSendingScore = true;

		Dictionary<string, float> scoreRecord = new Dictionary<string, float>();
		
		// Keys are the ELeaderboardType names, the same keys FacebookUserInfoDetailPanel.Show
		// reads back. For example, maxLength 37 and collection 12 give {"MAX_LENGTH": 37,
		// "COLLECTION": 12}.
		scoreRecord[LeaderboardSync.ELeaderboardType.MAX_LENGTH.ToString()] = (float)_cachedLeaderboardUpdate.maxLength;
		scoreRecord[LeaderboardSync.ELeaderboardType.COLLECTION.ToString()] = (float)_cachedLeaderboardUpdate.collection;

		Singleton<ParseManager>.Instance.UpdateScore("Neu", myFacebookResult.id, scoreRecord, _cachedLeaderboardUpdate.email, OnParseSendScoreComplete);
	}

	public void ParseSendMyData()
	{
		Debug.Log("Parse send: " + FacebookHelper.instance.meFullJSON);

		Singleton<ParseManager>.Instance.SendMyData("Neu_User", myFacebookResult.id, FacebookHelper.instance.meFullJSON, OnParseSendMeComplete);
	}
	
	public void OnParseSendScoreComplete()
	{
		Debug.Log("OnParseSendScoreComplete");
		// Success is reported before the flag clears, so a send started from inside this callback
		// is dropped by the guard in ParseSendScore.
		if(LeaderboardSync.Instance.onLeaderBoardCommitFinished != null)
			LeaderboardSync.Instance.onLeaderBoardCommitFinished(true);
		_isSendingScore = false;
	}

	public void OnParseSendMeComplete()
	{
		Debug.Log("OnParseSendMeComplete");
	}
	
	public void OnFacebookGetAppFriendListComplete(string error, FacebookFriendsResult ffr)
	{
		Debug.Log("OnFacebookGetAppFriendListComplete");

		// Cancelled first, so neither a success nor an error leaves the retry timer running.
		CancelInvoke("GetFriendList_retry");

		if (error != null && error.Length > 0)
		{
			Debug.Log("GetLeaderBoard, error: " + error);
			
			if(LeaderboardSync.Instance.onLeaderBoardGetFinished != null)
			{
				LeaderboardSync.Instance.onLeaderBoardGetFinished("fb get list failed", null);
			}
		}
		else
		{
			if(ffr != null && ffr.data != null)
			{
				// The dictionary and the id list are both rebuilt from scratch, so friends from an
				// earlier fetch don't linger.
				facebookLeaderboardUserDict.Clear();

				Debug.Log("GetLeaderBoard, count: " + ffr.data.Count);

				_fbFriendIDList.Clear();
				
				for(int i = 0; i < ffr.data.Count; i++)
				{
					FacebookLeaderboardUser user = new FacebookLeaderboardUser();

					user.userData = ffr.data[i];
					facebookLeaderboardUserDict[ffr.data[i].id] = user;

					Debug.Log("Friend: " + ffr.data[i].name + "/" + ffr.data[i].id);
					_fbFriendIDList.Add(ffr.data[i].id);
				}
			}
			else
			{
				Debug.Log("GetLeaderBoard: null result!");
			}

			// Runs even when the friend list came back null; the id list then keeps its earlier
			// contents.
			RequestFBFriendScores();
		}
	}
	
	public void RequestFBFriendScores()
	{
		Debug.Log("RequestFBFriendScores: Neu of " + _fbFriendIDList.Count + " friend(s)");
		Debug.Log("Get my score along with friends'");

		// The player's own id is added so their record comes back together with their friends'.
		if(myFacebookResult != null)
			_fbFriendIDList.Add(myFacebookResult.id);
		
		Singleton<ParseManager>.Instance.RetreiveAllLeaderBoard("Neu", _fbFriendIDList, LeaderboardSync.LeaderboardNameSet, OnFBFriendScores);
	}

	public void OnFBFriendScores(List<LeaderboardRecord> result)
	{
		Debug.Log("OnFBFriendScores");
		
		// Only a null list is reported as a failure; an empty list goes on and the purge below
		// empties the dictionary.
		if(result == null)
		{
			Debug.LogError("Null result!");
			
			if(LeaderboardSync.Instance.onLeaderBoardGetFinished != null)
			{
				LeaderboardSync.Instance.onLeaderBoardGetFinished("parse get result failed or empty", null);
			}

			return;
		}
		
		Debug.Log("Result count: " + result.Count);
		
		for(int i = 0; i < result.Count; i++)
		{
			Debug.Log("Friend #" + result[i].FacebookID);
			
			foreach(var x in result[i].scoreRecord)
			{
				Debug.Log("Score " + x.Key + ": " + x.Value);
			}

			// Ids Parse returns that aren't among the fetched friends, such as the player's own,
			// get a new entry built around a fresh FacebookFriend.
			if(!facebookLeaderboardUserDict.ContainsKey(result[i].FacebookID))
			{
				facebookLeaderboardUserDict[result[i].FacebookID] = new FacebookLeaderboardUser();
				facebookLeaderboardUserDict[result[i].FacebookID].userData = new FacebookFriend();
				facebookLeaderboardUserDict[result[i].FacebookID].userData.id = result[i].FacebookID;
				facebookLeaderboardUserDict[result[i].FacebookID].userData.name	= myFacebookResult.name;
			}

			facebookLeaderboardUserDict[result[i].FacebookID].record = result[i];
		}

		// Purge those without record
		List<string> purgeList = new List<string>();
		
		// Keys are gathered first, because removing entries from a Dictionary while enumerating it
		// throws.
		foreach(var x in facebookLeaderboardUserDict)
		{
			if(x.Value.record == null)
			{
				purgeList.Add(x.Key);
			}
		}
		
		foreach(string id in purgeList)
		{
			facebookLeaderboardUserDict.Remove(id);
		}
		

		
		if(LeaderboardSync.Instance.onLeaderBoardGetFinished != null)
		{
			// An empty error string signals success; the receiver gets this same dictionary
			// object.
			LeaderboardSync.Instance.onLeaderBoardGetFinished(string.Empty, facebookLeaderboardUserDict);
		}
		else
		{
			Debug.Log("Null callback on LeaderboardSync!");
		}
	}

	#region Events
	void OnSessionOpened()
	{
		Debug.Log("OnSessionOpened");
	}

	void OnGraphSuccess(object obj)
	{
		Debug.Log("Graph success: ");
	}

	void OnGraphFailed(object obj)
	{
		Debug.Log("Graph fail: " + (string)obj);
	}

	void OnLoginFailed(P31Error error)
	{
		Debug.Log("OnLoginFailed " + error);
	}

	void OnReauthSuccessed()
	{
		Debug.Log("OnReauthSuccessed success. Sync");

		// Cleared so the profile is fetched again under the new permissions; the result goes to
		// OnGetMe_AfterReauth.
		myFacebookResult = null;

		Debug.Log("Get my data");
		FacebookHelper.instance.getMe(OnGetMe_AfterReauth);
	}

	public void OnGetMe_AfterReauth(string error, FacebookMeResult result)
	{
		myFacebookResult = result;

		Debug.Log("OnGetMe_AfterReauth");
		
		if(LeaderboardSync.Instance.onReauthComplete != null)
		{
			Debug.Log("call LeaderboardSync delegate");
			// Success is judged from the error alone; the profile has already been stored whatever
			// the outcome.
			LeaderboardSync.Instance.onReauthComplete(error == null || error.Length == 0);
		}
	}
	
	public void OnGetMeProfile(string error, FacebookMeResult mer)
	{
		Debug.Log("OnGetMeProfile");

		if (error != null && error.Length > 0)
		{
			Debug.Log("OnGetMeProfile, error: " + error);
		}
		else
		{
			if(mer != null)
			{
				Debug.Log("Profile: " + mer.gender + "/" + mer.locale);
			}
			else
			{
				Debug.Log("OnGetMeProfile: null result!");
			}
		}
	}

	void OnReauthFailed(P31Error error)
	{
		Debug.Log("OnReauth failed. " + error);

		if(LeaderboardSync.Instance.onReauthComplete != null)
		{
			// Reports failure through the same delegate the success path uses, passing false.
			LeaderboardSync.Instance.onReauthComplete(false);
		}
	}
	#endregion
}
