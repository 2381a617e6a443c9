/*
 * MonoBehaviour holding the feed list and an ID lookup built from it. ConvertToGameData fills each
 * entry's staticData before it rebuilds the lookup. The lookup is keyed by staticData.ID, so
 * entries must be converted before it is built.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stores the list of food data and looks it up by ID.
/// </summary>
public class FeedDataCenter : MonoBehaviour
{
    /// <summary>
    /// List of food data.
    /// </summary>
    public List<FeedData> FeedDataList = new List<FeedData>();
	
	private Dictionary<string, FeedData> _feedDataDict = new Dictionary<string, FeedData>();
		
	private static string FEED_SPRITE_PATH = "Art/FoodSet/";
    
    void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
		BuildFeedDataDict();
    }

	[ExecuteInEditMode]
	public void ConvertToGameData()
	{
		if (FeedDataList == null)
			return;

		for (int i = 0; i < FeedDataList.Count; i++)
		{
			FeedDataList[i].ConvertToGameData();
		}

		BuildFeedDataDict();
	}

	void BuildFeedDataDict()
	{
		_feedDataDict.Clear();

		for(int i = 0 ; i < FeedDataList.Count ; i++)
		{
			// A later entry with the same ID overwrites an earlier one.
			_feedDataDict[FeedDataList[i].staticData.ID] = FeedDataList[i];
		}
	}
	
	public FeedData GetFeedDataByID(string ID)
	{
		if (!_feedDataDict.ContainsKey(ID))
		{
			return null;
		}
		
		return _feedDataDict[ID];
	}

	[ExecuteInEditMode]
	public static Sprite GetFeedSprite(string img)
	{
		// Loads from a Resources folder under FEED_SPRITE_PATH; the 'as' cast gives null when no
		// sprite is found there.
		return Resources.Load(FEED_SPRITE_PATH + img, typeof(Sprite)) as Sprite;
	}
}
