/*
 * Drives one timed food stream under a FeedSpawnController and reschedules itself with
 * MonoBehaviour.Invoke. One of the three Set methods picks the mode and the method name that
 * Resume restarts. Play then runs the feed or weighted-level loop: CheckFeedSpawn, then a spawn,
 * then CheckNextSpawnTime. PlayPattern runs the pattern loop: ChooseNextSubPattern, then
 * PlayPatternElement, then GenerateFoodByPatternElement. Every scheduling step records
 * _nextCheckTime in real time, so Pause can store the remaining wait and Resume can continue from
 * it. When a main stream reference is set, CheckNextSpawnTime pauses that stream and schedules its
 * resumption after the same wait.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeedSpawn : MonoBehaviour {
    /// <summary>
    /// Name of the method that Resume invokes; each Set method assigns it to match the loop this
    /// stream runs.
    /// </summary>
    public string spawnCheckMethod = string.Empty;
    /// <summary>
    /// Cumulative weight table for the ByLevel mode: each Key is the running total of weights up to
    /// and including that food, and each Value is the food type name, later used as a feed data ID.
    /// </summary>
    public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>> _foodLevelPackDataList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>();

    public enum ESpawnMethod {
        ByFoodpack, ByLevel, ByPattern, ByPattern_Special1, ByPattern_Special2, Max
    }

    [HideInInspector] public ESpawnMethod method;

    [HideInInspector] public FeedData feedToSpawn;

    /// <summary>
    /// Parent controller whose MIN_SPAWN_INTERVAL and MAX_SPAWN_INTERVAL clamp the waits in
    /// CheckNextSpawnTime.
    /// </summary>
    FeedSpawnController _controller;

    /// <summary>
    /// Pattern entries equal to these tags are replaced by the pack's BasicFood or Bomb ID in
    /// GenerateFoodByPatternElement.
    /// </summary>
    static string REPLACE_FOOD_WITH_PACKBASIC_TAG = "#Basic";
    static string REPLACE_BOMB_WITH_PACKBASIC_TAG = "#Bomb";

    [HideInInspector] public FoodPackProgressionData feedLevelData;

    [HideInInspector] public FoodpackPatternProgressionData foodLevelPatternData;

    /// <summary>
    /// Set only for special pattern streams and null for the main one; CheckNextSpawnTime pauses it
    /// and schedules its resumption.
    /// </summary>
    FeedSpawn _mainFeedSpawn;

    [HideInInspector] public string subPatternName = string.Empty;

    float _nextSpecial1CheckTime = -1f;
    float _nextSpecial2CheckTime = -1f;

    /// <summary>
    /// Real-time moment the pending Invoke is due; Pause subtracts the current time from it to get
    /// the remaining wait.
    /// </summary>
    private float _nextCheckTime;

    /// <summary>
    /// Index of the next element to play in _patternElementList; once it passes the end, the next
    /// step chooses a new sub-pattern.
    /// </summary>
    private int _currentPatternElementIndex;
    private System.Collections.Generic.List<FoodpackSubPatternElement> _patternElementList;

    void Start() {

    }

    void OnDestroy() {
        CancelInvoke();
    }

    /// <summary>
    /// 讓此驅動器執行生成食物(飼料包)
    /// controller為新物件的父物件
    /// </summary>
	public void SetFeedSpawn(FeedSpawnController controller, FeedData data) {
        method = ESpawnMethod.ByFoodpack;

        spawnCheckMethod = "CheckFeedSpawn";

        // Cancels any step left scheduled from a previous mode, so only the new loop runs once
        // Play is called.
        CancelInvoke();

        _controller = controller;

        feedToSpawn = data;
    }

    /// <summary>
    /// 讓此驅動器執行生成食物(食物關卡class)
    /// controller為新物件的父物件
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="data"></param>
    public void SetFeedSpawnByFoodPackLevelData(FeedSpawnController controller, FoodPackProgressionData data) {
        method = ESpawnMethod.ByLevel;

        spawnCheckMethod = "CheckFeedSpawn";

        CancelInvoke();

        _controller = controller;

        feedLevelData = data;

        // Cleared so that setting the stream up again does not append to the old table.
        _foodLevelPackDataList.Clear();

        //把機率表建好
        int currentRange = 0;

        // Example: weights 3, 0, 5 give the entries (3, first type) and (8, third type); zero or
        // negative weights are left out, so those foods can never be picked.
        for (int iFood = 0; iFood < (int)FoodPackProgressionData.EFoodType.Max; iFood++)
        {
            int weight = FoodPackProgressionDataCenter.GetFoodWeightByEnum(data, (FoodPackProgressionData.EFoodType)iFood);

            if (weight <= 0)
                continue;

            currentRange += weight;

            _foodLevelPackDataList.Add(new KeyValuePair<int, string>(currentRange, ((FoodPackProgressionData.EFoodType)iFood).ToString()));
        }
    }

    /// <summary>
    /// 讓此驅動器執行生成食物(食物關卡class)
    /// controller為新物件的父物件
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="data"></param>
    public void SetFeedSpawnByFoodPackLevelPattern(FeedSpawnController controller, FoodpackPatternProgressionData data, int spIndex, FeedSpawn _mainSpawn = null)
    {
        _mainFeedSpawn = _mainSpawn;

        // spIndex 1 or 2 selects a special stream; any other value selects the regular dice-driven
        // one.
        if (spIndex == 1)
            method = ESpawnMethod.ByPattern_Special1;
        else if (spIndex == 2)
            method = ESpawnMethod.ByPattern_Special2;
        else
            method = ESpawnMethod.ByPattern;

        spawnCheckMethod = "PlayPatternElement";

        _controller = controller;

        foodLevelPatternData = data;

        CancelInvoke();
        
		// Writes the pattern speed multiplier into the global factor that CheckNextSpawnTime and
		// FoodFly divide times by; each call overwrites it.
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodSpeedFactor = data.SpeedMultiplier;
    }

    /// <summary>
    /// 計算是否要生成食物，然後依食物類型生成
    /// </summary>
    public void CheckFeedSpawn() {
        // Clears any pending duplicate call before the chosen calculation schedules the next one.
        CancelInvoke();

        switch (method) {
            case ESpawnMethod.ByFoodpack: {
                    CalculateSpawnByFoodPack();
                    break;
                }
            case ESpawnMethod.ByLevel: {
                    CalculateSpawnByLevel();
                    break;
                }
            // Pattern modes land here; they are driven through PlayPattern instead.
            default: {
                    Debug.LogError("Unknown spawn method: " + method);
                    break;
                }
        }
    }

    public void ChooseNextSubPattern()
    {
        switch (method)
        {
            case ESpawnMethod.ByPattern:
                {
                    // Regular streams roll a new sub-pattern name each time, while special streams
                    // always replay their fixed one.
                    subPatternName = foodLevelPatternData.GetPatternByDice();
                    break;
                }
            case ESpawnMethod.ByPattern_Special1:
                {
                    subPatternName = foodLevelPatternData.Special1;
                    break;
                }
            case ESpawnMethod.ByPattern_Special2:
                {
                    subPatternName = foodLevelPatternData.Special2;
                    break;
                }
            default:
                {
                    Debug.LogError("ChooseNextSubPattern error: call ChooseNextSubPattern with unknown method (" + method + ")");
                    break;
                }
        }

        // Loads the element list for the chosen name and restarts at its first element.
        _patternElementList = GameDataCenter.Instance.FoodPackLevelPattern.data.patternDict[subPatternName];

        _currentPatternElementIndex = 0;

        float delayTime = 0f;
        switch (method)
        {
            case ESpawnMethod.ByPattern:
                {
                    delayTime = 0f;
                    break;
                }
            case ESpawnMethod.ByPattern_Special1:
                {
                    // Example: Special1Spawn 10, Special1SpawnVar 2 and SpawnRate 0.5 give a delay
                    // between 4 and 6 seconds, while regular streams start at once.
                    delayTime = (foodLevelPatternData.Special1Spawn + UnityEngine.Random.Range(-foodLevelPatternData.Special1SpawnVar, foodLevelPatternData.Special1SpawnVar)) * foodLevelPatternData.SpawnRate; 
                    break;
                }
            case ESpawnMethod.ByPattern_Special2:
                {
                    delayTime = (foodLevelPatternData.Special2Spawn + UnityEngine.Random.Range(-foodLevelPatternData.Special2SpawnVar, foodLevelPatternData.Special2SpawnVar)) * foodLevelPatternData.SpawnRate;
                    break;
                }
            default:
                {
                    Debug.LogError("PlayPatternElement error: call PlayPatternElement with unknown method (" + method + ")");
                    break;
                }
        }

        // The first element is only prepared after this delay, so special streams wait this long
        // between repetitions of their pattern.
        _nextCheckTime = Time.realtimeSinceStartup + delayTime;
        this.Invoke("PlayPatternElement", delayTime);
    }

    public void PlayPatternElement()
    {
        // An empty or finished list rolls over to the next sub-pattern, which schedules this
        // method again.
        if (_patternElementList == null ||
            _currentPatternElementIndex >= _patternElementList.Count)
        {
            //換下個pattern
            ChooseNextSubPattern();
            return;
        }

        // Example: beforeDelayUnit 2 with SpawnRate 0.5 waits (2 + 1) × 0.5 = 1.5 seconds; the +1
        // means even a zero unit waits one rate step.
        float delayTime = (_patternElementList[_currentPatternElementIndex].beforeDelayUnit + 1f) * foodLevelPatternData.SpawnRate;

        _nextCheckTime = Time.realtimeSinceStartup + delayTime;
        this.Invoke("GenerateFoodByPatternElement", delayTime);
    }

    public void GenerateFoodByPatternElement()
    {
        if (_patternElementList == null ||
            _currentPatternElementIndex >= _patternElementList.Count)
        {
            //換下個pattern
            ChooseNextSubPattern();
            return;
        }

        string foodFlyDataID;
        // Read before the index advances, so it is the wait after this element.
        float delayTime = _patternElementList[_currentPatternElementIndex].afterDelayUnit;

        // Each spawn entry can launch several foods, all at that entry's start height.
        for (int iSpawn = 0; iSpawn < _patternElementList[_currentPatternElementIndex].spawnList.Count; iSpawn++)
        {
            for (int iFood = 0; iFood < _patternElementList[_currentPatternElementIndex].spawnList[iSpawn].foodNameList.Count; iFood++)
            {
                foodFlyDataID = _patternElementList[_currentPatternElementIndex].spawnList[iSpawn].foodNameList[iFood];
                //這裡要看看是不是使用basic food
                if (string.Compare(foodFlyDataID, REPLACE_FOOD_WITH_PACKBASIC_TAG) == 0)
                {
                    foodFlyDataID = foodLevelPatternData.BasicFood;
                }
                else if (string.Compare(foodFlyDataID, REPLACE_BOMB_WITH_PACKBASIC_TAG) == 0)
                {
                    // Without a Bomb in the pattern data, the entry is passed on unchanged.
                    if (!string.IsNullOrEmpty(foodLevelPatternData.Bomb))
                        foodFlyDataID = foodLevelPatternData.Bomb;
                }

                FeedController.Instance.GenerateFly(GameDataCenter.Instance.FeedData.GetFeedDataByID(foodFlyDataID),
                    _patternElementList[_currentPatternElementIndex].spawnList[iSpawn].startHeight);
            }
        }

        // After this step the next PlayPatternElement reads the following element, or rolls over
        // at the end.
        _currentPatternElementIndex++;

        _nextCheckTime = Time.realtimeSinceStartup + (delayTime * foodLevelPatternData.SpawnRate);
        // Example: afterDelayUnit 4 with SpawnRate 0.5 waits 2 seconds before the next element's
        // own before-delay starts.
        this.Invoke("PlayPatternElement", delayTime * foodLevelPatternData.SpawnRate);
    }

    /// <summary>
    /// 叫飼料包來算generate
    /// </summary>
    void CalculateSpawnByFoodPack() {
        // The float Range includes both ends, so Probability 1 always spawns.
        float dice = UnityEngine.Random.Range(0.0f, 1.0f);

        // With no staticData the spawn always happens, and the next wait comes from the raw
        // columns that staticData copies.
        if (feedToSpawn.staticData == null || dice <= feedToSpawn.staticData.Probability) {
            Spawn();
        }

        // The next check is scheduled whether or not this one spawned.
        CheckNextSpawnTime(feedToSpawn.spawnInterval, feedToSpawn.spawnVariation);
    }

    /// <summary>
    /// 叫食物關卡來算generate
    /// </summary>
    void CalculateSpawnByLevel()
    {
        // Dice is in 0..lastKey-1 (integer Random.Range excludes the max), so each entry gets as
        // many values as its weight. This assumes the table is not empty, or the index is -1.
        int maxRange = _foodLevelPackDataList[_foodLevelPackDataList.Count - 1].Key;
        int dice = UnityEngine.Random.Range(0, maxRange);

        // Fallback to the last entry; with dice below the last key, the loop below always finds a
        // match.
        string picked = _foodLevelPackDataList[_foodLevelPackDataList.Count - 1].Value;

        for (int i = 0; i < _foodLevelPackDataList.Count; i++)
        {
            // Example: keys 3 and 8 map dice 0–2 to the first food and 3–7 to the second.
            if (dice < _foodLevelPackDataList[i].Key)
            {
                picked = _foodLevelPackDataList[i].Value;
                break;
            }
        }

        // Food type names from the table serve as feed data IDs.
        feedToSpawn = GameDataCenter.Instance.FeedData.GetFeedDataByID(picked);

        Spawn();

        CheckNextSpawnTime(feedLevelData.SpawnRate, feedLevelData.SpawnRateVar);
    }

    public void Spawn() {
        FeedController.Instance.GenerateFly(feedToSpawn);
    }

    public void ResumeMainSpawn()
    {
        if (_mainFeedSpawn != null)
        {
            _mainFeedSpawn.Resume();
        }
    }

    public void CheckNextSpawnTime(float interval, float variation) {

		// Both the base interval and the variation are divided by the global speed factor.
		// Example: interval 2, variation 0.5 and factor 2 give 1 ± 0.25 seconds.
		float random = UnityEngine.Random.Range(-variation, variation) / GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodSpeedFactor;
		float t = interval / GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodSpeedFactor + random;

		// A negative bound turns that clamp off; with the controller's initial values MIN 0.1 and
		// MAX -1, only the lower bound applies, so a computed -0.2 becomes 0.1.
		if(_controller.MAX_SPAWN_INTERVAL >= 0 && t > _controller.MAX_SPAWN_INTERVAL) {
			t = _controller.MAX_SPAWN_INTERVAL;
		}
		else if(_controller.MIN_SPAWN_INTERVAL >= 0 && t < _controller.MIN_SPAWN_INTERVAL) {
			t = _controller.MIN_SPAWN_INTERVAL;
		}
		
		_nextCheckTime = Time.realtimeSinceStartup + t;

		Invoke("CheckFeedSpawn", t);

        // While this wait runs, the main stream is paused, and it is resumed after the same delay.
        if (_mainFeedSpawn != null)
        {
            _mainFeedSpawn.Pause();
            this.Invoke("ResumeMainSpawn", t);
        }
    }

    public void PatternFinished()
    {
    }

    /// <summary>
    /// 開始跑
    /// </summary>
    public void Play() {
        CheckFeedSpawn();
    }

    public void PlayPattern()
    {
        ChooseNextSubPattern();
    }

    //時間停止時的啟動暫停功能
    private float _timeToNextCheck;

    public void Pause()
    {
        Debug.LogWarning("Be paused");

        // Cancels every pending step, including a scheduled ResumeMainSpawn.
        CancelInvoke();

        // Clamped to zero so that a step already due restarts immediately on Resume.
        _timeToNextCheck = _nextCheckTime - Time.realtimeSinceStartup;

        if (_timeToNextCheck < 0f)
            _timeToNextCheck = 0f;
    }

    public void Resume()
    {
        Debug.Log("Be resumed");

        // For pattern streams this is PlayPatternElement, so a stream paused while waiting to
        // generate runs the element's before-delay again after the remaining time.
        Invoke(spawnCheckMethod, _timeToNextCheck);
    }
}
