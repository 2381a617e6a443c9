/*
 * iOS counterpart with the same entry points. SetLeaderboard logs and calls the per-type overload
 * for length and then collection, and that overload only logs.
 */
using UnityEngine;

public class GameCenterLeaderboardiOS : MonoBehaviour 
{
	private static GameCenterLeaderboardiOS _instance;
	public bool _isContinueToLeaderboard = false;
	
	public static GameCenterLeaderboardiOS Instance
	{
		get
		{
			return _instance;
		}
	}

	public void SetLeaderboard()
	{
		Debug.Log("SetLeaderboard");
		SetLeaderboard(GameCenter.EGCLeaderboardType.LENGTH);
		SetLeaderboard(GameCenter.EGCLeaderboardType.COLLECTION);
	}
	
	public void SetLeaderboard(GameCenter.EGCLeaderboardType type)
	{
		Debug.Log("SetLeaderboard type");
	}
	
	public void SetLeaderboardWithoutUI()
	{
		
	}
}
