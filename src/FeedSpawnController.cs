/*
 * Owns the child FeedSpawn streams and rebuilds them whenever the food source changes: a bought or
 * owned food pack, a body cut, tail or reset, or a named special pattern. Each rebuild clears the
 * children, creates new GameObjects with FeedSpawn components, sets them up and starts them, then
 * raises onFoodPackFetch. Pause and Resume pass down to every child. The isPausing flag makes a
 * rebuild during a pause pause the new streams too. Children read the interval bounds on this
 * object each time they schedule. The static Instance keeps the first controller that wakes.
 */
using UnityEngine;

public class FeedSpawnController : MonoBehaviour {
    #region Events, Delegates
    public delegate void OnFoodpackFetch();

    public OnFoodpackFetch onFoodPackFetch;
    #endregion Events, Delegates

    private static FeedSpawnController _instance;

    public static FeedSpawnController Instance {
        get {
            return _instance;
        }
    }

    private void Awake() {
        // Later instances leave the first one in place, and Instance stays null until some Awake
        // runs.
        if(_instance == null) {
            _instance = this;
        }
    }

    public bool isRunning;

    public FoodpackPatternProgressionData currentPatternData;
    
    // Use this for initialization
    void Start() {
        // Starts with no children; streams appear only after a fetch.
        ClearAllSpawn();
        RegisterDelegate();
    }

    /// <summary>
    /// Each handler is removed before it is added, so repeated registration never subscribes it
    /// twice.
    /// </summary>
    void RegisterDelegate() {
        NewShopController.Instance.onFoodpackBought -= OnFoodpackUse;
        NewShopController.Instance.onFoodpackBought += OnFoodpackUse;
		
        BodyController.Instance.onBodyCut -= OnBodyCountChange;
        BodyController.Instance.onBodyCut += OnBodyCountChange;

        BodyController.Instance.onBodyTailed -= OnBodyCountChange;
        BodyController.Instance.onBodyTailed += OnBodyCountChange;
		
        BodyController.Instance.onBodyReset -= FetchCurrentLevelFeedPack;
        BodyController.Instance.onBodyReset += FetchCurrentLevelFeedPack;
    }

    /// <summary>
    /// 使用飼料包
    /// </summary>
    /// <param name="packData"></param>
    public void OnFoodpackUse(FeedPackData packData, NewShopController.EBuyResult result) {
        // A pack the player already owns is switched to just as if it had been bought.
        if(NewShopController.IsPurchaseSuccess(result) || result == NewShopController.EBuyResult.FAILED_ALREADY_HAVE) {
            Debug.Log("OnFoodpackUse: " + packData.id);

            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFeedPackID = packData.id;

            this.FetchCurrentBribelixFeedPack();
        }
    }

    /// <summary>
    /// 使用飼料包-以Cho的設定檔為
    /// </summary>
    public void FetchCurrentBribelixFeedPack() {
        // Cleared before the lookup, so an unknown pack ID leaves no streams running, yet
        // isRunning and onFoodPackFetch are still set and raised.
        ClearAllSpawn();

        HeadController.Instance.ResetFeedGroupEatenCount();

        FeedPackData packData = GameDataCenter.Instance.FeedPackData.GetFeedPackByID(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFeedPackID);

        if (packData == null) {
            Debug.LogError("Unknown foodpack: " + GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFeedPackID);
        }
        else {
            FetchFeedPack(packData);

        }

        if (!isRunning)
        {
            isRunning = true;
        }

        if (onFoodPackFetch != null)
        {
            onFoodPackFetch();
        }
    }

    /// <summary>
    /// 使用飼料包 - 以所有Data化Spawn為基礎
    /// </summary>
    public void FetchFeedPack(FeedPackData packData) {
        if (packData == null)
            return;

        ClearAllSpawn();

        Debug.Log("FetchFeedPack: " + packData.TEXT_Description);

        // One stream per feed ID in the pack, each named after its ID and started at once.
        for (int i = 0; i < packData.feedDataIDList.Count; i++) {
            GameObject go = new GameObject(packData.feedDataIDList[i]);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;

            FeedSpawn spawn = go.GetComponent<FeedSpawn>();

            if (spawn == null) {
                spawn = go.AddComponent<FeedSpawn>();
            }
            
			spawn.SetFeedSpawn(this, GameDataCenter.Instance.FeedData.GetFeedDataByID(packData.feedDataIDList[i]));
            
			spawn.Play();
        }
    }

    public void FetchCurrentLevelFeedPack()
    {
        FetchCurrentLevelPattern();
    }

    public void FetchSpecialPattern(string name)
    {
        FoodpackPatternProgressionData data = GameDataCenter.Instance.FoodPackLevelPattern.GetSpecialProgressionData(name);
        FetchLevelPattern(data);
    }

