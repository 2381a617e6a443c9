/*
 * Drives the shop's item detail panel: SetDetailPage receives a NewShopData entry, picks one of
 * three button layouts (upgrade, rent or buy) from the group's upgrade state and the item's rent
 * time, fills the name, icon and description, and finally applies the title-lock overlay. Show
 * records the open time, and each purchase button ignores presses within PRESS_LOCK_DURATION of
 * that time. Purchases go through NewShopController.BuyItem, whose results come back through the
 * subscribed onItemBought and onFoodpackBought events. These handlers hide the panel. An
 * item-expire event for the displayed item rebuilds the page.
 */
using UnityEngine;

public class ShopDetailPage : MonoBehaviour
{
    #region Const
    /// <summary>
    /// Shown as the level text for items bought or rented outright, and for upgrade groups already
    /// at their top grade.
    /// </summary>
    private const string MAX_LEVEL_STRING = "LV Max";
    /// <summary>
    /// These public strings are serialized by Unity and set on the component rather than in code;
    /// they label the shared button objects.
    /// </summary>
    public string RESEARCH_STRING;
    public string UPGRADE_STRING;
    public string BUY_STRING;
    public string REEQUIPPED_STRING;
    public string RENT_STRING;
    public string USE_STRING;
    private const string ITEM_LOCKED_STRING = "Locked";
    #endregion Const
    #region Data
    public NewShopData data;
    #endregion Data
    #region Local references
    UILabel _name;
    UILabel _lv;
    GameObject _priceObj;
    GameObject _coinIconObj;
    UILabel _price;
    UI2DSprite _icon;
    UILabel _description;
    UILabel _duration;
    GameObject _buttonUpgrade;
    GameObject _buttonBuy;
    GameObject _buttonUse;
    Transform _buttonCenterDock;
    Transform _buttonRightDock;
    Transform _buttonLeftDock;
    GameObject _itemInCD;
    GameObject _itemIsLocked;
    #endregion Local references
    #region Press Lock
    /// <summary>
    /// Realtime seconds at the last Show. The button handlers compare against it so a tap that
    /// opened the panel cannot also trigger a purchase.
    /// </summary>
    private float _openPanelTimeStamp;
    private float PRESS_LOCK_DURATION = 0.5f;
    #endregion Press Lock
    #region Methods
    #region Init
    void Awake()
    {
        BuildObjReference();
    }

    void Start()
    {
        RegisterDelegates();
    }

    /// <summary>
    /// Caches every widget by fixed child path under UIShop_Info. A renamed or missing child makes
    /// FindChild return null and this throws in Awake.
    /// </summary>
    void BuildObjReference()
    {
        _name = transform.FindChild("UIShop_Info").FindChild("Status").FindChild("Name").gameObject.GetComponent<UILabel>();
        _lv = transform.FindChild("UIShop_Info").FindChild("Status").FindChild("Level").gameObject.GetComponent<UILabel>();
        _priceObj = transform.FindChild("UIShop_Info").FindChild("price").gameObject;
        _price = _priceObj.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
        _coinIconObj = _priceObj.transform.FindChild("UIShop_Info_Gem").gameObject;
        _icon = transform.FindChild("UIShop_Info").FindChild("Status").FindChild("Icon").gameObject.GetComponent<UI2DSprite>();
        _description = transform.FindChild("UIShop_Info").FindChild("Status").FindChild("Description").gameObject.GetComponent<UILabel>();
        _duration = transform.FindChild("UIShop_Info").FindChild("Status").FindChild("Duration").gameObject.GetComponent<UILabel>();
        _buttonUpgrade = transform.FindChild("UIShop_Info").FindChild("buttonGroup").FindChild("ButtonUpgrade").gameObject;
        _buttonBuy = transform.FindChild("UIShop_Info").FindChild("buttonGroup").FindChild("ButtonBuyable").gameObject;
        _buttonUse = transform.FindChild("UIShop_Info").FindChild("buttonGroup").FindChild("ButtonUsable").gameObject;
        _buttonCenterDock = transform.FindChild("UIShop_Info").FindChild("buttonGroup").FindChild("ButtonDock").FindChild("Center");
        _buttonRightDock = transform.FindChild("UIShop_Info").FindChild("buttonGroup").FindChild("ButtonDock").FindChild("Right");
        _buttonLeftDock = transform.FindChild("UIShop_Info").FindChild("buttonGroup").FindChild("ButtonDock").FindChild("Left");
        _itemInCD = transform.FindChild("UIShop_Info").FindChild("buttonGroup").FindChild("ItemInCD").gameObject;
        _itemIsLocked = transform.FindChild("UIShop_Info").FindChild("locked").gameObject;
    }

