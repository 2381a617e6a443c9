using UnityEngine;
using System.Collections.Generic;

public class EatenHudController : MonoBehaviour
{
	public string ITEM_PREFAB_PATH = "GUI/";
	public string DEFAULT_ITEM_TYPE = "EatenFoodGroupItem";
	
	private Dictionary<string, GameObject> _groupItemDict = new Dictionary<string, GameObject>();

	// Use this for initialization
	void Start ()
	{
		FetchFeedPackData();
	}

	private void FetchFeedPackData()
	{
		//Start Position, indicating relative position between items
		float xDragStartPos = 0;
		
		FeedPackData data = GameDataCenter.Instance.FeedPackData.GetFeedPackByID(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFeedPackID);
		// The current pack ID must resolve to pack data; otherwise the error is logged and the
		// panel stays empty.
		if (data == null)
		{
			Debug.LogError("Unknown feedpack: " + GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFeedPackID);
			return;
		}

		// One item per food of the pack, side by side, each showing its food and how many were eaten.
		for (int i = 0; i < data.feedDataIDList.Count; i++)
		{
			GameObject item = Instantiate(Resources.Load(ITEM_PREFAB_PATH + DEFAULT_ITEM_TYPE)) as GameObject;
			item.name = data.feedDataIDList[i];
			item.transform.parent = transform;
			item.transform.localPosition = new Vector3(xDragStartPos, 0, 0);
			UI2DSprite icon = item.transform.FindChild("Icon").GetComponent<UI2DSprite>();
			icon.sprite2D = GameDataCenter.Instance.FeedData.GetFeedDataByID(data.feedDataIDList[i]).staticData.Image;
			xDragStartPos += icon.width;
			_groupItemDict[data.feedDataIDList[i]] = item;
			SetFeedItemCount(data.feedDataIDList[i], 0, 0);
		}
	}
	
	public void SetFeedItemCount(string feedID, int foodCount, int maxFoodCount)
	{
		// Foods outside the pack (function foods, pattern foods) have no item.
		if (!_groupItemDict.ContainsKey(feedID))
		{
			return;
		}
		_groupItemDict[feedID].transform.FindChild("Count").GetComponent<UILabel>().text = string.Empty + foodCount;
	}
}
