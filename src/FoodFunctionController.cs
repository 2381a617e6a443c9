/*
 * Applies the effects of special food when the player eats it. EatFunctionFood sends the feed's
 * function name as a message to this GameObject, so a method with that exact name (Bomb,
 * HeadSpeed, FoodSpeed, GrowBody, ChangeFoodPack, ChangeFoodProg) receives a FeedFunctionParam; an
 * optional second function follows 0.1 seconds later. A bomb runs as a chain of callbacks: Bomb,
 * then HeadController's onBombEffectEnd to RevivePoppup or BombScrollCamera, then the camera
 * scroll, BombShake, OnBombEffectFinish and ResumeBombPause. _bombDamageLength carries the damage
 * through that chain. Timed effects are started and cancelled by method name through
 * Invoke/CancelInvoke, so renaming those methods silently breaks their timers.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using Holoville.HOTween;

public class FoodFunctionController : MonoBehaviour 
{
	/// <summary>
	/// The first instance to wake keeps the slot; later instances never replace it.
	/// </summary>
	private static FoodFunctionController _instance;
	public static FoodFunctionController Instance {
		get {
			return _instance;
		}
	}
	
	/// <summary>
	/// Holds the eaten food for EatFunction2 during the short delay; a second eat inside that delay
	/// overwrites it, so both delayed calls read the later food.
	/// </summary>
	private FeedData _cachedFeedData;
	
	/// <summary>
	/// Set by Bomb and read by every later step of the bomb chain; OnBombEffectFinish rewrites it
	/// to the full body length when the whole body is cut.
	/// </summary>
	private int _bombDamageLength;
	
	private string _originalFoodPack = string.Empty;
	
	// Use this for initialization
	void Awake ()
	{
		if(_instance == null){
			_instance = this;
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Runs the restart checks each time saved data finishes loading.
		SaveDataCenter.Instance.onLoadComplete += CheckAfterRestart;
	}

	void CheckAfterRestart ()
	{
		// A non-empty stored bomb param means a non-karma bomb was still awaiting the revive
		// decision, so it is replayed.
		if(!string.IsNullOrEmpty(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfParam)){
			BombAfterRestart(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfParam, GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfID);
		}
		
		// Returns the head speed factor to neutral, so a speed effect is not carried over from
		// saved data.
		OnHeadSpeedEffectFinish();
	}

	public void EatFunctionFood (FoodFly fly)
	{
		Debug.Log("EatFunctionFood: " + fly.feedData.function + ", " + fly.feedData.parameter + ", " + fly.feedData.FunctionDuration);
		
		FeedFunctionParam functionParam = new FeedFunctionParam();
		functionParam.feedId = fly.feedData.id;
		functionParam.functionName = fly.feedData.function;
		functionParam.duration = fly.feedData.FunctionDuration;
		functionParam.param = fly.feedData.parameter;
		
		// SendMessage calls the method named exactly by the feed's function on this GameObject's
		// components; DontRequireReceiver makes an unknown name a silent no-op.
		gameObject.SendMessage(fly.feedData.function, functionParam, SendMessageOptions.DontRequireReceiver);
		
		//FEEDFUNCTION2
		if(!string.IsNullOrEmpty(fly.feedData.function2) && !fly.feedData.function2.StartsWith("/")){
			// A second function runs only when function2 is non-empty and does not start with "/";
			// its data is cached because Invoke cannot pass arguments.
			_cachedFeedData = fly.feedData;
			Invoke("EatFunction2", FUNCTION2_EFFECT_DELAY);
		}
	}

	/// <summary>
	/// Delay in seconds before the second function is dispatched.
	/// </summary>
	float FUNCTION2_EFFECT_DELAY = 0.1f;
	
	public void EatFunction2 ()
	{
		// Builds the parameter from the second set of fields (function2, parameter2,
		// FunctionDuration2), then dispatches it by name the same way as the first.
		FeedFunctionParam func2Param = new FeedFunctionParam();
		func2Param.feedId = _cachedFeedData.id;
		func2Param.functionName = _cachedFeedData.function2;
		func2Param.duration = _cachedFeedData.FunctionDuration2;
		func2Param.param = _cachedFeedData.parameter2;
		
		Debug.Log("EatFunctionFood2: " + _cachedFeedData.function + ", " + _cachedFeedData.parameter + ", " + _cachedFeedData.FunctionDuration2);	
		
		gameObject.SendMessage(_cachedFeedData.function2, func2Param, SendMessageOptions.DontRequireReceiver);
	}

	public void BombAfterRestart (string param, string id)
	{
		Debug.Log("BombAfterRestart");
		
		// Only param and feedId are filled; Bomb reads nothing else. The stored param is only
		// written by non-karma bombs, so the replay takes the revive path again.
		FeedFunctionParam funcParam = new FeedFunctionParam();
		funcParam.param = param;
		funcParam.feedId = id;
		
		Bomb(funcParam);
	}

	public void Bomb (FeedFunctionParam data)
	{
		// The analytics value joins bodyCount+1 and the subpattern name, e.g. bodyCount 4 gives
		// "5, <pattern>".
		string bodyLength = (BodyController.Instance.bodyCount+1).ToString();
		string bodyLengthNSubpatternName = string.Format("{0}, {1}", bodyLength, FeedSpawnController.Instance.currentSubpatternName);
		AnalyticManager.Instance.LogEvent ("Playfield_Eat_Bomb_" + data.feedId, "Length, Pattern", bodyLengthNSubpatternName);
		
		Debug.Log("Eat Bomb: " + data.param);
		
		// With no body segments the bomb is only logged: no save, no pause and no effects.
		if(BodyController.Instance.bodyCount == 0){
			return;	
		}
		
		SaveDataCenter.Instance.Save();
		
		// Input is blocked until ResumeBombPause; both end handlers are removed first so repeated
		// bombs never leave two subscribed.
		TouchDetect.Instance.gameObject.collider.enabled = false;
		TouchDetect.Instance.canPress = false;
		HeadController.Instance.CloseMouth();
		HeadController.Instance.onBombEffectEnd -= BombScrollCamera;
		HeadController.Instance.onBombEffectEnd -= RevivePoppup;
						
		bool isKarma = false;
		// A leading "K" marks a karma bomb: the digits after it are the damage ("K3" gives 3) and
		// any pending revive decision is cleared.
		if(data.param.StartsWith("K")){
			isKarma = true;
			GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfParam = string.Empty;
			GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfID = string.Empty;
			_bombDamageLength = int.Parse(data.param.Substring(1));
		}else{
			isKarma = false;
			// Otherwise the whole param is the damage ("5" gives 5), and param and id are kept in
			// dynamic data so CheckAfterRestart can replay it; int.Parse throws on non-numeric
			// text.
			GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfParam = data.param;
			GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfID = data.feedId;
			_bombDamageLength = int.Parse(data.param);
		}
		
		Debug.Log("Karma?" + isKarma + "; damage: " + _bombDamageLength);
		
		// A non-karma bomb offers a revive before anything is cut; a karma bomb goes straight to
		// the camera scroll and the cut.
		if(!isKarma){
			//offer chance to revive
			HeadController.Instance.onBombEffectEnd += RevivePoppup;
		}else{
			HeadController.Instance.onBombEffectEnd += BombScrollCamera;
		}
		// Food spawning stays paused until ResumeBombPause.
		FeedSpawnController.Instance.Pause();
		HeadController.Instance.PlayBombEffects(_bombDamageLength);
	}

	public void RevivePoppup ()
	{
		Debug.Log("RevivePoppup");
		
		// Unsubscribing here makes the popup fire once per bomb.
		HeadController.Instance.onBombEffectEnd -= RevivePoppup;
		ReviveController.Instance.Show(_bombDamageLength);
		HeadHint.Instance.EnableHint(HeadHint.EHintType.DIALOGUE, true, LocalizationManager.Instance.GetText("Revive_SaveMe"));
	}

	public void BombScrollCamera ()
	{
		HeadController.Instance.onBombEffectEnd -= BombScrollCamera;
		HeadController.Instance.EndBombBribelixAnimation();
		
		// The camera stop detector and input stay off until ResumeBombPause turns them back on.
		TouchDetect.Instance.ControlCamera.GetComponent<CameraStopDetector>().enabled = false;
		PressMenuController.Instance.gameObject.GetComponent<TweenPosition>().enabled = true;
		PressMenuController.Instance.gameObject.GetComponent<TweenPosition>().PlayForward();
		
		int scrollLength = 0;
		// Damage 0 or at least the body length means the whole body goes, so the camera scrolls to
		// length 0; e.g. length 10, damage 3 scrolls to soil 7, damage 12 to soil 0.
		if(_bombDamageLength == 0 || _bombDamageLength >= BodyController.Instance.bodyLength){
			scrollLength = 0;
		}else{
			scrollLength = BodyController.Instance.bodyLength - _bombDamageLength;
		}
		
		CameraMover.Instance.ScrollToSoilPosition(GroundController.Instance.GetSoilFromLength(scrollLength).transform);
		// Remove-then-add keeps exactly one BombShake subscription.
		CameraMover.Instance.onCameraScrollToSoilComplete -= BombShake;
		CameraMover.Instance.onCameraScrollToSoilComplete += BombShake;
	}

	public void BombShake ()
	{
		CameraMover.Instance.onCameraScrollToSoilComplete -= BombShake;

		HeadController.Instance.BombShake(_bombDamageLength);
		// The cut happens 1.2 seconds after the shake starts, invoked by name.
		Invoke("OnBombEffectFinish", 1.2f);	
	}

	public void OnBombEffectFinish ()
	{
		AudioManager.Instance.Play(AudioManager.ESFXType.BombBody);
		
		// Same rule as the scroll: damage 0 cuts everything rather than nothing. CutBody takes the
		// remaining length as text, e.g. length 10, damage 3 gives "7".
		if(_bombDamageLength == 0 || _bombDamageLength >= BodyController.Instance.bodyLength){
			//cut all
			_bombDamageLength = BodyController.Instance.bodyLength;
			Debug.Log("Bomb: Cut all");
			BodyController.Instance.CutBody("0");
		}else{
			//cut the tail
			Debug.Log("Bomb: Cut to " + (BodyController.Instance.bodyLength - _bombDamageLength));
			BodyController.Instance.CutBody((BodyController.Instance.bodyLength - _bombDamageLength).ToString());
		}
		
		ResumeBombPause();
	}

	public void ResumeBombPause ()
	{
		TouchDetect.Instance.canPress = true;
		// Undoes the bomb pause: resumes all HOTween tweens, spawning, the touch collider and the
		// camera stop detector.
		HOTween.Play();
		
		FeedSpawnController.Instance.Resume();
		TouchDetect.Instance.gameObject.collider.enabled = true;
		TouchDetect.Instance.ControlCamera.GetComponent<CameraStopDetector>().enabled = true;
	}

	public void OnRevive ()
	{
		ResumeBombPause();
	}

	public void HeadSpeed (FeedFunctionParam data) 
	{
		Debug.Log("HeadSpeed: " + data.param + ", " + data.duration);
		// Cancelling first restarts the timer, so an earlier speed food's timer cannot reset the
		// factor while a newer one is active.
		CancelInvoke("OnHeadSpeedEffectFinish");
		Invoke("OnHeadSpeedEffectFinish", data.duration);
		
		float headSpeedFactor = float.Parse(data.param);
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentHeadSpeedFactor = headSpeedFactor;
		
		// A factor below 1 slows the head and shows the ice effect, which has its own matching end
		// timer; 1 or more shows the mushroom effect instead.
		if(headSpeedFactor < 1){
			CastIceEffect();
			CancelInvoke("EndIceEffect");
			Invoke("EndIceEffect", data.duration);
		}else{
			CastPartyTime();
		}
	}

	public void OnHeadSpeedEffectFinish ()
	{
		// 1 is the neutral factor.
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentHeadSpeedFactor = 1;
	}

	public void CastIceEffect ()
	{
		Debug.Log("CastIceEffect");
		// The ice effect is placed at the mouth's Y position, and the head's bomb-shake animation
		// trigger is reused.
		Hashtable iceIPath = iTween.Hash("Y", HeadController.Instance.MouthPosition.y);
		BribelixHeadSFX.Instance.SetSFX(BribelixHeadSFX.EHeadSFX.ICE, iceIPath);
		HeadAnimationTriggers.Instance.OnBombShake();
	}

	public void EndIceEffect ()
	{
		BribelixHeadSFX.Instance.FinishSFX(BribelixHeadSFX.EHeadSFX.ICE);
	}

	public void CastPartyTime ()
	{
		BribelixHeadSFX.Instance.SetSFX(BribelixHeadSFX.EHeadSFX.MUSHROOM);
	}

	public void FoodSpeed (FeedFunctionParam data) 
	{
		Debug.Log("FoodSpeed: " + data.param + ", " + data.duration);
		// Same cancel-then-invoke restart as HeadSpeed; the factor returns to 1 when the timer
		// ends.
		CancelInvoke("OnFoodSpeedEffectFinish");
		Invoke("OnFoodSpeedEffectFinish", data.duration);
		float foodSpeedFactor = float.Parse(data.param);
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodSpeedFactor = foodSpeedFactor;
	}

	public void OnFoodSpeedEffectFinish ()
	{
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodSpeedFactor = 1;
	}
	
	public void FastGrowByTokens (int fastGrowAmount)
	{	
		// Takes a plain count instead of a FeedFunctionParam and passes false where GrowBody
		// passes true.
		AudioManager.Instance.Play(AudioManager.ESFXType.PowerAte);
		BribelixHeadSFX.Instance.SetSFX(BribelixHeadSFX.EHeadSFX.FASTGROW);
		
		BodyController.Instance.GrowBodySequence(fastGrowAmount, false);
	}
	
	public void GrowBody (FeedFunctionParam data) 
	{
		Debug.Log("Growbody: " + data.param);
		
		AudioManager.Instance.Play(AudioManager.ESFXType.PowerAte);
		BribelixHeadSFX.Instance.SetSFX(BribelixHeadSFX.EHeadSFX.RUBY);
		
		// The param is the number of segments to grow, e.g. "3" gives 3.
		BodyController.Instance.GrowBodySequence(int.Parse(data.param), true);
	}
	
	public void ChangeFoodPack (FeedFunctionParam data)
	{
		Debug.LogWarning("ChangeFoodpack: " + data.param);
		
		FeedPackData targetFoodpack = GameDataCenter.Instance.FeedPackData.GetFeedPackByID(data.param);
		// An unknown pack id logs an error and schedules no revert.
		if(targetFoodpack == null){
			Debug.LogError("ChangeFoodPack failed: unknown foodpack -> " + data.param);
			return;
		}
		
		FeedSpawnController.Instance.FetchFeedPack (targetFoodpack);
		// After the duration the spawner goes back to the current level's pack.
		Invoke("ChangeFoodpackFinish", data.duration);
	}
	
	public void ChangeFoodpackFinish ()
	{
		Debug.Log("ChangeBackFoodpack");
		
		FeedSpawnController.Instance.FetchCurrentLevelFeedPack();
	}

	public void ChangeFoodProg (FeedFunctionParam data)
	{
		Debug.LogWarning("ChangeFoodProg: " + data.param);
		
		AudioManager.Instance.Play(AudioManager.ESFXType.StarAte);
		
		FeedSpawnController.Instance.FetchSpecialPattern(data.param);
		// After the duration the spawner goes back to the current level's pattern.
		Invoke("ChangeFoodprogFinish", data.duration);
	}

	public void ChangeFoodprogFinish ()
	{
		Debug.LogWarning("ChangeFoodprogFinish");
		FeedSpawnController.Instance.FetchCurrentLevelPattern();
	}
}
/// <summary>
/// Arguments handed to a food function; feedId also names the bomb analytics event.
/// </summary>
public class FeedFunctionParam {
	public string feedId;
	public string functionName;
	public string param;
	public float duration;
}
