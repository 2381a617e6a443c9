using UnityEngine;

[System.Serializable]
/// <summary>
/// Item data. Copy from ShopData now. If necessary, ShopData can be for move general usage than only shop now.
/// Design for both equipment (bribelix hat, ...), either consumable (food recover, grow day, ...).
/// Functions: attach effect to Bribelix (ex: grow day) or Food (ex: food enhance).
/// 
/// Scenario: (A) press item; detect "function description, TAG", call corresponding eeffect method
/// </summary>
public class ItemData 
{
    public enum EItemFunctionType
    {
        MutationRate = 0,   // Food
        MoldValue,          // Food
        GrowTime,           // Bribelix
        FoodRecovery,       // Bribelix
        BribelixHat,             // Bribelix
        None,
    }

    public string id;
    public string img;
    public string Function;
    public string Parameter;
    public int Time;
    public string TEXT_UpgradeHint;
    public string Category;     // None is placeholder for title
    public string IAP_ID;

    public string TEXT_Name
    {
        get
        {
            if (LocalizationManager.Instance == null)
            {
                return string.Empty;
            }

            return LocalizationManager.Instance.GetText(id + "_name");
        }
    }

    public string TEXT_Description
    {
        get
        {
            if (LocalizationManager.Instance == null)
            {
                return string.Empty;
            }

            return LocalizationManager.Instance.GetText(id + "_description");
        }
    }

    private EItemFunctionType _function;
    /// <summary>
    /// Caches the last parsed value and reparses only when the text differs; an empty or null
    /// Function gives None without touching the cache, and unknown text throws.
    /// </summary>
    public EItemFunctionType GetFunctionType()    // Parse string "Function" to EItemFunctionType
    {
        // The cache starts at MutationRate, so a matching Function is returned without parsing.
        if (Function != null && string.Compare(_function.ToString().ToLower(), Function.ToLower()) == 0)
        {
            return _function;
        }

        EItemFunctionType result = EItemFunctionType.None;
        if (Function != null && Function.Length > 0)
        {
            result = (EItemFunctionType)System.Enum.Parse(typeof(EItemFunctionType), Function, true);
            _function = result;
        }

        return result;
    }
}
