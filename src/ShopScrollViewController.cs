/*
 * Builds and rebuilds an NGUI grid of shop buttons, one for each item group of a chosen category
 * or one for each IAP entry. On a rebuild, Clear moves the old buttons into a docked copy placed
 * at the grid's saved Y and clip offset, pushes the new grid to Z 10000 and locks input. After 0.2
 * seconds, KillTempDockChildren destroys that copy, restores Z, scrolls back by the saved offset
 * and unlocks input. Refresh and the purchase callback use this path so a rebuilt list keeps its
 * scroll position. References are taken in Awake and event handlers are hooked in Start.
 */
using System.Collections.Generic;

using UnityEngine;

public class ShopScrollViewController : MonoBehaviour
{
    private const string BUTTON_PREFAB_NAME = "Shop/ShopListButton";

    public Transform tempDock;
    public UICamera mainUICamera;
    public UITweenSync newHintTweenSync;

    // for new Y offset necessity
    private UIGrid _grid;
    /// <summary>
    /// Grid Y read once in Awake; it is the baseline for ResetPosition and for the relative scroll
    /// after a rebuild.
    /// </summary>
    private float _defaultGridLocalY;
    /// <summary>
    /// Grid Y captured by Refresh; it positions tempDock and sets the size of the relative scroll
    /// move.
    /// </summary>
    private float _gridOffsetY;

    /// <summary>
    /// False while a delayed relative move is pending. Refresh captures offsets only when this is
    /// true, so a second Refresh inside the 0.2 s window keeps the first capture rather than
    /// reading the position that SetCategory has just reset.
    /// </summary>
    private bool _isRelativeMoveDone = true;

    /// <summary>
    /// Clip offset of the grid's panel, copied to tempDock so the old buttons show the same
    /// scrolled window.
    /// </summary>
    private Vector2 _gridClippingOffset = Vector2.zero;

    /// <summary>
    /// Starts empty, so Refresh does nothing until a category is set, because SetCategory returns
    /// early for an unknown key.
    /// </summary>
    private string _currentCategory = string.Empty;

    #region API methods

    private void Awake()
    {
        BuildObjReference();
    }

    private void Start()
    {
        RegisterDelegates();
    }

    #endregion

    #region private methods

    // to avoid the conflict of static structure in the script executing order problems
    private void BuildObjReference()
    {
        // Needs a child named "Grid" with a UIGrid. KillGrid then removes any buttons already
        // placed under it, so the list starts empty.
        _grid = transform.FindChild("Grid").gameObject.GetComponent<UIGrid>();

        _defaultGridLocalY = _grid.transform.localPosition.y;

        KillGrid();
    }

    private void RegisterDelegates()
    {
        // Removing before adding keeps each handler subscribed at most once on this controller.
        FeedSpawnController.Instance.onFoodPackFetch -= OnFoodpackSwitch;
        FeedSpawnController.Instance.onFoodPackFetch += OnFoodpackSwitch;

        NewShopController.Instance.onItemBought -= OnItemBought;
        NewShopController.Instance.onItemBought += OnItemBought;
    }

    #endregion

    #region UI interface methods

    public void OnPress(bool isPress)
    {
        if (isPress)
        {
        }
    }

    #endregion

    #region public methods

    public void Refresh()
    {
        if (_isRelativeMoveDone)
        {
            // Snapshot of the scroll state the rebuilt list should return to.
            _gridOffsetY = _grid.transform.localPosition.y;
            _gridClippingOffset = _grid.gameObject.GetComponent<UIPanel>().clipOffset;
        }

        _isRelativeMoveDone = false;

        Debug.Log("Grid offset: " + _gridOffsetY);

        // SetCategory calls Clear, which schedules KillTempDockChildren only if old buttons
        // existed.
        SetCategory(_currentCategory);

        // With no old buttons docked, no relative move is pending, so the next Refresh captures again.
        if (!IsInvoking("KillTempDockChildren"))
        {
            _isRelativeMoveDone = true;
        }
    }

