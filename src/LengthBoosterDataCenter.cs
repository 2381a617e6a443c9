using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton holding the length booster table; only the first instance is kept.
/// </summary>
public class LengthBoosterDataCenter : MonoBehaviour 
{
    private static LengthBoosterDataCenter _instance;
    public static LengthBoosterDataCenter Instance
    {
        get
        {
            return _instance;
        }
    }

    public List<LengthBoosterData> dataList;
    public int openLevel = 16;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    // Use this for initialization
    void Start () 
    {
	
	}

    /// <summary>
    /// Returns the serialized list itself, so callers share it.
    /// </summary>
    public List<LengthBoosterData> GetBoosterData()
    {
        return dataList;
    }
}

[System.Serializable]
/// <summary>
/// Length booster data: order, added length and price of a bribelix lengthen upgrade
/// </summary>
public class LengthBoosterData
{
    public int order;
    public int length;
    public int price;
}
