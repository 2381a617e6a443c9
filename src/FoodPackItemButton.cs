/*
 * Drives one shop entry for a food pack. SetInfo fills its icon, price label and resolved FeedData
 * list, and the isEquipped setter swaps the price for an equipped text or restores it. A press
 * followed by a release opens ShopItemDetailBox for the pack unless a drag came in between, and
 * press and drag events are also relayed to the nearest ForbidCrossDrag ancestor. Each button
 * listens to ShopController purchases and, on success, resets FeedSpawnController to the bought
 * pack.
 */
using System.Collections.Generic;
using UnityEngine;

public class FoodPackItemButton : MonoBehaviour
{
    private const string FREE_STRING = "FREE";

    public FeedPackData packData;
    public List<FeedData> feedDataList = new List<FeedData>();

    private UILabel _nameLabel;
    private UI2DSprite _iconSprite;
    private UILabel _coinPriceLabel;
    private UILabel _gemPriceLabel;
    private Vector3 _defaultCoinPricePos;
    private Vector3 _defaultGemPricePos;
    private Transform _feedRoot;

	private Transform _forbidCross;
	private bool _isPressInteruptByDrag;

    #region event handlers

    void Awake()
    {
        BuildObjReference();
    }

    public bool isEquipped
    {
        set
        {
            // Setting false calls SetPrice with packData, so SetInfo must have stored a non-null
            // pack first.
            if (value)
            {
                _coinPriceLabel.gameObject.SetActive(true);
                _gemPriceLabel.gameObject.SetActive(false);

                _coinPriceLabel.text = ShopItemDetailBox.Instance.EQUIPPED_STRING;
                _gemPriceLabel.text = string.Empty;

            }
            else
            {
                SetPrice(packData);
            }
        }
    }

    void Start()
    {
        // Removing before adding keeps the handler registered once even if this runs again.
        ShopController.Instance.onFoodpackBought -= OnFoodpackBought;
        ShopController.Instance.onFoodpackBought += OnFoodpackBought;

		//find forbid cross drag helper
		if (NGUITools.FindInParents<ForbidCrossDrag>(transform) != null)
		{
			// Cached so OnPress and OnDrag can relay their events to the drag helper; it stays
			// null when no ancestor has one.
			_forbidCross = NGUITools.FindInParents<ForbidCrossDrag>(transform).transform;
		}
    }

    #endregion

    #region private methods

    private void BuildObjReference()
    {
        _nameLabel = transform.FindChild("NameLabel").gameObject.GetComponent<UILabel>();
        _iconSprite = transform.FindChild("Icon").gameObject.GetComponent<UI2DSprite>();
        _coinPriceLabel = transform.FindChild("CoinPriceLabel").gameObject.GetComponent<UILabel>();
        _gemPriceLabel = transform.FindChild("GemPriceLabel").gameObject.GetComponent<UILabel>();

        _defaultCoinPricePos = _coinPriceLabel.transform.localPosition;
        _defaultGemPricePos = _gemPriceLabel.transform.localPosition;

        _feedRoot = transform.FindChild("FeedList");
    }

    #endregion

    #region public methods

    public void SetInfo(FeedPackData data)
    {
        packData = data;

        // A null pack is stored but leaves the icon, price and feed list as they were.
        if (data == null)
        {
            return;
        }

        _iconSprite.sprite2D = data.Image;
        SetPrice(data);

        feedDataList.Clear();
        FeedData feedData = null;
        for (int i = 0; i < data.feedDataIDList.Count; i++)
        {
            feedData = GameDataCenter.Instance.FeedData.GetFeedDataByID(data.feedDataIDList[i]);

            if (feedData == null)
            {
                // The null entry is still added below, so feedDataList keeps the same indices as
                // feedDataIDList.
                Debug.LogWarning("Null feed data for ID: " + data.feedDataIDList[i] + " in pack: " + data.TEXT_Name);
            }

            feedDataList.Add(feedData);
        }
    }

    private void SetPrice(FeedPackData data)
    {
        NewShopData shopData = GameDataCenter.Instance.NewShopData.GetShopItemData(data.id);
        // No shop entry counts as price 0, which shows FREE_STRING; a Coin of 150 shows "150". The
        // gem label is always hidden here.
        int price = shopData == null ? 0 : shopData.Coin;
        _coinPriceLabel.gameObject.SetActive(true);
        _gemPriceLabel.gameObject.SetActive(false);
        _coinPriceLabel.text = price == 0 ? FREE_STRING : string.Empty + price;
    }

    #endregion

    #region delegates

    public void OnPress(bool isPressed)
    {
		//forbid cross
		if (_forbidCross != null)
		{
			_forbidCross.gameObject.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
		}

        if (isPressed)
        {
            // Each new press clears the drag flag; only a release with no OnDrag since that press
            // opens the detail box.
            _isPressInteruptByDrag = false;
            return;
        }
    
        if (_isPressInteruptByDrag)
        {
            return;
        }

        ShopItemDetailBox.Instance.Show(packData); 
    }

    public void OnFoodpackBought(FeedPackData data, ShopController.EBuyResult result)
    {
        // Every purchase result reaches this handler, not just this button's pack; the pack passed
        // in data is the one that gets reset.
        if (ShopController.IsPurchaseSuccess(result))
        {
            Debug.Log("Buy foodpack success: "+data.id);
            FeedSpawnController.Instance.ResetFeedPack(data);
        }
    }

    public void OnDrag(Vector2 delta)
    {
		_isPressInteruptByDrag = true;
		
		//forbid cross
		if (_forbidCross != null)
		{
			_forbidCross.gameObject.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
    }

    #endregion

    public void Unlock()
    {
    }

    public void Lock()
    {
    }
}
