/*
 * Acts as the scene's single access point for the game's data components. On Awake it records
 * itself as the static Instance. Then, for each data type, it finds or creates a named child
 * object and caches that child's component in a private field, which a read-only property exposes.
 * Because these lookups happen in Awake, other components can read the properties from their own
 * Start. Start only shows or hides the optional new-game button.
 */
using UnityEngine;

/// <summary>
/// Game data center. For whom want to access game xml data
/// </summary>
public class GameDataCenter : MonoBehaviour {

    /// <summary>
    /// Resources subfolder put in front of a data name when its prefab must be loaded, e.g. "Data/"
    /// + "FoodData" gives "Data/FoodData".
    /// </summary>
    public static string DATA_PREFAB_PATH = "Data/";
    
    /// <summary>
    /// Applied to newGameButton in Start; it has no effect when no button is assigned.
    /// </summary>
    public bool isNewGameButtonEnabled = false;
    public GameObject newGameButton;

    /// <summary>
    /// Set by the first GameDataCenter to run Awake; later instances never replace it.
    /// </summary>
    private static GameDataCenter _instance;

    private FeedDataCenter _foodDataCenter;
    private BodyDataCenter _bodyDataCenter;
    private FeedPackDataCenter _feedPackDataCenter;
    private BribelixDataCenter _bribelixDataCenter;
    private ShopDataCenter _shopDataCenter;     // Out of date
    private EnvironmentDataCenter _environmentDataCenter;
    private SoilDataCenter _soilDataCenter;
    private TreasureDataCenter _treasureDataCenter;
    private MoldDataCenter _moldDataCenter;
    private NewShopDataCenter _newShopDataCenter;
    private ItemDataCenter _commonItemDataCenter;
    private TitleDataCenter _titleDataCenter;
    private FoodPackProgressionDataCenter _foodPackLevelDataCenter;
    private FoodpackPatternDataCenter _foodpackPatternDataCenter;
    private TutorialDataCenter _tutorialDataCenter;

    // ---------------------------[PROPERTIES]---------------------------
    public static GameDataCenter Instance
    {
        get
        {
            return _instance;
        }
    }

    public FeedDataCenter FeedData
    {
        get
        {
            return _foodDataCenter;
        }
    }

    public BodyDataCenter BodyData
    {
        get
        {
            return _bodyDataCenter;
        }
    }

    public FeedPackDataCenter FeedPackData
    {
        get
        {
            return _feedPackDataCenter;
        }
    }

    public BribelixDataCenter BribelixData
    {
        get
        {
            return _bribelixDataCenter;
        }
    }

    public ShopDataCenter ShopData
    {
        get
        {
            return _shopDataCenter;
        }
    }

    public EnvironmentDataCenter EnvironmentData
    {
        get
        {
            return _environmentDataCenter;
        }
    }

    public SoilDataCenter SoilData
    {
        get
        {
            return _soilDataCenter;
        }
    }

    public TreasureDataCenter TreasureData
    {
        get
        {
            return _treasureDataCenter;
        }
    }

    public MoldDataCenter MoldData
    {
        get
        {
            return _moldDataCenter;
        }
    }

    public NewShopDataCenter NewShopData
    {
        get
        {
            return _newShopDataCenter;
        }
    }

    public ItemDataCenter CommonItemData
    {
        get
        {
            return _commonItemDataCenter;
        }
    }

    public TitleDataCenter TitleData
    {
        get
        {
            return _titleDataCenter;
        }
    }

    public FoodPackProgressionDataCenter FoodPackLevelData
    {
        get
        {
            return _foodPackLevelDataCenter;
        }
    }

    public FoodpackPatternDataCenter FoodPackLevelPattern
    {
        get
        {
            return _foodpackPatternDataCenter;
        }
    }

    public TutorialDataCenter TutorialData
    {
        get
        {
            return _tutorialDataCenter;
        }
    }

    /// <summary>
    /// Initialize runs even when another instance already owns _instance, so a second
    /// GameDataCenter builds its own data children while Instance keeps returning the first.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        Initialize();
    }

	// Use this for initialization
	void Start () 
    {
        if (newGameButton != null)
        {
            newGameButton.SetActive(isNewGameButtonEnabled);
        }
    }

    /// <summary>
    /// Each call fills one cached field. The name passed is both the child object name searched for
    /// and the prefab name loaded under DATA_PREFAB_PATH.
    /// </summary>
    private void Initialize()
    {
        CheckDataObj<FeedDataCenter>("FoodData", ref _foodDataCenter);
        CheckDataObj<BodyDataCenter>("BodyData", ref _bodyDataCenter);
        CheckDataObj<FeedPackDataCenter>("FoodPackData", ref _feedPackDataCenter);
        CheckDataObj<BribelixDataCenter>("BribelixData", ref _bribelixDataCenter);
        CheckDataObj<ShopDataCenter>("ShopData", ref _shopDataCenter);
        CheckDataObj<EnvironmentDataCenter>("EnvironmentData", ref _environmentDataCenter);
        CheckDataObj<SoilDataCenter>("SoilData", ref _soilDataCenter);
        CheckDataObj<TreasureDataCenter>("TreasureData", ref _treasureDataCenter);
        CheckDataObj<MoldDataCenter>("MoldData", ref _moldDataCenter);
        CheckDataObj<NewShopDataCenter>("NewShopData", ref _newShopDataCenter);
        CheckDataObj<ItemDataCenter>("ItemData", ref _commonItemDataCenter);
        CheckDataObj<TitleDataCenter>("TitleData", ref _titleDataCenter);
        CheckDataObj<FoodPackProgressionDataCenter>("FoodPackProgressionData", ref _foodPackLevelDataCenter);
        CheckDataObj<FoodpackPatternDataCenter>("FoodPackPatternData", ref _foodpackPatternDataCenter);
        CheckDataObj<TutorialDataCenter>("TutorialData", ref _tutorialDataCenter);
    }

    /// <summary>
    /// Looks for a direct child named dataName. If there is none, it instantiates the prefab of
    /// that name from Resources, parents it here at the local origin and adds a T to it. The field
    /// then receives the child's first T component; if the child has none, a T is added to this
    /// GameDataCenter's own object instead, so the field is not left null.
    /// </summary>
    private void CheckDataObj<T>(string dataName, ref T targetCenter) where T:Component
    {
        Transform dataTransform = null;

        dataTransform = transform.FindChild(dataName);

        if (dataTransform == null)
        {
            GameObject go = GameObject.Instantiate(Resources.Load(DATA_PREFAB_PATH + dataName)) as GameObject;
            // Renaming drops Unity's "(Clone)" suffix so a later FindChild by dataName finds this
            // object.
            go.name = dataName;
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.AddComponent<T>();

            dataTransform = go.transform;
        }

        targetCenter = dataTransform.gameObject.GetComponent<T>();
        if (targetCenter == null)
        {
            targetCenter = this.gameObject.AddComponent<T>();
        }
    }
}
