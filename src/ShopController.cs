/*
 * Runs the older item shop. Buy checks that an item is enabled and affordable, then applies it by
 * broadcasting a message named after its item type to the matching child under "Function". It then
 * toggles display for the item's open and close lists, deducts the price and reports through
 * onItemBought. Awake sets Instance and resolves the "Function" root that CheckTarget searches,
 * and Start registers the shop with MenuController. BuyFoodPack reuses the same money check for
 * feed packs priced in NewShopData.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopController : MonoBehaviour {
	private static ShopController _instance;
	public static ShopController Instance {
		get {
			return _instance;
		}
	}
	/// <summary>
	/// SUCCESS and FAILED are aliases with the same values as BOUGHT and FAILED_UNKNOWN.
	/// IsPurchaseSuccess compares by order, so everything before FAILED_UNKNOWN is a success.
	/// </summary>
	public enum EBuyResult
	{
		PAY_COIN = 0,
		PAY_GEM,
		FREE,
		BOUGHT,
		SUCCESS = BOUGHT,
		FAILED_UNKNOWN,
		FAILED = FAILED_UNKNOWN,
		FAILED_INSUFFICIENT_MONEY,
		FAILED_NO_SUCH_ITEM,
		FAILED_ITEM_CLOSED,
		MAX,
	}


	public delegate void OnItemBought(ShopItemData itemData, EBuyResult result);
	public delegate void OnFoodpackBought(FeedPackData packData, EBuyResult result);

	public OnItemBought onItemBought;
	public OnFoodpackBought onFoodpackBought;
	private Transform _functionRoot;
	
  	void Awake () {
		if (_instance == null)
		{
			_instance = this;
		}

		_functionRoot = transform.FindChild("Function");
	}
	
	void Start () {
		MenuController.Instance.RegisterMenu(MenuController.EMenuType.SHOP, transform);
	}

	#region [ Menu UI methods ]
	public void EnterShopUI()
	{
		CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Menu;
	}
	public void LeaveShopUI()
	{
		CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Eating;
	}	
	#endregion
	
	#region [ Buying ]
	public EBuyResult Buy(ShopItemData item)
	{
		if (!item.isEnabled)
		{
			return EBuyResult.FAILED_ITEM_CLOSED;
		}
		// Money is checked before the target is found. A missing target returns
		// FAILED_NO_SUCH_ITEM with nothing charged.
		EBuyResult result = CheckMoney(item);
		if (!IsPurchaseSuccess(result))
		{
			WarningController.Instance.ShowWarningMsg(WarningController.Instance.NOT_ENOUGH_MONDY, Color.red);
			return result;
		}		
		
		Transform target = CheckTarget(item);
		if (target == null)
			return EBuyResult.FAILED_NO_SUCH_ITEM;
		
		// The message name is the item type's enum name and its argument is item.param. Every
		// component under target with that method receives it.
		target.gameObject.BroadcastMessage(item.itemType.ToString(), item.param);
		
		// Handle open items
		bool hasChanged = false;
		// Ids not in itemDict are skipped. hasChanged becomes true only when a known id is
		// touched, so the button list is rebuilt only then.
		if (item.openItemList != null && item.openItemList.Count > 0)
		{
			for (int i = 0; i < item.openItemList.Count; ++i)
			{	
				if (GameDataCenter.Instance.ShopData.itemDict.ContainsKey(item.openItemList[i]))
				{
					GameDataCenter.Instance.ShopData.itemDict[item.openItemList[i]].isDisplayed = true;
					if (!hasChanged)
						hasChanged = true;
				}			
			}
		}
		if (item.closeItemList != null && item.closeItemList.Count > 0)
		{
			for (int i = 0; i < item.closeItemList.Count; ++i)
			{
				if (GameDataCenter.Instance.ShopData.itemDict.ContainsKey(item.closeItemList[i]))
				{
					Debug.Log("Disable " + item.closeItemList[i]);
					GameDataCenter.Instance.ShopData.itemDict[item.closeItemList[i]].isDisplayed = false;
					if (!hasChanged)
						hasChanged = true;
				}
			}
		}
		
		// FREE deducts nothing.
		if (EBuyResult.PAY_COIN == result)
		{
			GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin -= item.price;
		}
		else if (EBuyResult.PAY_GEM == result)
		{
			GameDataCenter.Instance.BribelixData.bribelixDynamic.totalGem -= item.gemPrice;
		}
		
		if (onItemBought != null)
		{
			onItemBought(item, result);
		}
		
		// Rebuilds the buttons so newly shown or hidden items take effect in the grid.
		if(hasChanged) {
			ShopButtonController.Instance.Clear();
			ShopButtonController.Instance.ScanButtons();
		}
				
		Debug.Log("Try to buy " + item.ID + ": " + result);
		return result;
	}

	private EBuyResult CheckMoney(ShopItemData item) 
	{
		// Both prices at or below 0 mean FREE. Otherwise coins win over gems: price 30 and
		// gemPrice 2 with 20 coins and 5 gems gives PAY_GEM, while 40 coins would give PAY_COIN.
		if (item.price <= 0 && item.gemPrice <= 0)
		{
			// Give free toy
			Debug.LogWarning("The item is FREE! u sure?");
			return EBuyResult.FREE;
		}
		
		EBuyResult result = EBuyResult.FAILED_INSUFFICIENT_MONEY;
		
		if (item.price > 0 && GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin >= item.price)
		{
			result = EBuyResult.PAY_COIN;
		}
		else if (item.gemPrice > 0  && GameDataCenter.Instance.BribelixData.bribelixDynamic.totalGem >= item.gemPrice)
		{
			result = EBuyResult.PAY_GEM;
		}
		
		return result;
	}
	#endregion

	public EBuyResult BuyFoodPack(FeedPackData feedpack)
	{
		EBuyResult result = EBuyResult.FAILED_UNKNOWN;
		// Only price is filled in, from the pack's Coin in NewShopData, or 0 when there is no
		// entry.
		ShopItemData fakeItem = new ShopItemData();
		NewShopData shopData = GameDataCenter.Instance.NewShopData.GetShopItemData(feedpack.id);
		fakeItem.price = shopData == null ? 0 : shopData.Coin;
		result = CheckMoney(fakeItem);
		// The callback fires before the deduction, so handlers still see the old totalCoin.
		if (onFoodpackBought != null)
			onFoodpackBought(feedpack, result);
		
		if (IsPurchaseSuccess(result))
		{
			GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin -= fakeItem.price;
		}
		
		return result;
	}
	
	public ShopItemData FindMostCheapInType(ShopItemData.EItemType type)
	{
		// -1 marks that nothing has been found yet. Only a strictly lower price replaces the
		// current pick, so ties keep the first item in dictionary enumeration order. Returns null
		// when no enabled item has that type.
		int mostCheap = -1;
		ShopItemData mostCheapItem = null;
		
		foreach (KeyValuePair<string, ShopItemData> item in GameDataCenter.Instance.ShopData.itemDict)
		{
			if (item.Value.itemType == type && item.Value.isEnabled)
			{
				if (mostCheap == - 1 || mostCheap > item.Value.price)
				{
					mostCheap = item.Value.price;
					mostCheapItem = item.Value;
				}
			}
		}
		return mostCheapItem;
	}
	
	private Transform CheckTarget(ShopItemData item)
	{	
		// The target is the child of "Function" whose name equals the item type's enum name.
		Transform target = _functionRoot.FindChild(item.itemType.ToString());
		if (target == null)
		{
			Debug.LogError("buying failed: no such item type => " + item.itemType.ToString());
			return null;
		}
		return target;	
	}

	#region [ Release home button ]
	/// <summary>
	/// Forwards the press to MenuController.
	/// </summary>
	public void OnPress(bool isPressed) {
		MenuController.Instance.OnPress(isPressed);
	}
	#endregion
	
	public static bool IsPurchaseSuccess(EBuyResult result)
	{
		if (result < EBuyResult.FAILED_UNKNOWN)
		{
			return true;
		}
		return false;
	}
}
