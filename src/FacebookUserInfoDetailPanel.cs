/*
 * Shows a popup for one leaderboard user with their name, picture, length record and collection
 * title, and lets the player poke them or send a gift once. Show fills the labels from
 * LeaderboardSync's score cache and greys out a button when ServerMessageManager already lists the
 * id as poked or gifted. Poke and GiveGift disable their button at once and subscribe a one-shot
 * completion handler. The first instance to wake becomes Instance, and Hide hides the "BG" child
 * and raises onPanelClosed.
 */
using UnityEngine;

public class FacebookUserInfoDetailPanel : MonoBehaviour
{
	private static FacebookUserInfoDetailPanel _instance;

	public GameObject pivot;
	
	public UILabel userNameLabel;
	public UITexture userPic;
	public UILabel collectionTitleLabel;
	public UILabel lengthRecordLabel;
	public UI2DSprite GiftButtonSprite;
	public UI2DSprite PokeButtonSprite;
	public Sprite normalGiftSprite;
	public Sprite normalPokeSprite;
	public Sprite disabledSprite;
	
	/// <summary>
	/// Once true, Poke returns at once; Show sets it from the sent-poke ids, and Poke sets it after
	/// sending.
	/// </summary>
	public bool isPoked = false;
	public bool isGiveGift = false;
	
	public OnPanelClosed onPanelClosed = null;
	
	public FacebookLeaderboardUser userData = null;

	public delegate void OnPanelClosed();

	public static FacebookUserInfoDetailPanel Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		// Later instances leave Instance pointing at the first one.
		if(_instance == null) _instance = this;
		
		pivot = transform.FindChild("BG").gameObject;
	}

	void Start()
	{

	}
	
	public void Show(string id, UITexture picTexture)
	{
		pivot.SetActive(true);
		// Users missing from the score cache get their id alone and blank labels.
		userData = new FacebookLeaderboardUser();
		userData.userData = new FacebookFriend();
		userData.userData.id = id;
		lengthRecordLabel.text = string.Empty;
		collectionTitleLabel.text = string.Empty;
		userNameLabel.text = string.Empty;
		if(LeaderboardSync.Instance._scoreResultCache != null)
		{
			if(LeaderboardSync.Instance._scoreResultCache.ContainsKey(id))
			{
				userData = LeaderboardSync.Instance._scoreResultCache[id];
				
				// A cached user is expected to hold both keys, the enum names ParseSendScore
				// writes. The int cast truncates, so 37.8 shows as "37" followed by the unit.
				float bodyLength = userData.record.scoreRecord[LeaderboardSync.ELeaderboardType.MAX_LENGTH.ToString()];
				float collectionCount = userData.record.scoreRecord[LeaderboardSync.ELeaderboardType.COLLECTION.ToString()];
				
				lengthRecordLabel.text = string.Empty + ((int)bodyLength) + " " + GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure;
				collectionTitleLabel.text = GameDataCenter.Instance.TitleData.GetTitleStringFromCollectionNumber((int)collectionCount);
				userNameLabel.text = userData.userData.name;			
			}
		}
		
		// The picture comes from the caller's texture whether or not the cache held the user.
		userPic.mainTexture = picTexture.mainTexture;
		
		// The gift button state comes from ids already in the sent-gift list; the poke button
		// below follows the same rule with the sent-poke list.
		if(ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.GIFT_SEND].Contains(id))
		{
			GiftButtonSprite.sprite2D = disabledSprite;
			isGiveGift = true;
		}
		else
		{
			isGiveGift = false;
			GiftButtonSprite.sprite2D = normalGiftSprite;
		}
		
		if(ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.POKE_SEND].Contains(id))
		{	
			PokeButtonSprite.sprite2D = disabledSprite;
			isPoked = true;
		}
		else
		{
			isPoked = false;
			PokeButtonSprite.sprite2D = normalPokeSprite;
		}
	}
	
	public void Hide()
	{
		pivot.SetActive(false);
		
		if(onPanelClosed != null)
		{
			onPanelClosed();
		}
	}
	
	public void Poke()
	{
		if(isPoked)return;
		
		Debug.Log("Poke");
		// Removing before adding keeps a single subscription across repeated calls.
		ServerMessageManager.Instance.onPokeDone -= OnPokeDone;
		ServerMessageManager.Instance.onPokeDone += OnPokeDone;
		
		ServerMessageManager.Instance.PokeUser(LeaderboardSync.Instance.myFacebookResult.id, userData.userData.id);
		
		// Disabled before the server replies; OnPokeDone only unsubscribes and leaves the button
		// as it is.
		PokeButtonSprite.sprite2D = disabledSprite;
		isPoked = true;
	}
	
	public void OnPokeDone()
	{
		ServerMessageManager.Instance.onPokeDone -= OnPokeDone;
	}
	
	public void GiveGift()
	{
		if(isGiveGift)return;
		
		Debug.Log("GiveGift");
		ServerMessageManager.Instance.onSendGiftDone -= OnGiveDone;
		ServerMessageManager.Instance.onSendGiftDone += OnGiveDone;
		ServerMessageManager.Instance.SendGiftToUser(LeaderboardSync.Instance.myFacebookResult.id, userData.userData.id);
		
		GiftButtonSprite.sprite2D = disabledSprite;
		isGiveGift = true;
	}
	
	public void OnGiveDone()
	{	
		ServerMessageManager.Instance.onSendGiftDone -= OnGiveDone;
	}
}
