/*
 * Reports the player's length and collection scores to Google Play Games through Unity's Social
 * API and remembers the last value accepted for each. Steps chain through success callbacks: the
 * UI path posts collection, then length, then opens the leaderboard UI, while the silent path
 * posts collection and then length. When the player isn't signed in, a report signs in instead
 * and, on success, restarts the UI path. IsUpdatedNeeded compares the remembered values with the
 * current ones.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;

public class GoogleplayLeaderboardAndroid : MonoBehaviour
{
	public delegate void VoidDelegate();

	/// <summary>
	/// Holds only scores the service accepted; IsUpdatedNeeded reads them.
	/// </summary>
	Dictionary<GameCenter.EGCLeaderboardType, int> _reportedDataDict = new Dictionary<GameCenter.EGCLeaderboardType, int>();

	void Awake() 
	{

	}
	
	void Start () 
	{
		

	}

	public void SetLeaderboard()
	{
		SetCollection();
		// Logged when the chain starts, not when it ends; a bodyCount of 9 logs "10".
		AnalyticManager.Instance.LogEvent("GameCenter_Enter", "Length", (BodyController.Instance.bodyCount + 1).ToString());
	}

	public void SetLeaderboardWithoutUI()
	{
		SetLeaderboard(GameCenter.EGCLeaderboardType.COLLECTION, SetLengthWithoutUI);
	}

	public void SetLengthWithoutUI()
	{
		if(!Social.localUser.authenticated)return;
		
		SetLeaderboard(GameCenter.EGCLeaderboardType.LENGTH, null);
	}

	public void SetCollection()
	{
		SetLeaderboard(GameCenter.EGCLeaderboardType.COLLECTION, SetLength);
	}

	public void SetLength()
	{
		SetLeaderboard(GameCenter.EGCLeaderboardType.LENGTH, ShowUI);
	}

	public void ShowUI()
	{
		Social.ShowLeaderboardUI();
	}

	public void SetLeaderboard(GameCenter.EGCLeaderboardType type, VoidDelegate voidDelegate = null)
	{
		if (!Social.localUser.authenticated)
		{
			Debug.Log("Not logged in yet");

			Signin();
			
			return;
		}

		int _score = 0;
		
		switch(type)
		{
		case GameCenter.EGCLeaderboardType.COLLECTION:
			_score = CollectionController.Instance.GetCurrentCollectionNumber();
			break;
		case GameCenter.EGCLeaderboardType.LENGTH:
			// Length is reported as the record plus one, the same offset IsUpdatedNeeded compares
			// with; a record of 41 posts 42.
			_score = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord + 1;
			break;
		default:
			return;
		}

		Social.ReportScore(_score, GameCenter.Instance.leaderboardID[(int)type], (success) =>
		{
			if (success)
			{
				// Stored and chained only on success, so a failed report ends the chain at that
				// step.
				_reportedDataDict[type] = _score;

				DebugLabel.Instance.Append("Success!");

				if(voidDelegate != null)
				{
					voidDelegate();
				}

			}
			else
			{
				DebugLabel.Instance.Append("Failed!");
			}
		});
	}

	void Signin()
	{
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();
		
		if (!Social.localUser.authenticated)
		{
			Debug.Log("Authenticating...");

			Social.localUser.Authenticate((bool success) =>
			{
				if (success)
				{
					Debug.Log("Success! " + Social.localUser.userName);
					
					// A report begun from the silent path also lands here, so it ends by showing
					// the leaderboard UI.
					SetLeaderboard();
				}
				else
				{
					Debug.Log("Failed!");
				}
			});
		}
		else
		{
			Debug.Log("Already authenticated!");
			
			SetLeaderboard();
		}
	}
	
	public bool IsUpdatedNeeded()
	{
		// A missing or differing value for either type returns true; false needs both to match.
		if(!_reportedDataDict.ContainsKey(GameCenter.EGCLeaderboardType.COLLECTION))
		{
			return true;
		}

		if(_reportedDataDict[GameCenter.EGCLeaderboardType.COLLECTION] != CollectionController.Instance.GetCurrentCollectionNumber())
		{
			return true;
		}

		if(!_reportedDataDict.ContainsKey(GameCenter.EGCLeaderboardType.LENGTH))
		{
			return true;
		}

		if(_reportedDataDict[GameCenter.EGCLeaderboardType.LENGTH] != GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord + 1)
		{
			return true;
		}

		return false;
	}
}
