/*
 * MonoBehaviour holding the feed-pack list and an id lookup that Awake builds. ConvertToGameData
 * converts every pack, rebuilds the lookup and then has FoodPackButtonController rescan its
 * buttons, so that singleton must exist when it runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holding a list of food pack data.
/// </summary>
public class FeedPackDataCenter : MonoBehaviour
{
	public int MAX_FOOD_KIND_NUMBER = 4;
	public List<FeedPackData> feedPackList = new List<FeedPackData>();
	
	private Dictionary<string, FeedPackData> _feedPackDict = new Dictionary<string, FeedPackData>();

	private static string FEED_SPRITE_PATH = "Art/Icon/Icon_";
	
	void Awake()
	{
		BuildFeedPackDict();
	}

	void Start()
	{
		RegisterDelegates();
	}

	[ExecuteInEditMode]
	public void ConvertToGameData()
	{
		if (feedPackList == null)
			return;

		for (int i = 0; i < feedPackList.Count; i++)
		{
			feedPackList[i].ConvertToGameData();
		}

		BuildFeedPackDict();
		FoodPackButtonController.Instance.ScanButtons();
	}

	void BuildFeedPackDict()
	{
		_feedPackDict.Clear();
		
		for (int i = 0; i < feedPackList.Count; i++)
		{
			// Keyed by the raw id field; when two packs share an id, the later pack is kept.
			_feedPackDict[feedPackList[i].id] = feedPackList[i];
		}
	}

	void RegisterDelegates()
	{
	}
	
	public FeedPackData GetFeedPackByID(string id)
	{
		FeedPackData ret = null;
		if (_feedPackDict.ContainsKey(id))
			ret = _feedPackDict[id];
		return ret;
	}

	public void OnItemBought(ShopItemData itemData, ShopController.EBuyResult result)
	{
	}

	[ExecuteInEditMode]
	public static Sprite GetFeedpackSprite(string img)
	{
		// Builds the path as FEED_SPRITE_PATH plus img under a Resources folder and returns null
		// when no sprite is found.
		return Resources.Load(FEED_SPRITE_PATH + img, typeof(Sprite)) as Sprite;
	}
}
