/*
 * Plays a reward burst of coins flying from random points in the Pool child's box collider to the
 * money HUD, plus an optional rising "+N" label. Coins are children of Pool named by their
 * one-based index, and a dictionary keyed by that index marks each coin free (true) or in flight
 * (false). PrepareCoinAnimation picks or clones free coins, tweens each one and schedules
 * HideAllChildren after the longest flight. When each tween ends it calls
 * OnSingleCoinAnimationEnd, which frees the coin and raises onCoinAnimationEnd.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class MoneyRewardPanel : MonoBehaviour {

    public delegate void OnCoinAnimationEnd(string coinName);

    private const int INITIAL_POOL_COUNT = 10;
    private const float DURATION_BASE = 1.0f;
    private const float DURATION_VARIATION = 0.5f;
	private const float NUMBER_FLYING_Y_DISTANCE = 200;
    private const int MAX_COIN_COUNT = 30;
		
	//money HUD
	public GameObject MoneyHud;
	//money coin animation pool
	private Transform _poolRoot;
	private GameObject _poolItem;
	private Vector2 _minItemLocalPosition;
	private Vector2 _maxItemLocalPosition;
	private Dictionary<int, bool> _poolItemStatusDict;
	//coin animation end event
	public OnCoinAnimationEnd onCoinAnimationEnd;

	//flying number
	public UILabel flyingNumber;
	
	/// <summary>
	/// Set true to play a 10-coin burst on the next Update; it clears itself, so the burst runs
	/// once.
	/// </summary>
	public bool isPlayAnimation = false;
	
	private void Start() {
        InitilizePool();
    }
	
	private void Update() {
        if(isPlayAnimation) {
            isPlayAnimation = false;
            PrepareCoinAnimation(INITIAL_POOL_COUNT);
        }
    }
	
	#region Coin Animation Pool
    public void InitilizePool() {
        _poolItemStatusDict = new Dictionary<int, bool>();
        _poolRoot = this.transform.FindChild("Pool");
        // Bounds of the collider in the pool's local space: center x 0 and size x 400 give x from
        // -200 to 200.
        BoxCollider boxCollider = (BoxCollider)_poolRoot.collider;
        _minItemLocalPosition.x = boxCollider.center.x - (boxCollider.size.x / 2);
        _minItemLocalPosition.y = boxCollider.center.y - (boxCollider.size.y / 2);
        _maxItemLocalPosition.x = boxCollider.center.x + (boxCollider.size.x / 2);
        _maxItemLocalPosition.y = boxCollider.center.y + (boxCollider.size.y / 2);
        _poolItem = _poolRoot.GetChild(0).gameObject;
        // Key 1 stands for the template, child 0; the GameObject converts to true while it exists.
        _poolItemStatusDict[1] = _poolItem;
        // Nine clones plus the template give INITIAL_POOL_COUNT coins, all free, and the pool
        // starts hidden.
        for(int i = 0; i < 9; i++) {
            InstantiateItem();
        }
        Hide();
    }
	
	private int InstantiateItem() {
        GameObject cloneItem = UnityEngine.Object.Instantiate(_poolItem) as GameObject;
        cloneItem.transform.parent = _poolRoot;
        cloneItem.transform.localPosition = Vector3.zero;
        cloneItem.transform.localScale = Vector3.one;
        // After parenting, childCount is this clone's one-based index, used as its name, its
        // dictionary key and the return value, so FindChild finds it by number.
        cloneItem.name = string.Empty + _poolRoot.childCount;
        _poolItemStatusDict[_poolRoot.childCount] = true;
        return _poolRoot.childCount;
    }
	#endregion
	
	/// <summary>
	/// The longest any coin can fly: 1.0 + 0.5 = 1.5 seconds.
	/// </summary>
	public float GetMaxCoinAnimationDuration() {
		return DURATION_BASE + DURATION_VARIATION;
	}
	
	public float PrepareCoinAnimation(int coinCounts) {
		_poolRoot.gameObject.SetActive(true);
		// Clamp: 0 or less plays 1 coin, and 45 plays MAX_COIN_COUNT, which is 30.
		int actuallCoinCounts = coinCounts;
        if(actuallCoinCounts <= 0) {
            actuallCoinCounts = 1;
        }
        else if(actuallCoinCounts > MAX_COIN_COUNT) {
            actuallCoinCounts = MAX_COIN_COUNT;
        }
        float minDuration = 999f;
		if(actuallCoinCounts > _poolRoot.childCount) {
            for(int i = 0; i < actuallCoinCounts - _poolRoot.childCount; i++) {
                InstantiateItem();
            }
        }
		
		// Takes free coins in index order until enough are found; if too many are still busy from
		// earlier bursts, fresh clones make up the rest.
		List<GameObject> coinList = new List<GameObject>();
        for(int i = 1; i <= _poolRoot.childCount; i++) {
			if(IsItemFree(i)) {
                coinList.Add(_poolRoot.FindChild(string.Empty + i).gameObject);
			}
            if(coinList.Count == actuallCoinCounts) {
                break;
            }
		}
        if(coinList.Count < actuallCoinCounts) {
            for(int i = coinList.Count; i < actuallCoinCounts; i++) {
                int itemIndex = InstantiateItem();
                if(IsItemFree(itemIndex)) {
                    coinList.Add(_poolRoot.FindChild(string.Empty + itemIndex).gameObject);
                }
            }
        }
        float maxDuration = 0.0f;
        for(int i = 0; i < coinList.Count; i++) {
            // Each flight lasts a random 0.5 to 1.5 seconds; the maximum decides when leftovers
            // are hidden, and the minimum is returned as the time the first coin arrives.
            float duration = DURATION_BASE + Random.Range(-DURATION_VARIATION, DURATION_VARIATION);
			if(duration > maxDuration) {
				maxDuration = duration;
			}
			
            coinList[i].transform.localPosition = new Vector3(Random.Range(_minItemLocalPosition.x, _maxItemLocalPosition.x), Random.Range(_minItemLocalPosition.y, _maxItemLocalPosition.y), 0);
			if(duration < minDuration) {
                minDuration = duration;
            }
            coinList[i].transform.localScale = Vector3.one;
            HOTween.Kill(coinList[i].transform);
            HOTween.To(coinList[i].transform, duration, new TweenParms()
				.Prop("position", MoneyHud.transform.position)
				.Ease(EaseType.EaseOutExpo)
				.OnComplete(this.gameObject, "OnSingleCoinAnimationEnd", coinList[i].name));
			// The coin stays busy until OnSingleCoinAnimationEnd frees it by parsing the same
			// name.
			_poolItemStatusDict[int.Parse(coinList[i].name)] = false;
        }
		Invoke("HideAllChildren", maxDuration);
        return minDuration;
    }

	public void SetFlyNumber(int number) {
		if(flyingNumber == null) {
			return;
		}
		flyingNumber.gameObject.SetActive(true);
		flyingNumber.text = "+" + number;
		// Puts the label at the bottom edge of the coin area, then tweens it 200 units up from
		// there.
		flyingNumber.transform.localPosition = new Vector3(flyingNumber.transform.localPosition.x, _minItemLocalPosition.y, 0);
		flyingNumber.gameObject.GetComponent<TweenPosition>().from = flyingNumber.transform.localPosition;
		flyingNumber.gameObject.GetComponent<TweenPosition>().to = flyingNumber.transform.localPosition + new Vector3(0, NUMBER_FLYING_Y_DISTANCE, 0);
		flyingNumber.gameObject.GetComponent<TweenPosition>().ResetToBeginning();
		flyingNumber.gameObject.GetComponent<TweenPosition>().PlayForward();
	}

    private bool IsItemFree(int i) {
        if(_poolItemStatusDict[i] == false) {
			return false;
		}
		return true;
	}
	
	#region Animation Callbacks
    public void OnSingleCoinAnimationEnd(string objName) {
        // A landed coin returns to the pool's center at zero scale, so it stays invisible until a
        // later burst sets its scale back to one.
        _poolRoot.FindChild(objName).localPosition = Vector3.zero;
        _poolRoot.FindChild(objName).localScale = Vector3.zero;
        _poolItemStatusDict[int.Parse(objName)] = true;
		AudioManager.Instance.Play(AudioManager.ESFXType.GemCollect, false);
        if(onCoinAnimationEnd != null) {
            onCoinAnimationEnd(objName);
        }
    }
    public void ClearCoinAnimations() {
        
    }
	#endregion
	
	#region Show and Hide
    public void Hide() {
        _poolRoot.gameObject.SetActive(false);
	}

	public void HideAllChildren() {
		for(int i = 0; i < _poolRoot.childCount; i++) {
            // A coin of a later burst still in flight keeps its size; its own end hides it.
            if(_poolItemStatusDict[int.Parse(_poolRoot.GetChild(i).name)]) {
                _poolRoot.GetChild(i).localScale = Vector3.zero;
            }
        }
	}
	#endregion
}
