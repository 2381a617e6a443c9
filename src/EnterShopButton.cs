/*
 * Keeps a shop button's ItemCountLabel showing how many shop items can be bought, refreshing it at
 * Start, when the shop list refreshes, and whenever coins or gems change.
 */
using UnityEngine;

public class EnterShopButton : MonoBehaviour
{
	UILabel _countLabel;
	
	void Awake()
	{
		_countLabel = transform.FindChild("ItemCountLabel").gameObject.GetComponent<UILabel>();
	}
	
	// Use this for initialization
	void Start ()
	{
		RegisterDelegates();
		
		OnItemRefreshed();
	}
	
	void RegisterDelegates()
	{
		// Removing before adding keeps a repeated call from subscribing the same handler twice.
		ShopButtonController.Instance.onItemRefreshed -= OnItemRefreshed;
		ShopButtonController.Instance.onItemRefreshed += OnItemRefreshed;
		
		GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged -= OnCoinOrGemChanged;
		GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged += OnCoinOrGemChanged;
		
		GameDataCenter.Instance.BribelixData.bribelixDynamic.onGemChanged -= OnCoinOrGemChanged;
		GameDataCenter.Instance.BribelixData.bribelixDynamic.onGemChanged += OnCoinOrGemChanged;
	}
	
	public void OnItemRefreshed()
	{
		_countLabel.text = string.Empty + ShopButtonController.Instance.BuyableItemCount;
	}
	
	public void OnCoinOrGemChanged(int newAmount)
	{
		// The new amount is ignored; the count is read again from the shop controller.
		_countLabel.text = string.Empty + ShopButtonController.Instance.BuyableItemCount;
	}
}
