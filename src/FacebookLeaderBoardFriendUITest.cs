/*
 * Feeds hand-made leaderboard data to the friend UI and SocialPanel on the same GameObject, driven
 * by inspector flags. Setting isRefreshTestData rebuilds friendResult from testData. Setting
 * isFireTestData then sets the local player's id on LeaderboardSync and passes that same
 * dictionary to both views, so the refresh must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookLeaderBoardFriendUITest : MonoBehaviour {

    FacebookLeaderBoardFriendUI _ui;
    SocialPanel _socialPanel;
    public List<FacebookLeaderboardTestData> testData;
    public bool isFireTestData = false;
    public bool isRefreshTestData = false;
    public Dictionary<string, FacebookLeaderboardUser> friendResult = new Dictionary<string, FacebookLeaderboardUser>();
    public string myFacebookID = string.Empty;

	// Use this for initialization
	void Awake () {
        _ui = gameObject.GetComponent<FacebookLeaderBoardFriendUI>();
        _socialPanel = gameObject.GetComponent<SocialPanel>();
	}

	void Start () {
	    
	}

    void RefreshTestData() {
        if (testData == null) {
            return;
        }
        friendResult.Clear();
        for (int i = 0; i < testData.Count; ++i) {
            FacebookLeaderboardUser userData = GetUser();
            // Scores are stored as floats under the length key that SetUserData reads.
            userData.record.scoreRecord[FacebookLeaderBoard.LEADER_BOARD_LENGTH_SCORE_NAME] = testData[i].Score;
            userData.userData.id = testData[i].ID;
            userData.userData.name = testData[i].Name;
            // Add throws on a repeated ID, leaving friendResult holding only the entries before
            // it.
            friendResult.Add(testData[i].ID, userData);
        }
    }

    FacebookLeaderboardUser GetUser() {
        // Each nested object is created here, so the assignments in RefreshTestData do not throw.
        FacebookLeaderboardUser userData = new FacebookLeaderboardUser();
        userData.record = new LeaderboardRecord();
        userData.record.scoreRecord = new Dictionary<string, float>();
        userData.userData = new FacebookFriend();
        return userData;
    }
	
	// Update is called once per frame
	void Update () {
        if (isRefreshTestData) {
            isRefreshTestData = false;
            RefreshTestData();
        }
        if (isFireTestData) {
            isFireTestData = false;
            // Replaces the shared myFacebookResult, which SetUserData needs to pick the enlarged
            // player.
            LeaderboardSync.Instance.myFacebookResult = new FacebookMeResult();
            LeaderboardSync.Instance.myFacebookResult.id = myFacebookID;
            if (_ui != null) {
                _ui.SetUserData(friendResult);
            }
            if (_socialPanel != null) {
                _socialPanel.RefreshFriendUI(friendResult);
            }
        }
	}
}

[System.Serializable]
public class FacebookLeaderboardTestData {
    public string ID;
    public string Name;
    public int Score;
}
