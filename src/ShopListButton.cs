/*
 * Drives one row of the shop list. It fills the icon, name and description from whichever data
 * table matches the item's category, and picks a status from a forced value or the saved equipped
 * and bought id lists. It then shows only the matching button under _buttonRoot. On release, if
 * the parent has moved no more than DRAG_THRESHOLD since the press, the tap is routed to a buy,
 * detail, in-app purchase, free-action or wait-message path based on that status. It also
 * subscribes to item expiry so the row can redraw itself as BUY.
 */
using System;
using UnityEngine;

public class ShopListButton : MonoBehaviour
{
	/// <summary>
	/// MAX has no case in the button switch of SetButtonInfo, so a row holding it falls back to the
	/// buy button.
	/// </summary>
	public enum EButtonStatus
	{
		BUY,
		BOUGHT,
		EQUIPPED,
		BUY_IAP,
		WAIT_CD,
		FREE,
		MAX
	}

	private const string ICON_PATH = "Art/Icon/";

	private const string MAX_LEVEL_STRING = "LV MAX";

	public Color MONEY_STATUS_COLOR;

	public Color LOCK_STATUS_COLOR;

	private const string TEMP_LENGTH_TITLE_STRING = "Need Title of Collected ";

	private const string WAIT_LAGER_STRING = "Shop_Msg_WaitLater";

	/// <summary>
	/// Measured in the parent's local y units, the same values stored in delta.
	/// </summary>
	private const float DRAG_THRESHOLD = 50f;

	public ShopListButton.EButtonStatus _buttonStatus = ShopListButton.EButtonStatus.MAX;

	public bool isLocked;

	public bool isNew;

	public UI2DSprite _iconSprite;

	public UILabel _nameLabel;

	public UILabel _descriptionLabel;

	public UILabel _gemPriceLabel;

	public UILabel _iapPriceLabe;

	public Transform _buttonRoot;

	public GameObject _buyButton;

	public GameObject _equipButton;

	public GameObject _equippedButton;

	public GameObject _iapBuyButton;

	public GameObject _waitCDButton;

	public GameObject _freeButton;

	public NewShopData data;

	private GameObject _targetButton;

	/// <summary>
	/// Holds the parent's y at press time, then is overwritten on release with the distance moved
	/// since then.
	/// </summary>
	private float delta;

	private void Start()
	{
		// Needs a UIDragScrollView on this object and a UIScrollView on the parent, so dragging a
		// row scrolls the list. This runs only once the row is parented under the list.
		base.gameObject.GetComponent<UIDragScrollView>().scrollView = base.transform.parent.gameObject.GetComponent<UIScrollView>();
		this.RegisterDelegates();
	}

	public void RegisterDelegates()
	{
		// Removing before adding keeps a single subscription even if this is called more than
		// once.
		ItemEffectManager.Instance.onItemExpireEffect -= new ItemEffectManager.OnItemExpireEffect(this.OnItemExpire);
		ItemEffectManager.Instance.onItemExpireEffect += new ItemEffectManager.OnItemExpireEffect(this.OnItemExpire);
	}

	private void OnDestroy()
	{
		ItemEffectManager.Instance.onItemExpireEffect -= new ItemEffectManager.OnItemExpireEffect(this.OnItemExpire);
	}

	public void SetButtonInfo(string shopitemID, ShopListButton.EButtonStatus forceSetStatus = ShopListButton.EButtonStatus.BUY)
	{
		// A lookup that finds nothing passes null on, which the other overload logs and ignores.
		NewShopData shopItemData = GameDataCenter.Instance.NewShopData.GetShopItemData(shopitemID);
		this.SetButtonInfo(shopItemData, forceSetStatus);
	}

