/*
 * Builds the food-pack shop grid: each entry in the feed-pack list becomes an instantiated button
 * under the grid, marked equipped when its id matches the stored current feed pack. The grid is
 * rebuilt from scratch at Start and after every successful food-pack purchase, which first records
 * the bought pack as current so the rebuilt grid shows it equipped.
 */
using UnityEngine;

public class FoodPackButtonController : MonoBehaviour
{
    public UIGrid _grid;

    private const string FOODPACK_ITEM_BUTTON_PATH = "GUI/";
    private const string FOODPACK_ITEM_BUTTON_BASE_PREFAB = "FoodPackButtonBase";
    private static FoodPackButtonController _instance;

    public static FoodPackButtonController Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // The first instance becomes the singleton; later ones keep running but do not replace it.
        if (_instance == null)
        {
            _instance = this;
        }

        BuildObjReference();
    }

    void Start()
    {
        ShopController.Instance.onFoodpackBought -= OnFoodpackBought;
        ShopController.Instance.onFoodpackBought += OnFoodpackBought;

        ScanButtons();
    }

    void BuildObjReference()
    {

    }

    public void Clear()
    {
        // Matches the name prefix given to each button in ScanButtons, so only generated food-pack
        // buttons are removed.
        BribelixUtil.DeleteAllChildrenWithPrefix(_grid.transform, "1FOODPACK_");
    }

    public void ScanButtons()
    {
        Clear();

        if (GameDataCenter.Instance.FeedPackData.feedPackList == null || GameDataCenter.Instance.FeedPackData.feedPackList.Count == 0)
        {
            Debug.LogError("Food pack data is empty!");
        }

        for (int i = 0; i < GameDataCenter.Instance.FeedPackData.feedPackList.Count; i++)
        {
            FeedPackData currentData = GameDataCenter.Instance.FeedPackData.feedPackList[i];

            GameObject item = Instantiate(Resources.Load(FOODPACK_ITEM_BUTTON_PATH + FOODPACK_ITEM_BUTTON_BASE_PREFAB)) as GameObject;
            item.SetActive(true);

            float originezPos = item.transform.localPosition.z;

            item.name = "1FOODPACK_" + currentData.id;
            item.transform.parent = _grid.transform;
            item.transform.localScale = Vector3.one;
            // X and Y are zeroed because the grid reposition sets them; the prefab's own Z is
            // kept.
            item.transform.localPosition = new Vector3(0.0f, 0.0f, originezPos);

            item.gameObject.GetComponent<FoodPackItemButton>().SetInfo(currentData);

            if (currentData.id == GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFeedPackID)
            {
                item.gameObject.GetComponent<FoodPackItemButton>().isEquipped = true;
            }
            else
            {
                item.gameObject.GetComponent<FoodPackItemButton>().isEquipped = false;
            }
        }

        // The panel is refreshed and the grid laid out only after every button has been added.
        _grid.transform.parent.gameObject.GetComponent<UIPanel>().Refresh();

        _grid.Reposition();
    }

    public void OnFoodpackBought(FeedPackData data, ShopController.EBuyResult result)
    {
        if (ShopController.IsPurchaseSuccess(result))
        {
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFeedPackID = data.id;
            ScanButtons();
        }
    }
}
