using UnityEngine;
using Holoville.HOTween;

public class EatGauge : MonoBehaviour, IPauseable 
{
	public delegate void OnEatGaugeFull();
	public delegate void OnEatGaugeRecover();
	public OnEatGaugeFull onEatGaugeFull;
	public OnEatGaugeRecover onEatGaugeRecover;
	
	private const float UI_TWEEN_DURATION = 0.2f;
	
	private UI2DSprite _gaugePic;

	public int currentEatingCount;
	public bool isGaugeFull;

	private float _lastUpdateTime;

	#region event handlers
	
	private void Awake()
	{
		BuildObjReference();
	}

	// Use this for initialization
	private void Start () 
	{
		Initialize();
		RegisterDelegate();
		
		PauseManager pauseManager = PauseManager.Instance;
		pauseManager.targetList.Add(gameObject);
	}
	
	void OnDestroy()
	{
		PauseManager pauseManager = PauseManager.Instance;
		pauseManager.targetList.Remove(gameObject);
	}
	
	#endregion
	
	#region private methods

	private void Initialize()
	{
		currentEatingCount = 0;
		isGaugeFull = false;
		RefreshUI();
		// Recovery runs on a fixed repeat, starting at once; pause handling below cancels and
		// reschedules this same invoke.
		InvokeRepeating ("UpdateGauge", 0.0f, GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryInterval);
	}
	
	private void BuildObjReference()
	{
		_gaugePic = transform.FindChild("Gauge").gameObject.GetComponent<UI2DSprite>();
	}

	private void RegisterDelegate()
	{
		// Removing before adding keeps a single subscription if this runs more than once.
		HeadController.Instance.onFoodEaten -= OnFoodEaten;
		HeadController.Instance.onFoodEaten += OnFoodEaten;
	}

	public void OnFoodEaten(GameObject food)
	{
		currentEatingCount++;
		
		//if food get full, head will get bored
		if (currentEatingCount >= GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxFoodCapacity)
		{
			if (onEatGaugeFull != null)
			{
				onEatGaugeFull();
			}
			isGaugeFull = true;
			
			HeadController.Instance.IsEatGaugeFull = true;
		}
		RefreshUI();
	}
	
	public void RefreshUI()
	{
		// Fraction of capacity left: capacity 10 with 3 eaten gives 0.7 fill. A capacity of zero
		// divides by zero.
		float percent = (float)(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxFoodCapacity - currentEatingCount) / (float)GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxFoodCapacity;
		HOTween.To (_gaugePic, UI_TWEEN_DURATION, new TweenParms().Prop("fillAmount", percent));
	}

	public void UpdateGauge()
	{
		// Every tick is recorded, even one with nothing to recover, so the remaining-time estimate
		// measures from the last tick.
		_lastUpdateTime = Time.realtimeSinceStartup;
		
		if (currentEatingCount == 0)
		{
			return;
		}
		
		currentEatingCount -= GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryAmount;
		if (currentEatingCount < 0)
		{
			currentEatingCount = 0;
		}
		
		//if head got bored of food, she will recover appetite 
		if (isGaugeFull && currentEatingCount < GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxFoodCapacity)
		{
			isGaugeFull = false;
			HeadController.Instance.IsEatGaugeFull = false;
			if (onEatGaugeRecover != null)
			{
				onEatGaugeRecover();
			}
		}
		
		RefreshUI();
	}

	private float _pauseTime;
	private float _timeToNextUpdate;

	public void Pause()
	{
		_pauseTime = Time.realtimeSinceStartup;
		// Remaining wait to the next tick, measured on real time, so it keeps counting while the
		// game's time scale is paused.
		_timeToNextUpdate = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryInterval - (Time.realtimeSinceStartup - _lastUpdateTime);
		
		CancelInvoke("UpdateGauge");
	}
	
	public void Resume(float pauseDuration)
	{
		//next tick is still before the end of pause, just do scheduled work
		if (_timeToNextUpdate >= pauseDuration)
		{
			// Resume with the leftover part of the interrupted interval, then the normal cadence.
			InvokeRepeating ("UpdateGauge", _timeToNextUpdate - pauseDuration, 
			                 GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryInterval);
		}
		else
		{
			//calculate num of cycle that is skipped after pause ends. we will skip all passed check.
			int skippedCycleCount = Mathf.FloorToInt((pauseDuration - _timeToNextUpdate) / GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryInterval);
			
			currentEatingCount -= ((1 + skippedCycleCount) * GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryAmount);
			if (currentEatingCount <= 0)
			{
				currentEatingCount = 0;
			}
			
			if (isGaugeFull && currentEatingCount < GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxFoodCapacity)
			{
				isGaugeFull = false;
				HeadController.Instance.IsEatGaugeFull = false;
				if (onEatGaugeRecover != null)
				{
					onEatGaugeRecover();
				}
			}
			
			// Set directly instead of tweening so the gauge shows the caught-up value immediately.
			_gaugePic.fillAmount = ((float)(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxFoodCapacity - currentEatingCount)) / ((float)GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxFoodCapacity);
			
			// With the example numbers, 13-2-10 = 1s has already passed into the current interval,
			// so the last tick was 1s ago and the next tick is scheduled 10-1 = 9s in.
			float passedTime = pauseDuration - _timeToNextUpdate - skippedCycleCount * GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryInterval;
			_lastUpdateTime = Time.realtimeSinceStartup - passedTime;
			InvokeRepeating ("UpdateGauge", GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryInterval - passedTime,
			                 GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryInterval);
		}
	}
	#endregion

	public float GetEatGaugeAllRecoverTime()
	{
		if (currentEatingCount == 0)
			return 0; // all done

		// The first recovery step comes when the current interval ends, then one interval per
		// further step: 7 eaten, amount 3, interval 5 gives 3 steps, 10s plus the leftover.
		float firstTime = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryInterval - (Time.realtimeSinceStartup - _lastUpdateTime);
		float totalTime = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryInterval * (Mathf.CeilToInt((float)(currentEatingCount) / 
			(float)GameDataCenter.Instance.BribelixData.bribelixDynamic.data.foodRecoveryAmount) - 1) + firstTime;
	
		return totalTime;
	}
}
