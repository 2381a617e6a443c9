using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// New shop category buyable record 
///
/// Context: Monitored by NewShopDataCenter
/// 
/// Effects: 
/// 1) trigger GetBuyableCount and pop up buyable label
/// </summary>
public class NewShopCategoryBuyableRecord 
{
    /// <summary>
    /// Items still unbought in one category, grouped by price.
    /// </summary>
    public string Category = string.Empty;
    public Dictionary<int, List<string>> priceToItemIDDict = new Dictionary<int, List<string>>();

    // Called when bought / sold item - remove from dict
    public void RemoveItem(string id, int price)
    {
        // Free items are never recorded, so they never count as buyable.
        if (price == 0) return;

        if (!priceToItemIDDict.ContainsKey(price))
        {
            Debug.LogWarning("Try to remove id " + id + "($" + price + ") from buyable record of category " + Category + ", but record not found at Category Dictionary!");
            return;
        }

        if (!priceToItemIDDict[price].Contains(id))
        {
            Debug.LogWarning("Try to remove id " + id + "($" + price + ") from buyable record of category " + Category + ", but record not found at Price List!");
            return;
        }

        priceToItemIDDict[price].Remove(id);
    }

    // Called when building the shop data or sold item - add to dict
    public void AddItem(string id, int price)
    {
        // An id already listed at this price is not added twice.
        if (price == 0) return;

        if (!priceToItemIDDict.ContainsKey(price) || priceToItemIDDict[price] == null)
        {
            priceToItemIDDict[price] = new List<string>();
        }

        if (!priceToItemIDDict[price].Contains(id))
        {
            priceToItemIDDict[price].Add(id);
        }
    }

    // Count the items whose price is within the current money
    public int GetBuyableCount(int currentMoney)
    {        
        int buyableCount = 0;

        foreach (var item in priceToItemIDDict)
        {
            if (item.Key <= currentMoney && item.Value != null)
            {
                buyableCount += item.Value.Count;
            }
        }

        return buyableCount;
    }
}
