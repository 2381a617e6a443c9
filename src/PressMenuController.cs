/*
 * Handles the main menu's three buttons, which switch between the playfield, the research shop and
 * the collection by setting menuType and moving the camera. Changing menuType notifies
 * onMenuTypeChanged; locked menus show a localized message box instead. Five seconds after each
 * title change, it gathers the categories of the new shop items and hands them to the shop main
 * page.
 */
using UnityEngine;
using System.Collections.Generic;

public class PressMenuController : MonoBehaviour
{
    public enum EMenuType
    {
        Bribelix,
        Research,
        Collection,
        Setting,
        Result,
        None
    }

    public delegate void OnMenuTypeChanged(EMenuType type);

    public OnMenuTypeChanged onMenuTypeChanged = null;

    public UITweenSync shopMainPageTweenSync;
    
    private GameObject _bribelixButton;
    private GameObject _researchButton;
    private GameObject _collectionButton;
    
    private static PressMenuController _instance;
    
    /// <summary>
    /// Starts at None, the value the playfield button sets, so that button does nothing until
    /// another menu is opened.
    /// </summary>
    private EMenuType _menuType = EMenuType.None;

    public static PressMenuController Instance
    {
        get
        {
            return _instance;
        }
    }

    public EMenuType menuType
    {
        get
        {
            return _menuType;
        }
        
        set
        {
            // Listeners run only on a real change and before the field is assigned, so reading
            // menuType inside a handler still gives the old value.
            if(_menuType != value && onMenuTypeChanged != null)
            {
                onMenuTypeChanged(value);
            }

            _menuType = value;
        }
    }

    void Awake()
    {
        // Child lookups run before the singleton is set; a missing child throws here.
        BuildObjReference();
        
        if(_instance == null)
        {
            _instance = this;
        }
    }

	void Start ()
    {
        RegisterDelegates();
	}
    
    public void BuildObjReference()
    {
        _bribelixButton = transform.FindChild("UIGeneralMain_Bribelix").gameObject;
        _researchButton = transform.FindChild("UIGeneralMain_Research").gameObject;
        _collectionButton = transform.FindChild("UIGeneralMain_Collection").gameObject;
    }

    public void RegisterDelegates()
    {
        // Unsubscribing first keeps repeated registration from adding the handler twice.
        TitleManager.Instance.onTitleChange -= OnTitleChanged;
        TitleManager.Instance.onTitleChange += OnTitleChanged;
    }

    public void OnBribelixButtonClicked()
    {
        // None means the playfield is already showing, so a repeat press is ignored.
        if(menuType == EMenuType.None)
            return;

        // Logs the body count plus one as the Length value.
        AnalyticManager.Instance.LogEvent("Press_Icon_Field", "Length", (BodyController.Instance.bodyCount + 1).ToString());

        TutorialController.Instance.OnProbedButtonClicked(TutorialController.ETutorialClickTiming.PLAYFIELD_BUTTON_PRESSED);

        menuType = EMenuType.None;

        CameraMover.Instance.WarpToEatingMode();
    }

    public void OnResearchButtonClicked()
    {
        // A repeat press is ignored only when already on the research main page; from a category
        // page it returns to the main page.
        if (menuType == EMenuType.Research && NewShopController.Instance.currentPage == NewShopData.EShopCategory.None)
        {
            return;
        }

        if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isResearchLocked == true)
        {
            MessageBoxSetting setting = new MessageBoxSetting();
            setting.type = MessageBoxSetting.EMessageBoxType.NORMAL;
            // The [length] placeholder in the localized text is replaced with 5.
            setting.message = LocalizationManager.Instance.GetText("Menu_Locked").Replace("[length]", "5");

            MessageBox.Instance.Show(setting);

            return;
        }

        AnalyticManager.Instance.LogEvent("Press_Icon_Shop", "Length", (BodyController.Instance.bodyCount + 1).ToString());
        TutorialController.Instance.OnProbedButtonClicked(TutorialController.ETutorialClickTiming.LAB_BUTTON_PRESSED);

        menuType = EMenuType.Research;

        // Resetting the page to None and hiding the grid shows the main page rather than the last
        // category.
        NewShopController.Instance.currentPage = NewShopData.EShopCategory.None;
        NewShopController.Instance.HideGrid();
        
        CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Menu;
        CameraMover.Instance.WarpToMenu(NewShopController.Instance.gameObject);

        if(shopMainPageTweenSync != null)
        {
            shopMainPageTweenSync.Sync();
        }

        NewShopController.Instance._scrollView.KillGrid();
    }

    public void OnCollectionButtonClicked()
    {
        // Unlike research, collection has no sub-page check, so any repeat press is ignored.
        if(menuType == EMenuType.Collection)
            return;

        if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isCollectionLocked == true)
        {
            MessageBoxSetting setting = new MessageBoxSetting();
            setting.type = MessageBoxSetting.EMessageBoxType.NORMAL;
            setting.message = LocalizationManager.Instance.GetText("Menu_Locked").Replace("[length]", "5");

            MessageBox.Instance.Show(setting);

            return;
        }

        AnalyticManager.Instance.LogEvent("Press_Icon_Collection", "Length", (BodyController.Instance.bodyCount + 1).ToString());

        CollectionButtonController.Instance._tweenSync.Sync();
        Debug.Log("OnResearchButtonClicked");

        menuType = EMenuType.Collection;

        CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Menu;
        CameraMover.Instance.WarpToMenu(CollectionController.Instance.gameObject);
    }

    /// <summary>
    /// Result, Setting and None have no button and return null.
    /// </summary>
    public GameObject getButtonObjByType(EMenuType targetType)
    {
        switch(targetType)
        {
            case EMenuType.Collection:
                return _collectionButton;

            case EMenuType.Research:
                return _researchButton;

            case EMenuType.Bribelix:
                return _bribelixButton;

            default:
                return null;
        }
    }

    public void OnTitleChanged(int newIndex)
    {
        // Each title change schedules a refresh five seconds later; several changes in that window
        // schedule several refreshes.
        Invoke("RefreshButtonHint", 5f);
    }

    public void RefreshButtonHint()
    {
        Dictionary<KeyValuePair<string, int>, int> dict = new Dictionary<KeyValuePair<string, int>, int>();
        List<string> categoryList = new List<string>();

        // Each new shop item's category is collected once, in first-seen order, so items in A, B,
        // A give the list A, B.
        for (int i = 0; i < GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newShopItemID.Count; ++i)
        {
            NewShopData shopData = GameDataCenter.Instance.NewShopData.GetShopItemData(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newShopItemID[i]);

            KeyValuePair<string, int> kv = new KeyValuePair<string, int>(shopData.Category, shopData.Group);

            if (!categoryList.Contains(shopData.Category))
			{
                categoryList.Add(shopData.Category);
			}

            if (shopData.Grade == 1)
            {
                if (dict.ContainsKey(kv))
                {
                    dict[kv] = dict[kv] + 1;
                }
                else
                {
                    dict[kv] = 1;
                }
            }
        }

        // The refresh is skipped when no shop main page instance exists.
        if (categoryList != null && ShopMainPage.Instance != null)
        {
            ShopMainPage.Instance.Refresh(categoryList);
        }
    }
}
