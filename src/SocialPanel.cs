/*
 * Switches a social panel between a login button and a friend leaderboard, uploads the player's
 * best length, and fills a mailbox with pokes, gifts, gift requests or a friend list. Start
 * subscribes handlers to LeaderboardSync and MailBoxController events. On the usual path,
 * OnGetFriendScore shows the leaderboard and then runs SendScore, either at once or on the next
 * server message. SendScore uploads the record, and OnSendScoreCompleted then calls SendMyInfo.
 * The mailbox openers first pass CheckSync, which re-arms them as server-message callbacks when
 * data is missing, and then build SocialMail lists 0.2 seconds later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The panel that is shown/hidden based on login state
/// </summary>
public class SocialPanel : MonoBehaviour 
{
	/// <summary>
	/// Prefix of the result slot children, which are looked up by appending a slot number from 1 to
	/// RESULT_COUNT.
	/// </summary>
	private const string FACEBOOK_FRIEND_RESULT_PREFAB = "/GUI/FacebookFriend_Result";
	/// <summary>
	/// Number of visible leaderboard slots; the last slot can be given to the player even when the
	/// player ranks lower than this.
	/// </summary>
	private const int RESULT_COUNT = 4;
	
	public GameObject loginButton;
	public Sprite loginButtonNormalSprite;
	public Sprite loginButtonConnectingSprite;
	public GameObject friendUI;
	public GameObject functionsUI;	

	void Start()
	{
		RegisterDelegates();
	}

	/// <summary>
	/// Register our server events we are interested in
	/// </summary>
	public void RegisterDelegates()
	{
		// Each handler is removed before it is added, so calling RegisterDelegates more than once
		// still leaves a single subscription per event.
		LeaderboardSync.Instance.onGetMyFacebookResult -= SendScore;
		LeaderboardSync.Instance.onGetMyFacebookResult += SendScore;
			
		LeaderboardSync.Instance.onLeaderBoardGetFinished -= OnGetFriendScore;
		LeaderboardSync.Instance.onLeaderBoardGetFinished += OnGetFriendScore;
		
		LeaderboardSync.Instance.onLeaderBoardCommitFinished -= OnSendScoreCompleted;
		LeaderboardSync.Instance.onLeaderBoardCommitFinished += OnSendScoreCompleted;
		
		MailBoxController.Instance.onBoxClose -= HideLoginButton;
		MailBoxController.Instance.onBoxClose += HideLoginButton;
	}
	
	/// <summary>
	/// Set the initial visibility
	/// </summary>
	public void SetPanel()
	{
		// A missing own Facebook result means the player isn't logged in, so the login button is
		// shown instead of the leaderboard.
		if(LeaderboardSync.Instance.myFacebookResult == null)
	    {
			ShowLoginButton();
		} else {
			ShowFriendLeaderboard();
		}
	}
	
	/// <summary>
	/// Show the friend leaderboard and the website link
	/// </summary> 
	public void ShowFriendLeaderboard()
	{
		Debug.Log("ShowFriendLeaderboard");
		if(loginButton != null)
		{
			loginButton.SetActive(false);
		}
		
		if(friendUI != null)
		{
			friendUI.SetActive(true);
			// Unity's Invoke takes no arguments, so the parameterless RefreshFriendUI runs 0.2
			// seconds later and reads the cached leaderboard dictionary.
			Invoke("RefreshFriendUI", 0.2f);
		}
	}

	/// <summary>
	/// Hide the friend leaderboard and show the login button
	/// </summary>
	public void ShowLoginButton()
	{
		if(loginButton != null)
		{
			loginButton.SetActive(true);
			// Restores the normal sprite, undoing the connecting sprite set by GetFriendList or
			// OnLoginButtonPressed.
			loginButton.transform.FindChild("Sprite").gameObject.GetComponent<UI2DSprite>().sprite2D = loginButtonNormalSprite;
		}

		if(friendUI != null)
		{
			friendUI.SetActive(false);
		}
	}

	/// <summary>
	/// Just hide the login button in the panel
	/// </summary>
	public void HideLoginButton()
	{
		if(loginButton != null)
		{
			loginButton.SetActive(false);
		}
	}

	/// <summary>
	/// Send my score
	/// </summary>
	public void SendScore()
	{
		// Also we cannot check whether it succeeds (although the score upload may
		// fail) so as long as the server message completed, we just do our next step 

		ServerMessageManager.Instance.onServerMessage -= SendScore; 
		
		// The unsubscribe above makes the server-message hook added in OnGetFriendScore fire once.
		// Without reauthentication, the player gets a new friend list request instead of a score
		// upload.
		if(!LeaderboardSync.Instance.isReauthed)
		{
			GetFriendList();
			
			return;
		}
		
		Debug.Log("SendScore: " + GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxBodyLength);
		
		if(LeaderboardSync.Instance.myFacebookResult == null)
		{
			Debug.Log("MyData invalid");
		}
		else
		{
			Debug.Log("MyData valid");
		}
		
		FacebookLeaderboardSingleData myInfo = new FacebookLeaderboardSingleData();
		
		// Use the email to remove duplicates and store it as the ID
		myInfo.email = LeaderboardSync.Instance.myFacebookResult.email;
		
		// Here we keep different records for different leaderboards
		// But in the current session we only have one record -- MAX_LENGTH
		myInfo.maxLength = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord;
		myInfo.collection = CollectionController.Instance.GetCurrentCollectionNumber();
		myInfo.type = LeaderboardSync.ELeaderboardType.MAX_LENGTH;
		
		// Completion is reported through onLeaderBoardCommitFinished, which RegisterDelegates
		// routes to OnSendScoreCompleted.
		LeaderboardSync.Instance.UploadScore(myInfo);
	}

	public void OnSendScoreCompleted(bool isSuccess)
	{
		// The success flag is only logged. SendMyInfo runs either way, as the note in SendScore
		// describes.
		Debug.Log("OnSendScoreCompleted. success?" + isSuccess);
		
		SendMyInfo();
	}
	
	public void SendMyInfo()
	{
		LeaderboardSync.Instance.SendMyInfo();
	}

	/// <summary>
	/// Callback of result from Leaderboard.FacebookGetScores()
	/// </summary>
	public void OnGetFriendScore(string error, Dictionary<string, FacebookLeaderboardUser> result)
	{
		Debug.Log("OnGetFriendScore");
		
		// Any error text stops the handler, so the panel keeps its current state and no score is
		// sent.
		if(!string.IsNullOrEmpty(error))
		{
			Debug.LogError("OnGetFriendScore error: " + error);
			return;
		}
		
		// If in menu, update the UI
		if(friendUI != null)
		{
			ShowFriendLeaderboard();
		}

		else
		{
			Debug.Log("Friend UI is null!");
		}

		// With the functions UI present, SendScore waits for the server message list requested
		// below. Otherwise it runs immediately.
		if(functionsUI != null)
		{
			// add one call after the login is finished
			loginButton.SetActive(false);
			functionsUI.SetActive(true);
			
		ServerMessageManager.Instance.onServerMessage -= SendScore;
		ServerMessageManager.Instance.onServerMessage += SendScore;
		
		ServerMessageManager.Instance.GetMessageList();
		} else {
			SendScore();
		}
	}
	
	/// <summary>
	/// Refresh the friend UI with the cached leaderboard
	/// </summary>
	public void RefreshFriendUI()
	{
		RefreshFriendUI(LeaderboardSync.Instance.facebookLeaderboardUserDict);
	}

	/// <summary>
	/// Refresh the friend UI with 4 users with maximum score chosen from result along with the player
	/// </summary>
	public void RefreshFriendUI(Dictionary<string, FacebookLeaderboardUser> result)
	{
		if(result==null)
		{
			Debug.Log("RefreshFriendUI: result is null!");
			return;
		}
		Debug.Log("RefreshFriendUI: " + result.Count);
		
		int pickThreshold = 0;
		
		bool includesMy = false;
		// ToList builds a new list, so removing and adding the player below leaves the cached
		// dictionary untouched.
		List<FacebookLeaderboardUser> pickUsers = result.Values.ToList();
		
		Debug.Log("to list");
		
		// Add our user that gets the top max length
		FacebookLeaderboardUser myData = new FacebookLeaderboardUser();
		myData.userData = new FacebookFriend();
		myData.userData.id = LeaderboardSync.Instance.myFacebookResult.id;
		myData.userData.name = LeaderboardSync.Instance.myFacebookResult.name;
		
		myData.record = new LeaderboardRecord();
		myData.record.scoreRecord = new Dictionary<string, float>();
		// The player's entry uses the local best total length, so the displayed score matches this
		// device even before an upload lands.
		myData.record.scoreRecord["MAX_LENGTH"] = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord;
		
		
		// The server's copy of the player is dropped so the player appears once, as the locally
		// built entry.
		if(result.ContainsKey(LeaderboardSync.Instance.myFacebookResult.id))
		{
			pickUsers.Remove(result[LeaderboardSync.Instance.myFacebookResult.id]);
		}
		
		pickUsers.Add (myData);
		
		// Sorts by MAX_LENGTH, highest first. Every user must have that key here, because the
		// lambda uses the indexer. Equal scores keep their list order, since the LINQ ordering is
		// stable.
		List<FacebookLeaderboardUser> newResult = pickUsers.OrderByDescending(kp => kp.record.scoreRecord["MAX_LENGTH"]).ToList();
		
		FacebookFriendUI ui = null;
		
		foreach(FacebookLeaderboardUser fb in newResult)
		{
			if(fb.record == null || fb.record.scoreRecord == null || !fb.record.scoreRecord.ContainsKey("MAX_LENGTH"))
			{
				Debug.LogError("invalid user record in result");
			}
			else
			{
				Debug.Log("null check passed");
			}
			
			// pickThreshold becomes the 1-based rank of the current user in the sorted list.
			pickThreshold++;
			
			Debug.Log("pick: " + pickThreshold + " friend: #" + fb.userData.id + ", " + fb.userData.name + ", " + fb.record.scoreRecord["MAX_LENGTH"]);
			
			// Friends always get slots 1 to 3, and slot 4 goes to a friend only once the player is
			// placed. Example with the player at rank 6: friends at ranks 1 to 3 fill slots 1 to
			// 3, and ranks 4 and 5 are skipped. The player then takes slot 4 showing rank 6, and
			// the next pass breaks at 7.
			if(includesMy && pickThreshold > RESULT_COUNT)
			{
				// if we already find our user, stop here
				break;
			}
			
			ui = null;
			
			if(string.Compare(fb.userData.id, LeaderboardSync.Instance.myFacebookResult.id) == 0)
			{
				// my user info

				includesMy = true;
				
				// A player ranked past the last slot still shows up, in the final slot, with the
				// true rank.
				if(pickThreshold > RESULT_COUNT)
				{
					ui = friendUI.transform.FindChild(FACEBOOK_FRIEND_RESULT_PREFAB + RESULT_COUNT).gameObject.GetComponent<FacebookFriendUI>();
				}
				else
				{
					ui = friendUI.transform.FindChild(FACEBOOK_FRIEND_RESULT_PREFAB + pickThreshold).gameObject.GetComponent<FacebookFriendUI>();
				}
			}

			else if(pickThreshold < RESULT_COUNT || (pickThreshold == RESULT_COUNT && includesMy != false))
			{
				// friends
				
				ui = friendUI.transform.FindChild(FACEBOOK_FRIEND_RESULT_PREFAB + pickThreshold).gameObject.GetComponent<FacebookFriendUI>();
			}
			
			if(ui != null)
			{
				Debug.Log("Set: " + fb.userData.id + " on " + ui.name);
				
				ui.Show();
				
				// The rank shown is the sorted position, which for the player can exceed the slot
				// number.
				ui.rank = pickThreshold;
				
				// The float score is truncated to an int for display.
				ui.score = (int) fb.record.scoreRecord["MAX_LENGTH"];
				ui.userName = fb.userData.name;
				ui.userID = fb.userData.id;
				
				ui.RequestImage();
			}
		}
		
		// Hide all other users...

		for(int iUI=pickThreshold+1; iUI <= RESULT_COUNT; iUI++)
		{
			// After the loop, pickThreshold equals the number of users processed, so only unused
			// slots are hidden. With two users, slots 3 and 4 are hidden. After a break,
			// pickThreshold exceeds RESULT_COUNT and nothing is hidden.
			ui = friendUI.transform.FindChild(FACEBOOK_FRIEND_RESULT_PREFAB + iUI).gameObject.GetComponent<FacebookFriendUI>();
			ui.Hide();
		}
	}
	
	public void OpenMessageBox()
	{
		// The mailbox opens before the sync check, so a failed check leaves it open with its
		// content hidden.
		MailBoxController.Instance.Show();
		MailBoxController.Instance.SetTitleType(SocialMail.EMailType.USER_GIFT);
	
		if(CheckSync(OpenMessageBox))
		{
			// Messages
						
			ServerMessageManager.Instance.onServerMessage -= OpenMessageBox;

			HideLoginButton();
			MailBoxController.Instance.ShowContent();

			Invoke("DelayMessageBoxDisplay", 0.2f);
		}
	}
	
	// Returns true if fresh data is present
	public bool CheckSync(ServerMessageManager.OnServerMessage callback)
	{
		// Removing first keeps at most one copy of the callback subscribed across repeated failed
		// checks.
		ServerMessageManager.Instance.onServerMessage -= callback;
		
		// Fails when no server messages are cached or the login isn't reauthenticated. The caller
		// is then subscribed to retry on the next server message.
		if(ServerMessageManager.Instance.cachedRecord == null || !LeaderboardSync.Instance.isReauthed)
		{
			Debug.LogError("empty message record!");

			MailBoxController.Instance.HideContent();

			ServerMessageManager.Instance.onServerMessage += callback;

			if(loginButton != null)
			{
				ShowLoginButton();
			}
			
			return false;
		}
		
		return true;
	}
	
	public void DelayMessageBoxDisplay()
	{
		List<SocialMail> mailList = new List<SocialMail>();
		
		// Add Poke first
		for(int i=0; i<ServerMessageManager.Instance.cachedRecord.pokeGet.Count; i++)
		{
			string fbID = ServerMessageManager.Instance.cachedRecord.pokeGet[i].sender;
			
			// Only senders listed under POKE_GET in messageIDDictionary are shown; other pokes
			// count as already read.
			if(!ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.POKE_GET].Contains(fbID))
			{
				Debug.Log("already read poke from " + fbID);
				continue;
			}

			SocialMail newMail = new SocialMail();
			newMail.type = SocialMail.EMailType.USER_POKE;
			newMail.fbID = fbID;
			// Every sender must be a key in the cached leaderboard dictionary, since its name is
			// read through the indexer.
			newMail.fbName = LeaderboardSync.Instance.facebookLeaderboardUserDict[newMail.fbID].userData.name;
			// Concatenating with an empty string turns the poke content into the info string.
			newMail.info = "" + ServerMessageManager.Instance.cachedRecord.pokeGet[i].content;
			
			Debug.Log("Message: @" + newMail.fbID + "(" + newMail.fbName + "): " + newMail.info);
			
			mailList.Add(newMail);
		}
		
		// Then gifts
		for(int i=0; i<ServerMessageManager.Instance.cachedRecord.giftGet.Count; i++)
		{
			string fbID = ServerMessageManager.Instance.cachedRecord.giftGet[i].sender;
			
			if(!ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.GIFT_GET].Contains(fbID))
			{
				Debug.Log("already read gift from " + fbID);
				continue;
			}
			
			SocialMail newMail = new SocialMail();
			newMail.type = SocialMail.EMailType.USER_GIFT;
			newMail.fbID = fbID;
			newMail.fbName = LeaderboardSync.Instance.facebookLeaderboardUserDict[newMail.fbID].userData.name;
			
			Debug.Log("Gift: @" + newMail.fbID + "(" + newMail.fbName + ")");
			
			mailList.Add(newMail);
		}
		
		// Last gift request
		for(int i=0; i<ServerMessageManager.Instance.cachedRecord.giftReqGet.Count; i++)
		{
			string fbID = ServerMessageManager.Instance.cachedRecord.giftReqGet[i].sender;
			
			if(!ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.GIFT_REQ_GET].Contains(fbID))
			{
				Debug.Log("already read gift req from " + fbID);
				continue;
			}
			
			SocialMail newMail = new SocialMail();
			newMail.type = SocialMail.EMailType.USER_GIFT_REQ;
			newMail.fbID = fbID;
			newMail.fbName = LeaderboardSync.Instance.facebookLeaderboardUserDict[newMail.fbID].userData.name;
			
			Debug.Log("Gift req: @" + newMail.fbID + "(" + newMail.fbName + ")");
			
			mailList.Add(newMail);
		}
		
		// The old mail is cleared before the new list is handed over. The list is ordered pokes
		// first, then gifts, then gift requests.
		MailBoxController.Instance.ClearMail(false);
		MailBoxController.Instance.ProcessMail(mailList);
	}
	
	public void OpenGiftReqList()
	{
		MailBoxController.Instance.Show();
		MailBoxController.Instance.SetTitleType(SocialMail.EMailType.USER_LIST);

		Debug.Log("OpenGiftReqList");
		
		// Drops any retry subscription left by an earlier failed check before checking again.
		ServerMessageManager.Instance.onServerMessage -= OpenGiftReqList;
		
		if(CheckSync(OpenGiftReqList))
		{
			HideLoginButton();
			MailBoxController.Instance.ShowContent();
			
			Invoke("DelayFriendListDisplay", 0.2f);
		}
	}
	
	public void DelayFriendListDisplay()
	{
		// Display friends' names
		
		List<SocialMail> mailList = new List<SocialMail>();
		
		// Lists every cached leaderboard user except the player, one USER_LIST mail each.
		foreach(KeyValuePair<string, FacebookLeaderboardUser> user in LeaderboardSync.Instance.facebookLeaderboardUserDict)
		{
			// Not self
			if(string.Compare(user.Key, LeaderboardSync.Instance.myFacebookResult.id) != 0)
			{
				SocialMail newMail = new SocialMail();
				newMail.type = SocialMail.EMailType.USER_LIST;
				newMail.fbID = user.Key;
				newMail.fbName = user.Value.userData.name;
				
				mailList.Add(newMail);
			}
		}
		
		MailBoxController.Instance.ClearMail(false);
		MailBoxController.Instance.ProcessMail(mailList);
	}
	
	
	public void DelayGiftDisplay()
	{
		// Display Gifts
		
		List<SocialMail> mailList = new List<SocialMail>();
		// Unlike DelayMessageBoxDisplay, this adds every received gift without consulting
		// messageIDDictionary.
		for(int i=0; i<ServerMessageManager.Instance.cachedRecord.giftGet.Count; i++)
		{
			SocialMail newMail = new SocialMail();
			newMail.type = SocialMail.EMailType.USER_GIFT;
			newMail.fbID = ServerMessageManager.Instance.cachedRecord.giftGet[i].sender;
			newMail.fbName = LeaderboardSync.Instance.facebookLeaderboardUserDict[newMail.fbID].userData.name;
			
			Debug.Log("Gift: @" + newMail.fbID + "(" + newMail.fbName + ")");
			
			mailList.Add(newMail);
		}
		
		MailBoxController.Instance.ClearMail(false);
		MailBoxController.Instance.ProcessMail(mailList);
	}


	
	public void ShowPokeMessage()
	{
	}
	
	public void PlayFakeFriendUITween()
	{
		// Replays the same show-and-refresh path as a real login result.
		ShowFriendLeaderboard();
	}
	
	public void GetFriendList()
	{
		// Shows the connecting sprite while the friend list loads; ShowLoginButton later restores
		// the normal sprite.
		if(loginButton != null)
		{
			// Show the connecting upon login
			loginButton.transform.FindChild("Sprite").gameObject.GetComponent<UI2DSprite>().sprite2D = loginButtonConnectingSprite;
		}

		LeaderboardSync.Instance.GetFacebookFriendList();
	}
	
	public void OnLoginButtonPressed()
	{
		// Same request as GetFriendList, but loginButton must be assigned here, since it isn't
		// null-checked.
		loginButton.transform.FindChild("Sprite").gameObject.GetComponent<UI2DSprite>().sprite2D = loginButtonConnectingSprite;

		LeaderboardSync.Instance.GetFacebookFriendList();
	}
}
