/*
 * Builds lookup dictionaries from the serialized item list in Awake: every item by id, and
 * IAP-category items both by id and by lowercased IAP_ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDataCenter : MonoBehaviour 
{
    public List<ItemData> itemDataList = new List<ItemData>();
    public Dictionary<string, ItemData> itemDataDict = new Dictionary<string, ItemData>();
    public Dictionary<string, ItemData> iapItemDataDitc = new Dictionary<string, ItemData>();

    public Dictionary<string, ItemData> iapIDtoItemDict = new Dictionary<string, ItemData>();

    void Awake()
    {
        BuildDataDict();
    }

    public void BuildDataDict()
    {
        // A null or empty list returns before clearing, so dictionaries built earlier are kept.
        if (itemDataList == null || itemDataList.Count == 0)
        {
            return;
        }

        itemDataDict.Clear();
        iapItemDataDitc.Clear();
        iapIDtoItemDict.Clear();

        for (int i = 0; i < itemDataList.Count; i++)
        {
            // For matching criteria, ignore all id with ending "G0".
            if (itemDataList[i].id.EndsWith("G0")) continue;

            itemDataDict[itemDataList[i].id] = itemDataList[i];

            if (string.Compare(itemDataList[i].Category, NewShopData.EShopCategory.IAP.ToString()) == 0)
            {
                Debug.Log("IAP item: " + itemDataList[i].id);
                iapItemDataDitc[itemDataList[i].id] = itemDataList[i];
                // Keys are lowercased, so lookups must lowercase the store id too; a repeated id
                // or IAP_ID keeps the later item.
                iapIDtoItemDict[itemDataList[i].IAP_ID.ToLower()] = itemDataList[i];
            }
        }
    }
}
