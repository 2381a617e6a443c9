/*
 * Singleton front for the in-game HUD that other code calls to update its parts. Awake finds the
 * eaten-food panel, the mask panel and the grow bar in the hierarchy, and the public methods then
 * pass counts and cooldown slot changes through to EatenHudController, gaugeUI and BodyCDStatus.
 */
using UnityEngine;

public class HudController : MonoBehaviour
{
	private static HudController _instance;
	
	private EatenHudController _eatenHud;
	
	[HideInInspector]
	public Mask mask;
	
	[HideInInspector]
	public EatGauge eatGauge;
	
	[HideInInspector]
    public gaugeUI growBarGauge;

    public BodyCDStatus bodyCDStatus;

    public static HudController Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // Only the first instance becomes Instance; later ones still find their children but are
        // not reachable through it.
        if (_instance == null)
        {
            _instance = this;
        }
        
        BuildObjReference();
    }

    // Use this for initialization
    void Start()
    {
	}

    private void BuildObjReference()
    {
		_eatenHud = transform.FindChild("FoodEatenPanel").gameObject.GetComponent<EatenHudController>();
		
	    mask = transform.FindChild("MaskPanel").gameObject.GetComponent<Mask>();
		// The grow bar is looked up under a sibling ScorePanel, so this object needs a parent
		// holding ScorePanel/GrowBarPanel.
		growBarGauge = transform.parent.FindChild("ScorePanel").FindChild("GrowBarPanel").gameObject.GetComponent<gaugeUI>();
    }

    #region public methods
	public void SetGrowBar(int currentAmount , int maxAmount)
	{
		growBarGauge.SetBar(currentAmount , maxAmount);
	}

    public void SetEatenCount(FeedData eatenFeedData, int count, int maxCount)
    {
        _eatenHud.SetFeedItemCount(eatenFeedData.staticData.ID, count, maxCount);
    }

    public void SetMaxSlotCount(int count)
    {
        bodyCDStatus.SetMaxCDSlot(count);
    }

    public void PushGrowUPCD(int index, float CD)
    {
        // Only a true push reaches bodyCDStatus; neither the index nor the CD time is passed on,
        // here or in the delete and finish calls.
        GrowUPCDStart(index);
    }

    public void DeleteGrowUPCD(int index)
    {
        bodyCDStatus.PushSlot(false);
    }

    public void AddGrowUpCDSlot(int count)
    {
        bodyCDStatus.AddMaxCDSlot(count);
    }

    public void GrowUPCDStart(int index)
    {
        bodyCDStatus.PushSlot(true);
    }

    public void GrowUPCDFinish(int index)
    {
        bodyCDStatus.PushSlot(false);
    }

    public void ShowClock()
    {
        bodyCDStatus.ShowClock();
    }

    public void HideClock()
    {
        bodyCDStatus.HideClock();
    }
    #endregion
}
