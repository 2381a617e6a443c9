/*
 * Builds and manages a scrolling mail box from SocialMail entries. ProcessMail creates one
 * MailItem prefab per entry under the grid. It checks the ServerMessageManager id sets to decide
 * whether the entry's action is already done. If it is not, it wires the item button to a handler
 * that calls ServerMessageManager with the player's own Facebook id from LeaderboardSync. mailList
 * mirrors the shown entries, and ClearMail rebuilds it from the items it keeps. Close hides both
 * pivots, optionally clears claimed items, and then raises onBoxClose.
 */
using System.Collections.Generic;
using UnityEngine;

public class MailBoxController : MonoBehaviour {

	private static MailBoxController _instance;
	public static MailBoxController Instance
	{
		get {return _instance;}
	}

	private void Awake() 
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	private const string MAIL_ITEM_PREFAB = "GUI/MailItem";
	/// <summary>
	/// The square-bracket codes are label colour tags. %d is replaced by hand with a count, not
	/// formatted.
	/// </summary>
	private const string MAIL_COUNT_MESSAGE = "[30251F]You have [FF0000]%d[-] messages";
	private const string FRIEND_COUNT_MESSAGE = "[30251F]You have [FF0000]%d[-] friends";
	private const string MAIL_TITLE_MESSAGE = "MAILBOX";
	private const string FRIEND_TITLE_MESSAGE = "REQUEST SUPERBALL";
	public UILabel titleLabel;
	public UILabel messageCountLabel;
	public UIGrid mailItemGrid;
	public UIScrollView scrollView;
	public List<SocialMail> mailList = new List<SocialMail>();
	public GameObject pivot;
	public GameObject contentPivot;

	public delegate void OnBoxClose();
	public OnBoxClose onBoxClose;

	private void Start() 
	{
	
	}

	/// <summary>
	/// Any type not listed leaves the current title unchanged.
	/// </summary>
	public void SetTitleType(SocialMail.EMailType type)
	{
		switch (type)
		{
		case SocialMail.EMailType.USER_POKE:
		case SocialMail.EMailType.USER_GIFT:
		case SocialMail.EMailType.SYSTEM_GIFT:
		case SocialMail.EMailType.USER_GIFT_REQ:
			titleLabel.text = MAIL_TITLE_MESSAGE;
			break;
		case SocialMail.EMailType.USER_LIST:
			titleLabel.text = FRIEND_TITLE_MESSAGE;
			break;
		}
	}

