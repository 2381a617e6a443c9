/*
 * Turns the serialized shop list into lookup tables and tracks the player's purchase state. Awake
 * builds an id dictionary, a category-to-group tree of items, a title-to-item-id index and a
 * per-category record of buyable items keyed by coin price. Start then replays the saved bought
 * list against those tables. Bought items leave the buyable records, the highest grade per
 * category and group is stored, and equipped non-foodpack items without a time limit are
 * reapplied. ParseShopItemRentingRecord, called from elsewhere with elapsed seconds, ages the
 * saved rental timers and starts the per-second expiry check.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewShopDataCenter : MonoBehaviour
{
    public const string CURRENCY_TEXT = "USD";
    public const string IAP_TEXT_COLOR = "[FFFF00]";

    /// <summary>
    /// Inspector switch: Update clears it and computes each category's buyable count against
    /// bribelixDynamic.totalCoin, once per toggle.
    /// </summary>
    public bool testGetCurrentCategoryCount = false;
    public int fakeCurrentMoney = 0;
    public List<NewShopData> shopDataList = new List<NewShopData>();
    /// <summary>
    /// Key is (Category, Group), value is the highest Grade bought in that group; a missing key
    /// means nothing was bought there.
    /// </summary>
    private Dictionary<KeyValuePair<string, int>, int> _shopCategoryGroupGradeRecord
        = new Dictionary<KeyValuePair<string, int>, int>();
    private Dictionary<string, NewShopData> _shopDataDict
        = new Dictionary<string, NewShopData>();
    /// <summary>
    /// Maps an UnlockTitle value to the ids it unlocks; it is filled by BuildDataDict, which adds
    /// to it without clearing it first.
    /// </summary>
    public Dictionary<int, List<string>> _shopItemUnlockTitleDict
        = new Dictionary<int, List<string>>();

    /// <summary>
    /// Maps a category name to its groups. Each group's item list keeps shopDataList order, and its
    /// length serves as the group's maximum grade.
    /// </summary>
    public Dictionary<string, NewShopItemCategory> ShopItemStructure = new Dictionary<string, NewShopItemCategory>();

    // Record buyable item ID according to its price and category. Update by start up and bought/sold event.
    public Dictionary<string, NewShopCategoryBuyableRecord> itemBuyableDict = new Dictionary<string, NewShopCategoryBuyableRecord>();

    public string fakeCurrentCategory = string.Empty;

    void Awake()
    {
        // The whole process should be in Awake() rahter than Start(), or it will not able to access in early Start() of CCC
        // Because Start() of other component such as NewShopCategoryController will also start much more earlier than Start of NewShopDataCenter,
        // but they will try to access the data built in Awake.
        BuildDataDict();
    }
    
	void Start () 
    {
        ParseShopBoughtItemRecord();
	}

    void Update()
    {
        if (testGetCurrentCategoryCount)
        {
            testGetCurrentCategoryCount = false;

            foreach (var item in itemBuyableDict)
            {
                item.Value.GetBuyableCount(GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin);
            }
        }
    }

    /// <summary>
    /// Must run before ParseShopBoughtItemRecord, which reads _shopDataDict and itemBuyableDict. A
    /// null or empty list leaves the id dictionary and structure empty but keeps earlier buyable
    /// and title entries.
    /// </summary>
    public void BuildDataDict()
    {
        _shopDataDict.Clear();
        ShopItemStructure.Clear();

        if (shopDataList == null || shopDataList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < shopDataList.Count; i++)
        {
            // Initialize buyable table first
            if (!itemBuyableDict.ContainsKey(shopDataList[i].Category))
            {
                // The first row of a category creates its buyable record; later rows of that
                // category reuse it.
                NewShopCategoryBuyableRecord newRecord = new NewShopCategoryBuyableRecord();
                newRecord.Category = shopDataList[i].Category;
                itemBuyableDict[shopDataList[i].Category] = newRecord;
            }

            // Register it into the buyable record of its category
            itemBuyableDict[shopDataList[i].Category].AddItem(shopDataList[i].id, shopDataList[i].Coin);

            // Add it into global dictioary, in order to access by id directly
            _shopDataDict[shopDataList[i].id] = shopDataList[i];

            // Add it into Category->Group structure, in order to access my group -> item ID
            KeyValuePair<NewShopData.EShopCategory, int> key = new KeyValuePair<NewShopData.EShopCategory, int>(shopDataList[i].GetShopCategory(), shopDataList[i].Group);
            if (!ShopItemStructure.ContainsKey(shopDataList[i].Category))
            {
                ShopItemStructure[shopDataList[i].Category] = new NewShopItemCategory();
                ShopItemStructure[shopDataList[i].Category].GroupDict = new Dictionary<int, NewShopItemGroup>();
            }

            // Group lists are filled in data order, not sorted by Grade.
            if (!ShopItemStructure[shopDataList[i].Category].GroupDict.ContainsKey(shopDataList[i].Group))
            {
                ShopItemStructure[shopDataList[i].Category].GroupDict[shopDataList[i].Group] = new NewShopItemGroup();
                ShopItemStructure[shopDataList[i].Category].GroupDict[shopDataList[i].Group].item = new List<NewShopData>();
            }

            ShopItemStructure[shopDataList[i].Category].GroupDict[shopDataList[i].Group].item.Add(shopDataList[i]);


            // Data unlocked with Title
            if (!_shopItemUnlockTitleDict.ContainsKey(shopDataList[i].UnlockTitle))
            {
                // Rows with UnlockTitle 0 are indexed under key 0 like any other title.
                _shopItemUnlockTitleDict[shopDataList[i].UnlockTitle] = new List<string>();
            }

            _shopItemUnlockTitleDict[shopDataList[i].UnlockTitle].Add(shopDataList[i].id);
        }

    }

    /// <summary>
    /// Reads the saved bought list from GameDataCenter's Bribelix dynamic data, so that data must
    /// be loaded before Start. The grade record is rebuilt from scratch on each call.
    /// </summary>
    public void ParseShopBoughtItemRecord()
    {

        if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID == null) 
        {
            Debug.LogError("Dynamic shop record is null!");
            return;
        }   

        _shopCategoryGroupGradeRecord.Clear();
        string id = string.Empty;

        for (int i = 0; i < GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID.Count; i++)
        {
            id = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID[i];

            // Ids missing from the shop table are logged and skipped, so one unknown id does not
            // stop the remaining ones.
            if (!_shopDataDict.ContainsKey(id))
            {
                Debug.LogWarning("Unknown bought shop item ID: " + id);
                continue;
            }

            // 0) Get shop data object of the bought item
            NewShopData data = _shopDataDict[id];

            // 0.5) Remove it from buyable dict
            itemBuyableDict[data.Category].RemoveItem(id, data.Coin);

            // 1.1) Update category/group pair to max grade
            KeyValuePair<string, int> pair = new KeyValuePair<string, int>(data.Category, data.Group);
            Debug.Log("Bought item: " + id + " in " + data.Category + ", " + data.Group + ", " + data.Grade);

            // Keeps the maximum, so buying grades 1, 3 and 2 in that order leaves 3 recorded.
            if (!_shopCategoryGroupGradeRecord.ContainsKey(pair) || _shopCategoryGroupGradeRecord[pair] < data.Grade)
            {
                _shopCategoryGroupGradeRecord[pair] = data.Grade;                
            }

            // 2) Re-equip in item dock and crystal. Make sure renting item will not be reequipped always when reenter.
            if (string.Compare(data.Category, NewShopData.EShopCategory.FoodPack.ToString()) != 0 &&
                GameDataCenter.Instance.BribelixData.bribelixDynamic.data.equippedShopItemID.Contains(id))
            {
                // Shop ids are also used as keys into the common item table; ItemData.Time decides
                // whether the item is reapplied.
                ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[id];
                if (itemData.Time == 0)
                {
                    Debug.Log("reequipped: " + id);
                    // The effect is applied before the dock is told, both with the REEQUIPPED
                    // result.
                    ItemEffectManager.Instance.OnItemEffect(data, NewShopController.EBuyResult.REEQUIPPED);
                    ItemDockController.Instance.OnItemBought(data, NewShopController.EBuyResult.REEQUIPPED);
                }
            }
        }
    }

    /// <summary>
    /// timeDiff is the number of seconds elapsed, subtracted from every rental. The id and expiry
    /// lists are parallel and must have equal length; otherwise nothing changes.
    /// </summary>
    public void ParseShopItemRentingRecord(float timeDiff)
    {
        Debug.Log("ParseShopItemRentingRecord");

        if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime == null ||
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID == null ||
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime.Count !=
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.Count)
        {
            Debug.LogError("ParseShopItemRentingRecord failed: empty record or inconsistent length between id record and expiration record");
            return;
        }

        // Check already expired items.
        List<int> indexToRemove = new List<int>();
        int i = 0;
        for (i = 0; i < GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.Count; i++)
        {
            // Expiry times are stored as remaining seconds, e.g. 30 left with a timeDiff of 45
            // becomes -15 and the rental is dropped.
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime[i] -= timeDiff;
            if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime[i] <= 0)
            {
                indexToRemove.Add(i);
            }
        }

        // Removing from the highest collected index down keeps the earlier indices valid. Both
        // lists lose the same index, so they stay paired.
        for (i = indexToRemove.Count - 1; i >= 0; i--)
        {
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.RemoveAt(indexToRemove[i]);
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime.RemoveAt(indexToRemove[i]);
        }

        // The IsInvoking check avoids scheduling a second repeating CheckItemExpiration; with no
        // rentals left, nothing is started.
        if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.Count > 0 && !ItemEffectManager.Instance.IsInvoking("CheckItemExpiration"))
        {
            ItemEffectManager.Instance.InvokeRepeating("CheckItemExpiration", 0.0f, 1.0f);
        }
    }

    /// <summary>
    /// Returns 0 for a pair with no purchase recorded.
    /// </summary>
    public int GetCategoryGroupCurrentGrade(string category, int group)
    {
        KeyValuePair<string, int> key = new KeyValuePair<string, int>(category, group);
        if (_shopCategoryGroupGradeRecord.ContainsKey(key))
        {
            return _shopCategoryGroupGradeRecord[key];
        }
        else return 0;
    }

    /// <summary>
    /// Returns 0 for an unknown category or group.
    /// </summary>
    public int GetGroupMaxGrade(string category, int group)
    {
        if (!ShopItemStructure.ContainsKey(category) || !ShopItemStructure[category].GroupDict.ContainsKey(group))
        {
            return 0;
        }else{
            return ShopItemStructure[category].GroupDict[group].item.Count;
        }
    }

    /// <summary>
    /// Only raises the stored grade; an equal or lower newGrade is ignored, yet the method returns
    /// true either way.
    /// </summary>
    public bool SetCategoryGroupCurrentGrade(string category, int group, int newGrade)
    {
        KeyValuePair<string, int> key = new KeyValuePair<string, int>(category, group);
        if (!_shopCategoryGroupGradeRecord.ContainsKey(key) || newGrade > _shopCategoryGroupGradeRecord[key])
        {
            _shopCategoryGroupGradeRecord[key] = newGrade;
        }

        return true;
    }

    public NewShopData GetShopItemData(string id)
    {
        if (_shopDataDict.ContainsKey(id))
        {
            return _shopDataDict[id];
        }
        else return null;
    }

    /// <summary>
    /// Unknown pairs are logged and return false; any group with two or more items returns true
    /// regardless of the current grade.
    /// </summary>
    public bool CanCategoryGroupUpgrade(string category, int group)
    {
        if (!ShopItemStructure.ContainsKey(category) || !ShopItemStructure[category].GroupDict.ContainsKey(group))
        {
            Debug.LogError("Unknown category and group pair: (" + category + ", " + group + ")");
            return false;
        }

        if (ShopItemStructure[category].GroupDict[group].item.Count == 1)   // The only item, either bought or not, no upgrade
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Has no body; calling it changes nothing.
    /// </summary>
    public void UpdateCategoryBuyableCount(string category)
    {
    }

    // -------------- Deprecated ---------------
    public void OnCoinChanged(int newCoin)
    {
    }

}
