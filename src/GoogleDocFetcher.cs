/*
 * Fetches game design tables from a spreadsheet web service and loads them into the matching data
 * centers. GetData builds a GET request for the selected sheet type, and HandleWWW waits for it,
 * deserializes the JSON array into the data center the type selects and reports through
 * onGetDataFinished. GetAllData chains requests by hooking GetNextData into that callback and
 * walking the enum in declaration order until All. In the editor, ticking goUpdate or goCommit in
 * the inspector triggers one fetch or one commit on the next Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

[ExecuteInEditMode]
public class GoogleDocFetcher : MonoBehaviour {
	public delegate void OnGetDataFinished (bool isSuccessed);
	public delegate void OnGetAllDataFinished (bool isSuccessed);
	
	/// <summary>
	/// Declaration order matters: GetNextData walks these by integer value, and All ends the walk.
	/// </summary>
	public enum ESheetType {
		BodyData,
		Food,
		FoodPack,
		FoodPackPattern,
		FoodPackPatternProgression,
		LevelData,
		Soil,
		Environment,
		Treasure,
		MoldStages,
		Item,
		Shop,
		Title,
		FoodPackProgression,
		Localization,
		Tutorial,
		All,
	}
	
	public OnGetDataFinished onGetDataFinished;
	public OnGetAllDataFinished onGetAllDataFinished;
	
	private static GoogleDocFetcher _instance;
	public static GoogleDocFetcher Instance {
		get {
			return _instance;
		}
	}
	
	public GoogleDocFetcher.ESheetType type;
	
	public UnityDataConnector conn;
	public bool goUpdate;
	public bool goCommit;
	
	public BodyDataCenter bodyDataCenter;
	public FeedDataCenter foodDataCenter;
	public FeedPackDataCenter foodpackDataCenter;
	public BribelixDataCenter bribelixDataCenter;
	public SoilDataCenter soilDataCenter;
	public EnvironmentDataCenter environmentDataCenter;
	public TreasureDataCenter treasureDataCenter;
	public MoldDataCenter moldDataCenter;
	public ShopDataCenter shopDataCenter;
	public ItemDataCenter itemDataCenter;
	public NewShopDataCenter newShopDataCenter;
	public TitleDataCenter titleDataCenter;
	public FoodPackProgressionDataCenter foodLevelDataCenter;
	public FoodpackPatternDataCenter foodPackPatternDataCenter;
	public LocalizationManager localizationManager;
	public TutorialDataCenter tutorialDataCenter;
	
	void Awake () {
		if(_instance == null){
			_instance = this;
		}
	}
	
	#region monohaviours
	// Update is called once per frame
	[ExecuteInEditMode]
	void Update () {
		// Each flag is cleared before use so a request fires once per tick of the flag.
		if(goUpdate){
			goUpdate = false;
			GetData();
		}
		
		if(goCommit){
			goCommit = false;
			SetData();	
		}
	}
	#endregion

	#region Datacenter methods
	[ExecuteInEditMode]
	public void GetData ()
	{		
		// The query carries the connection's spreadsheet id and password, the sheet named by the
		// enum's text, and the action.
		string requestUrl = conn.webServiceUrl + "?ssid=" + conn.spreadsheetId + "&sheet=" + type + "&pass=" + conn.password + "&action=GetData";
		
		Debug.Log("Connecting to webservice on " + conn.webServiceUrl + ", sheet: " + type);
		
		WWW doc = new WWW(requestUrl);
		StartCoroutine(HandleWWW(doc));
	}

	IEnumerator HandleWWW (WWW theWWW)
	{
		// Yielding the WWW suspends the coroutine until the download completes.
		if(!theWWW.isDone){
			yield return theWWW;
		}
		
		// On an error no data center changes and listeners get false.
		if(!string.IsNullOrEmpty(theWWW.error)){
			Debug.Log("WWW failed: " + theWWW.error);
			
			if(onGetDataFinished != null){
				onGetDataFinished(false);
			}
		}else{
			
			Debug.Log("Data: " + theWWW.text);
			// Each branch replaces the target's list wholesale; some targets also rebuild their
			// derived data right away.
			switch (type) {
			case ESheetType.BodyData:
				bodyDataCenter.BodyDataList = new List<BodyData> (JsonConvert.DeserializeObject<BodyData[]> (theWWW.text));
				bodyDataCenter.ConvertToGameData ();
				break;
				
			case ESheetType.Food:
				foodDataCenter.FeedDataList = new List<FeedData> (JsonConvert.DeserializeObject<FeedData[]> (theWWW.text));
				foodDataCenter.ConvertToGameData ();
				break;
				
			case ESheetType.FoodPack:
				foodpackDataCenter.feedPackList = new List<FeedPackData> (JsonConvert.DeserializeObject<FeedPackData[]> (theWWW.text));
				foodpackDataCenter.ConvertToGameData ();
				break;
				
			case ESheetType.LevelData:
				bribelixDataCenter.bribelixLevel.levelDataList = new List<LevelData> (JsonConvert.DeserializeObject<LevelData[]> (theWWW.text));
				break;
				
			case ESheetType.Environment:
				environmentDataCenter.environmentDataList = new List<EnvironmentData> (JsonConvert.DeserializeObject<EnvironmentData[]> (theWWW.text));
				environmentDataCenter.RefreshData ();
				break;
				
			case ESheetType.Soil:
				soilDataCenter.soilDataList = new List<SoilData> (JsonConvert.DeserializeObject<SoilData[]> (theWWW.text));
				break;
				
			case ESheetType.Treasure:
				treasureDataCenter.treasureDataList = new List<TreasureData> (JsonConvert.DeserializeObject<TreasureData[]> (theWWW.text));
				break;
				
			case ESheetType.MoldStages:
				moldDataCenter.dataList = new List<MoldData> (JsonConvert.DeserializeObject<MoldData[]> (theWWW.text));
				break;
				
			case ESheetType.Item:
				itemDataCenter.itemDataList = new List<ItemData> (JsonConvert.DeserializeObject<ItemData[]> (theWWW.text));
				break;
				
			case ESheetType.Shop:
				newShopDataCenter.shopDataList = new List<NewShopData> (JsonConvert.DeserializeObject<NewShopData[]> (theWWW.text));
				break;
				
			case ESheetType.Title:
				titleDataCenter.titleDataList = new List<TitleData> (JsonConvert.DeserializeObject<TitleData[]> (theWWW.text));
				break;
				
			case ESheetType.FoodPackProgression:
				foodLevelDataCenter.dataList = new List<FoodPackProgressionData> (JsonConvert.DeserializeObject<FoodPackProgressionData[]> (theWWW.text));
				break;
				
			case ESheetType.FoodPackPattern:
				foodPackPatternDataCenter.rawData = new List<FoodpackSubPatternDataRaw> (JsonConvert.DeserializeObject<FoodpackSubPatternDataRaw[]> (theWWW.text));
				break;
				
			case ESheetType.FoodPackPatternProgression:
				foodPackPatternDataCenter.levelProgression = new List<FoodpackPatternProgressionData> (JsonConvert.DeserializeObject<FoodpackPatternProgressionData[]> (theWWW.text));
				break;
				
			case ESheetType.Localization:
				List<LocalizationRow> _textRow = new List<LocalizationRow> (JsonConvert.DeserializeObject<LocalizationRow[]> (theWWW.text));
				localizationManager.SetText(_textRow);
				break;
				
			case ESheetType.Tutorial:
				tutorialDataCenter.rawDataList = new List<TutorialRawData> (JsonConvert.DeserializeObject<TutorialRawData[]> (theWWW.text));
				tutorialDataCenter.ProcessRawData();
				break;
			}
			
			// Success is reported only after the data center has been updated.
			if(onGetDataFinished != null){
				onGetDataFinished(true);
			}
		}
	}
	
	public void GetAllData ()
	{
		type = ESheetType.BodyData;
		// Clearing the callback drops any other listeners, so only GetNextData reacts during the
		// chain.
		onGetDataFinished = null;
		onGetDataFinished += GetNextData;
		
		GetData();
	}
	
	public void GetNextData (bool isSuccessed)
	{
		// The chain advances whether or not the previous fetch succeeded, since isSuccessed is not
		// read.
		int nextIndex = ((int) type) + 1;
		if(nextIndex < (int) ESheetType.All){
			type = (ESheetType) nextIndex;
			// Environment and Treasure are adjacent, so after Soil the next fetch is MoldStages.
			while(type == ESheetType.Treasure || type == ESheetType.Environment){
				type = (ESheetType) (((int) type) + 1);
			}
			GetData();
		}else{
			// After the last sheet the hook is removed and onGetAllDataFinished always reports
			// true.
			onGetDataFinished -= GetNextData;
			if(onGetAllDataFinished != null){
				onGetAllDataFinished(true);	
			}
		}
	}
	
	[ExecuteInEditMode]
	public void SetData ()
	{
		// Same request shape as GetData, with the SetData action.
		string requestUrl = conn.webServiceUrl + "?ssid=" + conn.spreadsheetId + "&sheet=" + type + "&pass=" + conn.password + "&action=SetData";
		
		Debug.Log("Sending data:\n" + conn.webServiceUrl + ", sheet: " + type);
		
		WWW setData = new WWW(requestUrl);
	}
	#endregion
}
