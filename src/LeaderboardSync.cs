/*
 * Wraps a FacebookSync component, found on the webserviceSync object, behind one shared instance
 * and a set of callback delegates. Each public flow (sync, upload score, fetch friends) first
 * calls ClearDelegates, then subscribes the FacebookSync handlers that flow needs to
 * onReauthComplete or onGetMyFacebookResult. It then calls Init only if FacebookSync is not yet
 * initialized, and starts the request. The friend-score result is kept in _scoreResultCache by
 * OnGetFriendScores.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardSync : MonoBehaviour {

	public const string LEADER_BOARD_NAME = "Neu";
	public const string LEADER_BOARD_USER_NAME = "Neu_User";

	public string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";

	public enum ELeaderboardType
	{
		MAX_LENGTH,
		COLLECTION,
		MAX,
	}
	/// <summary>
	/// Holds names for only the first two enum values; MAX has no entry.
	/// </summary>
	public static List<string> LeaderboardNameSet = new List<string> 
	{
		"MAX_LENGTH",
		"COLLECTION"
	};

	/// <summary>
	/// Set by the first instance to run Awake; later instances leave it unchanged but still bind
	/// their own _facebookSync.
	/// </summary>
	private static LeaderboardSync _instance = null;
	public static LeaderboardSync Instance 
	{
		get { return _instance; }
	}

	public delegate void OnReauthComplete(bool isSuccessed);
	public OnReauthComplete onReauthComplete;
	/// <summary>
	/// Forwards to _facebookSync without a null check, so it is usable only after Awake has run.
	/// </summary>
	public FacebookMeResult myFacebookResult 
	{ 
		get { return _facebookSync.myFacebookResult; }
		set { _facebookSync.myFacebookResult = value; }
	}
	public bool isReauthed 
	{ 
		get { return (_facebookSync == null) ? false : _facebookSync.isReauthed; } 
	}

	public delegate void OnGetMyFacebookResult();
	public OnGetMyFacebookResult onGetMyFacebookResult;

	public delegate void OnLeaderboardCommitFinished(bool isSuccessed);
	public OnLeaderboardCommitFinished onLeaderBoardCommitFinished;

	public delegate void OnLeaderboardGetFinished(string error, Dictionary<string, FacebookLeaderboardUser> result);
	public OnLeaderboardGetFinished onLeaderBoardGetFinished;


	private FacebookSync _facebookSync;
	public Dictionary<string, FacebookLeaderboardUser> facebookLeaderboardUserDict 
	{
		get { return _facebookSync.facebookLeaderboardUserDict; }
	}
	public GameObject webserviceSync;

	/// <summary>
	/// Replaced only when a non-null friend-score result arrives; an error result keeps the
	/// previous cache.
	/// </summary>
	public Dictionary<string, FacebookLeaderboardUser> _scoreResultCache;

	private void Awake() 
	{
		if (_instance == null)
		{
			_instance = this;
		}

		// webserviceSync must be assigned before Awake, because the proxy properties rely on the
		// component found here.
		_facebookSync = webserviceSync.GetComponent<FacebookSync>();
	}

	public void ClearDelegates()
	{
		// Removing a handler that was never added does nothing, so this can run before every flow.
		// Only these four handlers are removed; handlers added by other objects stay subscribed.
		onReauthComplete -= _facebookSync.ReSendSetLeaderBoard;
		onReauthComplete -= _facebookSync.GetFriendList_AfterReauth;
		onGetMyFacebookResult -= _facebookSync.ParseSendScore;
		onLeaderBoardGetFinished -= OnGetFriendScores;
	}
	
	public void SyncFacebook()
	{
		ClearDelegates();

		if (!_facebookSync.isInitialized)
		{
			_facebookSync.Init();
		}
		_facebookSync.LoginAndReauthFacebook();
	}

	public void UploadScore()
	{
		FacebookLeaderboardSingleData data = new FacebookLeaderboardSingleData();
		data.maxLength = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord;
		data.collection = CollectionController.Instance.GetCurrentCollectionNumber();
		// The record carries both length and collection values but is tagged MAX_LENGTH.
		data.type = LeaderboardSync.ELeaderboardType.MAX_LENGTH;
		
		UploadScore(data);
	}
	
	public void UploadScore(FacebookLeaderboardSingleData data)
	{
		ClearDelegates();

		// After a reauth the score is re-sent, and once the player's own profile arrives
		// ParseSendScore runs.
		onReauthComplete += _facebookSync.ReSendSetLeaderBoard;
		onGetMyFacebookResult += _facebookSync.ParseSendScore;
		
		if (!_facebookSync.isInitialized)
		{
			_facebookSync.Init();
		}
		_facebookSync.SetLeaderBoard(data);
	}

	public void SendMyInfo()
	{
		_facebookSync.ParseSendMyData();
	}

	public void GetFacebookFriendList()
	{
		ClearDelegates();
		
		onReauthComplete += _facebookSync.GetFriendList_AfterReauth;
		onLeaderBoardGetFinished += OnGetFriendScores;
		
		if (!_facebookSync.isInitialized)
		{
			_facebookSync.Init();
		}
		_facebookSync.GetFriendList();
	}

	public void OnGetFriendScores(string error, Dictionary<string, FacebookLeaderboardUser> result)
	{
		if (result != null)
		{
			Debug.Log("GetFriendScores: " + result.Count);
			_scoreResultCache = result;
		}
		else
		{
			Debug.Log("GetFriendScores: error");
		}
	}
}

[System.Serializable]
public class FacebookLeaderboardUser 
{
	public LeaderboardRecord record;
	public FacebookFriend userData;
}

public class FacebookLeaderboardSingleData
{
	public LeaderboardSync.ELeaderboardType type;
	public string email = string.Empty;
	public int maxLength;
	public int collection;
}