    public void ResetPosition()
    {
        // Setting the stored Y to the default makes the next relative move zero, because the saved
        // Y minus the default Y is 0.
        _gridOffsetY = _defaultGridLocalY;
        _gridClippingOffset = Vector2.zero;

        _grid.transform.localPosition = new Vector3(
            _grid.transform.localPosition.x,
            _defaultGridLocalY,
            _grid.transform.localPosition.z);

        _grid.repositionNow = true;
    }

    public void ShowGrid()
    {
        _grid.gameObject.SetActive(true);
    }

    public void HideGrid()
    {
        _grid.gameObject.SetActive(false);
    }

    #endregion

    #region delegated methods

    public void OnFoodpackSwitch()
    {
    }

    public void OnItemBought(NewShopData itemData, NewShopController.EBuyResult result)
    {
        // Only successful purchases rebuild the list.
        if (NewShopController.IsPurchaseSuccess(result))
        {
            Refresh();
        }
    }

    #endregion

    #region category

    public void SetCategory(string category)
    {
        // An unknown category, including the initial empty string, leaves the list as it is.
        if (!GameDataCenter.Instance.NewShopData.ShopItemStructure.ContainsKey(category))
        {
            return;
        }

        // clear list first
        ShowGrid();

        _currentCategory = category;

        Clear();

        // then setup the category
        NewShopItemCategory itemCategory = GameDataCenter.Instance.NewShopData.ShopItemStructure[category];

        // Each group gets one BUY button. At grade 0 it shows item[0]; at grade g above 0 it shows
        // item[g-1], so grade 2 shows item[1]. A group that cannot upgrade shows item[0].
        foreach (KeyValuePair<int, NewShopItemGroup> iter in itemCategory.GroupDict)
        {
            GameObject newBtn = InstantiateNewButton();
            if (GameDataCenter.Instance.NewShopData.CanCategoryGroupUpgrade(category, iter.Key))
            {
                int category_grade = GameDataCenter.Instance.NewShopData.GetCategoryGroupCurrentGrade(category, iter.Key);
                // grade = 0, show next one available
                if (category_grade == 0)
                {
                    newBtn.GetComponent<ShopListButton>().SetButtonInfo(itemCategory.GroupDict[iter.Key].item[0], ShopListButton.EButtonStatus.BUY);
                }
                else // grade > 0, show current one 
                {
                    newBtn.GetComponent<ShopListButton>().SetButtonInfo(itemCategory.GroupDict[iter.Key].item[category_grade - 1], ShopListButton.EButtonStatus.BUY);
                }
            }
            else
            {
                newBtn.GetComponent<ShopListButton>().SetButtonInfo(itemCategory.GroupDict[iter.Key].item[0], ShopListButton.EButtonStatus.BUY);
            }

            newBtn.GetComponent<NewItemHint>().Refresh();

            // Each button's hint tween is collected so Sync below runs them together; Clear
            // empties this list on every rebuild.
            newHintTweenSync.uiTweenList.Add(newBtn.GetComponent<NewItemHint>().newHintTween);
        }

        _grid.repositionNow = true;
        // Scrolls back to the start; KillTempDockChildren later reapplies the saved offset.
        _grid.gameObject.GetComponent<UIScrollView>().ResetPosition();

        newHintTweenSync.Sync();
    }

    public void SetIAP()
    {
        // clear list first
        ShowGrid();

        // Refresh passes this name to SetCategory, which rebuilds only if ShopItemStructure has
        // that key.
        _currentCategory = NewShopData.EShopCategory.IAP.ToString();

        Clear();

        // then setup the category
        foreach (KeyValuePair<string, ItemData> iter in GameDataCenter.Instance.CommonItemData.iapItemDataDitc)
        {
            NewShopData iapItemData = new NewShopData();
            // Stays MAX when Function matches no case, and the button is still created with that
            // status.
            ShopListButton.EButtonStatus buttonType = ShopListButton.EButtonStatus.MAX;

            iapItemData.id = iter.Key;
            iapItemData.Category = _currentCategory;
            iapItemData.UnlockTitle = 0;
            iapItemData.Grade = 1;

            #region figure out buy type

            switch (iter.Value.Function)
            {
                case "ChargeIAP":
                    buttonType = ShopListButton.EButtonStatus.BUY_IAP;
                    break;
                case "RedirectFB":
                    // do not display at all if already liked
                    if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isFBLiked)
                    {
                        // Skips creating a button for this entry.
                        continue;
                    }
                    buttonType = ShopListButton.EButtonStatus.FREE;
                    break;
                case "RedirectTwitter":
                    // do not display at all if already followed
                    if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isTwitterFollowed)
                    {
                        continue;
                    }
                    buttonType = ShopListButton.EButtonStatus.FREE;
                    break;
                case "WatchAd":
                    buttonType = ShopListButton.EButtonStatus.FREE;
                    break;
            }

