/*
 * Draws the friends' leaderboard as child objects placed in rows by length score, with the local
 * player enlarged at the front of its row. Data comes from LeaderboardSync's get-finished event,
 * which also fills resultCache, or from direct SetUserData calls; UpdateMyScore patches that cache
 * and redraws. SetUserData creates or reuses one child per user id, groups children by row, lays
 * out each touched row with tweens where the player enters or leaves, then starts a staggered
 * refresh of every child. FacebookUserData separately parses one score entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using System.Collections;

public class FacebookLeaderBoardFriendUI : MonoBehaviour {

    private static FacebookLeaderBoardFriendUI _instance;
    public static FacebookLeaderBoardFriendUI Instance
    {
        get
        {
            return _instance;
        }
    }


    private Dictionary<string, FacebookLeaderboardUser> resultCache;
    public Dictionary<string, Texture2D> fbProfilePicCache = new Dictionary<string, Texture2D>();
    const string FACEBOOK_USER_PREFAB_PATH = "GUI/FacebookFriend_Earth";
    static float OBJECT_Y_OFFSET = -106.0f;
    static float MY_PIC_WIDTH = 200f;
    /// <summary>
    /// Row number mapped to the objects drawn in it, rebuilt on each SetUserData; the local
    /// player's object is kept at index 0.
    /// </summary>
    private Dictionary<int, List<GameObject>> _depthToObjectList = new Dictionary<int, List<GameObject>>();

	void Awake () {
        if (_instance == null)
        {
            _instance = this;
        }
	}

    void Start() {
        RegisterDelegate();
    }

    void RegisterDelegate()
    {
        // Removing before adding keeps a single subscription even if this runs twice.
        LeaderboardSync.Instance.onLeaderBoardGetFinished -= OnLeaderboardResult;
        LeaderboardSync.Instance.onLeaderBoardGetFinished += OnLeaderboardResult;
    }

    // The leaderboard's delegate outlives this component: its handler is removed when destroyed.
    void OnDestroy()
    {
        LeaderboardSync.Instance.onLeaderBoardGetFinished -= OnLeaderboardResult;
    }

    public void OnLeaderboardResult(string error, Dictionary<string, FacebookLeaderboardUser> result)
    {
        Debug.Log("OnLeaderboardResult");
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogError("Error! " + error);
            return;
        }
        resultCache = result;
        SetUserData(resultCache);
    }

    /// <summary>
    /// Overwrites only the local player's entry with the stored length record and redraws. Does
    /// nothing if that player's id is not a key in resultCache.
    /// </summary>
    public void UpdateMyScore()
    {
        if (resultCache == null || LeaderboardSync.Instance.myFacebookResult == null || !resultCache.ContainsKey(LeaderboardSync.Instance.myFacebookResult.id))
        {
            return;
        }

        // Writes into the cached record in place, so the value persists for later redraws until a
        // new result replaces resultCache.
        resultCache[LeaderboardSync.Instance.myFacebookResult.id].record.scoreRecord[FacebookLeaderBoard.LEADER_BOARD_LENGTH_SCORE_NAME] = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord;
        
        SetUserData(resultCache);            
        
        
    }

    public void SetUserData(Dictionary<string, FacebookLeaderboardUser> friendResult) {
        Debug.Log("SetUserData");
        GameObject obj;
        bool isExisted = false;
        // Rows are rebuilt from this call's data only. Users absent from friendResult keep their
        // children but join no row.
        _depthToObjectList.Clear();
        List<int> _rowToBeRealign = new List<int>();
        int myDepth = -1;
        int myObjectScore = -1;
        foreach (KeyValuePair<string, FacebookLeaderboardUser> item in friendResult)
        {
            if (string.IsNullOrEmpty(item.Key)) {
                continue;
            }

            Debug.Log("Set user data: " + item.Key);
            // A user with no record gets a length of 0, so it lands in row 1.
            if (item.Value.record == null)
            {
                item.Value.record = new LeaderboardRecord();
                item.Value.record.scoreRecord = new Dictionary<string, float>();
                item.Value.record.scoreRecord[FacebookLeaderBoard.LEADER_BOARD_LENGTH_SCORE_NAME] = 0;
                item.Value.record.FacebookID = item.Key;
            }
            // The row is the length plus one, truncated by the int casts below. A length of 4.7
            // gives 5.7 and row 5. scoreRecord must hold the length key, or the lookup throws.
            float score = item.Value.record.scoreRecord[FacebookLeaderBoard.LEADER_BOARD_LENGTH_SCORE_NAME] + 1f;
            if (transform.FindChild(item.Key) == null)
            {
                obj = Instantiate(Resources.Load(FACEBOOK_USER_PREFAB_PATH)) as GameObject;
                obj.transform.parent = transform;
                obj.transform.localScale = Vector3.one;
                obj.name = item.Key;
                obj.transform.localPosition = Vector3.zero;
                // Sets world y to the row's ground height, then shifts it in local units by
                // OBJECT_Y_OFFSET.
                obj.transform.position = new Vector3(obj.transform.position.x, 
                    GroundController.Instance.GetGroundY((int)score), obj.transform.position.z);
                obj.transform.localPosition = 
                    new Vector3(obj.transform.localPosition.x,
                        obj.transform.localPosition.y + OBJECT_Y_OFFSET , obj.transform.localPosition.z);
            }
            else {
                isExisted = true;
                obj = transform.FindChild(item.Key).gameObject;
                // The score on FacebookFriendUI is read before SetData runs, so the row recorded
                // on the object before this update is also queued for layout.
                if (!_rowToBeRealign.Contains(obj.GetComponent<FacebookFriendUI>().score)) {
                    _rowToBeRealign.Add(obj.GetComponent<FacebookFriendUI>().score);
                }
            }

            if (!_rowToBeRealign.Contains((int)score)) {
                _rowToBeRealign.Add((int)score);
            }

            if (!_depthToObjectList.ContainsKey((int)score)) {
                _depthToObjectList[(int)score] = new List<GameObject>();
            }

            // Requires LeaderboardSync.Instance.myFacebookResult to be set, or this throws. The
            // player's object goes to the front of its row list, and its previous and new rows are
            // kept for the layout below.
            if (string.Compare(item.Key, LeaderboardSync.Instance.myFacebookResult.id) == 0) {
                List<GameObject> _newList = new List<GameObject>();
                _newList.Add(obj);
                _newList.AddRange(_depthToObjectList[(int)score]);
                _depthToObjectList[(int)score] = _newList;
                myObjectScore = obj.GetComponent<FacebookFriendUI>().score;
                myDepth = (int)score;
            }
            else {
                _depthToObjectList[(int)score].Add(obj);
            }
            obj.SetActive(true);
            
            obj.GetComponent<FacebookFriendUI>().SetData(item.Value);

            Debug.Log("Set finished");
            
        }

        Debug.Log("Re adjust x position");

        // Each queued row gets one of three layouts. Rows left with no objects, such as a row
        // every user moved out of, are skipped.
        for (int i = 0; i < _rowToBeRealign.Count; ++i) {
            Debug.Log("_rowToBeRealign: " + _rowToBeRealign[i]);
            if (!_depthToObjectList.ContainsKey(_rowToBeRealign[i])) {
                continue;
            }
            List<GameObject> rowObj = _depthToObjectList[_rowToBeRealign[i]];
            // This is the player's previous row after the player changed rows. Objects start where
            // they would stand after the big picture and slide left into plain slots. With W =
            // PROFILE_PIC_WIDTH = 100 and M = PROFILE_PIC_MARGIN = 10, say, object 1 starts at 50
            // + 200 = 250 and ends at 110.
            if (_rowToBeRealign[i] == myObjectScore && myObjectScore != myDepth) {
                for (int j = 0; j < rowObj.Count; ++j) {
                    rowObj[j].transform.localPosition =
                                   new Vector3(
                                       (MY_PIC_WIDTH - FacebookFriendUI.PROFILE_PIC_WIDTH) / 2f + MY_PIC_WIDTH + (j - 1) * (FacebookFriendUI.PROFILE_PIC_WIDTH + FacebookFriendUI.PROFILE_PIC_MARGIN),
                                       rowObj[j].transform.localPosition.y,
                                       rowObj[j].transform.localPosition.z);
                    Vector3 target = new Vector3(
                                       j * (FacebookFriendUI.PROFILE_PIC_WIDTH + FacebookFriendUI.PROFILE_PIC_MARGIN),
                                       rowObj[j].transform.localPosition.y,
                                       rowObj[j].transform.localPosition.z);
                    HOTween.To(rowObj[j].transform, 1.0f, new TweenParms().Prop("localPosition", target));
                }
            }
            else if (_rowToBeRealign[i] == myDepth) {
                Vector3 target = new Vector3(
                        (MY_PIC_WIDTH - FacebookFriendUI.PROFILE_PIC_WIDTH) / 2f,
                        (GroundController.Instance.GetGroundY(_rowToBeRealign[i]) - transform.position.y) / transform.lossyScale.y + OBJECT_Y_OFFSET - (MY_PIC_WIDTH - FacebookFriendUI.PROFILE_PIC_WIDTH) / 2f,
                        rowObj[0].transform.localPosition.z);
                HOTween.To(rowObj[0].transform, 1.0f, new TweenParms().Prop("localPosition", target));
                rowObj[0].gameObject.GetComponent<FacebookFriendUI>()._imageTexture.width = (int)MY_PIC_WIDTH;
                rowObj[0].gameObject.GetComponent<FacebookFriendUI>()._imageTexture.height = (int)MY_PIC_WIDTH;
                rowObj[0].gameObject.GetComponent<FacebookFriendUI>()._imageTexture.transform.GetChild(0).gameObject.GetComponent<UITexture>().width = (int)MY_PIC_WIDTH + 10;
                rowObj[0].gameObject.GetComponent<FacebookFriendUI>()._imageTexture.transform.GetChild(0).gameObject.GetComponent<UITexture>().height = (int)MY_PIC_WIDTH + 10;
                for (int j = 1; j < rowObj.Count; ++j) {
                    rowObj[j].transform.localPosition =
                                  new Vector3(
                                      j * (FacebookFriendUI.PROFILE_PIC_WIDTH + FacebookFriendUI.PROFILE_PIC_MARGIN),
                                      rowObj[j].transform.localPosition.y,
                                      rowObj[j].transform.localPosition.z);
                    target = new Vector3(
                                      (MY_PIC_WIDTH - FacebookFriendUI.PROFILE_PIC_WIDTH) / 2f + MY_PIC_WIDTH + (j - 1) * (FacebookFriendUI.PROFILE_PIC_WIDTH + FacebookFriendUI.PROFILE_PIC_MARGIN),
                                      rowObj[j].transform.localPosition.y,
                                      rowObj[j].transform.localPosition.z);
                    HOTween.To(rowObj[j].transform, 1.0f, new TweenParms().Prop("localPosition", target));
                }

            }
            else {
                for (int j = 0; j < rowObj.Count; ++j) {
                    rowObj[j].transform.localPosition =
                                  new Vector3(
                                      j * (FacebookFriendUI.PROFILE_PIC_WIDTH + FacebookFriendUI.PROFILE_PIC_MARGIN),
                                      rowObj[j].transform.localPosition.y,
                                      rowObj[j].transform.localPosition.z);
                }
            }
        }

        // Each call starts another coroutine; earlier ones keep running alongside it.
        StartCoroutine(RefreshUICoroutine());
    }

    IEnumerator RefreshUICoroutine() {
        // Waits 5 seconds, then refreshes one child every 2 seconds. childCount is read on each
        // pass, so children added or destroyed meanwhile change the walk.
        yield return new WaitForSeconds(5f);
        for (int i = 0; i < transform.childCount; ++i) {
            Debug.Log("RefreshUI: " + transform.GetChild(i).gameObject.GetComponent<FacebookFriendUI>().userID);
            transform.GetChild(i).gameObject.GetComponent<FacebookFriendUI>().RefreshByData();
            yield return new WaitForSeconds(2f);
        }
    }

    public void ClearNonExistUser(Dictionary<string, object> userDataDict) {
        // Walks back from the last child. Children are matched by name, which SetUserData sets to
        // the user id.
        for (int i = transform.childCount - 1; i >= 0; --i) {
            if (!userDataDict.ContainsKey(transform.GetChild(i).name)) {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }



}

public class FacebookUserData {
    public string userID;
    public string userName;
    public int score;
    public FacebookUserData(Dictionary<string, object> userDataDict) {
        // Expects userDataDict["user"] to be a Dictionary<string, object>; otherwise user is null
        // and the next line throws.
        Dictionary<string, object>  user = userDataDict["user"] as Dictionary<string, object>;
        userName = (string)user["name"];
        userID = (string)user["id"];
        // The score goes through ToString and int.Parse, so a boxed 12 or a double 12.0 gives 12,
        // while 12.5 throws FormatException.
        score = int.Parse(userDataDict["score"].ToString());
    }
}
