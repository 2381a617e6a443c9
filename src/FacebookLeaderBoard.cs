/*
 * Runs one leaderboard sync at a time from a scene singleton. It triggers the sibling
 * FacebookLeaderBoardAndroid's send, asks FacebookSync for the friend list, then waits for
 * LeaderboardSync's get-finished event or a timeout. OnGetFinished and SyncFailedPostProcess are
 * the two ends: each cancels the pending timeout, drops the event handler, clears _isSyncing and
 * shows a message box. Only a successful result is cached and passed to
 * FacebookLeaderBoardFriendUI.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookLeaderBoard : MonoBehaviour {

    public static List<string> LeaderboardNameSet = new List<string>() { "Score1" };
    /// <summary>
    /// Timeout in seconds, passed to Invoke. SyncFailed does not restart it, so all retries share
    /// this one window.
    /// </summary>
    public const float MAX_RETRY_TIME = 30.0f;
    public const int MAX_RETRY_COUNT = 3;
    int _currentRetryCount;
    public const string LEADER_BOARD_NAME_ON_PARSE = "TestScore";
    /// <summary>
    /// Key of the length score in each user's scoreRecord; the friend UI reads and writes scores
    /// under it.
    /// </summary>
    public const string LEADER_BOARD_LENGTH_SCORE_NAME = "MAX_LENGTH";

    public Dictionary<string, FacebookLeaderboardUser> facebookLeaderboardCache;

    static FacebookLeaderBoard _instance = null;
    public static FacebookLeaderBoard Instance
    {
        get
        {
            return _instance;
        }
    }

    bool _isSyncing = false;
    bool _isSetLeaderBoard = true;

    public string SYNC_SUCCESS_MESSAGE = "Sync Successed!";
    public string SYNC_FAILED_MESSAGE = "Sync Failed!";

    void Awake() {
    }

    void Start() {
        // The first component to run Start becomes Instance; until then Instance is null.
        if (_instance == null) {
            _instance = this;
        }
    }

    /// <summary>
    /// Only one sync runs at a time; a second call while _isSyncing is set returns at once. A
    /// failure message is scheduled for MAX_RETRY_TIME seconds and is cancelled by OnGetFinished
    /// or by an earlier failure; then the score is sent and the friends' scores are fetched, and
    /// OnGetFinished hears the leaderboard's result until the sync ends.
    /// </summary>
    public void SyncLeaderboard()
    {
        if (_isSyncing)
        {
            return;
        }
        _isSyncing = true;
        _currentRetryCount = 0;

        Invoke("SyncFailedPostProcess", MAX_RETRY_TIME);
        LeaderboardSync.Instance.onLeaderBoardGetFinished += OnGetFinished;
        SendMaxLength();
        GetMaxLengthBoard();
    }

    public void SyncFailed() {

        // With MAX_RETRY_COUNT 3 the count goes 0, 1, 2, 3, so the fourth failure, counting the
        // first send, ends the sync.
        if (_currentRetryCount < MAX_RETRY_COUNT) {
            _currentRetryCount++;
            SendMaxLength();
        }
        else SyncFailedPostProcess();
    }

    public void SyncFailedPostProcess() {
        // Cancels the timer when the failure comes through SyncFailed, so the box is not shown
        // twice.
        CancelInvoke("SyncFailedPostProcess");
        LeaderboardSync.Instance.onLeaderBoardGetFinished -= OnGetFinished;
        _isSyncing = false;
        MessageBoxSetting setting = new MessageBoxSetting();
        setting.message = SYNC_FAILED_MESSAGE;
        setting.onButtonPressed = null;
        setting.onButtonReleased = MessageBox.Instance.Hide;
        MessageBox.Instance.Show(setting);
    }

    public void OnCommitFinished(bool isSuccess) {
        DebugLabel.Instance.Append("OnCommitFinished: " + isSuccess);
        GetMaxLengthBoard();
    }

    public void OnGetFinished(string error, Dictionary<string, FacebookLeaderboardUser> result) {
        // A result came in, so the timeout must not show the failure box later.
        CancelInvoke("SyncFailedPostProcess");
        LeaderboardSync.Instance.onLeaderBoardGetFinished -= OnGetFinished;
        DebugLabel.Instance.Append("OnGetFinished");
        MessageBoxSetting setting = new MessageBoxSetting();
        if (error != null && error.Length > 0) {
            setting.message = error;
        }
        else {
            setting.message = SYNC_SUCCESS_MESSAGE;
        }
        setting.onButtonPressed = null;
        setting.onButtonReleased = MessageBox.Instance.Hide;
        MessageBox.Instance.Show(setting);
        _isSyncing = false;
        // A null or empty error counts as success; on failure the old cache and display stay.
        if (error == null || error.Length == 0) {
            facebookLeaderboardCache = result;
            FacebookLeaderBoardFriendUI.Instance.SetUserData(facebookLeaderboardCache);
        }
    }

    public void SendMaxLength() {
        // Throws if the GameObject has no FacebookLeaderBoardAndroid, since GetComponent then
        // returns null.
        gameObject.GetComponent<FacebookLeaderBoardAndroid>().TestSendLeaderScore();
    }

    public void ShareNewBody() {
    }

    public void GetMaxLengthBoard() {
        gameObject.GetComponent<FacebookSync>().GetFriendList();
    }
}
