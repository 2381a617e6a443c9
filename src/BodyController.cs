/*
 * Manages the chain of body segments hanging below the head. Feeding adds grow points until the
 * current level's bar is full, and then TailBody instantiates a segment, stacks it under the
 * previous one, starts its growth timer on the HUD and moves the tail to the new end. Growing
 * segments are tracked in GrowingBodyList, growingCount and the earliest/latest finish pair until
 * BodyGrowingFinish or a cut clears them. CutBody detaches every segment from the cut point to the
 * end, clones them for the result screen and slides the originals away; OnCutResultFinish later
 * destroys them and restores the tail. ToDynamicList and LoadFromDynamicList save and rebuild the
 * chain in the same head-to-tail order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BodyController : MonoBehaviour
{
    public const string BODY_PREFAB_PATH = "Bribelix/Prefab/";
    public const string DEFAULT_BODY_TYPE = "BodyBase";

    public delegate void OnBodyTailedDelegate(GameObject newTailedObj);
    public delegate void OnBodyCutDelegate(GameObject cutObj);
    public delegate void OnBodyGrownUp(GameObject bodyObj);
    public delegate void OnBodyGrowBoost(GameObject bodyObj);
    public delegate void OnBodyReset();
    public delegate void OnBodyLengthNewRecord();

    public bool isInitialized;
    public Sprite CDBodySprite;
    public Sprite normalTailSprite;
    public Sprite capTailSprite;

    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    private static BodyController _instance;
    public static BodyController Instance
    {
        get { return _instance; }
    }

    public OnBodyTailedDelegate onBodyTailed;
    public OnBodyCutDelegate onBodyCut;
    public OnBodyGrownUp onBodyGrownUp;
    public OnBodyGrowBoost onBodyGrowBoost;
    public OnBodyReset onBodyReset;
    public OnBodyLengthNewRecord onBodyLengthNewRecord;

    /// <summary>
    /// Sum of each segment's BodyData.Length, not the segment count; bodyCount gives the count.
    /// </summary>
    private int _bodyLength = 0;
    public int growingCount;
    /// <summary>
    /// NextGrowUpBody holds the earliest finish time (realtimeSinceStartup seconds) and its
    /// segment, LastGrowUpBody the latest; a default or (0, null) pair means none is tracked.
    /// </summary>
    public KeyValuePair<float, GameObject> NextGrowUpBody;
    public KeyValuePair<float, GameObject> LastGrowUpBody;

    private Transform _bodyRoot;
    private Transform _bodyToRemoveRoot;
    public Transform _tailRoot;
    private List<GameObject> _bodyList;
    private Transform _tailObjTrans;
    private Vector3 _tailObjDefaultLocalPosition;
    private SpriteRenderer _tailRenderer;
    private BribelixLevelData levelData;
    private Vector3 _oldTailSize;

    public List<GameObject> GrowingBodyList = new List<GameObject>();
    public List<BodyData> bodyDataToBeTailed = new List<BodyData>();
    private List<GameObject> _listOfDeletedObj = new List<GameObject>();

    public int bodyCount
    {
        get
        {
            return (_bodyList == null) ? 0 : _bodyList.Count;
        }
    }

    public int bodyLength
    {
        get { return _bodyLength; }
    }

    /// <summary>
    /// Level entries are indexed by segment count, and once the chain is as long as the table the
    /// last entry keeps applying. Example: with 3 entries and 5 segments, entry 2 is returned.
    /// Returns null before level data is loaded.
    /// </summary>
    public LevelData GetCurrentBribelixLevelData()
    {
        if (levelData == null || levelData.levelDataList == null)
        {
            return null;
        }
        if (bodyCount >= levelData.levelDataList.Count)
        {
            return levelData.levelDataList[levelData.levelDataList.Count - 1];
        }
        return levelData.levelDataList[bodyCount];
    }

    public Transform GetBodyPosition(int bodyIndex)
    {
        if (_bodyList == null || bodyIndex < 0 || bodyIndex >= _bodyList.Count)
        {
            return null;
        }
        return _bodyList[bodyIndex].transform;
    }

    /// <summary>
    /// Returns the unscaled size of the segment's sprite, or zero for an invalid index or an
    /// uninitialized chain.
    /// </summary>
    public Vector3 GetBodyPicSize(int bodyIndex)
    {
        if (_bodyList == null || bodyIndex < 0 || bodyIndex >= _bodyList.Count)
        {
            return Vector3.zero;
        }
        return _bodyList[bodyIndex].GetComponent<Body>().sprite.sprite.bounds.size;
    }

    /// <summary>
    /// Requires a child Tail/BribelixHeadTail; its starting local position is kept as the tail's
    /// resting offset for an empty chain or a static last segment.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        _tailObjTrans = transform.FindChild("Tail").FindChild("BribelixHeadTail");
        _tailObjDefaultLocalPosition = _tailObjTrans.localPosition;
        _tailRenderer = transform.FindChild("Tail").FindChild("BribelixHeadTail").gameObject.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Initialize must run first because it creates _bodyList, which the other methods index. It
    /// also sets the HUD slot count to the maximum number of segments that may grow at once.
    /// </summary>
    void Start()
    {
        Initialize();
        BuildObjReference();
        RegisterDelegate();
    }

    private void Initialize()
    {
        _bodyList = new List<GameObject>();
        HudController.Instance.SetMaxSlotCount(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxGrowingBody);
        isInitialized = true;
    }

    /// <summary>
    /// Destroys the segments immediately, before LoadFromDynamicList tails replacements under the
    /// same root, and zeroes every counter.
    /// </summary>
    private void Reset()
    {
        GrowingBodyList.Clear();
        NextGrowUpBody = default(KeyValuePair<float, GameObject>);
        LastGrowUpBody = default(KeyValuePair<float, GameObject>);

        for (int i = _bodyList.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(_bodyList[i].gameObject);
        }
        _bodyList.Clear();
        _bodyLength = 0;
        growingCount = 0;

        if (onBodyReset != null)
        {
            onBodyReset();
        }
    }

    private void ClearAllDelegate()
    {
        onBodyTailed = null;
        onBodyCut = null;
    }

    private void BuildObjReference()
    {
        _bodyRoot = transform.FindChild("Body");
        _bodyToRemoveRoot = transform.FindChild("BodyToBeRemoved");
        _tailRoot = transform.FindChild("Tail");
        levelData = GameDataCenter.Instance.BribelixData.bribelixLevel;
    }

    private void RegisterDelegate()
    {
        // Removing before adding keeps the handler from being subscribed twice if this runs again.
        ShopController.Instance.onItemBought -= OnItemBought;
        ShopController.Instance.onItemBought += OnItemBought;
    }

    public void OnFeedEaten(FoodFly feed)
    {
        PrepareBody(feed);
    }

    public void PrepareBody(FoodFly feed)
    {
        GrowBody_MutateByLength(feed);
    }

    private void GrowBody_MutateByFood(FoodFly feed)
    {
        int eatenCount = HeadController.Instance.FeedEatenCountDict[feed.feedData.staticData.ID];
        if (eatenCount >= feed.feedData.staticData.GrowUpCount)
        {
            HeadController.Instance.MinusGrowUpCount(feed);
            BodyData data = GameDataCenter.Instance.BodyData.GetDataFromFoodID(feed.feedData.staticData.ID);
            TailBody(data);
        }
    }

    private void GrowBody_MutateByLength(FoodFly feed)
    {
        LevelData currentLevel;
        if (bodyCount >= levelData.levelDataList.Count)
        {
            currentLevel = levelData.levelDataList[levelData.levelDataList.Count - 1];
        }
        else
        {
            currentLevel = levelData.levelDataList[bodyCount];
        }

        // GrowPoint may lower the total, which is floored at 0. Example: with a bar of 10, a total
        // of 8 and GrowPoint 3, the total becomes 11, so one segment is tailed and the total
        // resets to 0. With GrowPoint 1 the total is 9 and only the swallow effect plays.
        GameDataCenter.Instance.BribelixData.bribelixDynamic.data.eatenPoint += feed.feedData.staticData.GrowPoint;
        if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.eatenPoint < 0)
        {
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.eatenPoint = 0;
        }
        HudController.Instance.growBarGauge.SetBar(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.eatenPoint, currentLevel.GrowBar);

        if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.eatenPoint >= currentLevel.GrowBar)
        {
            // The data comes from the level for the current count, which is the index the new
            // segment will occupy.
            BodyData data = GameDataCenter.Instance.BribelixData.bribelixLevel.GetBodyDataByLevel(bodyCount);
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.eatenPoint = 0;
            Transform newBody = TailBody(data).transform;
            List<Transform> grownBodies = new List<Transform>();
            grownBodies.Add(newBody);
            HeadController.Instance.PlayGrowingEffects(grownBodies, false);
        }
        else
        {
            HeadController.Instance.PlaySwallowEffects();
        }
    }

    /// <summary>
    /// Tails count segments in a row, each from the level data for the chain length at that moment,
    /// and plays one growing effect for all of them; the grow point total is cleared even when
    /// count is 0.
    /// </summary>
    public void GrowBodySequence(int count, bool forcePlayLongAnimation = false)
    {
        GameDataCenter.Instance.BribelixData.bribelixDynamic.data.eatenPoint = 0;
        List<Transform> grownBodies = new List<Transform>();
        for (int i = 0; i < count; i++)
        {
            BodyData data = GameDataCenter.Instance.BribelixData.bribelixLevel.GetBodyDataByLevel(bodyCount);
            grownBodies.Add(TailBody(data).transform);
        }
        if (grownBodies.Count != 0)
        {
            HeadController.Instance.PlayGrowingEffects(grownBodies, forcePlayLongAnimation);
        }
    }

    /// <summary>
    /// Instantiates the default body prefab, lets Body.StartGrowing take the new index and data,
    /// and sizes its box collider to the sprite with zero depth.
    /// </summary>
    public GameObject TailBody(BodyData data)
    {
        GameObject newBody = Instantiate(Resources.Load(BODY_PREFAB_PATH + DEFAULT_BODY_TYPE)) as GameObject;
        int bodyIndex = _bodyList.Count;
        newBody.transform.parent = _bodyRoot;
        newBody.GetComponent<Body>().StartGrowing(bodyIndex, data);

        SpriteRenderer sprite = newBody.GetComponent<Body>().sprite;
        BoxCollider collider = newBody.GetComponent<BoxCollider>();
        collider.size = new Vector3(sprite.sprite.bounds.size.x, sprite.sprite.bounds.size.y, 0);

        // Segments stack downward with touching edges. The first is centred half its height below
        // the root, and each later one sits half the previous height plus half its own below the
        // previous. Example: heights 2 then 1 give y -1 then -2.5.
        if (_bodyList.Count == 0)
        {
            newBody.transform.localPosition = new Vector3(0, -sprite.sprite.bounds.size.y / 2, 0);
        }
        else
        {
            Body lastBody = _bodyList[_bodyList.Count - 1].GetComponent<Body>();
            BodyData lastData = lastBody.bodyData;
            // When the previous segment is static and has no image, the error is logged and the
            // new object is returned unplaced, outside the list, timers and counters.
            if (!lastBody.isAnimatedBody && lastData.Image == null)
            {
                Debug.LogError("Body image null: " + lastData.id);
                return newBody;
            }
            newBody.transform.localPosition = _bodyList[_bodyList.Count - 1].transform.localPosition
                + new Vector3(0, -(lastBody.sprite.sprite.bounds.size.y + sprite.sprite.bounds.size.y) / 2, 0);
        }
        _oldTailSize = newBody.GetComponent<Body>().sprite.sprite.bounds.size;

        // bodyCount is read before the Add below, so the growing time comes from the level entry
        // for the new segment's own index, clamped to the last entry.
        float growUpTime = 0;
        if (bodyCount >= levelData.levelDataList.Count)
        {
            growUpTime = Time.realtimeSinceStartup + levelData.levelDataList[levelData.levelDataList.Count - 1].GrowingTime;
        }
        else
        {
            growUpTime = Time.realtimeSinceStartup + levelData.levelDataList[bodyCount].GrowingTime;
        }

        _bodyList.Add(newBody);
        GrowingBodyList.Add(newBody);

        // Keeps the earliest and the latest finish times seen since the pairs were last cleared.
        if (NextGrowUpBody.Value == null || growUpTime < NextGrowUpBody.Key)
        {
            NextGrowUpBody = new KeyValuePair<float, GameObject>(growUpTime, newBody);
        }
        if (LastGrowUpBody.Value == null || growUpTime > LastGrowUpBody.Key)
        {
            LastGrowUpBody = new KeyValuePair<float, GameObject>(growUpTime, newBody);
        }

        growingCount++;
        _bodyLength += data.Length;

        if (onBodyTailed != null)
        {
            onBodyTailed(newBody);
        }

        HudController.Instance.PushGrowUPCD(bodyIndex, growUpTime);

        // Reaching the maximum number of growing segments marks the head's stomach full.
        if (growingCount >= GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxGrowingBody)
        {
            HeadController.Instance.IsStomachFull = true;
        }

        // The tail moves after the list update so it docks under the new segment; this also ends
        // the head's resting cooldown.
        SetTailPosition();

        // bodyCount now includes the new segment. A new longest chain is saved, announced, pushed
        // to the leaderboard score and logged with the active food pack; otherwise only a repeat
        // event is logged. Event names use bodyCount + 1.
        if (bodyCount > GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord)
        {
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord = bodyCount;
            if (onBodyLengthNewRecord != null)
            {
                onBodyLengthNewRecord();
            }
            FacebookLeaderBoardFriendUI.Instance.UpdateMyScore();
            Debug.Log("Update length record: " + bodyCount);

            string foodPack = "NULL";
            if (FeedSpawnController.Instance.currentPatternData != null)
            {
                foodPack = FeedSpawnController.Instance.currentPatternData.FoodPack;
            }
            AnalyticManager.Instance.LogEvent("Playfield_Clear_" + (bodyCount + 1).ToString(), "Foodpack", foodPack);
        }
        else
        {
            AnalyticManager.Instance.LogEvent("Playfield_Clear_Repeat_" + (bodyCount + 1).ToString());
        }

        return newBody;
    }

    public void OnSwipe(SwipeGesture gesture)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
        // Converts the camera's local y from UI units to screen pixels (Screen.height /
        // root.activeHeight) and adds it to the gesture's y. Example: 1920 px over an active
        // height of 1280 scales a camera y of -200 to -300 px.
        float swipeY = gesture.Position.y + TouchDetect.Instance.ControlCamera.transform.localPosition.y * ((float)Screen.height / (float)root.activeHeight);

        if (_bodyList == null || _bodyList.Count == 0)
        {
            return;
        }

        // Slashes the first segment from the head whose screen y lies below the swipe point.
        for (int i = 0; i < _bodyList.Count; i++)
        {
            Body body = _bodyList[i].GetComponent<Body>();
            if (swipeY > body.screenPos.y)
            {
                body.OnSlash(gesture);
                return;
            }
        }
    }

    /// <summary>
    /// Segment objects are named by their chain index, so the name must be an existing child of the
    /// body root and parse as an int. The head's resting cooldown set here lasts until
    /// SetTailPosition runs from OnCutResultFinish.
    /// </summary>
    public bool CutBody(string bodyName)
    {
        if (bodyName == null || _bodyRoot.FindChild(bodyName) == null)
        {
            return false;
        }

        int bodyIndex = int.Parse(bodyName);
        HeadController.Instance.IsInRestingCD = true;
        RemoveBodyFrom(bodyIndex);

        _tailRenderer.transform.FindChild("Hint").gameObject.SetActive(false);
        _tailRenderer.sprite = normalTailSprite;
        return true;
    }

    /// <summary>
    /// Walks from the end back to index so RemoveAt never shifts an entry still to be visited. Each
    /// segment is frozen, dropped from growth tracking and the HUD if still growing, copied for the
    /// result screen under the same name, and moved under the removal root. Finish pairs are
    /// cleared, not recomputed, when their segment goes.
    /// </summary>
    private void RemoveBodyFrom(int index)
    {
        _listOfDeletedObj.Clear();
        List<GameObject> resultBodies = new List<GameObject>();

        for (int i = _bodyList.Count - 1; i >= index; i--)
        {
            GameObject bodyObj = _bodyList[i];
            Body body = bodyObj.GetComponent<Body>();
            body.Freeze();
            int bodyIndex = int.Parse(bodyObj.name);

            if (body.IsGrowing)
            {
                HudController.Instance.DeleteGrowUPCD(bodyIndex);
                growingCount--;
                GrowingBodyList.Remove(bodyObj);
                if (NextGrowUpBody.Value == bodyObj)
                {
                    NextGrowUpBody = new KeyValuePair<float, GameObject>(0, null);
                }
                if (LastGrowUpBody.Value == bodyObj)
                {
                    LastGrowUpBody = new KeyValuePair<float, GameObject>(0, null);
                }
            }

            GameObject resultBody = Instantiate(bodyObj.gameObject) as GameObject;
            resultBody.name = bodyObj.name;
            resultBodies.Add(resultBody);

            _bodyList.RemoveAt(i);
            bodyObj.transform.parent = _bodyToRemoveRoot;
            _listOfDeletedObj.Add(bodyObj);
            _bodyLength -= body.bodyData.Length;
        }

        // Restarts the removal root's tween from its beginning so the detached segments slide away
        // together.
        TweenPosition removeTween = _bodyToRemoveRoot.gameObject.GetComponent<TweenPosition>();
        removeTween.enabled = true;
        removeTween.ResetToBeginning();
        removeTween.PlayForward();

        ResultScreenController.Instance.AttachResult(resultBodies);
    }

    public void ResetBodyToRemoveRootPosition()
    {
        TweenPosition removeTween = _bodyToRemoveRoot.gameObject.GetComponent<TweenPosition>();
        _bodyToRemoveRoot.transform.localPosition = removeTween.from;
        removeTween.enabled = false;
    }

    /// <summary>
    /// Runs after the result screen. It fires onBodyCut for each detached segment before destroying
    /// it, then re-docks the tail at the new end and returns the removal root to its tween's start.
    /// </summary>
    public void OnCutResultFinish()
    {
        _tailObjTrans.transform.parent = _tailRoot;
        for (int i = _listOfDeletedObj.Count - 1; i >= 0; i--)
        {
            GameObject deletedObj = _listOfDeletedObj[i];
            _listOfDeletedObj.RemoveAt(i);
            if (onBodyCut != null)
            {
                onBodyCut(deletedObj);
            }
            Destroy(deletedObj);
        }
        SetTailPosition();
        ResetBodyToRemoveRootPosition();
    }

    /// <summary>
    /// An empty chain puts the tail root at the origin with the tail at its default offset. An
    /// animated last segment hides the shared tail and shows its own tail dock. A static last
    /// segment puts the tail root at its bottom edge. Example: a segment at y -2.5 with height 1
    /// gives -3.
    /// </summary>
    public void SetTailPosition()
    {
        if (_bodyList == null || _bodyList.Count == 0)
        {
            _tailRoot.transform.localPosition = Vector3.zero;
            _tailObjTrans.gameObject.SetActive(true);
            _tailObjTrans.transform.localPosition = _tailObjDefaultLocalPosition;
        }
        else
        {
            GameObject lastBodyObj = _bodyList[_bodyList.Count - 1];
            Body lastBody = lastBodyObj.GetComponent<Body>();
            if (lastBody.isAnimatedBody)
            {
                if (_tailObjTrans == null)
                {
                    _tailObjTrans = transform.FindChild("Tail").FindChild("BribelixHeadTail");
                }
                _tailObjTrans.gameObject.SetActive(false);

                var animator = lastBody.bodyAnimatorController._animator;
                bool wasEnabled = animator.enabled;
                // RootScale is reset to one with the animator switched off, and the animator's
                // previous enabled state is then restored.
                animator.enabled = false;
                animator.transform.FindChild("RootScale").localScale = Vector3.one;
                animator.enabled = wasEnabled;

                lastBody.bodyAnimatorController.tailDock.gameObject.SetActive(true);

                // The segment above an animated last one is switched to its underground animation
                // state.
                if (_bodyList.Count > 1)
                {
                    _bodyList[_bodyList.Count - 2].GetComponent<Body>().bodyAnimatorController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.underground);
                }
            }
            else
            {
                _tailObjTrans.gameObject.SetActive(true);
                SpriteRenderer sprite = lastBodyObj.gameObject.GetComponent<Body>().sprite;
                _tailRoot.transform.localPosition = new Vector3(0, lastBodyObj.transform.localPosition.y - sprite.sprite.bounds.size.y / 2, 0);
                _tailObjTrans.transform.localPosition = _tailObjDefaultLocalPosition;
            }
        }
        HeadController.Instance.IsInRestingCD = false;
    }

    public void BodyGrowingStart(string bodyName)
    {
        // Body names are indices, matching the HUD cooldown slots pushed in TailBody.
        HudController.Instance.GrowUPCDStart(int.Parse(bodyName));
    }

    public void BodyGrowingBoost(string bodyName, float amount)
    {
        if (onBodyGrowBoost != null)
        {
            onBodyGrowBoost(_bodyRoot.FindChild(bodyName).gameObject);
        }
    }

    /// <summary>
    /// A missing name only logs a warning and leaves the counters unchanged. Otherwise the segment
    /// leaves growth tracking, listeners are told, and its HUD cooldown is finished.
    /// </summary>
    public void BodyGrowingFinish(string bodyName)
    {
        Transform bodyTrans = _bodyRoot.FindChild(bodyName);
        if (bodyTrans == null)
        {
            Debug.LogWarning("BodyGrowingFinish failed: " + bodyName);
            return;
        }

        growingCount--;
        GrowingBodyList.Remove(bodyTrans.gameObject);

        if (NextGrowUpBody.Value == bodyTrans.gameObject)
        {
            NextGrowUpBody = new KeyValuePair<float, GameObject>(0, null);
        }
        if (LastGrowUpBody.Value == bodyTrans.gameObject)
        {
            LastGrowUpBody = new KeyValuePair<float, GameObject>(0, null);
        }

        if (onBodyGrownUp != null)
        {
            onBodyGrownUp(bodyTrans.gameObject);
        }

        HudController.Instance.GrowUPCDFinish(int.Parse(bodyName));
    }

    public void OnItemBought(ShopItemData itemData, ShopController.EBuyResult result)
    {
        Debug.Log("On item bought: " + itemData.ID + "; " + result);
        // Results ordered at or after FAILED in the enum count as failures.
        if (result >= ShopController.EBuyResult.FAILED)
        {
            return;
        }

        switch (itemData.itemType)
        {
            // A bought length-up removes the tail hint and restores the normal tail sprite, as a
            // cut does.
            case ShopItemData.EItemType.LENGTH_UP:
                _tailRenderer.transform.FindChild("Hint").gameObject.SetActive(false);
                _tailRenderer.sprite = normalTailSprite;
                break;
        }
    }

    /// <summary>
    /// Returns 0 with nothing growing, else the least _growingTimeLeft; -1 marks that no value has
    /// been taken yet.
    /// </summary>
    public float GetShortestGrowingTime()
    {
        if (GrowingBodyList == null || GrowingBodyList.Count == 0)
        {
            return 0;
        }

        float shortestTime = -1;
        for (int i = 0; i < GrowingBodyList.Count; i++)
        {
            float timeLeft = GrowingBodyList[i].GetComponent<Body>()._growingTimeLeft;
            if (shortestTime < 0 || shortestTime > timeLeft)
            {
                shortestTime = timeLeft;
            }
        }
        return shortestTime;
    }

    /// <summary>
    /// Returns the growing segment with the most time left, or null when none is growing.
    /// </summary>
    public Body GetLongestGrowingBody()
    {
        if (GrowingBodyList == null || GrowingBodyList.Count == 0)
        {
            return null;
        }

        Body longestBody = null;
        float longestTime = -1;
        for (int i = 0; i < GrowingBodyList.Count; i++)
        {
            Body body = GrowingBodyList[i].GetComponent<Body>();
            if (longestTime < 0 || longestTime < body._growingTimeLeft)
            {
                longestBody = body;
                longestTime = body._growingTimeLeft;
            }
        }
        return longestBody;
    }

    /// <summary>
    /// Skips segments without soil (logged), rotten ones and soils already molding. Among the rest
    /// it picks the one whose mold start lies soonest in the future by realtimeSinceStartup, or
    /// returns null if none qualifies.
    /// </summary>
    public Soil GetNearestStartMoldingSoil()
    {
        if (_bodyList == null)
        {
            return null;
        }

        float nearestTime = -1;
        int nearestIndex = 0;
        for (int i = 0; i < _bodyList.Count; i++)
        {
            Body body = _bodyList[i].GetComponent<Body>();
            if (body.soil == null)
            {
                Debug.LogError("Error: body " + _bodyList[i].name + " has no corresponding soil data!");
                continue;
            }
            if (body.IsRotten || body.soil.isMolding)
            {
                continue;
            }
            if ((nearestTime < 0 || nearestTime > body.soil.startMoldTimeStamp)
                && body.soil.startMoldTimeStamp > Time.realtimeSinceStartup)
            {
                nearestTime = body.soil.startMoldTimeStamp;
                nearestIndex = i;
            }
        }

        if (nearestTime < 0)
        {
            return null;
        }
        return _bodyList[nearestIndex].GetComponent<Body>().soil;
    }

    /// <summary>
    /// Saves segments head to tail, the order in which LoadFromDynamicList tails them back.
    /// </summary>
    public List<BodyDynamicData> ToDynamicList()
    {
        List<BodyDynamicData> dynamicList = new List<BodyDynamicData>();
        for (int i = 0; i < _bodyList.Count; i++)
        {
            dynamicList.Add(_bodyList[i].GetComponent<Body>().GetDynamicData());
        }
        return dynamicList;
    }

    /// <summary>
    /// Rebuilds through TailBody, so each loaded segment also passes the record check, analytics
    /// and HUD timers before its saved state and timeOffset are applied. The grow bar is then
    /// redrawn for the rebuilt length.
    /// </summary>
    public void LoadFromDynamicList(List<BodyDynamicData> dataList, float timeOffset)
    {
        Reset();
        for (int i = 0; i < dataList.Count; i++)
        {
            GameObject bodyObj = TailBody(GameDataCenter.Instance.BodyData.GetDataFromBodyID(dataList[i].ID));
            bodyObj.GetComponent<Body>().LoadDynamicData(dataList[i], timeOffset);
        }

        LevelData currentLevel;
        if (bodyCount >= levelData.levelDataList.Count)
        {
            currentLevel = levelData.levelDataList[levelData.levelDataList.Count - 1];
        }
        else
        {
            currentLevel = levelData.levelDataList[bodyCount];
        }
        HudController.Instance.growBarGauge.SetBar(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.eatenPoint, currentLevel.GrowBar);
        levelData = GameDataCenter.Instance.BribelixData.bribelixLevel;
    }
}
