/*
 * Wraps Parse queries for a game's scores, leaderboards, news, game listings and per-user gift,
 * gift-request and poke lists, with each row keyed by the FacebookID column. Every method starts
 * an asynchronous query and reports through its delegate from the task continuation, so callers
 * receive results only through the callbacks. Sending writes the target's ID into a *Send list on
 * the caller's row and saves it; then the target's row is looked up and the caller's ID is
 * appended to the matching *Get list. Oversized leaderboard requests are split into batches held
 * in fields and chained through SplitLeaderboardRequest and MergePartialRequestToList.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;

public class ParseManager : Singleton<ParseManager> {
	public delegate void UpdateSuccess ();
	public delegate void RetreiveSuccess (List<LeaderboardRecord> Results);
	public delegate void RetreiveNewsSuccess (List<NewsRecord> Results);
	public delegate void RetreiveOurGamesSuccess (List<OurGamesRecord> Results);
	public delegate void RetreiveServerMessageListSuccess (ServerMessageRecord Results);
	public delegate void RetreiveGiftSuccess (bool isSuccess);
	public delegate void SendGiftSuccess (List<GiftRecord> Results);
	/// <summary>
	/// Upper bound on IDs per leaderboard query; larger lists go through the batch path.
	/// </summary>
	public const int MAX_USER_PER_QUERY = 100;
	protected ParseManager () {}
	
	public string EMAIL_COLUMN = "Email";
	public string FACEBOOK_ID_COLUMN = "FacebookID";
	public string FACEBOOK_ME_COLUMN = "Me";

	public string NEWS_START_DATE_COLUMN = "StartDate";
	public string NEWS_EXPIRE_DATE_COLUMN = "ExpireDate";
	public string NEWS_PIC_COLUMN = "Pic";
	public string NEWS_LINK_COLUMN = "Link";

	public string OURGAMES_ORDER_COLUMN = "Order";
	public string OURGAMES_Title_COLUMN = "Title";
	// pic and link shared column

	public string GIFT_SEND_COLUMN = "GiftSend";
	public string GIFT_GET_COLUMN = "GiftGet";
	public string POKE_SEND_COLUMN = "PokeSend";
	public string POKE_GET_COLUMN = "PokeGet";
	public string POKE_CONTENT_COLUMN = "PokeContent";
	public string GIFT_REQ_SEND_COLUMN = "GiftReqSend";
	public string GIFT_REQ_GET_COLUMN = "GiftReqGet";

	ParseObject myData = new ParseObject("RaltariaScores");
	Dictionary<string, ParseObject> _cachedData = new Dictionary<string, ParseObject>();
	
	/// <summary>
	/// Upserts the score row for fbID. If no row matches, a new one is created with the ID, every
	/// score pair and the email; otherwise only the first matching row is overwritten. The callback
	/// runs when the save task completes, and its result is not inspected.
	/// </summary>
	public void UpdateScore(string tableName, string fbID, Dictionary<string, float> scorePairs, string email, UpdateSuccess callback){
		Debug.Log ("Email: " + email);
		
		var query = ParseObject.GetQuery(tableName)
			.WhereEqualTo(FACEBOOK_ID_COLUMN, fbID);
		
		query.FindAsync().ContinueWith(t => {
			IEnumerable<ParseObject> results = t.Result;
			
			// MoveNext on a fresh enumerator only tests for at least one row; the foreach below
			// enumerates again from the start.
			if (results.GetEnumerator().MoveNext()) {
				Debug.Log("Parse Record Found on Server!");
			} else {
				Debug.Log("Parse Record Not Found on Server. Creating a New Record on table " + tableName);
				ParseObject newData = new ParseObject(tableName);
				
				newData[FACEBOOK_ID_COLUMN] = fbID;
				foreach (KeyValuePair<string, float> pair in scorePairs){
					Debug.Log("Create Score pair: " + pair.Key + ":" + pair.Value);
					newData[pair.Key] = pair.Value;
				}
				newData[EMAIL_COLUMN] = email;
				newData.SaveAsync().ContinueWith((u) => {
					Debug.Log("Update Succeeded");
					callback();
				});
				return;
			}
			
			// loop should only execute once
			foreach (ParseObject obj in results) {
				Debug.Log(obj.ObjectId);
				
				obj[FACEBOOK_ID_COLUMN] = fbID;

				foreach (KeyValuePair<string, float> pair in scorePairs){
					Debug.Log("Score pair: " + pair.Key + ":" + pair.Value);
					obj[pair.Key] = pair.Value;
				}
				obj[EMAIL_COLUMN] = email;
				obj.SaveAsync().ContinueWith((u) => {
					Debug.Log("Update Succeeded");
					callback();
				});
				break;
			}
		});
	}
	
	/// <summary>
	/// Set before the query starts, so after the first call any later SendMyData on this instance
	/// returns immediately, whatever the query found.
	/// </summary>
	public bool _isMyDataSent = false;

	public void SendMyData(string tableName, string fbID, string data, UpdateSuccess callback)
	{
		Debug.Log ("Send my data");
		if (_isMyDataSent) 
			return;
		_isMyDataSent = true;
		var query = ParseObject.GetQuery(tableName)
			.WhereEqualTo(FACEBOOK_ID_COLUMN, fbID);
		query.FindAsync().ContinueWith(t => {
			IEnumerable<ParseObject> results = t.Result;
			
			// When a row already exists nothing is written and the callback is never invoked.
			if (results.GetEnumerator().MoveNext()) {
				Debug.Log("Parse Record Found on Server!");
			} else {
				Debug.Log("Parse Record Not Found on Server. Creating a New Record");
				ParseObject newData = new ParseObject(tableName);
				newData[FACEBOOK_ID_COLUMN] = fbID;
				newData[FACEBOOK_ME_COLUMN] = data;
				
				newData.SaveAsync().ContinueWith((u) => {
					Debug.Log("Update Succeeded");
					callback();
				});
				return;
			}
		});
	}
	
	/// <summary>
	/// State of one batched leaderboard request; a new oversized call to RetreiveAllLeaderBoard
	/// resets it, so only one batched request can be tracked at a time.
	/// </summary>
	List<string> _fbIDLeftList = new List<string>();
	List<LeaderboardRecord> _allResult = new List<LeaderboardRecord>();
	string _tableNameToRequest;
	List<string> _scoreNameToRequest;
	RetreiveSuccess _completeCallback;
	// constant N requests for total M users, is unmanageable, should use bin decomposition model locally
	public void RetreiveAllLeaderBoard(string tableName, List<string> fbIDs, List<string> scoreNameList, RetreiveSuccess callback){
		// Lists above the limit are copied into _fbIDLeftList and handed to
		// SplitLeaderboardRequest; lists at or below it query directly with WhereContainedIn. Each
		// returned row becomes one record holding every requested score name, with 0 where the row
		// lacks the column. For example, names {LV1, LV2} against a row with only LV1=12.5 give
		// {LV1:12.5, LV2:0}. IDs with no row produce no record, so the result can be shorter than
		// fbIDs, and its order follows the server.
		if (fbIDs.Count > MAX_USER_PER_QUERY){
			Debug.Log ("Request id list too large. Split request then combine.");
			_tableNameToRequest = tableName;
			_fbIDLeftList = new List<string>(fbIDs);
			_scoreNameToRequest = scoreNameList;
			_allResult.Clear ();
			_completeCallback = callback;
			SplitLeaderboardRequest();
			return;
		}
		Debug.Log ("Start retrieving...");
		var query = ParseObject.GetQuery(tableName)
			.WhereContainedIn<string>(FACEBOOK_ID_COLUMN, fbIDs.ToArray());

		query.FindAsync().ContinueWith(t => {
			IEnumerable<ParseObject> results = t.Result;
			List<LeaderboardRecord> returnValue = new List<LeaderboardRecord>();
			if (results == null) {
				Debug.LogError("error: result is null!");
			}
			foreach (ParseObject obj in results) {
				LeaderboardRecord newRecord = new LeaderboardRecord();
				obj.TryGetValue(FACEBOOK_ID_COLUMN, out newRecord.FacebookID);
				
				foreach (string scoreName in scoreNameList){
					if (obj.ContainsKey(scoreName)){
						float tempScore = 0f;
						obj.TryGetValue(scoreName, out tempScore);
						newRecord.scoreRecord[scoreName] = tempScore;
					}
					else {
						newRecord.scoreRecord[scoreName] = 0f;
					}
				}
				returnValue.Add(newRecord);
			}
			Debug.Log("Success callback: " + callback.Method.Name);
			callback(returnValue);
			
		});
	}

	// public for reuse snippet 
	public void SplitLeaderboardRequest(){
		// Takes the next batch of at most MAX_USER_PER_QUERY IDs off the front of _fbIDLeftList
		// and queries it with MergePartialRequestToList as the callback. Because the batch is
		// within the limit, RetreiveAllLeaderBoard takes its direct path instead of splitting
		// again. Example: 250 IDs give batches of 100, 100 and 50, leaving 150, 50 and 0 behind.
		Debug.Log ("SplitLeaderboardRequest");
		List<string> tempIDList;
		if (_fbIDLeftList.Count > MAX_USER_PER_QUERY){
			tempIDList = new List<string>(_fbIDLeftList.GetRange(0, MAX_USER_PER_QUERY));
			_fbIDLeftList.RemoveRange(0, MAX_USER_PER_QUERY);
		} 
		else {
			tempIDList = new List<string>(_fbIDLeftList);
			_fbIDLeftList.Clear();
		}
		RetreiveAllLeaderBoard(_tableNameToRequest, tempIDList, _scoreNameToRequest, MergePartialRequestToList);
	}
	
	/// <summary>
	/// Accumulates each batch into _allResult. When no IDs remain it passes the whole list to the
	/// stored callback; otherwise Invoke schedules the next batch by method name after 0.5 seconds.
	/// The list handed over is the _allResult field itself, which the next oversized request
	/// clears.
	/// </summary>
	public void MergePartialRequestToList(List<LeaderboardRecord> singleResult){
		Debug.Log ("MergePartialRequestToList");
		_allResult.AddRange(singleResult);
		if (_fbIDLeftList.Count == 0){
			Debug.Log ("all request complete.");
			_completeCallback(_allResult);
		} else {
			Debug.Log ("Partial request complete. " + _fbIDLeftList.Count + " left... Delay 0.2sec");
			Invoke ("SplitLeaderboardRequest", 0.5f);
		}
	}
	
	/// <summary>
	/// Returns every row of the table as NewsRecord entries with no date filtering. Because these
	/// are out parameters, the string.Empty initialisers of Pic and Link are always replaced by
	/// whatever TryGetValue assigns.
	/// </summary>
	public void RequestNews(string tableName, RetreiveNewsSuccess callback){
		Debug.Log ("RequestNews from " + tableName);
		List<NewsRecord> returnValue = new List<NewsRecord>();
		var query = ParseObject.GetQuery(tableName); 
		query.FindAsync().ContinueWith((t) => {
			Debug.Log ("RequestNews finish");
			Debug.Log("complete? " + t.IsCompleted);
			if (t == null || t.Result == null) {
				Debug.Log ("null result");
			} else {
				Debug.Log ("non null result");
			}
			IEnumerable<ParseObject> results = t.Result;
			if (results == null) {
				Debug.LogError("error: result is null!");
			}
			
			foreach (ParseObject obj in results) {
				NewsRecord newRecord = new NewsRecord();
				obj.TryGetValue(NEWS_START_DATE_COLUMN, out newRecord.StartDate);
				obj.TryGetValue(NEWS_EXPIRE_DATE_COLUMN, out newRecord.ExpireDate);
				obj.TryGetValue<string>(NEWS_PIC_COLUMN, out newRecord.Pic);
				obj.TryGetValue<string>(NEWS_LINK_COLUMN, out newRecord.Link);
				returnValue.Add(newRecord);
				Debug.Log("entry: " + newRecord.Pic);
			}
			if (callback != null){
				callback(returnValue);
			}
		});
	}


	/// <summary>
	/// Fetches all rows sorted ascending by the Order column; Pic and Link are read through the
	/// news column names, which hold the same column strings.
	/// </summary>
	public void RequestOurGames(string tableName, RetreiveOurGamesSuccess callback){
		Debug.Log ("RequestOurGames: " + tableName);
		List<OurGamesRecord> returnValue = new List<OurGamesRecord>();
		var query = ParseObject.GetQuery(tableName)
			.OrderBy (OURGAMES_ORDER_COLUMN); 
		query.FindAsync().ContinueWith(t => {
			Debug.Log ("RequestOurGames finish");
			IEnumerable<ParseObject> results = t.Result;
			if (results == null) {
				Debug.LogError("error: result is null!");
			}
			
			foreach (ParseObject obj in results) {
				OurGamesRecord newRecord = new OurGamesRecord();
				obj.TryGetValue<int>(OURGAMES_ORDER_COLUMN, out newRecord.Order);
				obj.TryGetValue<string>(OURGAMES_Title_COLUMN, out newRecord.Title);
				obj.TryGetValue<string>(NEWS_PIC_COLUMN, out newRecord.Pic);
				obj.TryGetValue<string>(NEWS_LINK_COLUMN, out newRecord.Link);
				returnValue.Add(newRecord);
				Debug.Log("entry: " + newRecord.Title);
			}
			if (callback != null){
				callback(returnValue);
			}
		});
	}

	/// <summary>
	/// Loads the caller's row and converts each stored ID list into records. Send and request-send
	/// lists fill receiver, get lists fill sender, and GiftRecord.type stays 0 since no column
	/// supplies it. The callback gets null when the lookup faults, is cancelled or returns no data.
	/// </summary>
	public void RequestServerMessageList(string tableName, string myID, RetreiveServerMessageListSuccess callback){
		Debug.Log ("Request message list: use class " + tableName + ", from user " + myID);

		var query = ParseObject.GetQuery(tableName)
			.WhereEqualTo(FACEBOOK_ID_COLUMN, myID);
		query.FirstAsync().ContinueWith( t => {
			ParseObject myData;
			if (t.IsFaulted || t.IsCanceled) 
				myData = null;
			else
				myData = t.Result;
		
			if (myData != null && myData.IsDataAvailable) {
				ServerMessageRecord returnData = new ServerMessageRecord();
				Debug.Log("Parse Record Found on Server!");
				
				List<object> giftSendList;
				myData.TryGetValue(GIFT_SEND_COLUMN, out giftSendList);	
				List<object> giftGetList;
				myData.TryGetValue(GIFT_GET_COLUMN, out giftGetList);
				List<object> pokeSendList;
				myData.TryGetValue(POKE_SEND_COLUMN, out pokeSendList);
				List<object> pokeGetList;
				myData.TryGetValue(POKE_GET_COLUMN, out pokeGetList);
				List<object> pokeContentList;
				myData.TryGetValue(POKE_CONTENT_COLUMN, out pokeContentList);
				List<object> giftReqSendList;
				myData.TryGetValue(GIFT_REQ_SEND_COLUMN, out giftReqSendList);	
				List<object> giftReqGetList;
				myData.TryGetValue(GIFT_REQ_GET_COLUMN, out giftReqGetList);
				
				if (giftSendList != null){
					for (int i = 0; i < giftSendList.Count; ++ i){
						Debug.Log ("Gift to: " + giftSendList[i].ToString ());
						GiftRecord newRecord = new GiftRecord();
						newRecord.receiver = giftSendList[i].ToString ();
						returnData.giftSend.Add (newRecord);
					}
				}
				else {
					Debug.Log ("No gift send record!");
				}
				
				if (giftGetList != null){
					for (int i = 0; i < giftGetList.Count; ++ i){
						Debug.Log ("Gift from: " + giftGetList[i].ToString ());
						GiftRecord newRecord = new GiftRecord();
						newRecord.sender = giftGetList[i].ToString ();
						returnData.giftGet.Add (newRecord);
					}
				}
				else {
					Debug.Log ("Empty gift box!");
				}

				if (giftReqSendList != null){
					for (int i = 0; i < giftReqSendList.Count; ++ i){
						Debug.Log ("Gift req to: " + giftReqSendList[i].ToString ());
						GiftRecord newRecord = new GiftRecord();
						newRecord.receiver = giftReqSendList[i].ToString ();
						returnData.giftReqSend.Add (newRecord);
					}
				}
				else {
					Debug.Log ("No gift send record!");
				}
				
				if (giftReqGetList != null){
					for (int i = 0; i < giftReqGetList.Count; ++ i){
						Debug.Log ("Gift req from: " + giftReqGetList[i].ToString ());
						GiftRecord newRecord = new GiftRecord();
						newRecord.sender = giftReqGetList[i].ToString ();
						returnData.giftReqGet.Add (newRecord);
					}
				}
				else {
					Debug.Log ("Empty gift box!");
				}
				
				if (pokeSendList != null){
					for (int i = 0; i < pokeSendList.Count; ++ i){
						Debug.Log ("poke to: " + pokeSendList[i].ToString ());
						PokeRecord newRecord = new PokeRecord();
						newRecord.receiver = pokeSendList[i].ToString ();
						returnData.pokeSend.Add (newRecord);
					}
				}
				else {
					Debug.Log ("Empty poke send!");
				}
				
				// PokeGet and PokeContent are parallel lists written together by PokeUser, so
				// index i pairs a sender with its content; e.g. PokeGet [a, b] and PokeContent [3,
				// 7] give pokes (a, 3) and (b, 7). Each content entry is parsed back from the
				// string PokeUser stored.
				if (pokeGetList != null){
					for (int i = 0; i < pokeGetList.Count; ++ i){
						Debug.Log ("poke from: " + pokeGetList[i].ToString () + 
						           ", content: " + pokeContentList[i].ToString ());
						PokeRecord newRecord = new PokeRecord();
						newRecord.sender = pokeGetList[i].ToString();
						newRecord.content = int.Parse (pokeContentList[i].ToString ());
						returnData.pokeGet.Add (newRecord);
					}
				}
				else {
					Debug.Log ("Empty gift box!");
				}

				if (callback != null){
					callback(returnData);
				}
				
			} else {
				Debug.LogError("Unknown id!");
				if (callback != null){
					callback(null);
				}
			}
		});
	}
	
	/// <summary>
	/// Claims one gift from fromID by removing its first occurrence from the caller's GiftGet list,
	/// e.g. [x, y, x] becomes [y, x]. The save is started but not awaited, so callback(true) can
	/// arrive before the server has the change. The callback gets false for a missing row, an empty
	/// list or no gift from that sender.
	/// </summary>
	public void GetGiftFromUser(string tableName, string myID, string fromID, RetreiveGiftSuccess callback){
		Debug.Log ("Try to get gift of user " + myID + " from  " + fromID);

		var query = ParseObject.GetQuery(tableName)
			.WhereEqualTo(FACEBOOK_ID_COLUMN, myID);
		query.FirstAsync().ContinueWith(t => {
			ParseObject myData = t.IsFaulted || t.IsCanceled ? null : t.Result;
		
			if (myData != null) {
				Debug.Log("Parse Record Found on Server!");
				List<object> giftGetList;
				myData.TryGetValue(GIFT_GET_COLUMN, out giftGetList);	
				bool isGot = false;
				
				if (giftGetList == null || giftGetList.Count == 0){
					Debug.LogError ("Error: empty gift list");
				} else {
					int fromIndex = giftGetList.IndexOf (fromID);
					if (fromIndex < 0){
						Debug.LogError ("Error: gift from " + fromID + " not found.");
					} else {
						Debug.Log ("Get gift success. Deleting claimed gift");
						giftGetList.RemoveAt(fromIndex);
						myData[GIFT_GET_COLUMN] = giftGetList;
						myData.SaveAsync();
						isGot = true;
					}
				}
				
				
				if (callback != null){
					callback(isGot);
				}
				
			} else {
				if (callback != null){
					callback(false);
				}
			}
		});
	}
	
	
	
	/// <summary>
	/// Records a gift from myID to receiverID on both rows. receiverID is appended to the sender's
	/// GiftSend and that row is saved; only then is the receiver's row fetched and given myID in
	/// GiftGet. The callback receives one GiftRecord after the receiver save is started. It is
	/// never called on a self-send, an existing GiftSend entry, or a missing row on either side.
	/// </summary>
	public void SendGiftToUser(string tableName, string myID, string receiverID, SendGiftSuccess callback){
		Debug.Log ("SendGiftToUser: use class " + tableName + ", from user " + myID);
		if (string.Compare (myID, receiverID) == 0){
			Debug.LogError ("You can't send gift to yourself.");
			return;
		}

		var query = ParseObject.GetQuery(tableName)
			.WhereEqualTo(FACEBOOK_ID_COLUMN, myID);
		query.FirstAsync().ContinueWith(t => {
			ParseObject _parseObj = t.IsFaulted || t.IsCanceled ? null : t.Result;
		
			if (_parseObj != null) {
				Debug.Log("Parse Record Found on Server!");
				
				List<object> giftSendList;
				_parseObj.TryGetValue(GIFT_SEND_COLUMN, out giftSendList);

				Debug.Log ("Get send record for user");
				// disallow multi-send
				if (giftSendList == null || !giftSendList.Contains (receiverID)){
					Debug.Log ("Has not sent to ID " + receiverID + " yet. Now sending...");
					_parseObj.AddToList(GIFT_SEND_COLUMN, receiverID);
						
					_parseObj.SaveAsync().ContinueWith(t2 => {
						
						// set receiving record of the other side 
						ParseObject _receiverObj;
						var query2 = ParseObject.GetQuery(tableName)
							.WhereEqualTo(FACEBOOK_ID_COLUMN, receiverID);
						query2.FirstAsync().ContinueWith(t3 => {
							_receiverObj = t3.IsFaulted || t3.IsCanceled ? null : t3.Result;
							if (_receiverObj != null){
								Debug.Log ("Writing receiving record");
								_receiverObj.AddToList(GIFT_GET_COLUMN, myID);
								
								_receiverObj.SaveAsync();
								if (callback != null) callback(new List<GiftRecord> { new GiftRecord { sender = myID, receiver = receiverID } });
							} else {
								Debug.LogError ("Error: receiver " + receiverID + " not found!");
							}
						});
					});
					
				} else {
					Debug.Log ("Has already sent to ID " + receiverID + " today. Do nothing.");
				}
			} else {
				Debug.Log("Parse Record Not Found on Server.");
			}
		});
	}

	/// <summary>
	/// Queues a poke through CheckAndSetColumn, appending myID to the target's PokeGet and the
	/// content as a string to PokeContent in the same save, so their indexes stay paired for
	/// RequestServerMessageList.
	/// </summary>
	public void PokeUser(string tableName, string myID, string targetID, int pokeContent, RetreiveGiftSuccess callback){
		Dictionary<string, string> updateList = new Dictionary<string, string> ();
		updateList[POKE_GET_COLUMN] = myID;
		updateList[POKE_CONTENT_COLUMN] = pokeContent.ToString ();
		CheckAndSetColumn(tableName, myID, targetID, POKE_SEND_COLUMN, updateList, callback);
	}
	
	/// <summary>
	/// Records a gift request: the target goes into the caller's GiftReqSend and the caller's ID
	/// into the target's GiftReqGet.
	/// </summary>
	public void ReqGiftFromUser(string tableName, string myID, string targetID, RetreiveGiftSuccess callback){
		Dictionary<string, string> updateList = new Dictionary<string, string> ();
		updateList[GIFT_REQ_GET_COLUMN] = myID;
		CheckAndSetColumn(tableName, myID, targetID, GIFT_REQ_SEND_COLUMN, updateList, callback);
	}

	/// <summary>
	/// Shared send routine: it refuses a self-target, then appends targetID to checkColumn on the
	/// caller's row unless it is already present, saves, and afterwards appends every setColumn
	/// pair to the target's row. The callback reports true only after the target save is started;
	/// every other outcome reports false. Because the caller's row is saved before the target is
	/// looked up, a missing target still leaves targetID in checkColumn, and a repeat call then
	/// reports false.
	/// </summary>
	public void CheckAndSetColumn(string tableName, string myID, string targetID, string checkColumn, Dictionary<string, string> setColumn, RetreiveGiftSuccess callback){
		Debug.Log ("CheckAndSetColumn: use class " + tableName + ", from user " + myID);
		if (string.Compare (myID, targetID) == 0){
			Debug.LogError ("You can't send gift to yourself.");
			if (callback != null) {
				callback(false);
			}
			return;
		}
		
		var query = ParseObject.GetQuery(tableName)
			.WhereEqualTo(FACEBOOK_ID_COLUMN, myID);
		query.FirstAsync().ContinueWith(t => {
			ParseObject _parseObj = t.IsFaulted || t.IsCanceled ? null : t.Result;
			
			if (_parseObj != null) {
				Debug.Log("Parse Record Found on Server!");
				
				List<object> sendList;
				// sendList stays null when the column has never been written, which counts as not
				// yet sent.
				_parseObj.TryGetValue(checkColumn, out sendList);
				
				Debug.Log ("Get send record for user");
				// disallow multi-send
				if (sendList == null || !sendList.Contains (targetID)){
					Debug.Log ("Has not sent to ID " + targetID + " yet. Now sending...");
					_parseObj.AddToList(checkColumn, targetID);
					
					_parseObj.SaveAsync().ContinueWith(t2 => {
						// set receiving record of the other side 
						ParseObject _receiverObj;
						var query2 = ParseObject.GetQuery(tableName)
							.WhereEqualTo(FACEBOOK_ID_COLUMN, targetID);
						query2.FirstAsync().ContinueWith(t3 => {
							_receiverObj = t3.IsFaulted || t3.IsCanceled ? null : t3.Result;
							if (_receiverObj != null){
								Debug.Log ("Writing receiving record");
								foreach (KeyValuePair<string, string> pair in setColumn){
									_receiverObj.AddToList(pair.Key, pair.Value);
								}
								_receiverObj.SaveAsync();
								if (callback != null) {
									callback(true);
								}
							} else {
								Debug.LogError ("Error: receiver " + targetID + " not found!");
								if (callback != null) {
									callback(false);
								}
							}
						});
					});
				} else {
					Debug.Log ("Has already sent to ID " + targetID + " today. Do nothing.");
					if (callback != null) {
						callback(false);
					}
				}
			} else {
				Debug.Log("Parse Record Not Found on Server.");
				if (callback != null) {
					callback(false);
				}
			}
		});
	}
}
