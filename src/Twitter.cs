/*
 * Singleton entry point for sharing to Twitter. AndroidShare hands the text and optional image to
 * the TwitterShareAndroid component.
 */
using UnityEngine;
using Facebook.MiniJSON;


public class Twitter : MonoBehaviour {
	#region Twitter Service Key and Secret

	private string TWITTER_CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
	private string TWITTER_CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";

	#endregion

	private static Twitter _instance = null;
	public static Twitter Instance { get { return _instance; } }

	void Awake() {
		if(_instance == null) {
			_instance = this;
		}
	}
	// Use this for initialization
	void Start () {
				
	}

	public void AndroidShare(string shareString, byte[] image = null) {		
		// Needs a TwitterShareAndroid component on this same object.
		gameObject.GetComponent<TwitterShareAndroid>().Share(shareString, image);
	}
	
}
