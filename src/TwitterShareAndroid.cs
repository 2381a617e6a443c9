/*
 * Posts a status through the TwitterAndroid plugin. The plugin is set up at Start with the
 * consumer key pair, and this object subscribes to its login and request events; those handlers
 * only write to DebugLabel.
 */
using UnityEngine;


public class TwitterShareAndroid : MonoBehaviour {
	#region Twitter Service Key and Secret

	private string CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
	private string CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";
	#endregion


	void Start () {
		RegisterDelegates();		
		TwitterAndroid.init(CONSUMER_KEY, CONSUMER_SECRET, "twitterplugin");
	}

	void RegisterDelegates () {
		TwitterManager.loginSucceededEvent += HandleloginSucceededEvent;

		TwitterManager.loginFailedEvent += HandleloginFailedEvent;

		TwitterManager.requestDidFinishEvent += HandlerequestDidFinishEvent;

		TwitterManager.requestDidFailEvent += HandlerequestDidFailEvent;
	}
	
	/// <summary>
	/// When not logged in, this only opens the login dialog and the post is dropped, so the caller
	/// must share again after login. A null image posts text only.
	/// </summary>
	public void Share(string shareString, byte[] image){
		DebugLabel.Instance.Append("Share");
		if(!TwitterAndroid.isLoggedIn()){
			DebugLabel.Instance.Append("Login");
			TwitterAndroid.showLoginDialog (false);
			return;
		}
		DebugLabel.Instance.Append("Post");
		if(image == null){
			TwitterAndroid.postStatusUpdate (shareString);
			return;
		}		
		TwitterAndroid.postStatusUpdate (shareString, image);
	}	

	void HandlerequestDidFailEvent (string obj)
	{
		DebugLabel.Instance.Append( "HandlerequestDidFailEvent: " );
		// The plugin's failure text is appended as its own entry after the header.
		DebugLabel.Instance.Append( obj );
	}

	
	// Twitter Service Response
	void HandlerequestDidFinishEvent (object obj)
	{
		DebugLabel.Instance.Append( "HandlerequestDidFinishEvent" );
	}

	// Twitter got failed to login
	void HandleloginFailedEvent (string obj)
	{
		DebugLabel.Instance.Append( "HandleloginFailedEvent" );
	}
	
	// Twitter login successful event.
	void HandleloginSucceededEvent (string obj)
	{
		DebugLabel.Instance.Append( "HandleloginSucceededEvent" );
	}

}
