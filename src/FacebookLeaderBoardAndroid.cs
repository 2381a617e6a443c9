/*
 * Connects the Prime31 Facebook Android plugin to the scene. Start hooks the plugin's events and
 * OnDestroy unhooks them. A successful pre-login asks for publish permissions, and each opened
 * session opens a stream.publish dialog; the isTestSend flag and FacebookLeaderBoard.SendMaxLength
 * open the same dialog. A separate path asks the Graph API for the app's scores and writes each
 * name and score to the debug label.
 */
using UnityEngine;
using System.Collections;
using Prime31;
using System.Collections.Generic;
using Holoville.HOTween;
using Socializations;

public class FacebookLeaderBoardAndroid : MonoBehaviour {

	string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
	public bool isTestSend = false;
	public string accessToken = string.Empty;
	public int testScore = 100;

	// Use this for initialization
	void Awake () {
		FacebookAndroid.init(true);
	}

	void Start () {
		DebugLabel.Instance.Append("FB android start 0527");
		RegisterDelegates ();
	}
	
	void RegisterDelegates() {
		FacebookManager.loginFailedEvent += OnLoginFailed;
		FacebookManager.preLoginSucceededEvent += PreloginSuccess;
		FacebookManager.sessionOpenedEvent += TestSendLeaderScore;
		FacebookManager.graphRequestCompletedEvent += OnGraphSuccess;
		FacebookManager.graphRequestFailedEvent += OnGraphFailed;
	}

	// The plugin's events outlive the scene: a destroyed component's handlers are removed.
	void OnDestroy() {
		FacebookManager.loginFailedEvent -= OnLoginFailed;
		FacebookManager.preLoginSucceededEvent -= PreloginSuccess;
		FacebookManager.sessionOpenedEvent -= TestSendLeaderScore;
		FacebookManager.graphRequestCompletedEvent -= OnGraphSuccess;
		FacebookManager.graphRequestFailedEvent -= OnGraphFailed;
	}

	// Update is called once per frame
	void Update () {
		// Cleared before use, so one tick of the inspector flag gives a single send.
		if (isTestSend) {
			isTestSend = false;
			TestSendLeaderScore ();
		}
	}

	public void PreloginSuccess() {
		DebugLabel.Instance.Append ("PreloginSuccess");
		Reauth();
	}


	public void TestSendLeaderScore() {
		DebugLabel.Instance.Append ("TestSendLeaderScore");
		SetLeaderBoardScore ();
	}

	

	public void Reauth() {
		string[] permissions = new string[] { "publish_actions","manage_friendlists" };
		// Called from PreloginSuccess; asks for the publish and friend-list permissions with an
		// everyone audience.
		FacebookAndroid.reauthorizeWithPublishPermissions(permissions, FacebookSessionDefaultAudience.Everyone );
	}
	
	
	void completionHandler( string error, object result )
	{
		if (error != null)
		{
			Debug.LogError( error );
			DebugLabel.Instance.Set(error);
		}
		else
		{
			// The cast throws InvalidCastException if the result is not a string.
			DebugLabel.Instance.Append( (string)result );
		}
	}

	private void SetLeaderBoardScore() {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("link", "http://prime31.com");
		parameters.Add("name", "link name goes here");
		parameters.Add("picture", "http://prime31.com/assets/images/prime31logo.png");
		parameters.Add("caption", "the caption for the image is here");
		FacebookAndroid.showDialog("stream.publish", parameters);
	}

	private void GetLeaderBoard() {
		DebugLabel.Instance.Append ("Requesting...");
		// Graph path of the form /{app id}/scores, built from FACEBOOK_APP_ID.
		string requestPath = "/" + FACEBOOK_APP_ID + "/scores";
		FacebookHelper.instance.graphRequest(requestPath, OnLeaderBoardComplete);
	}

	private void OnLeaderBoardComplete(string error, object result) {
		// error is not checked. If result is not a Hashtable, hashTable is null and the next line
		// throws.
		Hashtable hashTable = result as Hashtable;
		ArrayList arrayList = hashTable ["data"] as ArrayList;
		DebugLabel.Instance.Append ("Count: " + arrayList.Count);
		for (int i = 0; i < arrayList.Count; ++i) {
			Hashtable entry = arrayList[i] as Hashtable;
			Hashtable user = entry ["user"] as Hashtable;
			DebugLabel.Instance.Append ("ID: " + user["name"]);
			// The unboxing cast needs the score boxed as a double; a boxed integer throws
			// InvalidCastException.
			DebugLabel.Instance.Append ("Score: " + (double)entry["score"]);
		}
	}

	private void OnGraphSuccess(object obj) {
		DebugLabel.Instance.Append ("Graph success: ");
	}

	private void OnGraphFailed(object obj) {
		DebugLabel.Instance.Append ("Graph fail: " + obj);
	}

	void OnLoginFailed(P31Error error) {

	}

	
}
