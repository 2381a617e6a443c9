using UnityEngine;
using System.Collections.Generic;

public class ShopDataCenter : MonoBehaviour {


	public ShopData shopData;

	public List<ShopItemData> shopItemList;

	public Dictionary<string, ShopItemData> itemDict = new Dictionary<string, ShopItemData>();

	// Use this for initialization
	public void Awake() {
		RefreshShopData();
	}

	/// <summary>
	/// Replaces the dictionary with a new one, so old references keep the previous contents.
	/// </summary>
	public void RefreshShopData(){
		itemDict = new Dictionary<string, ShopItemData>();
		BuildItemDictionary();
		AttachNotInStoreItems();
	}

	private void BuildItemDictionary(){
		for(int i=0;i<shopItemList.Count;i++){
			// If two items share an ID, the later one in the list wins.
			itemDict[ shopItemList[i].ID ] = shopItemList[i];
		}
	}

	private void AttachNotInStoreItems()
	{
		// MATURE_NOW is never listed in the store; it is added here hidden, with its gem price
		// taken from BribelixData, and replaces any list entry with the same ID.
		ShopItemData newItem = new ShopItemData();
		newItem.itemType = ShopItemData.EItemType.MATURE_NOW;
		newItem.ID = newItem.itemType.ToString();
		newItem.itemDisplayName = string.Empty;
		newItem.itemDisplayDescription = string.Empty;
		newItem.isEnabled = true;
		newItem.isDisplayed = false;
		newItem.price = 0;
        newItem.gemPrice = GameDataCenter.Instance.BribelixData.bribelixData.defaultMatureNowGemPrice;
        newItem.param = string.Empty;
		newItem.closeItemList = new List<string>();
		newItem.openItemList = new List<string>();

		itemDict[ newItem.ID ] = newItem;
	}

}
