/*
 * Runs the newer shop screen. Category buttons move the camera to a sub page and tell the scroll
 * view which category to list. BuyItem checks a purchase against the saved player data and reports
 * the outcome through onItemBought or onFoodpackBought. Gem store purchases, a rewarded video and
 * social page visits each add a configured amount to totalCoin and show a thank-you box. Instance
 * is set in Awake, and Start hooks the IAPManager purchase events. BuildObjReference needs child
 * objects named SubPage (with ScrollView) and DetailPage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Prime31;

public class NewShopController : MonoBehaviour {
	
	public delegate void OnItemBought(NewShopData itemData, EBuyResult result);
	public delegate void OnFoodpackBought(FeedPackData packData, EBuyResult result);
	
	/// <summary>
	/// Order matters here. IsPurchaseSuccess treats every value below FAILED_UNKNOWN as a success,
	/// and BuyItem's bought branch uses the PAY_COIN to REEQUIPPED range. New success values must
	/// go before FAILED_UNKNOWN and new failures after it.
	/// </summary>
	public enum EBuyResult
	{
		PAY_COIN = 0,
		PAY_GEM,
		FREE,
		REEQUIPPED,
		FAILED_UNKNOWN,
		FAILED_INSUFFICIENT_MONEY,
		FAILED_NO_SUCH_ITEM,
		FAILED_ITEM_CLOSED,
		FAILED_ALREADY_HAVE,
		MAX
	}
	
	private const string THANK_YOU_MESSAGE = "Shop_Msg_ThankYou";
	private const string NO_MONEY_MESSAGE = "Shop_Msg_NotEnoughGem";

	/// <summary>
	/// Keys into CommonItemData.itemDataDict; each item's Parameter is parsed as an int and added
	/// to totalCoin as the reward.
	/// </summary>
	private static string FACEBOOK_LIKE_ITEM_ID = "IAP_Gem_Fb_G1";
	private static string TWITTER_LIKE_ITEM_ID = "IAP_Gem_Twitter_G1";
	private static string VIDEO_AD_ITEM_ID = "IAP_Gem_Ad_G1";
	
    private static NewShopController _instance;
    public static NewShopController Instance {
        get {
            return _instance;
        }
    }
    public OnItemBought onItemBought;
    public OnFoodpackBought onFoodpackBought;
	
	public bool isGridButtonLocked = false;

    private GameObject _subpageObj;
	public ShopScrollViewController _scrollView;
	public ShopDetailPage _shopDetailPage;
	
	public NewShopData.EShopCategory currentPage = NewShopData.EShopCategory.None;
	
    #region [ Mono methods ]
    void Awake() {
        BuildObjReference();

        // Only the first instance registers. A later copy still builds its own references, but
        // Instance keeps pointing at the first one.
        if (_instance == null) {
            _instance = this;
        }
    }

    void Start() {
		// Removing before adding keeps OnIAPCompleted attached to the shared IAPManager at most
		// once.
		IAPManager.Instance.onPurchaseCompleted -= OnIAPCompleted;
		IAPManager.Instance.onPurchaseCompleted += OnIAPCompleted;
		IAPManager.Instance.onPurchaseCanceledOrFailed -= OnIAPCancelOrFailed;
		IAPManager.Instance.onPurchaseCanceledOrFailed += OnIAPCancelOrFailed;
    }

    void BuildObjReference() {
		_subpageObj = transform.FindChild("SubPage").gameObject;
        _scrollView = _subpageObj.transform.FindChild("ScrollView").gameObject.GetComponent<ShopScrollViewController>();
		_shopDetailPage = transform.FindChild("DetailPage").gameObject.GetComponent<ShopDetailPage>();
    }
    #endregion
	
	public void HideGrid()
	{
		_scrollView.HideGrid();
	}
	
	public void OnFoodpackButtonPressed()
	{
		TutorialController.Instance.OnProbedButtonClicked(TutorialController.ETutorialClickTiming.PROGFOOD_BUTTON_PRESSED);
		currentPage = NewShopData.EShopCategory.ProgPack;
		WarpToSubPage();
		// The enum name is used as the category key, the same string form BuyItem compares
		// data.Category against.
		_scrollView.SetCategory(currentPage.ToString());
	}
	
	public void OnCrystalButtonPressed()
	{
		TutorialController.Instance.OnProbedButtonClicked(TutorialController.ETutorialClickTiming.CRYSTAL_BUTTON_PRESSED);
		currentPage = NewShopData.EShopCategory.Crystal;
		WarpToSubPage();
		_scrollView.SetCategory(currentPage.ToString());
	}
	
	public void OnNecklaceButtonPressed()
	{
		currentPage = NewShopData.EShopCategory.Necklace;
		WarpToSubPage();
		_scrollView.SetCategory(currentPage.ToString());
	}
	
	public void OnOthersButtonPressed()
	{
		currentPage = NewShopData.EShopCategory.Costume;
		WarpToSubPage();
		_scrollView.SetCategory(currentPage.ToString());
	}
	
	public void OnIAPButtonPressed()
	{
		// Product data is requested only when no price strings are cached yet; otherwise the
		// cached ones are reused.
		if (IAPManager.Instance.productPriceStringDict == null || IAPManager.Instance.productPriceStringDict.Count == 0)
		{
			IAPManager.Instance.RequestProductData();
		}
		currentPage = NewShopData.EShopCategory.IAP;
		WarpToSubPage();
		_scrollView.SetIAP();
	}
	
	public void WarpToSubPage()
	{
		// The detail page is hidden first, so leaving an item's detail view lands back on the
		// list.
		_shopDetailPage.Hide();
		CameraMover.Instance.WarpToMenu(_subpageObj);
	}
	
	public void SetDetailPage(NewShopData data)
	{
		CameraMover.Instance.WarpToMenu(_shopDetailPage.gameObject);
		_shopDetailPage.Show();
		_shopDetailPage.SetDetailPage(data);
	}
	
	public void BuyItem(string id)
	{
		// PAY_COIN is the default. It survives only when the item exists, is neither owned nor
		// rented, and has a nonzero Coin price the player can afford.
		EBuyResult result = EBuyResult.PAY_COIN;
		NewShopData data = GameDataCenter.Instance.NewShopData.GetShopItemData(id);
		string itemName = string.Empty;
		if (data == null)
		{
			result = EBuyResult.FAILED_NO_SUCH_ITEM;
		}
		else if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID.Contains(id))
		{
			result = EBuyResult.REEQUIPPED;
		}
		else if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.Contains(id))
		{
			result = EBuyResult.FAILED_ALREADY_HAVE;
		}
		else if (data.Coin != 0)
		{
			if (GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin < data.Coin)
				result = EBuyResult.FAILED_INSUFFICIENT_MONEY;
		}
		else if (data.iap != 0)
		{
			return;
		}
		else
		{
			Debug.LogWarning("Buying item " + id + " for free, you sure?");
			result = EBuyResult.FREE;
		}
		
		Debug.Log("Try to buy item #" + id + ": " + result);
		
		// The range is PAY_COIN, PAY_GEM, FREE and REEQUIPPED. data is non-null on this path
		// because FAILED_NO_SUCH_ITEM lies outside it.
		if (EBuyResult.PAY_COIN <= result && result <= EBuyResult.REEQUIPPED)
		{
			//bought
			GameDataCenter.Instance.NewShopData.itemBuyableDict[data.Category].RemoveItem(data.id,data.Coin);
			// Only PAY_COIN and PAY_GEM pass this check. data.Coin comes off totalCoin, and the
			// analytics event records bodyCount + 1.
			if (IsPurchaseCostMoney(result))
			{
				AnalyticManager.Instance.LogEvent("Shop_Buy_" + id, "Length", (BodyController.Instance.bodyCount + 1).ToString());
				GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin -= data.Coin;
				AudioManager.Instance.Play(AudioManager.ESFXType.GemSpend, false);
			}
			if (GameDataCenter.Instance.NewShopData.CanCategoryGroupUpgrade(data.Category, data.Group))
			{
				GameDataCenter.Instance.NewShopData.SetCategoryGroupCurrentGrade(data.Category, data.Group, data.Grade);
			}
			// Food packs are only recorded as bought; they never enter the equipped or renting
			// lists.
			if(data.Category == NewShopData.EShopCategory.FoodPack.ToString()) {
				GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID.Add(data.id);
			}
			else {
				//get item data from CommonItemData
				ItemData itemD = GameDataCenter.Instance.CommonItemData.itemDataDict[data.id];
				//is rent or buy?
				if(itemD.Time == 0) {
					// This guard keeps boughtShopItemID free of duplicates when an owned item is
					// re-equipped.
					if (!GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID.Contains(data.id))
					{
						GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID.Add(data.id);
					}
					//remove the item with the same function
					List<int> toRemove = new List<int>();
					for(int i = 0; i < GameDataCenter.Instance.BribelixData.bribelixDynamic.data.equippedShopItemID.Count; ++i) {
						ItemData currItem = GameDataCenter.Instance.CommonItemData.itemDataDict[GameDataCenter.Instance.BribelixData.bribelixDynamic.data.equippedShopItemID[i]];
						if(String.Compare(currItem.Function, itemD.Function) == 0) {
							Debug.Log("Remove #" + i + ": " + currItem.TEXT_Name);
							toRemove.Add(i);
							ItemEffectManager.Instance.OnItemLoseEffect(currItem);
						}
					}
					//remove
					for(int i = toRemove.Count - 1; i >= 0; --i) {
						GameDataCenter.Instance.BribelixData.bribelixDynamic.data.equippedShopItemID.RemoveAt(toRemove[i]);
					}
					//add
					GameDataCenter.Instance.BribelixData.bribelixDynamic.data.equippedShopItemID.Add(data.id);	
				}
				else {
					Debug.Log("Rent");
					// rentingShopItemID and rentingShopItemExpireTime are parallel lists, so an
					// expiry sits at the same index as its id. Renting at 120 s with Time 600
					// stores 720.
					GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.Add(data.id);
					GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime.Add(Time.realtimeSinceStartup + itemD.Time);
				}
			}
			// The new marker is cleared, and the menu hint refreshed, only when the id was marked.
			if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newShopItemID.Contains(data.id)) {
				GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newShopItemID.Remove(data.id);
				PressMenuController.Instance.RefreshButtonHint();
			}
		}
		
		// Food-pack results go to onFoodpackBought with the FeedPackData of the same id.
		// Everything else, including the null-data failure, goes to onItemBought.
		if (data != null && data.Category == NewShopData.EShopCategory.FoodPack.ToString())
		{
			FeedPackData packData = GameDataCenter.Instance.FeedPackData.GetFeedPackByID(id);
			if (onFoodpackBought != null)
				onFoodpackBought(packData, result);
		}
		else
		{
			if (onItemBought != null)
				onItemBought(data, result);
		}
		// Insufficient money opens a two-button box offering the gem page: yes calls
		// ChangePageToIAP and no calls DontChangePageToIAP. The "%d" token in the localized text
		// is replaced by the item's name, not a number.
		if (EBuyResult.FAILED_INSUFFICIENT_MONEY == result)
		{
			ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[data.id];
			itemName = itemData.TEXT_Name;
			MessageBoxSetting setting = new MessageBoxSetting();
			setting.type = MessageBoxSetting.EMessageBoxType.TWO_BUTTONS;
			Debug.Log("_itemName: " + itemName);
			AnalyticManager.Instance.LogEvent("Shop_Redirect_Popup", "Length", (BodyController.Instance.bodyCount + 1).ToString());
			setting.message = LocalizationManager.Instance.GetText(NO_MONEY_MESSAGE).Replace("%d", itemName);
			setting.title = LocalizationManager.Instance.GetText("Shop_Msg_NotEnoughGem_Title");
			setting.onButtonReleased = ChangePageToIAP;
			setting.onNoButtonReleased = DontChangePageToIAP;
			MessageBox.Instance.Show(setting);			
		}		
	}
	
	public void RefreshScrollView()
	{
		_scrollView.Refresh();
	}
	
	/// <summary>
	/// Success means any value before FAILED_UNKNOWN: PAY_COIN, PAY_GEM, FREE or REEQUIPPED.
	/// </summary>
	public static bool IsPurchaseSuccess(EBuyResult result)
	{
		if (result < EBuyResult.FAILED_UNKNOWN)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true only for PAY_COIN and PAY_GEM.
	/// </summary>
	public static bool IsPurchaseCostMoney(EBuyResult result)
	{
		if (!IsPurchaseSuccess(result))
			return false;
		if (result == EBuyResult.FREE || result == EBuyResult.REEQUIPPED)
			return false;
		return true;
			
	}
	
	/// <summary>
	/// Coin 50 with iap 0 gives "50". Coin 0 with iap 2 gives " [FFFF00]2 USD[-]", with a leading
	/// space and NGUI colour markup. Both zero give an empty string.
	/// </summary>
	public static string DealPriceString(NewShopData data)
	{
		string ret = string.Empty;
		if (data.Coin != 0)
		{
			ret = string.Empty + data.Coin;
		}
		else
		{
			ret = string.Empty;
		}
		if (data.iap != 0)
		{
			ret += " [FFFF00]" + data.iap + " USD[-]";
		}
		return ret;
	}
	
	
	public void DontChangePageToIAP()
	{
		AnalyticManager.Instance.LogEvent("Shop_Redirect_Action", "Decision", "No");
		MessageBox.Instance.Hide();
	}
		
	/// <summary>
	/// Closes the box, clears and rewinds the scroll view, then reuses the normal IAP page entry so
	/// product data gets requested if needed.
	/// </summary>
	public void ChangePageToIAP()
	{
		AnalyticManager.Instance.LogEvent("Shop_Redirect_Action", "Decision", "Yes");
		MessageBox.Instance.Hide();
		_scrollView.KillGrid();
		_scrollView.ResetPosition();
		OnIAPButtonPressed();
	}
	
#region [ IAP stuff ]	
	public void OnIAPCompleted(GooglePurchase purchase)
	{
		Debug.Log("OnIAP completed " + purchase.productId);
		
		// Only gem-type products are handled; others return without reward. The product id is
		// lowercased before the iapIDtoItemDict lookup. Parameter must parse as an int, since
		// int.Parse adds it to totalCoin.
		if (IAPManager.EIAPType.GEM != IAPManager.Instance.GetProductType(purchase.productId))
		{
			return;
		}
		
		ItemData itemData = GameDataCenter.Instance.CommonItemData.iapIDtoItemDict[purchase.productId.ToLower()];
		AnalyticManager.Instance.LogEvent("Shop_Buy_" + itemData.id, "Length", (BodyController.Instance.bodyCount + 1).ToString());
		Debug.Log("Gain gem: " + itemData.Parameter);
		MessageBoxSetting setting = new MessageBoxSetting();
		setting.message = LocalizationManager.Instance.GetText(THANK_YOU_MESSAGE);
		MessageBox.Instance.Show(setting);
		GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin += int.Parse(itemData.Parameter); 
	}
	
	public void OnIAPCancelOrFailed()
	{
	}
#endregion
	
#region [ AD stuff ]
	public void OnVideoADCompleted(bool isSuccessed)
	{
		// Unsubscribing first makes each registration pay at most once. It also runs when the ad
		// failed or the menu has changed.
		ADController.Instance.onVideoCompleted -= Instance.OnVideoADCompleted;
		
		Debug.Log("OnVideoADCompleted: " + isSuccessed);

		// The reward is given only when the video succeeded and the menu is still the Research
		// menu.
		if (!isSuccessed || PressMenuController.Instance.menuType != PressMenuController.EMenuType.Research)
		{
			return;
		}
		ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[VIDEO_AD_ITEM_ID];
		Debug.Log("Gain gem: " + itemData.Parameter);
		MessageBoxSetting setting = new MessageBoxSetting();
		setting.message = LocalizationManager.Instance.GetText(THANK_YOU_MESSAGE);
		MessageBox.Instance.Show(setting);
		GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin += int.Parse(itemData.Parameter); 
		// The claim is stamped with local time, and SetIAP rebuilds the gem page after the balance
		// change.
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.lastClickedADTime = DateTime.Now;
		_scrollView.SetIAP();
		AnalyticManager.Instance.LogEvent("Shop_Buy_" + itemData.id, "Length", (BodyController.Instance.bodyCount + 1).ToString());
	}
#endregion

#region [ Social Network ]
	public void RedirectFB()
	{
		// The flag is set before the link opens, so every later call returns at once. Invoke calls
		// GetFBReward by name after 2 seconds, so renaming that method breaks the reward without a
		// compile error.
		if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isFBLiked) return;
		
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isFBLiked = true;
		Application.OpenURL(ConstValue.FACEBOOK_LINK);
		Invoke("GetFBReward", 2.0f);
	}
	
	/// <summary>
	/// Grants the configured amount without checking whether the page was actually liked.
	/// </summary>
	public void GetFBReward()
	{
		ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[FACEBOOK_LIKE_ITEM_ID];
		Debug.Log("Gain gem: " + itemData.Parameter);
		MessageBoxSetting setting = new MessageBoxSetting();
		setting.message = LocalizationManager.Instance.GetText(THANK_YOU_MESSAGE);
		MessageBox.Instance.Show(setting);
		GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin += int.Parse(itemData.Parameter); 
		_scrollView.SetIAP();
	}
	
	public void RedirectTwitter()
	{
		// Same one-time pattern as RedirectFB: set the flag, open the link, then invoke
		// GetTWITTERReward by name after 2 seconds.
		if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isTwitterFollowed) return;
		
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isTwitterFollowed = true;
		Application.OpenURL(ConstValue.TWITTER_LINK);
		Invoke("GetTWITTERReward", 2.0f);
	}
	
	public void GetTWITTERReward()
	{
		ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[TWITTER_LIKE_ITEM_ID];
		Debug.Log("Gain gem: " + itemData.Parameter);
		MessageBoxSetting setting = new MessageBoxSetting();
		setting.message = LocalizationManager.Instance.GetText(THANK_YOU_MESSAGE);
		MessageBox.Instance.Show(setting);
		GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin += int.Parse(itemData.Parameter); 
		_scrollView.SetIAP();
	}
#endregion
}
