/*
 * Test hooks that buy the first and second entries of ShopData.shopItemList through
 * ShopController.Buy. The list needs at least two items for both hooks to work.
 */
using UnityEngine;

public class ShopControllerTest : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void TestBuySlot()
	{
		ShopController.Instance.Buy(GameDataCenter.Instance.ShopData.shopItemList[0]);
	}
	
	public void TestBuyLength()
	{
		ShopController.Instance.Buy(GameDataCenter.Instance.ShopData.shopItemList[1]);
	}
	#region [ Mono method ]
	#endregion
	
	#region [ Private methods ]
	#endregion
}
