/*
 * Pools food GameObjects in two stores: a list of default flies and a dictionary of lists keyed by
 * a food's img prefab name. The Get methods take an idle item out, restore its scale and count it
 * in FlyCount; PutBackFly files it by its GameObject name, parks it and uncounts it. The name is
 * the routing key, set to the default type or the img when handed out, so changing a fly's name
 * while it is out changes where it returns. Idle items are parented under the pool, shrunk to zero
 * scale and moved far off to one side.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodPoolController : MonoBehaviour {
	private static FoodPoolController _instance;
	
	public const string FLY_PREFAB_PATH = "Food/Prefab/";
	public const string DEFAULT_FOOD_TYPE = "FlyBase";
	
	public const string FOOD_PREFAB_PATH = "Art/FoodSet/";
	
	public int MaxFlyCount = 20;
	public int StartFlyCount = 5;
	public bool isInitialized = false;
	/// <summary>
	/// Number of flies currently handed out by either Get method.
	/// </summary>
	public int FlyCount;
	
	public List<GameObject> _availableItemList = new List<GameObject>();
	public Dictionary<string, List<GameObject>> _availableItemDict = new Dictionary<string, List<GameObject>>();
	
	public static FoodPoolController Instance {
		get {
			return _instance;
		}
	}
	
	void Awake () {
		if(_instance == null){
			_instance = this;
		}
	}
	
	#region Pool Properties
	
	public int AvailableCount {
		get {
			return _availableItemList.Count;
		}
	}
	
	#endregion

	#region Pool Methods
	
	public GameObject GetFly ()
	{
		GameObject flyItem = null;
		
		// An empty default list creates a new fly, unless FlyCount already equals MaxFlyCount, in
		// which case null is returned.
		if(AvailableCount == 0){
			if(FlyCount == MaxFlyCount){
				Debug.LogError("FlyPoolController error: pool count limit exceeded!");
				return null;
			}
			else{
				flyItem = InstantiateSingleFly(true);
			}
		}else{
			for(int i=0;i<_availableItemList.Count;i++){
				// The first idle entry wins: one without a FoodFly, or whose FoodFly is not
				// flying.
				if(_availableItemList[i].GetComponent<FoodFly>() == null || !_availableItemList[i].GetComponent<FoodFly>().isFlying){
					flyItem = _availableItemList[i];
					break;
				}
			}
		}
		
		// The name marks a default fly, so PutBackFly files it back in the default list.
		flyItem.name = DEFAULT_FOOD_TYPE;
		// New flies are added to the list on creation, so every path removes the chosen fly here.
		_availableItemList.Remove(flyItem);
		flyItem.transform.localScale = Vector3.one;
		FlyCount++;
		
		return flyItem;
	}
	
	public GameObject GetPrefabFly (FeedData flyData)
	{
		if(flyData == null){
			return null;
		}
		
		GameObject flyItem = null;
		
		// The list for this img is created first because InstantiatePrefabFly adds the new item to
		// it.
		if(!_availableItemDict.ContainsKey(flyData.img) || _availableItemDict[flyData.img].Count == 0){
			if(!_availableItemDict.ContainsKey(flyData.img)){
				_availableItemDict[flyData.img] = new List<GameObject>();
			}
			
			flyItem = InstantiatePrefabFly(flyData.img);
		}else{
			for(int i=0;i<_availableItemDict[flyData.img].Count;i++){
				if(!_availableItemDict[flyData.img][i].GetComponent<FoodFly>().isFlying){
					flyItem = _availableItemDict[flyData.img][i];
					break;
				}
			}
		}
		
		// Naming the item after its img makes PutBackFly return it to the same list.
		flyItem.name = flyData.img;
		_availableItemDict[flyData.img].Remove(flyItem);
		flyItem.transform.localScale = Vector3.one;
		FlyCount++;
		
		return flyItem;
	}
	
	public GameObject GetNonManagedFly ()
	{
		// Not added to any list, not parented under the pool and not counted in FlyCount, so Clear
		// and ResetAll never see it.
		return InstantiateSingleFly(false);
	}
	
	public void PutBackFly (GameObject targetFly)
	{		
		// Default flies go back to the default list; the others to the dictionary keyed by their
		// current name.
		if(targetFly.name == DEFAULT_FOOD_TYPE){
			// Filing happens before ResetFly renames the item to "FlypoolItem"; reversed, every
			// fly would land under that name.
			_availableItemList.Add(targetFly);
		}else{
			if(!_availableItemDict.ContainsKey(targetFly.name)){
				_availableItemDict[targetFly.name] = new List<GameObject>();
			}
			
			_availableItemDict[targetFly.name].Add(targetFly);
		}
		
		ResetFly(targetFly);
		FlyCount--;
	}
	#endregion
	
	#region Pool methods
	
	// Use this for initialization
	void Start () {
		Initialize();
	}
	
	void OnDestroy () {
		Clear();
	}
	
	void Initialize ()
	{
		isInitialized = true;
	} 
	
	// instantiate new flies and put them into pool
	void InstantiateStartCount ()
	{
		for(int i=0; i<StartFlyCount; i++){
			InstantiateSingleFly(true);
		}
	}
	
	GameObject InstantiateSingleFly (bool isManaged)
	{
		GameObject flyItem = Instantiate(Resources.Load(FLY_PREFAB_PATH + DEFAULT_FOOD_TYPE)) as GameObject;
		
		if(isManaged){
			ResetFly (flyItem);
			_availableItemList.Add(flyItem);
		}
		
		return flyItem;
	}
	
	GameObject InstantiatePrefabFly (string prefabName)
	{
		GameObject flyItem = Instantiate(Resources.Load(FOOD_PREFAB_PATH + prefabName)) as GameObject;
		// The prefab and all its children take the pool's layer.
		flyItem.layer = gameObject.layer;
		NGUITools.SetChildLayer(flyItem.transform, gameObject.layer);
		
		ResetFly(flyItem);
		// A gravity-free Rigidbody is added to each prefab food.
		flyItem.AddComponent<Rigidbody>();
		flyItem.GetComponent<Rigidbody>().useGravity = false;
		
		_availableItemDict[prefabName].Add(flyItem);
		
		return flyItem;
	}
	
	/// <summary>
	/// Local offset that keeps parked items out of view.
	/// </summary>
	private Vector3 HIDDEN_POSITION = new Vector3(-5000, 0, 0);
	private void ResetFly (GameObject item)
	{
		item.name = "FlypoolItem";
		
		item.transform.parent = transform;
		item.transform.localScale = Vector3.zero;
		item.transform.localPosition = HIDDEN_POSITION;
	}

	public void Clear ()
	{
		// Destroys every child under the pool and lowers FlyCount once per child, idle or not.
		for(int i=transform.childCount;i>0;i--){
			Destroy(transform.GetChild(i-1).gameObject);
			FlyCount--;
		}
	}
	
	public void ResetAll ()
	{
		// Only flies still parented under the pool are seen; each one not already filed in a list
		// is put back.
		for(int i=transform.childCount;i>0;i--){
			// Flies already idle in the pool stay filed once and uncounted.
			GameObject fly = transform.GetChild(i-1).gameObject;
			bool isIdle = _availableItemList.Contains(fly);
			foreach(List<GameObject> list in _availableItemDict.Values){
				isIdle = isIdle || list.Contains(fly);
			}
			if(!isIdle){
				PutBackFly(fly);
			}
		}
	}
	#endregion
}
