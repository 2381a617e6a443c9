/*
 * Serializable shop types: ShopData has no fields, and ShopItemData holds one item's type, texts,
 * flags, duration, coin and gem prices, parameter, linked item ids and image.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ShopData {
}

[System.Serializable]
public class ShopItemData
{
	public enum EItemType
	{
		SLOT_UP = 0,
		LENGTH_UP = 1,
		MATURE_NOW = 2,
		MAX,
	}
	public EItemType itemType;
	
	public string ID;
	public string itemDisplayName;
	public string itemDisplayDescription;
	public bool isEnabled;
	public bool isDisplayed;
	public float duration;
	public int price;
    public int gemPrice;
    public string param;
	public List<string> openItemList;
	public List<string> closeItemList;
	public Sprite Image;
}