            #endregion

            // instantiate new item and update its info
            GameObject newBtn = InstantiateNewButton();
            newBtn.GetComponent<ShopListButton>().SetButtonInfo(iapItemData, buttonType);
        }

        _grid.repositionNow = true;
    }

    public void KillGrid()
    {
        // The grid is made active for the deletion and scroll reset, then set back to its earlier
        // active state.
        if (_grid.transform.childCount == 0)
        {
            return;
        }

        bool isActive = _grid.gameObject.activeInHierarchy;
        _grid.gameObject.SetActive(true);

        for (int i = _grid.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(_grid.GetChild(i).gameObject);
        }

        _grid.gameObject.GetComponent<UIScrollView>().ResetPosition();
        _grid.gameObject.SetActive(isActive);
    }

    public void Clear()
    {
        newHintTweenSync.uiTweenList.Clear();

        if (_grid.transform.childCount == 0)
        {
            return;
        }

        // The dock sits at the captured Y, so the old buttons stay where the player last saw them.
        tempDock.localPosition = new Vector3(_grid.transform.localPosition.x, _gridOffsetY, 0f);

        // AddChild reparents the child, so taking index 0 each pass empties the grid.
        while (_grid.transform.childCount != 0)
        {
            tempDock.gameObject.GetComponent<UIGrid>().AddChild(_grid.GetChild(0));
        }

        tempDock.gameObject.GetComponent<UIPanel>().clipOffset = _gridClippingOffset;

        // Turning the dock off and on runs its components' enable logic again with the new
        // children and clip offset.
        tempDock.gameObject.SetActive(false);
        tempDock.gameObject.SetActive(true);

        if (tempDock.childCount > 0)
        {
            InputController.Instance.LockInput();

            // Cancelling first restarts the 0.2 s timer, so several quick Clears lead to one
            // cleanup.
            CancelInvoke("KillTempDockChildren");
            Invoke("KillTempDockChildren", 0.2f);

            // temporary set its position to Z = 10000, so player won't see it
            _grid.transform.localPosition = new Vector3(
                _grid.transform.localPosition.x, 
                _grid.transform.localPosition.y, 
                10000f);
        }
    }

    public void KillTempDockChildren()
    {
        for (int i = tempDock.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(tempDock.GetChild(i).gameObject);
        }

        _grid.transform.localPosition = new Vector3(
            _grid.transform.localPosition.x,
            _grid.transform.localPosition.y,
            0f);

        Debug.Log("Y before refresh: " + _gridOffsetY + "; relative to default: " + (_gridOffsetY - _defaultGridLocalY));

        // Scrolls by the saved Y minus the default Y. With a saved Y of 120 and a default of 20,
        // the list moves 100 on Y.
        gameObject.GetComponent<UIDragScrollView>().scrollView.MoveRelative(new Vector3(0, _gridOffsetY - _defaultGridLocalY, 0));

        // Lets the next Refresh capture fresh offsets.
        _isRelativeMoveDone = true;

        InputController.Instance.UnlockInput();
    }

    public GameObject InstantiateNewButton()
    {
        // Loads the prefab from Resources on each call. Parenting it to the grid with zero
        // position, unit scale and the grid's layer lets the grid lay it out and the UI camera
        // draw it.
        GameObject newButton = Instantiate(Resources.Load(BUTTON_PREFAB_NAME)) as GameObject;
        newButton.transform.parent = _grid.transform;
        newButton.transform.localPosition = Vector3.zero;
        newButton.transform.localScale = Vector3.one;
        newButton.layer = _grid.gameObject.layer;

        return newButton;
    }

    #endregion
}
