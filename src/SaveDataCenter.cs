/*
 * Saves game state to a JSON file in Application.persistentDataPath and restores it. Save gathers
 * collection, body, dynamic game data, tutorial progress and settings into one Hashtable under
 * fixed keys, then SaveFile stamps it and serializes it. Load reads the text and defers parsing by
 * LOAD_DELAY seconds. DelayedLoad then computes the seconds since the save and applies each
 * section in a set order. PreloadSavedData only reads a few values without applying them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public class SaveDataCenter : MonoBehaviour
{
	public delegate void OnLoadComplete();
	public delegate void OnPreLoadComplete();

    /// <summary>
    /// The seconds Load waits, through Invoke, before DelayedLoad parses the text.
    /// </summary>
    private const float LOAD_DELAY = 0.5f;
	/// <summary>
	/// Begins with a slash because it is appended directly to persistentDataPath.
	/// </summary>
	public static string SAVE_FILENAME =  "/Save.txt";
	public OnLoadComplete onLoadComplete = null;
	public OnPreLoadComplete onPreloadComplete = null;
	public GameObject loadingObj = null;
	public bool isAutoLoading = true;
	[HideInInspector]
	public bool isLoaded = false;

	private static SaveDataCenter _instance;
	/// <summary>
	/// Shared by the save and load paths. After parsing, loaders turn each value back into text and
	/// deserialize it into its own type.
	/// </summary>
	private Hashtable _saveDataTable = new Hashtable();

	/// <summary>
	/// Raw JSON kept between Load or LoadFromString and DelayedLoad.
	/// </summary>
	private string _saveFileContent = string.Empty;

	public static SaveDataCenter Instance
	{
		get	
		{
			return SaveDataCenter._instance;
		}
	}

	public bool isTestingSave = false;
	public bool isTestingLoad = false;

	/// <summary>
	/// CheckAndSave does nothing while this is true. UnlockSave, invoked five seconds after a
	/// CheckAndSave save, sets it to false.
	/// </summary>
	public bool _isSaveLocked = false;

    void Awake()
    {
        if(_instance == null)
            _instance = this;
    }

	// Use this for initialization
	void Start () 
	{
		if(isAutoLoading){
			Load();
		}
	}

	/// <summary>
	/// Each inspector toggle is cleared before it acts, so it triggers one save or load.
	/// </summary>
	void Update(){
		if(isTestingSave){
			isTestingSave = false;
			Save();
		}
		if(isTestingLoad){
			isTestingLoad = false;
			Load();
		}
	}

	/// <summary>
	/// Saves only once DelayedLoad has set isLoaded, so the file is not written before state has
	/// been restored.
	/// </summary>
	void OnApplicationQuit () {
		if(isLoaded){
			Save();
		}
	}
	
	void OnApplicationPause ()
	{
		if(isLoaded){
			CheckAndSave();
		}
	}

	public void CheckAndSave(){
		if(_isSaveLocked)
			return;
		// Skips saving until the body controller is initialized and the spawn controller is
		// running.
		if( BodyController.Instance == null || !BodyController.Instance.isInitialized || FeedSpawnController.Instance == null || !FeedSpawnController.Instance.isRunning){
			return;
		}
		Save();
		Invoke("UnlockSave", 5f);
		
	}
	
	public void UnlockSave(){
		_isSaveLocked = false;
	}

	/// <summary>
	/// Stops at the first section that returns false, and the file is not written then. Every
	/// section method shown returns true.
	/// </summary>
	public bool Save()
	{
		if(!SaveCollection()){
			Debug.LogError("Save colleciton data failed");
			return false;
		}

		if(!SaveBody()){
			Debug.LogError("Save body data failed");
			return false;
		}

		if(!SaveBribelixDynamic()){
			Debug.LogError("Save bribelix dynamic data failed");
			return false;
		}

		if(!SaveTutorialProgress()){
			return false;
		}

		if(!SaveSettings()){
			return false;
		}

		SaveFile();

		return true;
	}

    /// <summary>
    /// Gathers the same sections as Save but returns the JSON without writing it. It returns an
    /// empty string on failure.
    /// </summary>
    public string SaveToString()
    {
        if (!SaveCollection())
        {
            Debug.LogError("Save colleciton data failed");
            return string.Empty;
        }

        if (!SaveBody())
        {
            Debug.LogError("Save body data failed");
            return string.Empty;
        }

        if (!SaveBribelixDynamic())
        {
            Debug.LogError("Save bribelix dynamic data failed");
            return string.Empty;
        }

        if (!SaveTutorialProgress())
        {
            return string.Empty;
        }

        if (!SaveSettings())
        {
            return string.Empty;
        }

        return SaveFile(false);
    }

	/// <summary>
	/// Unlike Load, this parses at once, with no delay and no file check.
	/// </summary>
	public void LoadFromString(string data){
        _saveFileContent = data;
        DelayedLoad();
	}

	/// <summary>
	/// Stores only the collection's keys. LoadCollection rebuilds each value with
	/// GetDataFromBodyID.
	/// </summary>
	private bool SaveCollection(){
		string[] codes = new string[CollectionController.Instance.BodydataCollection.Count];
		CollectionController.Instance.BodydataCollection.Keys.CopyTo(codes,0);
		List<string> result = new List<string>(codes);
		_saveDataTable["Collection"] = result;
		return true;
	}

	private bool SaveBody()
	{
		_saveDataTable["Body"] = BodyController.Instance.ToDynamicList();
		return true;
	}

	private bool SaveBribelixDynamic(){
		_saveDataTable["BribelixDynamicData"] = GameDataCenter.Instance.BribelixData.bribelixDynamic.data;

		return true;
	}

	private bool SaveTutorialProgress(){
		_saveDataTable["TutorialProgress"] = TutorialController.Instance.tutorialProgress;
		return true;
	}

	private bool SaveSettings(){
		_saveDataTable["isSoundMute"] = AudioManager.Instance.isSoundMute;
		_saveDataTable["isMusicMute"] = AudioManager.Instance.isMusicMute;
		_saveDataTable["RateUsPressed"] = RateReminder.Instance.isRateusPressed;
		return true;
	}

    private string SaveFile(bool save = true)
	{
		// DelayedLoad reads this timestamp back to compute how long the game was away.
		_saveDataTable["TimeStamp"] = System.DateTime.Now;
		string filePath = Application.persistentDataPath + SAVE_FILENAME;
		// ReferenceLoopHandling.Ignore skips self-referencing members instead of throwing during
		// serialization.
		string content = JsonConvert.SerializeObject(_saveDataTable,Formatting.None,
                                                     new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
		Debug.Log("Save file to: " + filePath);
        if(save)
		    File.WriteAllText(filePath,content);
        return content;
	}

 	/// <summary>
 	/// Load only queues DelayedLoad, so StartGame runs about LOAD_DELAY seconds before saved data
 	/// is applied.
 	/// </summary>
 	public void LoadThenStart(){
        if (loadingObj != null)
        {
            loadingObj.SetActive(true);
        }
		Load();
		GameDataCenter.Instance.BribelixData.StartGame(false);
	}

	/// <summary>
	/// Returns true once parsing is queued, not when data is applied. If no file exists, the table
	/// is left cleared.
	/// </summary>
	public bool Load()
	{
		_saveDataTable.Clear();

		if(!File.Exists(Application.persistentDataPath + SAVE_FILENAME)){
			Debug.LogError("Save file doesn't exist!");
            return false;
		}

		
		_saveFileContent = File.ReadAllText(Application.persistentDataPath + SAVE_FILENAME);

		Invoke("DelayedLoad", LOAD_DELAY);


		return true;
	}

    /// <summary>
    /// Parses into the table at once without applying anything. Used by PreloadSavedData.
    /// </summary>
    public void LoadWithoutStart()
    {
        _saveDataTable.Clear();

        if (!File.Exists(Application.persistentDataPath + SAVE_FILENAME))
        {
            Debug.LogError("Save file doesn't exist!");
            return;
        }

        _saveFileContent = File.ReadAllText(Application.persistentDataPath + SAVE_FILENAME);
        _saveDataTable = JsonConvert.DeserializeObject<Hashtable>(_saveFileContent);
    }

	public void DelayedLoad(){
		Debug.Log("Continue to load data: " + _saveFileContent);
		_saveDataTable = JsonConvert.DeserializeObject<Hashtable>(_saveFileContent);
		Debug.Log("Load data saved@" + _saveDataTable["TimeStamp"]);

		// A save at 10:00:00 loaded at 10:05:30 gives 330 seconds, passed to body and shop renting
		// restore.
		System.TimeSpan span = System.DateTime.Now - (System.DateTime)_saveDataTable["TimeStamp"];

		_timeDifferenceToSave = (float)span.TotalSeconds;
		Debug.Log("_timeDifferenceToSave: " + _timeDifferenceToSave);

        // Dynamic data loads first because later steps and LoadCheck read it. Loader results are
        // ignored, so each step runs even if an earlier one returned false.
        LoadBribelixDynamic();
		LoadCollection();
		LoadBody();
        LoadTutorialProgress();
        LoadSettings();

        LoadCheck();

		if(onLoadComplete != null){
			onLoadComplete();
		}
		if(loadingObj != null){
			loadingObj.SetActive(false);
		}
		// Blocks input for two seconds after the restore.
		InputController.Instance.LockInput(2f);
		GameDataCenter.Instance.BribelixData.bribelixDynamic.Refresh();
		isLoaded = true;
	}

	private bool LoadCollection()
	{
		if(!_saveDataTable.ContainsKey("Collection") || _saveDataTable["Collection"] == null){
			Debug.LogError("Unknown key: Collection");
			return false;
		}
        Debug.Log(_saveDataTable["Collection"].ToString());

		List<string> newId = JsonConvert.DeserializeObject<List<string>>(_saveDataTable["Collection"].ToString());

        if (newId == null)
        {
            Debug.Log("newId is null!");
        }
        else
        {
            Debug.Log("new iD: " + newId.Count);
        }

		// The collection is emptied and rebuilt only from saved ids.
		CollectionController.Instance.BodydataCollection.Clear();

		for(int i=0;i<newId.Count;i++){
			Debug.Log("Restore collection id = " + newId[i]);
			CollectionController.Instance.BodydataCollection[ newId[i] ] = GameDataCenter.Instance.BodyData.GetDataFromBodyID( newId[i] );
		}

		CollectionController.Instance.Refresh();

		return true;
	}

	private float _timeDifferenceToSave = 0f;

	private bool LoadBody()
	{
		if(!_saveDataTable.ContainsKey("Body") || _saveDataTable["Body"] == null){
			Debug.LogError("Unknown key: body");
			return false;
		}

		// The ground is initialized before bodies are restored onto it.
		GroundController.Instance.Initialize();

		List<BodyDynamicData> bodyDynaicData = JsonConvert.DeserializeObject<List<BodyDynamicData>>(_saveDataTable["Body"].ToString());
		for(int i=0;i<bodyDynaicData.Count;i++){
			Debug.Log("Load dynamic body: " + bodyDynaicData[i].ID);
		}
		BodyController.Instance.LoadFromDynamicList(bodyDynaicData, _timeDifferenceToSave);

		LengthLabelLevelUpTween.Instance.RefreshLength();
		return true;
	}

	private bool LoadBribelixDynamic(){
		if(!_saveDataTable.ContainsKey("BribelixDynamicData") || _saveDataTable["BribelixDynamicData"] == null){
			Debug.LogError("Unknown key: BribelixDynamicData");
			return false;
		}

		// Read before the next line replaces the whole data object.
		string signedInId = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.uniqueId;
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data = JsonConvert.DeserializeObject<BribelixDynamicData>(_saveDataTable["BribelixDynamicData"].ToString());
		// A save begun as a new game holds no id: the one signed in at this start is kept.
		if(string.IsNullOrEmpty(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.uniqueId))
			GameDataCenter.Instance.BribelixData.bribelixDynamic.data.uniqueId = signedInId;

		GameDataCenter.Instance.BribelixData.bribelixDynamic.Refresh();

		HudController.Instance.SetMaxSlotCount(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxGrowingBody);

		GameDataCenter.Instance.NewShopData.ParseShopBoughtItemRecord();

		// Uses _timeDifferenceToSave, which DelayedLoad sets before calling this.
		GameDataCenter.Instance.NewShopData.ParseShopItemRentingRecord(_timeDifferenceToSave);


		return true;


	}

    private bool LoadTutorialProgress()
    {
		TutorialController.Instance.tutorialProgress = JsonConvert.DeserializeObject<int>( _saveDataTable["TutorialProgress"].ToString() );
        Debug.Log("LoadTutorialProgress: " + TutorialController.Instance.tutorialProgress);
        return true;
    }

	private bool LoadSettings(){
		// The stored booleans come back through their text, such as "True", which
		// Convert.ToBoolean parses. Each mute is applied before the buttons refresh.
		AudioManager.Instance.isSoundMute = System.Convert.ToBoolean(_saveDataTable["isSoundMute"].ToString());
		AudioManager.Instance.MuteSound(AudioManager.Instance.isSoundMute);

		AudioManager.Instance.isMusicMute = System.Convert.ToBoolean(_saveDataTable["isMusicMute"].ToString());
		AudioManager.Instance.MuteMusic(AudioManager.Instance.isMusicMute);

		OptionController.Instance.RefreshAudioButtonStates();

		RateReminder.Instance.isRateusPressed = System.Convert.ToBoolean(_saveDataTable["RateUsPressed"].ToString());
		return true;
	}

    private bool LoadCheck(){
        // check if length > lock limit, unlock research & collection
        if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord > TutorialController.LOCK_MENU_UNTIL){
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isCollectionLocked = false;
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isResearchLocked = false;
        }

		return true;
	}


	// used only at start, only get important info but do not trigger actuall load
	public PreloadData PreloadSavedData(){
        // Missing keys leave dynamicData null and tutorialProgress 0. onPreloadComplete fires even
        // when no file exists.
        LoadWithoutStart();
		PreloadData output = new PreloadData();

		if(_saveDataTable != null){
			if(_saveDataTable.ContainsKey("BribelixDynamicData")) {
				output.dynamicData = JsonConvert.DeserializeObject<BribelixDynamicData>(_saveDataTable["BribelixDynamicData"].ToString());
			}
			if(_saveDataTable.ContainsKey("TutorialProgress")){
				output.tutorialProgress = JsonConvert.DeserializeObject<int>( _saveDataTable["TutorialProgress"].ToString() );
			}
		}

        if (onPreloadComplete != null)
        {
            onPreloadComplete();
        }
        
		return output;
	}

	/// <summary>
	/// Builds "g", then 32 hex digits of a new GUID, then the ticks as 16 hex digits, then a
	/// two-digit hex value of (GUID-text hash + ticks) mod 256. The ID is stored in dynamic data
	/// and saved at once.
	/// </summary>
	public string GenerateDeviceId(){
		var prefix = "g";
		var uniqueId = System.Guid.NewGuid().ToString("N");
		var timestamp = System.DateTime.Now.Ticks;
		var sum = (uniqueId.GetHashCode() + timestamp) % 256;
		var deviceId = string.Format("{0}{1}{2:x16}{3:x2}", prefix, uniqueId, timestamp, sum);
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.deviceId = deviceId;
		Instance.Save();
		return deviceId;
	}
}

/// <summary>
/// Values read by PreloadSavedData without a full load.
/// </summary>
public class PreloadData{
	public BribelixDynamicData dynamicData;
	public int tutorialProgress;
}
