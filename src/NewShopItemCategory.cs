using UnityEngine;

/// <summary>
/// New shop item category. Used for define structure of shop category and items
/// 
/// Context: managed by NewShopDataCenter
/// 
/// SceneGraph:
/// 1) GameDataCenter
/// 		xxDataCenter
/// 			xx
/// 			NewShopDataCenter
/// 				In Awake()
/// 				BuildDataDict() -> build _shopDataDict to speed up getting data by id
/// 								-> build ShopItemStructure by nested classes
/// </summary>
public class NewShopItemCategory 
{
    public string Category;
    // Key: group
    public System.Collections.Generic.Dictionary<int, NewShopItemGroup> GroupDict;
}
