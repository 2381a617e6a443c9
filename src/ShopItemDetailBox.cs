/*
 * Pops up a detail panel for a shop item or a food pack and lets the player buy what is shown. The
 * first instance to run Awake becomes the shared Instance. Each Show raises the HUD mask just
 * behind the panel, records which kind of data is on display, and fills in the labels. The OK
 * button buys whichever item is recorded, shows the result in a message box, then hides the panel,
 * which restores the mask's previous sort order.
 */
using UnityEngine;

public class ShopItemDetailBox : MonoBehaviour
{
	private const string FREE_STRING = "FREE";
	
	public string EQUIPPED_STRING 	 = "EQUIPPED";
	public string BOUGHT_STRING   	 = "BOUGHT";
	/// <summary>
	/// Shown as the duration text for items whose duration is zero or less.
	/// </summary>
	public string INFINITE_DURATION	 = string.Empty;
	
	private static ShopItemDetailBox _instance = null;
	
	private GameObject _bg			 = null;
	private UI2DSprite _itemPic		 = null;
	private UI2DSprite _currencySprite = null;
	private UILabel _price			 = null;
	private UILabel _duration		 = null;
	private UILabel _itemName		 = null;
	private UILabel _itemDescription = null;
	
	/// <summary>
	/// Only one of these two is non-null after a Show; OK uses it to pick the purchase call.
	/// </summary>
	private ShopItemData _currentShopItemData = null;
	private FeedPackData _currentFeedPackData = null;
	
	/// <summary>
	/// The mask's sort order saved by SetMask, which Hide writes back.
	/// </summary>
	private int _originalMaskOrder = -1;
	
	public static ShopItemDetailBox Instance
	{
		get 
		{
			return _instance;
		}
	}
	
	private void Awake() 
	{
		// Later instances do not replace the first one.
		if (_instance == null) 
		{
			_instance = this;
		}
	}
	
	private void Start() 
	{
		BuildObjReference();
	}
	
	private void BuildObjReference()
	{
		_bg			    = transform.FindChild("BG").gameObject;
		_itemPic		= _bg.transform.FindChild("Pic").gameObject.GetComponent<UI2DSprite>();
		_price		    = _bg.transform.FindChild("Price").gameObject.GetComponent<UILabel>();
		_currencySprite = _price.transform.FindChild("Currency").gameObject.GetComponent<UI2DSprite>();
		_duration		= _bg.transform.FindChild("Duration").gameObject.GetComponent<UILabel>();
		_itemName		= _bg.transform.FindChild("Name").gameObject.GetComponent<UILabel>();
		_itemDescription= _bg.transform.FindChild("Description").gameObject.GetComponent<UILabel>();
	}
	
	private void ShowItemDetail(ShopItemData itemData)
	{
		_itemPic.sprite2D	= itemData.Image;
		
		// The coin price takes precedence: price 0 and gemPrice 10 shows "10", and both zero shows
		// "FREE".
		if (itemData.price > 0) 
		{
			_price.text		= string.Empty + itemData.price;
		}
		else if (itemData.gemPrice > 0)
		{
			_price.text = string.Empty + itemData.gemPrice;
		}
		else 
		{
			_price.text		= FREE_STRING;
		}
		
		if (itemData.duration > 0f) 
		{
			_duration.gameObject.SetActive(true);
			_duration.text	= string.Empty + itemData.duration;
		}
		else
		{
			_duration.gameObject.SetActive(true);
			_duration.text	= INFINITE_DURATION;
		}
		
		_itemName.text			= itemData.itemDisplayName;
		_itemDescription.text	= itemData.itemDisplayDescription;
	}

	void ShowFoodpackDetail(FeedPackData packData)
	{
		_itemPic.sprite2D		= packData.Image;
		NewShopData shopData	= GameDataCenter.Instance.NewShopData.GetShopItemData(packData.id);
		// The price comes from the shop table entry with the pack's id; no entry, or a coin price
		// of 0, shows "FREE".
		_price.text				= shopData == null || shopData.Coin == 0 ? FREE_STRING : string.Empty + shopData.Coin;
		_duration.gameObject.SetActive(false);
		
		_itemName.text			= packData.TEXT_Name;
		_itemDescription.text	= packData.TEXT_Description;
	}
	
	public void Show(ShopItemData data)
	{
		SetMask();
		
		 _currentShopItemData = data;
		 _currentFeedPackData = null;
		_bg.SetActive(true);
		ShowItemDetail(data);
	}
	
	public void Show(FeedPackData data) {
		SetMask();

		_currentShopItemData = null;
		_currentFeedPackData = data;
		_bg.SetActive(true);
		ShowFoodpackDetail(data);
	}
	
	private void SetMask() 
	{
		HudController.Instance.mask.isVisible = true;
		
		_originalMaskOrder = HudController.Instance.mask.sortOrder;
		// One below the BG panel's sorting order places the mask behind the panel but over the
		// rest of the HUD.
		HudController.Instance.mask.sortOrder = transform.FindChild("BG").GetComponent<UIPanel>().sortingOrder - 1;
		HudController.Instance.mask.onMaskPressed 	= null;
		// Releasing the mask, by tapping outside the panel, closes the box.
		HudController.Instance.mask.onMaskReleased 	= Hide;
	}
	
	public void Hide()
	{
		HudController.Instance.mask.sortOrder = _originalMaskOrder;
		HudController.Instance.mask.isVisible = false;
		_bg.SetActive(false);
	}
	
	public void OnOKButtonPressed()
	{
		// Stays FAILED_UNKNOWN if neither kind of data is set, and its enum name is what the
		// message box shows.
		ShopController.EBuyResult result = ShopController.EBuyResult.FAILED_UNKNOWN;
		
		if (_currentShopItemData != null) 
		{
			result = ShopController.Instance.Buy(_currentShopItemData);
		}
		else if (_currentFeedPackData != null) 
		{
			result = ShopController.Instance.BuyFoodPack(_currentFeedPackData);
		}
		
		MessageBoxSetting setting 	= new MessageBoxSetting();
		setting.message				= result.ToString();
		setting.onButtonPressed 	= null;
		setting.onButtonReleased	= MessageBox.Instance.Hide;
		MessageBox.Instance.Show(setting);
		
		Hide();
	}
	
	public void OnCancelButtonPressed()
	{
		Hide();
	}
}
