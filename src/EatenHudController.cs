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
	}
	
	public void SetFeedItemCount(string feedID, int foodCount, int maxFoodCount)
	{
	}
}
