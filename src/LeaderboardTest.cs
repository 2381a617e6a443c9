/*
 * Immediate-mode debug panel that drives LeaderboardSync by hand. Its buttons sync with Facebook,
 * submit a typed score, or request friend scores. It subscribes to LeaderboardSync's delegates in
 * Start, so the player's Facebook id and the friend score list appear once the callbacks fire.
 * _isGetFriendScoresComplete gates the score list drawing. It is reset when a fetch starts and set
 * by OnGetFriendScores.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardTest : MonoBehaviour {

	public string fbIDString = string.Empty;
	public string scoreString = string.Empty;
	public string boardNameString = string.Empty;

	private bool _isGetFriendScoresComplete = false;
	#region MonoBehaviour

	private void Start() 
	{
		RegisterDelegates();
	}

	private void Update() 
	{
	
	}

	private void OnGUI()
	{
		if(GUI.Button(new Rect(10, 10, 150, 100), "Sync Facebook"))
		{
			Debug.Log("Go sync facebook...");
			LeaderboardSync.Instance.SyncFacebook();
		}

		GUI.Label(new Rect(170, 10, 170, 60), "My ID:\n" + fbIDString);

		// Score input is capped at 6 characters and board input at 1 character, so only one digit
		// can be entered for the board.
		scoreString = GUI.TextField(new Rect(350, 10, 50, 20), scoreString, 6);
		GUI.Label(new Rect(425, 10, 100, 30), " on board LV");
		boardNameString = GUI.TextField(new Rect(530, 10, 20, 20), boardNameString, 1);

		if(GUI.Button(new Rect(600, 10, 150, 100), "Submit Score"))
		{
			FacebookLeaderboardSingleData data = ParseScoreFromUI();
			if (data != null)
			{
				LeaderboardSync.Instance.UploadScore(data);
			}
			else 
			{
				Debug.LogError("text field input error");
			}
		}

		if(GUI.Button(new Rect(10, 180, 150, 100), "GetFriendScore"))
		{
			_isGetFriendScoresComplete = false;
			LeaderboardSync.Instance.GetFacebookFriendList();
		}

		// Reads the dictionary held by FacebookSync rather than the result passed to the callback,
		// and redraws it every GUI pass.
		if (_isGetFriendScoresComplete)
		{
			string debugString = string.Empty;
			float yOffset = 20;
			// Starts one step negative so the first row lands at y = 180, then 200, 220, and so
			// on. Users without a record add no row.
			float height = -yOffset;

			foreach(KeyValuePair<string, FacebookLeaderboardUser> pair in LeaderboardSync.Instance.facebookLeaderboardUserDict)
			{
				if (pair.Value.record != null)
				{
					debugString = pair.Key + ": ";
					foreach(KeyValuePair<string, float> scorePair in pair.Value.record.scoreRecord)
					{
						debugString += scorePair.Key + ":" + scorePair.Value + ",";
					}
					Debug.Log("#" + debugString);

					height += yOffset;
					GUI.Label(new Rect(160, 180 + height, 500, 500), debugString);
				}
			}
		}	
	}

	#endregion

	#region Reg Delegate

	/// <summary>
	/// Returns null if either field is not an integer. Board "1" maps to MAX_LENGTH and "2" to
	/// COLLECTION, and the score goes into the matching field. For example, "2" and "150" give
	/// collection = 150.
	/// </summary>
	private FacebookLeaderboardSingleData ParseScoreFromUI()
	{
		FacebookLeaderboardSingleData data = new FacebookLeaderboardSingleData();

		int score = 0;
		if (!int.TryParse(scoreString, out score))
		{
			return null;
		}

		int boardNum = 0;
		if (!int.TryParse(boardNameString, out boardNum))
		{
			return null;
		}

		data.type = (LeaderboardSync.ELeaderboardType)(boardNum-1);
		if (data.type == LeaderboardSync.ELeaderboardType.COLLECTION) data.collection = score;
		else data.maxLength = score;
		return data;
	}
	private void RegisterDelegates()
	{
		// Each handler is removed before it is added, so repeated registration never adds a
		// handler twice.
		LeaderboardSync.Instance.onGetMyFacebookResult -= OnGetMyFacebookResult;
		LeaderboardSync.Instance.onGetMyFacebookResult += OnGetMyFacebookResult;

		LeaderboardSync.Instance.onLeaderBoardCommitFinished -= OnLeaderboardCommitFinished;
		LeaderboardSync.Instance.onLeaderBoardCommitFinished += OnLeaderboardCommitFinished;

		LeaderboardSync.Instance.onLeaderBoardGetFinished -= OnGetFriendScores;
		LeaderboardSync.Instance.onLeaderBoardGetFinished += OnGetFriendScores;
	}
	public void OnGetMyFacebookResult()
	{
		if (LeaderboardSync.Instance.myFacebookResult == null)
		{
			Debug.LogError("Get my facebook profile error");
			return;
		}

		fbIDString = LeaderboardSync.Instance.myFacebookResult.id;
	}

	public void OnLeaderboardCommitFinished(bool isSuccessed)
	{
		
	}

	public void OnGetFriendScores(string error, Dictionary<string, FacebookLeaderboardUser> result)
	{
		Debug.Log("OnGetFriendScores: refresh ui onGUI");
		_isGetFriendScoresComplete = true;
	}
	#endregion
}
