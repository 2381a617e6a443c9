/*
 * On release, opens the shop detail box for the cheapest LENGTH_UP item.
 */
using UnityEngine;

public class UndergroundCapHint : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
		
	public void OnPress(bool isPress){
			if(isPress)
				return;
			ShopItemDetailBox.Instance.Show(ShopController.Instance.FindMostCheapInType(ShopItemData.EItemType.LENGTH_UP));
	}
		
}
