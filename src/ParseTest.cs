/*
 * Test component whose Start writes a score of 100 under Score1 for user01 in TestScore, then
 * requests the LV1 leaderboard for four IDs; both callbacks are empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;

public class ParseTest : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// example update
		Dictionary<string, float> pair = new Dictionary<string, float>();
		pair["Score1"] = 100;
		ParseManager.Instance.UpdateScore("TestScore", "user01", pair, string.Empty, UpdateCallBack);
		
		string[] idList = {"user01", "user02", "user03", "user04"};
		string[] scoreList = {"LV1"};
		List<string> fbIDlist = new List<string> (idList);
		List<string> scoreNameList = new List<string> (scoreList);
		// Four IDs is under MAX_USER_PER_QUERY, so this takes the single-query path. It starts
		// without waiting for the update, so it need not see the new row.
		ParseManager.Instance.RetreiveAllLeaderBoard("TestScore", fbIDlist, scoreNameList, RetreiveCallBack);
	}
	
	void UpdateCallBack(){
	}
	
	void RetreiveCallBack(List<LeaderboardRecord> records){
		foreach (LeaderboardRecord record in records){
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
