/*
 * Fills a UIGrid with one button for each enabled and displayed entry in ShopData.itemDict. It
 * also counts how many of those buttons the player can afford with current coins or gems. Awake
 * sets the first Instance, clears leftover buttons and hooks grid layout, and Start builds the
 * list. ShopController calls Clear then ScanButtons to rebuild after a purchase changes which
 * items are displayed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopButtonController : MonoBehaviour {
	//prefab
	const string SHOP_ITEM_BUTTON_PATH = "GUI/";
	const string SHOP_ITEM_BUTTON_BASE_PREFAB = "ShopItemButtonBase";

	//root obj
	private UIGrid _grid;
	private UIPanel _panel;
	public BoxCollider DraggableBG;
	public int AvailableItemCount
	{
		get
		{
			if (_grid == null)
				return 0;
			else
				return _grid.transform.childCount;
		}
	}
	public int BuyableItemCount
	{
		get
		{
			if (_grid == null)
			{
				return 0;
			}
			else
			{
				return CalculateBuyableItemCount();
			}
		}
	}
	private int CalculateBuyableItemCount()
	{
		int count = 0;
		for (int i = 0; i < _grid.transform.childCount; ++i)
		{
			if (CheckPrice(_grid.transform.GetChild(i)))
			{
				++count;
			}
		}
		return count;
	}
	/// <summary>
	/// A price of 0 means no price in that currency, and both zero count as free. With price 100,
	/// gemPrice 5, 50 coins and 10 gems, the coin check fails but the gem check passes, so the
	/// result is true.
	/// </summary>
	private bool CheckPrice(Transform target)
	{
		int coinPrice = target.GetComponent<ShopItemButton>().itemData.price;
		int gemPrice = target.GetComponent<ShopItemButton>().itemData.gemPrice;
		
		int totalCoin = GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin;
		int totalGem = GameDataCenter.Instance.BribelixData.bribelixDynamic.totalGem;
		
		if (coinPrice == 0 && gemPrice == 0)
		{
			return true;
		}		
		else if (coinPrice != 0 && coinPrice <= totalCoin)
		{
			return true;
		}
		else if (gemPrice != 0 && gemPrice <= totalGem)
		{
			return true;
		}
		return false;
	}
		
	private static ShopButtonController _instance;
	public static ShopButtonController Instance {
		get {
			return _instance;
		}
	}
	
	public delegate void OnItemRefreshed();
	public OnItemRefreshed onItemRefreshed;
	
	#region [ Mono methods ]
	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
		
		BuildObjReference();
	}
	
	void Start () {
		ScanButtons();
	}	
	#endregion
	
	#region [ Public methods ]
	private void BuildObjReference() {
		_grid = transform.FindChild("Grid").gameObject.GetComponent<UIGrid>();
		_panel = gameObject.GetComponent<UIPanel>();
		
		// Clear runs after _grid is resolved because it deletes from _grid's children. Removing
		// the handler before adding it keeps OnGridReposition attached once.
		Clear();

		_grid.onReposition -= OnGridReposition;
		_grid.onReposition += OnGridReposition;
	}
	
	public void Clear() {
		// The prefix matches the names ScanButtons gives, so only spawned item buttons are
		// removed.
		BribelixUtil.DeleteAllChildrenWithPrefix(_grid.transform, "2ITEM_");		
	}
	
	public void ScanButtons() {
		foreach (KeyValuePair<string, ShopItemData> kvp in GameDataCenter.Instance.ShopData.itemDict) {
			if(!kvp.Value.isEnabled) continue;
			if(!kvp.Value.isDisplayed) continue;
			
			GameObject itemButtonObj = Instantiate(Resources.Load(SHOP_ITEM_BUTTON_PATH + SHOP_ITEM_BUTTON_BASE_PREFAB)) as GameObject;
			itemButtonObj.SetActive(true);
			
			// The prefab's z is kept while x and y are zeroed, since the grid places them on
			// Reposition.
			float originalDepth = itemButtonObj.transform.localPosition.z;
			
			itemButtonObj.name = "2ITEM_" + kvp.Key;
			itemButtonObj.transform.parent = _grid.transform;
			itemButtonObj.transform.localScale = Vector3.one;
			itemButtonObj.transform.localPosition = new Vector3(0.0f,0.0f,originalDepth);
			
			ShopItemButton button = itemButtonObj.gameObject.GetComponent<ShopItemButton>();
			button.SetInfo(kvp.Value);
		}
		// Lays the grid out once after every button is spawned, then tells listeners the list
		// changed.
		Reposition();
		
		if (onItemRefreshed != null) {
			onItemRefreshed();
		}
	}
	
	private void Reposition() {
		_grid.Reposition();		
	}
	
	public void OnGridReposition() {
		// Keeps the grid's collider matched to the new layout.
		NGUITools.UpdateWidgetCollider(_grid.gameObject);
	}
	#endregion
}
