/*
 * Keeps the coin and gem labels in step with the stored totals, and plays a coin reward when a
 * body segment is tailed. Awake stores the instance and caches child widgets. Start then
 * subscribes to body, currency and reward-panel events and fills the labels. PlayTailBodyScore
 * queues the segment's selling price, starts the coin effect and schedules HideCoinAnimation. Each
 * landing coin raises the label, and the scheduled call credits the queued price to the stored
 * total.
 */
using UnityEngine;
using System.Collections.Generic;

public class TotalBodyScore : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is stored; later ones still run, but Instance keeps pointing
    /// at the first.
    /// </summary>
    private static TotalBodyScore _instance;

    public static TotalBodyScore Instance
    {
        get { return _instance; }
    }

    private UILabel _coinScoreLabel;
    private UILabel _gemScoreLabel;
    private UILabel _lengthLabel;

    private int _totalCoinScore;
    private int _totalGemScore;
    private GameObject _socialButtonPanel;

    [HideInInspector]
    public TweenPosition positionTweenUp;
    public MoneyRewardPanel crystalGainAnimationPanel;

    private int _currentProfit;
    private int _moneyAtStart;
    private int _tailPriceGained;
    private Queue<int> _tailPricesToCredit = new Queue<int>();
    public static float COIN_TO_EFFECT_RATIO = 5f;
    private int _totalHintCount;

    private string SCORE_HINT_PREFAB_PATH = "GUI/ScoreHintLabel";

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        BuildObjReference();
    }

    void Start()
    {
        RegisterBodyTailedDelegate();
        RefreshMoney(0);
    }

    void BuildObjReference()
    {
        // Child names are looked up exactly as written; a renamed child makes FindChild return
        // null and this line throws in Awake.
        _coinScoreLabel = transform.FindChild("coinScoreLabel").gameObject.GetComponent<UILabel>();
        _gemScoreLabel = transform.FindChild("gemScoreLabel").gameObject.GetComponent<UILabel>();
        _socialButtonPanel = transform.FindChild("SocialButtonpanel").gameObject;
        _lengthLabel = transform.FindChild("LengthPanel").FindChild("Dish").FindChild("Label").gameObject.GetComponent<UILabel>();
        positionTweenUp = gameObject.GetComponent<TweenPosition>();
        // Disabled here so the NGUI tween does not play by itself; TweenIn and TweenOut drive it.
        positionTweenUp.enabled = false;
    }

    void RegisterBodyTailedDelegate()
    {
        // Each handler is removed before it is added, so repeated registration never subscribes it
        // twice.
        BodyController.Instance.onBodyTailed -= new BodyController.OnBodyTailedDelegate(OnBodyTailed);
        BodyController.Instance.onBodyTailed += new BodyController.OnBodyTailedDelegate(OnBodyTailed);
        BodyController.Instance.onBodyCut -= new BodyController.OnBodyCutDelegate(OnBodyCut);
        BodyController.Instance.onBodyCut += new BodyController.OnBodyCutDelegate(OnBodyCut);

        GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged -= new BribelixDynamic.OnCoinChanged(RefreshMoney);
        GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged += new BribelixDynamic.OnCoinChanged(RefreshMoney);
        GameDataCenter.Instance.BribelixData.bribelixDynamic.onGemChanged -= new BribelixDynamic.OnGemChanged(RefreshMoney);
        GameDataCenter.Instance.BribelixData.bribelixDynamic.onGemChanged += new BribelixDynamic.OnGemChanged(RefreshMoney);

        crystalGainAnimationPanel.onCoinAnimationEnd -= new MoneyRewardPanel.OnCoinAnimationEnd(OnCoinAnimationEnd);
        crystalGainAnimationPanel.onCoinAnimationEnd += new MoneyRewardPanel.OnCoinAnimationEnd(OnCoinAnimationEnd);
    }

    /// <summary>
    /// The amount argument is ignored; both labels are rebuilt from the stored totals, so any coin
    /// or gem change resets them to exact values.
    /// </summary>
    public void RefreshMoney(int amount)
    {
        _totalCoinScore = GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin;
        _totalGemScore = GameDataCenter.Instance.BribelixData.bribelixDynamic.totalGem;
        _coinScoreLabel.text = string.Empty + _totalCoinScore;
        _gemScoreLabel.text = string.Empty + _totalGemScore;
    }

    public void TweenIn()
    {
        positionTweenUp.PlayReverse();
        _socialButtonPanel.SetActive(true);
    }

    public void TweenOut()
    {
        positionTweenUp.PlayForward();
        _socialButtonPanel.SetActive(false);
    }

    public void OnBodyTailed(GameObject newBodyObj)
    {
    }

    public void PlayTailBodyScore(GameObject newBodyObj)
    {
        _currentProfit = 0;
        // Counting starts from the cached total last written by RefreshMoney, so the label grows
        // from the value it last showed.
        _moneyAtStart = _totalCoinScore;
        Body newBody = newBodyObj.GetComponent<Body>();
        _tailPriceGained = newBody.bodyData.sellingPrice;
        _tailPricesToCredit.Enqueue(_tailPriceGained);

        // One coin effect is made per COIN_TO_EFFECT_RATIO of price, rounded up: a price of 12
        // gives ceil(2.4) = 3 coins, and a price of 10 gives 2.
        crystalGainAnimationPanel.PrepareCoinAnimation(Mathf.CeilToInt(_tailPriceGained / COIN_TO_EFFECT_RATIO));
        crystalGainAnimationPanel.SetFlyNumber(_tailPriceGained);

        // Invoke finds the method by its name, so renaming HideCoinAnimation stops the credit
        // without a compile error. The delay is the longest coin flight, so the credit lands after
        // the last coin.
        Invoke("HideCoinAnimation", crystalGainAnimationPanel.GetMaxCoinAnimationDuration());
    }

    public void OnNumberTweenFinished()
    {
        crystalGainAnimationPanel.flyingNumber.gameObject.SetActive(false);
    }

    public void OnCoinAnimationEnd(string coinName)
    {
        // Each landed coin adds COIN_TO_EFFECT_RATIO to the shown value: with 100 at the start,
        // two landed coins show 110.
        _currentProfit++;
        _coinScoreLabel.text = string.Empty + (_moneyAtStart + (_currentProfit * COIN_TO_EFFECT_RATIO));
    }

    public void HideCoinAnimation()
    {
        // Assigning the total is expected to raise onCoinChanged, which calls RefreshMoney and
        // replaces the counted-up label with the exact total. Each call credits the oldest price
        // still waiting, so segments tailed within one window are each paid once.
        GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin += _tailPricesToCredit.Dequeue();
    }

    public void OnBodyCut(GameObject newBodyObj)
    {
    }

    public void OnShopItemBought(ShopItemData itemData, ShopController.EBuyResult result)
    {
    }

    public void OnFoodpackBought(FeedPackData packData, ShopController.EBuyResult result)
    {
    }

    public void OnTweenOver(string targetName)
    {
        _totalHintCount--;
    }
}