    public void FetchCurrentLevelPattern()
    {
        // The level pattern is chosen by the current body count.
        FoodpackPatternProgressionData data = GameDataCenter.Instance.FoodPackLevelPattern.GetLevelProgressionPattern(BodyController.Instance.bodyCount);
        FetchLevelPattern(data);
    }

    public void FetchLevelPattern(FoodpackPatternProgressionData _patternData)
    {
        currentPatternData = _patternData;

        ClearAllSpawn();

        GameObject go = new GameObject(string.Empty + (_patternData.Level - 1).ToString());
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;

        FeedSpawn spawn = go.GetComponent<FeedSpawn>();

        if (spawn == null)
        {
            spawn = go.AddComponent<FeedSpawn>();
        }

        // The main stream uses index 0 and has no main reference.
        spawn.SetFeedSpawnByFoodPackLevelPattern(this, _patternData, 0, null);
        spawn.PlayPattern();

        FeedSpawn spawnSP = null;

        // A special stream exists only for a non-empty Special1 or Special2 name, and each one
        // gets the main stream as its main reference.
        if (!string.IsNullOrEmpty(_patternData.Special1))
        {
            go = new GameObject(string.Empty + (_patternData.Level - 1).ToString() + "SP1");
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;

            spawnSP = go.GetComponent<FeedSpawn>();

            if (spawnSP == null)
            {
                spawnSP = go.AddComponent<FeedSpawn>();
            }

            spawnSP.SetFeedSpawnByFoodPackLevelPattern(this, _patternData, 1, spawn);
            spawnSP.PlayPattern();
        }

        if (!string.IsNullOrEmpty(_patternData.Special2))
        {
            go = new GameObject(string.Empty + (_patternData.Level - 1).ToString() + "SP2");
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;

            spawnSP = go.GetComponent<FeedSpawn>();

            if (spawnSP == null)
            {
                spawnSP = go.AddComponent<FeedSpawn>();
            }

            spawnSP.SetFeedSpawnByFoodPackLevelPattern(this, _patternData, 2, spawn);
            spawnSP.PlayPattern();
        }

        // When special streams exist, the last one created supplies the name, so Special2 takes
        // precedence over Special1.
        if (spawnSP != null)
            currentSubpatternName = spawnSP.subPatternName;
        else
            currentSubpatternName = spawn.subPatternName;

        if (!isRunning)
        {
            isRunning = true;
        }
        // Keeps a fetch made during pause from starting any of the new streams.
        if (isPausing)
        {
            Pause();
        }

        if (onFoodPackFetch != null)
        {
            onFoodPackFetch.Invoke();
        }
    }

    public void OnBodyCountChange(GameObject body) {
        FetchCurrentLevelFeedPack();
    }

    public string currentSubpatternName = string.Empty;

    /// <summary>
    /// 暫停生成
    /// </summary>
    public void Pause() {
        isPausing = true;
        for (int i = 0; i < transform.childCount; i++) {
            // Each child must carry a FeedSpawn component for this call to reach it.
            transform.GetChild(i).gameObject.GetComponent<FeedSpawn>().Pause();
        }
    }

    /// <summary>
    /// 恢復生成
    /// </summary>
    public void Resume() {
        isPausing = false;
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.GetComponent<FeedSpawn>().Resume();
        }
    }

    private void ClearAllSpawn() {
        BribelixUtil.DeleteAllChildren(transform);
    }

    /// <summary>
    /// Clamp bounds in seconds for child waits; a negative value turns that bound off.
    /// </summary>
    public float MIN_SPAWN_INTERVAL = 0.1f;
    public float MAX_SPAWN_INTERVAL = -1f;

    public void SetSpawnSpeed(float newSpeed) {

    }

	private FeedPackData _waitingFeedpack;

	/// <summary>
	/// Switches packs only once the screen is empty: streams are cleared now, and
	/// CheckFeedSpawnFinish polls once a second until no flies remain.
	/// </summary>
	public void ResetFeedPack(FeedPackData packData) {
		_waitingFeedpack = packData;
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFeedPackID = packData.id;

		ClearAllSpawn();

		InvokeRepeating("CheckFeedSpawnFinish", 1f, 1f);
	}

	private void CheckFeedSpawnFinish() {
		Debug.Log("Fly count left: " + FoodPoolController.Instance.FlyCount);
		// On zero, polling stops and the waiting pack is fetched.
		if(FoodPoolController.Instance.FlyCount == 0) {
			CancelInvoke("CheckFeedSpawnFinish");

			FetchFeedPack(_waitingFeedpack);
		}
	}

    /// <summary>
    /// Set by Pause and cleared by Resume; FetchLevelPattern reads it to pause newly built streams.
    /// </summary>
    public bool isPausing = false;
}