	/// <summary>
	/// Appends to the existing list rather than replacing it, so the count label shows the running
	/// total. For example, 3 items already shown plus 2 new ones gives 5.
	/// </summary>
	public void ProcessMail(List<SocialMail> inMailList)
	{
		Debug.Log("ProcessMail: " + inMailList.Count);
		bool isContainUserList = false;

		for (int i = 0; i < inMailList.Count; ++i)
		{
			GameObject mailItemGameObject = Instantiate(Resources.Load(MAIL_ITEM_PREFAB)) as GameObject;
			mailItemGameObject.transform.parent = mailItemGrid.transform;
			mailItemGameObject.transform.localScale = Vector3.one;
			mailItemGameObject.transform.localPosition = Vector3.zero;
			
			MailItemController mailItem = mailItemGameObject.GetComponent<MailItemController>();
			mailItem.SetItem(inMailList[i]);
		
			// SYSTEM_GIFT matches no case, so its item gets no button handler here. In each
			// handled case, a done item gets the pressed sprite, isActionDone and no callback;
			// ClearMail(true) later destroys exactly these items.
			switch (inMailList[i].type)
			{
			case SocialMail.EMailType.USER_GIFT_REQ:
			{
				if (ServerMessageManager.Instance.messageIDDictionary.ContainsKey(ServerMessageManager.EMessageType.GIFT_SEND)
				    && ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.GIFT_SEND].Contains(inMailList[i].fbID))
				{
					ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.GIFT_REQ_GET].Remove(inMailList[i].fbID);
					// The friend already appears in GIFT_SEND, so the gift request counts as
					// answered and is dropped from GIFT_REQ_GET.
					mailItem.buttonSprite.sprite2D = mailItem.buttonPressedSprite;
					mailItem.isActionDone = true;
					mailItem.onButtonPressed = null;
				}
				else 
				{
					mailItem.onButtonPressed = SendGift;
				}
				break;
			}
			case SocialMail.EMailType.USER_GIFT:
			{
				if (ServerMessageManager.Instance.messageIDDictionary.ContainsKey(ServerMessageManager.EMessageType.GIFT_GET)
				    && !ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.GIFT_GET].Contains(inMailList[i].fbID))
				{
					ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.GIFT_GET].Remove(inMailList[i].fbID);
					mailItem.buttonSprite.sprite2D = mailItem.buttonPressedSprite;
					mailItem.isActionDone = true;
					mailItem.onButtonPressed = null;
				}
				else
				{
					mailItem.onButtonPressed = GetGift;
				}
				break;
			}
			case SocialMail.EMailType.USER_POKE:
			{
				if (ServerMessageManager.Instance.messageIDDictionary.ContainsKey(ServerMessageManager.EMessageType.POKE_SEND)
				    && ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.POKE_SEND].Contains(inMailList[i].fbID))
				{
					// A poke is treated as answered when the sender is already in POKE_SEND, and
					// it is removed from POKE_GET.
					ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.POKE_GET].Remove(inMailList[i].fbID);
					mailItem.buttonSprite.sprite2D = mailItem.buttonPressedSprite;
					mailItem.isActionDone = true;
					mailItem.onButtonPressed = null;
				}
				else
				{
					mailItem.onButtonPressed = PokeBack;
				}
				break;
			}
			case SocialMail.EMailType.USER_LIST:
			{
				// If even one USER_LIST entry is present, the label switches to the friend wording
				// for the whole box.
				if (!isContainUserList)
				{
					isContainUserList = true;
				}

				// As in the gift request and poke cases, a friend already present in GIFT_REQ_SEND
				// counts as done; a missing key leaves the request button active.
				if ((ServerMessageManager.Instance.messageIDDictionary.ContainsKey(ServerMessageManager.EMessageType.GIFT_REQ_SEND))
				    && (ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.GIFT_REQ_SEND].Contains(inMailList[i].fbID)))
				{
					mailItem.buttonSprite.sprite2D = mailItem.buttonPressedSprite;
					mailItem.isActionDone = true;
					mailItem.onButtonPressed = null;
				}
				else
				{
					mailItem.onButtonPressed = ReqGift;
				}
				break;
			}
			}

			mailList.Add(inMailList[i]);
		}

		if (!isContainUserList)
		{
			messageCountLabel.text = MAIL_COUNT_MESSAGE.Replace("%d", mailList.Count.ToString());
		}
		else
		{
			messageCountLabel.text = FRIEND_COUNT_MESSAGE.Replace("%d", mailList.Count.ToString());
		}

		mailItemGrid.repositionNow = true;
	}

	public void ClearMail(bool isOnlyClearClaimed)
	{
		Debug.Log("ClearMail: " + isOnlyClearClaimed);
		
		// Returns before touching the label or scroll view when nothing is shown or tracked.
		if (mailItemGrid.transform.childCount == 0 || mailList.Count == 0)
		{
			return;
		}

		int count = mailItemGrid.transform.childCount;
		int releaseCount = 0;
		// mailList is rebuilt from the items that survive. Because the loop walks the children
		// from last to first, the rebuilt list is in reverse grid order.
		mailList.Clear();

		for (int i = mailItemGrid.transform.childCount - 1; i >= 0; --i)
		{
			if (isOnlyClearClaimed && (!mailItemGrid.transform.GetChild(i).gameObject.GetComponent<MailItemController>().isActionDone))
			{
				mailList.Add(mailItemGrid.transform.GetChild(i).gameObject.GetComponent<MailItemController>().mailAttached);
				continue;
			}
			else
			{
				Destroy(mailItemGrid.transform.GetChild(i).gameObject);
				releaseCount ++;
			}
		}

		// count is taken before the loop. For example, 5 items with 2 done and isOnlyClearClaimed
		// set gives 5 - 2 = 3. With false, every item is destroyed and the label shows 0.
		messageCountLabel.text = MAIL_COUNT_MESSAGE.Replace("%d", (count-releaseCount).ToString());
		mailItemGrid.repositionNow = true;

		scrollView.ResetPosition();
	}

	public void Show()
	{
		pivot.SetActive(true);
	}

	public void ShowContent()
	{
		Show();
		contentPivot.SetActive(true);
	}

	public void HideContent()
	{
		contentPivot.SetActive(false);
	}

	/// <summary>
	/// Only claimed items are removed before the message count is updated.
	/// </summary>
	public void ClearAndClose()
	{
		Close(true);
		ServerMessageManager.Instance.DelayCountUpdate();
	}

	public void Close(bool isClear)
	{
		pivot.SetActive(false);
		contentPivot.SetActive(false);

		if (isClear)
		{
			ClearMail(true);
		}

		if (onBoxClose != null)
		{
			onBoxClose();
		}
	}

	/// <summary>
	/// These button handlers require myFacebookResult to be set, because they read its id as the
	/// sender.
	/// </summary>
	public void GetGift(string id)
	{
		ServerMessageManager.Instance.GetGift(LeaderboardSync.Instance.myFacebookResult.id, id);
	}

	public void PokeBack(string id)
	{
		Debug.Log("PokeBack: " + id);
		ServerMessageManager.Instance.PokeUser(LeaderboardSync.Instance.myFacebookResult.id, id);
	}

	public void SendGift(string id)
	{
		ServerMessageManager.Instance.SendGiftToUser(LeaderboardSync.Instance.myFacebookResult.id, id);
	}

	public void ReqGift(string id)
	{
		ServerMessageManager.Instance.ReqGiftFromUser(LeaderboardSync.Instance.myFacebookResult.id, id);
	}
}


[System.Serializable]
public class SocialMail
{
	public enum EMailType
	{
		USER_POKE,
		USER_GIFT,
		SYSTEM_GIFT,
		USER_GIFT_REQ,
		USER_LIST,
	}

	public EMailType type;
	public string fbID;
	public string fbName;
	public string info;
}