    /// <summary>
    /// Each handler is removed before it is added, so calling this again still leaves exactly one
    /// subscription per event.
    /// </summary>
    void RegisterDelegates()
    {
        NewShopController.Instance.onFoodpackBought -= OnFoodpackBought;
        NewShopController.Instance.onFoodpackBought += OnFoodpackBought;
        NewShopController.Instance.onItemBought -= OnItemBought;
        NewShopController.Instance.onItemBought += OnItemBought;
        ItemEffectManager.Instance.onItemExpireEffect -= OnItemExpire;
        ItemEffectManager.Instance.onItemExpireEffect += OnItemExpire;
    }
    #endregion Init

    #region Show/Hide
    /// <summary>
    /// Locks the shop grid buttons while the panel is open. The first child is the visible panel
    /// root, so this component keeps running while it is hidden.
    /// </summary>
    public void Show()
    {
        _openPanelTimeStamp = Time.realtimeSinceStartup;
        NewShopController.Instance.isGridButtonLocked = true;
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void Hide()
    {
        NewShopController.Instance.isGridButtonLocked = false;
        transform.GetChild(0).gameObject.SetActive(false);
    }
    #endregion Show/Hide

    #region Set Page
    /// <summary>
    /// Order matters: the button layout is set first and the content second, and the lock overlay
    /// comes last so it can switch off any buttons and the price shown by the earlier steps.
    /// </summary>
    public void SetDetailPage(NewShopData _data)
    {
        data = _data;
        Debug.Log("SetDetail: " + _data.id);
        if (GameDataCenter.Instance.NewShopData.CanCategoryGroupUpgrade(data.Category, data.Group))
        {
            SetButton_CanUpgrade();
        }
        else
        {
            // Food packs have no entry in the common item dictionary, so they skip the rent-time
            // lookup and always get the buy layout.
            if (data.GetShopCategory() != NewShopData.EShopCategory.FoodPack)
            {
                ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[_data.id];
                if (itemData.Time > 0)
                {
                    SetButton_Rent();
                }
                else
                {
                    SetButton_Buy();
                }
            }
            else
            {
                SetButton_Buy();
            }
        }
        // Only FoodPack reads from the feed pack data; every other category, including unlisted
        // ones, uses the common item data.
        switch (data.GetShopCategory())
        {
            case NewShopData.EShopCategory.FoodPack:
                SetFoodpack(data.id);
                break;
            case NewShopData.EShopCategory.Crystal:
                SetCommonItem(data.id);
                break;
            case NewShopData.EShopCategory.Necklace:
                SetCommonItem(data.id);
                break;
            case NewShopData.EShopCategory.Other:
                SetCommonItem(data.id);
                break;
            case NewShopData.EShopCategory.Costume:
                SetCommonItem(data.id);
                break;
            case NewShopData.EShopCategory.ProgPack:
                SetCommonItem(data.id);
                break;
            default:
                SetCommonItem(data.id);
                break;

        }
        if (TitleManager.Instance.isItemLocked(data.UnlockTitle))
        {
            SetItemLocked();
        }
        else
        {
            _itemIsLocked.SetActive(false);
        }
    }

    public void SetButton_CanUpgrade()
    {
        // Grades are 0-based in itemGroup.item, so item[currentLevel] is the next grade to buy.
        // For example, currentLevel 2 with maxLevel 4 shows "LV2->3" and item[2]'s price.
        NewShopItemGroup itemGroup = GameDataCenter.Instance.NewShopData.ShopItemStructure[data.Category].GroupDict[data.Group];
        int currentLevel = GameDataCenter.Instance.NewShopData.GetCategoryGroupCurrentGrade(data.Category, data.Group);
        int maxLevel = GameDataCenter.Instance.NewShopData.GetGroupMaxGrade(data.Category, data.Group);

        Debug.Log("_currentLevel: " +currentLevel);
        _itemInCD.SetActive(false);
        _buttonBuy.SetActive(false);
        #region Not upgradable Item
        // A group with one grade or fewer has no level to show and no upgrade price.
        if (maxLevel <= 1)
        {
            _lv.text = "";
            _priceObj.SetActive(false);
        }
        else if (currentLevel == maxLevel)
        {
            _lv.text = MAX_LEVEL_STRING;
            _priceObj.SetActive(false);
        }
        #endregion
        #region Upgradable Item
        else
        {
            _priceObj.SetActive(true);
            _lv.text = "LV" + currentLevel + "->" + (currentLevel + 1).ToString();
            if (itemGroup.item[currentLevel].Coin == 0)
            {
                _coinIconObj.SetActive(false);
            }
            else
            {
                _coinIconObj.SetActive(true);
            }
            _price.text = "" + NewShopController.DealPriceString(itemGroup.item[currentLevel]);
        }
        #endregion

        // The three cases use the left, centre and right docks. Grade 0 shows a centred research
        // button. The top grade shows a centred use button. Anything between shows upgrade on the
        // left and use on the right.
        if (currentLevel == 0)
        {
            _buttonUse.SetActive(false);
            _buttonUpgrade.SetActive(true);
            _buttonUpgrade.transform.position = _buttonCenterDock.position;
            _buttonUpgrade.GetComponent<UILabel>().text = RESEARCH_STRING;
        }
        else if (currentLevel == maxLevel)
        {
            _buttonUse.transform.position = _buttonCenterDock.position;
            _buttonUse.SetActive(true);
            _buttonUse.GetComponent<UILabel>().text = USE_STRING;
            _buttonUpgrade.SetActive(false);
        }
        else
        {
            _buttonUse.transform.position = _buttonRightDock.position;
            _buttonUse.SetActive(true);
            _buttonUse.GetComponent<UILabel>().text = USE_STRING;
            _buttonUpgrade.SetActive(true);
            _buttonUpgrade.transform.position = _buttonLeftDock.position;
            _buttonUpgrade.GetComponent<UILabel>().text = UPGRADE_STRING;
        }

        _duration.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rent layout for items with a positive rent time. Whether the item is currently rented
    /// decides between a countdown and a rent button.
    /// </summary>
    public void SetButton_Rent()
    {
        _buttonUpgrade.SetActive(false);
        _buttonUse.SetActive(false);
        _lv.text = MAX_LEVEL_STRING;
        _priceObj.SetActive(true);
        _price.text = "" + NewShopController.DealPriceString(data);
        if (data.Coin == 0)
        {
            _coinIconObj.SetActive(false);
        }
        else
        {
            _coinIconObj.SetActive(true);
        }

        // rentingShopItemID and rentingShopItemExpireTime are parallel lists, so the id's index
        // selects its expire time. For example, an expire time of 130.7 with a current time of
        // 100.2 leaves 30.5, which is cast down to 30 seconds.
        if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.Contains(data.id))
        {
            int index = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.IndexOf(data.id);
            float reminingTime = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime[index] - Time.realtimeSinceStartup;
            _buttonBuy.SetActive(false);
            _itemInCD.SetActive(true);
            _itemInCD.transform.position = _buttonCenterDock.position;
            _duration.gameObject.SetActive(true);
            // The duration label and the in-cooldown button both count down on their own from the
            // same starting value.
            _duration.GetComponent<TimeFormatText>().isAutoCountDown = true;
            _duration.GetComponent<TimeFormatText>().SetTimeInSecond((int)reminingTime);
            _itemInCD.GetComponent<TimeFormatText>().isAutoCountDown = true;
            _itemInCD.GetComponent<TimeFormatText>().SetTimeInSecond((int)reminingTime);
        }
        else
        {

            _buttonBuy.transform.position = _buttonCenterDock.position;
            _buttonBuy.GetComponent<UILabel>().text = RENT_STRING;
            _buttonBuy.SetActive(true);
            _itemInCD.SetActive(false);
            _duration.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Buy layout, used for food packs, items without rent time and groups that cannot upgrade.
    /// </summary>
    public void SetButton_Buy()
    {
        _lv.text = MAX_LEVEL_STRING;
        _priceObj.SetActive(true);
        _price.text = "" + NewShopController.DealPriceString(data);
        if (data.Coin == 0)
        {
            _coinIconObj.SetActive(false);
        }
        else
        {
            _coinIconObj.SetActive(true);
        }
        _buttonUpgrade.SetActive(false);
        _buttonUse.SetActive(false);
        _itemInCD.SetActive(false);
        _buttonBuy.transform.position = _buttonCenterDock.position;
        _buttonBuy.SetActive(true);

        // Costume and ProgPack purchases are recorded in boughtShopItemID, so buying them again is
        // labelled as re-equipping.
        if ((data.GetShopCategory() == NewShopData.EShopCategory.Costume || data.GetShopCategory() == NewShopData.EShopCategory.ProgPack) && 
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID.Contains(data.id))
        {
            _buttonBuy.GetComponent<UILabel>().text = REEQUIPPED_STRING;
        }
        else
        {
            _buttonBuy.GetComponent<UILabel>().text = BUY_STRING;
        }
        _buttonUse.GetComponent<UILabel>().text = USE_STRING;
        _duration.gameObject.SetActive(false);
    }

    /// <summary>
    /// The local data shadows the field; only the feed pack record is read here.
    /// </summary>
    public void SetFoodpack(string id)
    {
        FeedPackData data = GameDataCenter.Instance.FeedPackData.GetFeedPackByID(id);
        _name.text = data.TEXT_Name;
        _icon.sprite2D = data.Image;
        _description.text = data.TEXT_Description;
    }

    public void SetCommonItem(string id)
    {
        Debug.Log("SetCommonItem: " + id);
        ItemData data = GameDataCenter.Instance.CommonItemData.itemDataDict[id];
        _name.text = data.TEXT_Name;
        // Common item icons are loaded through the feed pack sprite lookup by image name.
        _icon.sprite2D = FeedPackDataCenter.GetFeedpackSprite(data.img);
        _description.text = data.TEXT_Description;
    }

    /// <summary>
    /// Shows the title that unlocks the item and hides every purchase control. The purchase
    /// handlers separately refuse locked items.
    /// </summary>
    public void SetItemLocked()
    {
        _itemIsLocked.SetActive(true);
        _itemIsLocked.transform.FindChild("TitleNameLabel").gameObject.GetComponent<UILabel>().text = GameDataCenter.Instance.TitleData.GetTitleStringFromCollectionNumber(data.UnlockTitle);
        _itemIsLocked.transform.FindChild("LockedHint").gameObject.GetComponent<UILabel>().text = ITEM_LOCKED_STRING;
        _buttonUpgrade.SetActive(false);
        _buttonBuy.SetActive(false);
        _buttonUse.SetActive(false);
        _priceObj.SetActive(false);
        _lv.text = "";
    }
    #endregion Set Page

    #region Button Action
    public void UpgradeItem()
    {
        // Debounce. If the panel opened at 10.0 and this is pressed at 10.3, the 0.3-second gap is
        // under 0.5 and the press is ignored.
        if (Time.realtimeSinceStartup - _openPanelTimeStamp < PRESS_LOCK_DURATION)
        {
            Debug.Log("[ress but locked: + " + Time.realtimeSinceStartup + " v.s. " + _openPanelTimeStamp + _openPanelTimeStamp);
            return;
        }
        if (TitleManager.Instance.isItemLocked(data.UnlockTitle))
        {
            return;
        }
        NewShopItemGroup itemGroup = GameDataCenter.Instance.NewShopData.ShopItemStructure[data.Category].GroupDict[data.Group];
        int currentLevel = GameDataCenter.Instance.NewShopData.GetCategoryGroupCurrentGrade(data.Category, data.Group);
        Debug.Log("UpgradeItem: " + currentLevel);
        // At grade 0 the displayed entry itself is bought (the research step). After that, the id
        // of the next grade's entry is bought instead.
        if (currentLevel == 0)
        {
            NewShopController.Instance.BuyItem(data.id);
        }
        else
        {
            NewShopController.Instance.BuyItem(itemGroup.item[currentLevel].id);
        }
    }

    public void BuyItem()
    {
        if (Time.realtimeSinceStartup - _openPanelTimeStamp < PRESS_LOCK_DURATION)
        {
            Debug.Log("[ress but locked: + " + Time.realtimeSinceStartup + " v.s. " + _openPanelTimeStamp + _openPanelTimeStamp);
            return;
        }
        Debug.Log("BuyItem");
        // The tutorial is notified before the purchase request, even when the buy itself later
        // fails.
        TutorialController.Instance.OnProbedButtonClicked(TutorialController.ETutorialClickTiming.BUY_BUTTON_PRESSED);
        NewShopController.Instance.BuyItem(data.id);
        
    }

    public void PressItemInCD()
    {
        Debug.Log("Item in CD");
    }

    public void UseItem()
    {
        if (Time.realtimeSinceStartup - _openPanelTimeStamp < PRESS_LOCK_DURATION)
        {
            Debug.Log("[ress but locked: + " + Time.realtimeSinceStartup + " v.s. " + _openPanelTimeStamp + _openPanelTimeStamp);
            return;
        }
        if (TitleManager.Instance.isItemLocked(data.UnlockTitle))
        {
            return;
        }
        Debug.Log("UseItem");
        // Using an item is sent as the same BuyItem request on the displayed id.
        NewShopController.Instance.BuyItem(data.id);
    }
    #endregion Button Action

    #region Delegates
    /// <summary>
    /// The panel closes on every result. The scroll view only refreshes on success, and save data
    /// is checked on every result.
    /// </summary>
    public void OnItemBought(NewShopData itemData, NewShopController.EBuyResult result)
    {
        Hide();
        Debug.Log("OnItemBought: " + itemData.id);
        if (NewShopController.IsPurchaseSuccess(result))
        {
            NewShopController.Instance.RefreshScrollView();

        }
        else if (result == NewShopController.EBuyResult.FAILED_INSUFFICIENT_MONEY)
        {

        }
        SaveDataCenter.Instance.CheckAndSave();
    }

    public void OnFoodpackBought(FeedPackData packData, NewShopController.EBuyResult result)
    {
        Hide();
        // Every result except FAILED_ALREADY_HAVE, including success, shows a message box with the
        // enum name as text.
        if (result == NewShopController.EBuyResult.FAILED_ALREADY_HAVE)
        {

        }
        else
        {
            MessageBoxSetting setting = new MessageBoxSetting();
            setting.message = result.ToString();
            setting.onButtonPressed = null;
            setting.onButtonReleased = MessageBox.Instance.Hide;
            MessageBox.Instance.Show(setting);
        }
        Debug.Log("Buy/Use: " + packData.id);
    }

    /// <summary>
    /// Rebuilds the page only when the expired item is the one displayed, so the rent countdown
    /// returns to a rent button.
    /// </summary>
    public void OnItemExpire(ItemData _data)
    {
        Debug.Log("OnItemExpire: " + _data.id + " vs " + data.id);
        if(string.Compare(_data.id, data.id) == 0)
        {
            SetDetailPage(data);
        }
    }
    #endregion Delegates

    #endregion Methods
}
