/*
 * Manages the "new item" badges on the shop's category tabs. Awake registers the first instance as
 * the static Instance, then maps each category name to its NewItem/Root transform, and hides every
 * badge. Refresh then shows badges for a given list of category names.
 */
using UnityEngine;
using System.Collections.Generic;


public class ShopMainPage : MonoBehaviour
{
    #region Fields
    private static ShopMainPage _instance; 
    private Dictionary<string, Transform> _newHintDict = new Dictionary<string, Transform>();
   #endregion Fields
    #region Props
    public static ShopMainPage Instance { get { return _instance; } }
    #endregion Props
    #region Methods
    #region Init
    void Awake()
    {
        if (_instance == null) _instance = this;
        BuildObjReference();
        HideAll();
    }

    public void BuildObjReference()
    {
        // Only the first seven EShopCategory values are tried, by name. Categories without a
        // matching child get no badge entry.
        for (int i = 0; i < 7; i++)
        {
            if (transform.FindChild(((NewShopData.EShopCategory)i).ToString()) != null)
            {
                Transform _newItem = transform.FindChild(((NewShopData.EShopCategory)i).ToString()).FindChild("NewItem");
                _newHintDict[((NewShopData.EShopCategory)i).ToString()] = _newItem.FindChild("Root");
            }
        }
    }
    #endregion Init
    #region VisibilityControl
    /// <summary>
    /// Unknown category names are ignored. A badge is its optional SpriteRenderer plus the Root's
    /// first child, toggled together.
    /// </summary>
    public void SetCategoryNewHint(string category, bool isVisible)
    {
        if (_newHintDict.ContainsKey(category))
        {
            if (_newHintDict[category].gameObject.GetComponent<SpriteRenderer>() != null)
            {
                _newHintDict[category].gameObject.GetComponent<SpriteRenderer>().enabled = isVisible;
            }
            _newHintDict[category].GetChild(0).gameObject.SetActive(isVisible);
        }
    }

    public void HideAll()
    {
        if(_newHintDict == null) { return; }
        foreach (KeyValuePair<string, Transform> pair in _newHintDict)
        {
            if(pair.Value.gameObject.GetComponent<SpriteRenderer>() != null)
            {
                pair.Value.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            }
            pair.Value.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hiding everything first means any category left out of the list loses its badge.
    /// </summary>
    public void Refresh(List<string> newItemCategory)
    {
        HideAll();
        for (int i = 0; i < newItemCategory.Count; i++)
        {
            if (_newHintDict.ContainsKey(newItemCategory[i]))
            {
                SetCategoryNewHint(newItemCategory[i], true);
            }
        }
    }
    #endregion VisibilityControl
    #endregion Methods
}
