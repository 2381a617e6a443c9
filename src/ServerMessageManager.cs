/*
 * Keeps the player's gift, poke and gift-request lists from a server table, each holding the other
 * user's ID. GetMessageList asks ParseManager for the record. OnGetMessageList rebuilds every list
 * from it, shows the message counter, fills it 0.2 s later and raises onServerMessage. Sending
 * gifts, pokes and requests also goes through ParseManager, and each call edits the matching local
 * list at once, before any reply. Inspector flags trigger these calls by hand with test IDs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ServerMessageManager : MonoBehaviour {
	/// <summary>
	/// GIFT_GET to GIFT_REQ_GET are the keys of messageIDDictionary; MAX only bounds the loop in
	/// Awake.
	/// </summary>
	public enum EMessageType {
		GIFT_GET = 0,
		GIFT_SEND,
		POKE_GET,
		POKE_SEND,
		GIFT_REQ_SEND,
		GIFT_REQ_GET,
        MAX
	}
	public const string GIFT_TABLE_NAME = "Neu_User";

	public delegate void OnServerMessage();
	public OnServerMessage onServerMessage = null;

	public delegate void OnPokeDone();
	public OnPokeDone onPokeDone = null;

	public delegate void OnSendGiftDone();
	public OnSendGiftDone onSendGiftDone = null;

	/// <summary>
	/// For each type, this holds the other user's ID per message: senders for the GET types and
	/// receivers for the SEND types.
	/// </summary>
	public Dictionary<EMessageType, List<string>> messageIDDictionary = new Dictionary<EMessageType, List<string>>();

	private static ServerMessageManager _instance = null;
	public static ServerMessageManager Instance { get { return _instance; } }

	public ServerMessageRecord cachedRecord = null;

	public GameObject messageCountLabel = null;

	public bool isTestSendingGift = false;
	public string testMyID = string.Empty;
	public string testTargetID = string.Empty;
	public bool isTestGetGiftList = false;
	public bool isTestGetGift = false;

	void Awake() {
		if(_instance == null) {
			_instance = this;
		}

		// Each list exists, empty, until the first fetch fills it.
		for(EMessageType type = EMessageType.GIFT_GET; type < EMessageType.MAX; type++) {
			messageIDDictionary[type] = new List<string>();
		}
	}

	void Start() {
	}


	/// <summary>
	/// Each test flag is cleared before its call, so one tick sends one request.
	/// </summary>
	void Update() {
		if(isTestSendingGift) {
			isTestSendingGift = false;
			SendGiftToUser(testMyID, testTargetID);
		}

		if(isTestGetGiftList) {
			isTestGetGiftList = false;
			GetMessageList(testMyID);
		}

		if(isTestGetGift) {
			isTestGetGift = false;
			GetGift(testMyID, testTargetID);
		}
	}

	/// <summary>
	/// Uses the signed-in Facebook user's ID. Without a Facebook result, nothing is requested.
	/// </summary>
	public void GetMessageList() {
		if(LeaderboardSync.Instance.myFacebookResult == null) {
			Debug.LogError("Get message list failed: empty facebook me result!");
			return;
		}

		GetMessageList(LeaderboardSync.Instance.myFacebookResult.id);
	}

	public void GetMessageList(string myId) {
		Debug.Log ("GetMessageList");
		Singleton<ParseManager>.Instance.RequestServerMessageList(GIFT_TABLE_NAME, myId, OnGetMessageList);
	}

	public void OnGetMessageList(ServerMessageRecord serverRecord) {
		// A null result (the player's record is not made yet) counts as an empty record, so every
		// list below exists and is empty.
		cachedRecord = serverRecord;

		// After the clear, all six types are added again below, so later lookups by type find a
		// list.
		messageIDDictionary.Clear();

		if(serverRecord == null) {
			Debug.Log("OnGetMessageList: null result.");
			cachedRecord = serverRecord = new ServerMessageRecord();
		}

		messageIDDictionary[EMessageType.GIFT_SEND] = new List<string>();
		if(serverRecord.giftSend != null) {
			for(int i=0; i<serverRecord.giftSend.Count; i++) {
				Debug.Log("Gift to: " + serverRecord.giftSend[i].receiver);
				messageIDDictionary[EMessageType.GIFT_SEND].Add(serverRecord.giftSend[i].receiver);
			}
		}
		else {
			Debug.Log("No gift send record!");
		}


		messageIDDictionary[EMessageType.GIFT_GET] = new List<string>();
		if(serverRecord.giftGet != null) {
			// Duplicate IDs in the record are kept. A user who sent two gifts appears twice and
			// counts twice.
			for(int i=0; i<serverRecord.giftGet.Count; i++) {
				Debug.Log("Gift from: " + serverRecord.giftGet[i].sender);
				messageIDDictionary[EMessageType.GIFT_GET].Add(serverRecord.giftGet[i].sender);
			}
		}
		else {
			Debug.Log("Empty gift box!");
		}


		messageIDDictionary[EMessageType.GIFT_REQ_GET] = new List<string>();
		if(serverRecord.giftReqGet != null) {
			for(int i=0; i<serverRecord.giftReqGet.Count; i++) {
				Debug.Log("Gift from: " + serverRecord.giftReqGet[i].sender);
				messageIDDictionary[EMessageType.GIFT_REQ_GET].Add(serverRecord.giftReqGet[i].sender);
			}
		}
		else {
			Debug.Log("Empty gift req!");
		}

		messageIDDictionary[EMessageType.GIFT_REQ_SEND] = new List<string>();
		if(serverRecord.giftReqSend != null) {
			for(int i=0; i<serverRecord.giftReqSend.Count; i++) {
				Debug.Log("poke to: " + serverRecord.giftReqSend[i].receiver);
				messageIDDictionary[EMessageType.GIFT_REQ_SEND].Add(serverRecord.giftReqSend[i].receiver);
			}
		}
		else {
			Debug.Log("Empty gift req send!");
		}

		messageIDDictionary[EMessageType.POKE_SEND] = new List<string>();
		if(serverRecord.pokeSend != null) {
			for(int i=0; i<serverRecord.pokeSend.Count; i++) {
				messageIDDictionary[EMessageType.POKE_SEND].Add(serverRecord.pokeSend[i].receiver);
			}
		}

		messageIDDictionary[EMessageType.POKE_GET] = new List<string>();
		if(serverRecord.pokeGet != null) {
			for(int i=0; i<serverRecord.pokeGet.Count; i++) {
				Debug.Log("poke from: " + serverRecord.pokeGet[i].sender + ", content: " + serverRecord.pokeGet[i].content );
				messageIDDictionary[EMessageType.POKE_GET].Add(serverRecord.pokeGet[i].sender);
			}
		}
		else {
			Debug.Log("Empty poke get!");
		}

		// The label is shown now, but DelayCountUpdate sets its number 0.2 s later.
		messageCountLabel.SetActive(true);
		Invoke("DelayCountUpdate", 0.2f);
		if(onServerMessage != null) {
			onServerMessage();
		}
	}

	/// <summary>
	/// Only incoming gifts, pokes and gift requests are counted. Totals above 99 show as 99+; for
	/// example, 60 gifts and 45 pokes give 105, shown as 99+.
	/// </summary>
	public void DelayCountUpdate() {
		int count = 0;
		if(messageIDDictionary[EMessageType.GIFT_GET] != null) {
			count += messageIDDictionary[EMessageType.GIFT_GET].Count;
		}
		
		if(messageIDDictionary[EMessageType.POKE_GET] != null) {
			count += messageIDDictionary[EMessageType.POKE_GET].Count;
		}

		if(messageIDDictionary[EMessageType.GIFT_REQ_GET] != null) {
			count += messageIDDictionary[EMessageType.GIFT_REQ_GET].Count;
		}

		if(count <= 99) {
			messageCountLabel.GetComponent<UILabel>().text = string.Empty + count;
		}
		else {
			messageCountLabel.GetComponent<UILabel>().text = "99+";
		}
	}

	//get gift from this user
	public void GetGift(string myId, string targetid) {
		// The local entry is removed at once, whatever OnGetGift later reports. List.Remove
		// deletes only the first occurrence of the ID.
		Singleton<ParseManager>.Instance.GetGiftFromUser(GIFT_TABLE_NAME, myId, targetid, OnGetGift);

		if(messageIDDictionary[EMessageType.GIFT_GET].Contains(targetid)) {
			messageIDDictionary[EMessageType.GIFT_GET].Remove(targetid);
		}
	}

	public void OnGetGift(bool isSuccess) {
		Debug.Log("get gift. success? " + isSuccess);

		// A successful claim adds one superball and refreshes its display; a failure changes
		// nothing.
		if(isSuccess) {
			GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalSuperball ++;
			SuperballController.Instance.UpdateSuperballCount();
		}
	}

	//gift to target user
	public void SendGiftToUser(string myId, string targetId) {
		Debug.Log ("SendGiftToUser: " + myId + " -> " + targetId);
		// This answers a received request: the target leaves GIFT_REQ_GET locally, while GIFT_SEND
		// stays as it is until the next fetch.
		Singleton<ParseManager>.Instance.SendGiftToUser (GIFT_TABLE_NAME, myId, targetId, OnSendGiftSuccess);

		if(messageIDDictionary[EMessageType.GIFT_REQ_GET].Contains(targetId)) {
			messageIDDictionary[EMessageType.GIFT_REQ_GET].Remove(targetId);
		}
	}

	public void OnSendGiftSuccess(List<GiftRecord> Results) {
		if(onSendGiftDone != null) {
			onSendGiftDone();
		}
	}

	//poke
	public void PokeUser(string myID, string targetID) {
		Debug.Log ("Poke User: " + myID + " -> " + targetID);
		Singleton<ParseManager>.Instance.PokeUser (GIFT_TABLE_NAME, myID, targetID, 9999, OnPokeSuccess);

		// Poking a user back clears their first entry from POKE_GET locally.
		if(messageIDDictionary[EMessageType.POKE_GET].Contains(targetID)) {
			messageIDDictionary[EMessageType.POKE_GET].Remove(targetID);
		}
	}

	public void OnPokeSuccess(bool isSuccess) {
		Debug.Log("On poke done: " + isSuccess);
		if(onPokeDone != null) {
			onPokeDone();
		}
	}

	//request gift from target user
	public void ReqGiftFromUser(string myID, string targetID) {
		Debug.Log ("ReqGiftFromUser: " + myID + " -> " + targetID);
		Singleton<ParseManager>.Instance.ReqGiftFromUser (GIFT_TABLE_NAME, myID, targetID, OnGiftReqDone);

		// The target is added only once, so repeated requests keep one entry.
		if(!messageIDDictionary[EMessageType.GIFT_REQ_SEND].Contains(targetID)) {
			messageIDDictionary[EMessageType.GIFT_REQ_SEND].Add(targetID);
		}
	}

	public void OnGiftReqDone(bool isSuccess) {
		// Only logs the result; ReqGiftFromUser has already updated the list.
		Debug.Log("On gift req done: " + isSuccess);
	}
}