	public void SetButtonInfo(NewShopData itemData, ShopListButton.EButtonStatus forceSetStatus = ShopListButton.EButtonStatus.BUY)
	{
		if (itemData == null)
		{
			Debug.LogError("Unknown shop item");
			return;
		}
		// The row is renamed to the item id, so it can be found by id in the hierarchy.
		base.gameObject.name = itemData.id;
		this.data = itemData;
		this.isLocked = false;
		switch (itemData.GetShopCategory())
		{
		case NewShopData.EShopCategory.FoodPack:
			this.SetFoodpack(itemData.id);
			break;
		case NewShopData.EShopCategory.Crystal:
		case NewShopData.EShopCategory.Necklace:
		case NewShopData.EShopCategory.Other:
		case NewShopData.EShopCategory.Costume:
		case NewShopData.EShopCategory.ProgPack:
			this.SetCommonItem(itemData.id);
			// These categories need a NewItemHint component on the row.
			base.gameObject.GetComponent<NewItemHint>().data = itemData;
			// The hint background is the child of "NewItem" named after the category, for example
			// "Costume"; it is only set when such a child exists.
			if (base.transform.FindChild("NewItem").FindChild(itemData.GetShopCategory().ToString()) != null)
			{
				base.gameObject.GetComponent<NewItemHint>().BGSprite = base.transform.FindChild("NewItem").FindChild(itemData.GetShopCategory().ToString()).gameObject.GetComponent<UI2DSprite>();
			}
			break;
		case NewShopData.EShopCategory.IAP:
			this.SetIAPItem(itemData.id);
			break;
		}
		// The row is locked when the collection count is below the item's UnlockTitle, for example
		// 3 collected against an UnlockTitle of 5.
		if (CollectionController.Instance.GetCurrentCollectionNumber() < this.data.UnlockTitle)
		{
			this.isLocked = true;
		}
		// Only grade 1 items in the saved new-item list are flagged new.
		if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newShopItemID.Contains(itemData.id) && itemData.Grade == 1)
		{
			this.isNew = true;
		}
		else
		{
			this.isNew = false;
		}
		this._buttonStatus = forceSetStatus;
		// Only BUY and FREE are refined from saved data; any other forced status is used as given.
		if (forceSetStatus == ShopListButton.EButtonStatus.BUY)
		{
			// Equipped is checked first, so an id in both the equipped and bought lists shows as
			// EQUIPPED.
			if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.equippedShopItemID.Contains(this.data.id))
			{
				this._buttonStatus = ShopListButton.EButtonStatus.EQUIPPED;
			}
			else if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID.Contains(this.data.id))
			{
				this._buttonStatus = ShopListButton.EButtonStatus.BOUGHT;
			}
		}
		else if (forceSetStatus == ShopListButton.EButtonStatus.FREE)
		{
			ItemData commonItemData = GameDataCenter.Instance.CommonItemData.itemDataDict[this.data.id];
			// For ad rewards, today's date is compared with the last ad click's; a match shows the
			// wait button instead.
			if (string.Compare(commonItemData.Function, "WatchAd") == 0 && DateTime.Now.Date == GameDataCenter.Instance.BribelixData.bribelixDynamic.data.lastClickedADTime.Date)
			{
				this._buttonStatus = ShopListButton.EButtonStatus.WAIT_CD;
			}
		}
		this._targetButton = this._buyButton;
		switch (this._buttonStatus)
		{
		case ShopListButton.EButtonStatus.BUY:
			this._targetButton = this._buyButton;
			// The gem price label is refreshed only for BUY; other statuses keep whatever text it
			// had.
			this._gemPriceLabel.text = string.Empty + itemData.Coin;
			break;
		case ShopListButton.EButtonStatus.BOUGHT:
			this._targetButton = this._equipButton;
			break;
		case ShopListButton.EButtonStatus.BUY_IAP:
			this._targetButton = this._iapBuyButton;
			break;
		case ShopListButton.EButtonStatus.EQUIPPED:
			this._targetButton = this._equippedButton;
			break;
		case ShopListButton.EButtonStatus.FREE:
			this._targetButton = this._freeButton;
			break;
		case ShopListButton.EButtonStatus.WAIT_CD:
			this._targetButton = this._waitCDButton;
			break;
		}
		// The other buttons are hidden and the target button is shown.
		for (int i = 0; i < this._buttonRoot.childCount; i++)
		{
			if (this._buttonRoot.GetChild(i).gameObject != this._targetButton)
			{
				this._buttonRoot.GetChild(i).gameObject.SetActive(false);
			}
		}
		this._targetButton.SetActive(true);
	}

	public void SetCommonItem(string itemID)
	{
		ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[itemID];
		// Common item icons are looked up by image name through FeedPackDataCenter, while food
		// packs carry their own sprite.
		this._iconSprite.sprite2D = FeedPackDataCenter.GetFeedpackSprite(itemData.img);
		this._nameLabel.text = itemData.TEXT_Name;
		this._descriptionLabel.text = itemData.TEXT_Description;
	}

	public void SetFoodpack(string itemID)
	{
		FeedPackData feedPack = GameDataCenter.Instance.FeedPackData.GetFeedPackByID(itemID);
		this._iconSprite.sprite2D = feedPack.Image;
		this._nameLabel.text = feedPack.TEXT_Name;
		this._descriptionLabel.text = feedPack.TEXT_Description;
	}

	public void SetIAPItem(string itemID)
	{
		ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[itemID];
		this._iconSprite.sprite2D = FeedPackDataCenter.GetFeedpackSprite(itemData.img);
		this._nameLabel.text = itemData.TEXT_Name;
		this._descriptionLabel.text = itemData.TEXT_Description;
		if (!string.IsNullOrEmpty(itemData.IAP_ID))
		{
			// Prices are keyed by the lowercased in-app id; if no price is stored yet, the label
			// keeps its earlier text.
			if (IAPManager.Instance.productPriceStringDict.ContainsKey(itemData.IAP_ID.ToLower()))
			{
				this._iapPriceLabe.text = IAPManager.Instance.productPriceStringDict[itemData.IAP_ID.ToLower()];
			}
		}
	}

	public void OnPress(bool isPressed)
	{
		// While grid buttons are locked, a press-down jumps to the sub page and the release does
		// nothing.
		if (NewShopController.Instance.isGridButtonLocked)
		{
			if (isPressed)
			{
				NewShopController.Instance.WarpToSubPage();
			}
		}
		else if (!isPressed)
		{
			// For example, a press at y=120 and a release at y=190 gives 70, which is over 50, so
			// the touch counts as a drag and is ignored; a release at 130 gives 10 and counts as a
			// tap.
			this.delta = base.transform.parent.localPosition.y - this.delta;
			Debug.Log("Press delta y = " + this.delta);
			if (this.delta > DRAG_THRESHOLD || this.delta < -DRAG_THRESHOLD)
			{
				return;
			}
			if (this.isLocked)
			{
				Debug.Log("TEST: no title lock");
			}
			TutorialController.Instance.OnProbedButtonClicked(TutorialController.ETutorialClickTiming.SHOPITEM_BUTTON_PRESSED);
			// The detail page gets this row's data first, because BuyItem below acts on it.
			NewShopController.Instance._shopDetailPage.data = this.data;
			switch (this._buttonStatus)
			{
			// BOUGHT and BUY both call BuyItem on the detail page.
			case ShopListButton.EButtonStatus.BOUGHT:
				NewShopController.Instance._shopDetailPage.BuyItem();
				break;
			case ShopListButton.EButtonStatus.BUY:
				NewShopController.Instance._shopDetailPage.BuyItem();
				break;
			case ShopListButton.EButtonStatus.EQUIPPED:
				NewShopController.Instance.SetDetailPage(this.data);
				break;
			case ShopListButton.EButtonStatus.BUY_IAP:
				// Without a connection, a no-connection message is shown instead of starting the
				// purchase.
				if (!ADController.Instance.isInternetAvailable())
				{
					MessageBoxSetting messageBoxSetting = new MessageBoxSetting();
					messageBoxSetting.message = LocalizationManager.Instance.GetText("Shop_NoConnection");
					MessageBox.Instance.Show(messageBoxSetting);
				}
				else
				{
					ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[this.data.id];
					// The purchase uses the in-app id from the common item table, not the shop id.
					IAPManager.Instance.TryToBuyIAP(itemData.IAP_ID);
				}
				break;
			case ShopListButton.EButtonStatus.FREE:
			{
				if (!ADController.Instance.isInternetAvailable())
				{
					MessageBoxSetting messageBoxSetting = new MessageBoxSetting();
					messageBoxSetting.message = LocalizationManager.Instance.GetText("Shop_NoConnection");
					MessageBox.Instance.Show(messageBoxSetting);
					break;
				}
				ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[this.data.id];
				// Each function string picks a different free action; an unmatched string does
				// nothing.
				switch (itemData.Function)
				{
				case "RedirectFB":
					NewShopController.Instance.RedirectFB();
					// The analytics value is bodyCount plus one, so a body count of 4 logs "5".
					AnalyticManager.Instance.LogEvent("Shop_Buy_" + this.data.id, "Length", (BodyController.Instance.bodyCount + 1).ToString());
					break;
				case "RedirectTwitter":
					NewShopController.Instance.RedirectTwitter();
					AnalyticManager.Instance.LogEvent("Shop_Buy_" + this.data.id, "Length", (BodyController.Instance.bodyCount + 1).ToString());
					break;
				case "WatchAd":
					// The video result is handled by NewShopController, which is subscribed before
					// the video is shown.
					ADController.Instance.onVideoCompleted += new ADController.OnVideoCompleted(NewShopController.Instance.OnVideoADCompleted);
					ADController.Instance.ShowVideo();
					break;
				}
				break;
			}
			case ShopListButton.EButtonStatus.WAIT_CD:
			{
				AnalyticManager.Instance.LogEvent("Shop_Buy_Wating", "Length", (BodyController.Instance.bodyCount + 1).ToString());
				MessageBoxSetting messageBoxSetting = new MessageBoxSetting();
				messageBoxSetting.message = LocalizationManager.Instance.GetText(WAIT_LAGER_STRING);
				MessageBox.Instance.Show(messageBoxSetting);
				break;
			}
			}
		}
		else
		{
			// The press only records the starting position; the action waits for the release.
			this.delta = base.transform.parent.localPosition.y;
		}
	}

	public void OnItemExpire(ItemData item)
	{
		// Only the row showing the expired item reacts. Resetting with BUY lets the saved lists
		// re-derive whether it is still bought or equipped.
		if (string.Compare(item.id, this.data.id) == 0)
		{
			this.SetButtonInfo(this.data, ShopListButton.EButtonStatus.BUY);
		}
	}

	public void SetButtonGroup()
	{
	}
}
