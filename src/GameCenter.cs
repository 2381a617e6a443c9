/*
 * Front for the platform leaderboard. It adds a GoogleplayLeaderboardAndroid component to its own
 * object and forwards calls to it through CallChildFunction, which enables a disabled child and
 * waits 0.2 s, or invokes with no delay when the child is already enabled. The silent update,
 * hooked to the length tween's finish event, runs only when signed in and the child reports
 * changed scores.
 */
using UnityEngine;
using Socializations;

public class GameCenter : MonoBehaviour 
{
	public enum EGCLeaderboardType
	{
		LENGTH = 0,
		COLLECTION = 1,
		
		/// <summary>
		/// MAX counts the real types; LENGTH and COLLECTION index leaderboardID, so their order
		/// must match that array.
		/// </summary>
		MAX,
	};
	
	private static GameCenter _instance;
	private string[] _leaderboardID = new string[]{"LEADERBOARD_ID_LENGTH", "LEADERBOARD_ID_COLLECTION"};
	
	public string[] leaderboardID
	{
		get
		{
			return _leaderboardID;
		}
	}
	
	public static GameCenter Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		if(_instance == null) _instance = this;

		gameObject.AddComponent<GoogleplayLeaderboardAndroid>();
	}

	void Start()
	{
		LengthLabelLevelUpTween.Instance.onTweenFinish += SetLeaderboardWithoutUI;
	}
	
	public void SetLeaderboardWithoutUI()
	{
		if(!Social.localUser.authenticated)return;
		
		bool needUpdate = false;
		// A disabled child leaves needUpdate false, so the silent update is skipped until
		// something enables the child.
		if(gameObject.GetComponent<GoogleplayLeaderboardAndroid>().enabled)
		{
			needUpdate = gameObject.GetComponent<GoogleplayLeaderboardAndroid>().IsUpdatedNeeded();
		}
		
		Debug.Log("SetLeaderboardWithoutUI: " + needUpdate);
		
		if(needUpdate)
		{
			CallChildFunction("DelaySetLeaderboardWithoutUI");
		}
	}
	
	public void SetLeaderboard()
	{
		CallChildFunction("DelaySetLeaderboard");
	}
	
	public void CallChildFunction(string delayInvokeMethod)
	{
		if(!gameObject.GetComponent<GoogleplayLeaderboardAndroid>().enabled)
		{
			gameObject.GetComponent<GoogleplayLeaderboardAndroid>().enabled = true;
			
			Invoke(delayInvokeMethod, 0.2f);
		}
		else
		{
			Invoke(delayInvokeMethod, 0.0f);
		}
	}

	public void DelaySetLeaderboard()
	{
		gameObject.GetComponent<GoogleplayLeaderboardAndroid>().SetLeaderboard();
	}

	public void DelaySetLeaderboardWithoutUI()
	{
		gameObject.GetComponent<GoogleplayLeaderboardAndroid>().SetLeaderboardWithoutUI();
	}
}
