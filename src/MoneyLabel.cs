/*
 * Keeps a UILabel showing the player's total coins, refreshed on every onCoinChanged until
 * destroyed.
 */
using UnityEngine;

public class MoneyLabel : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
	{
		RegisterDelegate();
	}

	void OnDestroy ()
	{
		GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged -= RefreshMoney;
	}

    public void RegisterDelegate()
    {
        GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged -= RefreshMoney;
        GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged += RefreshMoney;
  
        RefreshMoney(0);
    }

	public void RefreshMoney(int amount)
    {
		// The amount argument is ignored; the label always shows totalCoin, so RegisterDelegate
		// can pass 0.
		gameObject.GetComponent<UILabel>().text = string.Empty + GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin;
	}
}
