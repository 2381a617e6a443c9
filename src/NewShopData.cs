/*
 * Serializable shop row whose Category string is parsed on demand into EShopCategory.
 */
using UnityEngine;

[System.Serializable]
public class NewShopData
{
    public enum EShopCategory
    {
        FoodPack = 0,
        Crystal,
        Necklace,
        Other,
        Costume,
        ProgPack,
        IAP,
        None,
    }
    public string id;
    public string Category;
    public int Group;
    public int Grade;
    public int UnlockTitle;
    public int Coin;
    public int iap;
    public int NoCoin;

    private EShopCategory _category;
    /// <summary>
    /// The cached enum is reused only when Category matches its name exactly, case included.
    /// Otherwise Enum.Parse runs case-insensitively, so "iap" yields IAP but is parsed again on
    /// each call. A null or empty Category gives None.
    /// </summary>
    public EShopCategory GetShopCategory()
    {
        if (Category != null && 
            string.Compare(Category, _category.ToString()) == 0) return _category;

        EShopCategory result = EShopCategory.None;
        if (Category != null && Category.Length > 0)
        {
            result = (EShopCategory)System.Enum.Parse(typeof(EShopCategory), Category, true);
            _category = result;
        }           
        
        return result;
    }
}
