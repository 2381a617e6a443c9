/*
 * Debug tools. Tapping TryToEnterCheat enough times before a reset moves the camera to this
 * object's menu, whose buttons add coins. Ticking isGrowNow adds eaten points on the next frame.
 */
using UnityEngine;

public class CheatManager : MonoBehaviour {
	private static CheatManager _instance = null;
	public static CheatManager Instance { get { return _instance; } }
	
	public bool isGrowNow = false;
	public int EnterCheatCount = 5;
	
	private int _currentHit = -1;
	void Awake() {
		if(_instance == null) {
			_instance = this;
		}
	}
	
	// Use this for initialization
	void Start () {
		Debug.LogWarning("<size=30><color=yellow>!!!!!!!!! CHEAT PANEL IS ON !!!!!!!!!!!</color></size>");
		Debug.LogWarning("<size=30><color=yellow>!!!!!!!!! CHEAT PANEL IS ON !!!!!!!!!!!</color></size>");
		Debug.LogWarning("<size=30><color=yellow>!!!!!!!!! CHEAT PANEL IS ON !!!!!!!!!!!</color></size>");
		Debug.LogWarning("<color=yellow>!!!!!!!!! DISABLE IT BEFORE RELEASING !!!!!!!!!!! search game object named CHEAT in scene</color>");
	}
	
	/// <summary>
	/// The first tap sets the counter to EnterCheatCount and schedules HitReset in 3 seconds. Later
	/// taps count down, and the tap after zero opens the menu. With the default of 5, the menu
	/// opens on the seventh tap.
	/// </summary>
	public void TryToEnterCheat() {
		Debug.Log("TryToEnterCheat: " + _currentHit);
		if(_currentHit < 0) {
			CancelInvoke("HitReset");
			Invoke("HitReset", 3f);
			_currentHit = EnterCheatCount;
		} else if(_currentHit == 0) {
			_currentHit = -1;
			EnterCheatMenu();
		}
		else {
			_currentHit --;
		}
	}
	
	public void HitReset() {
		Debug.Log("HitReset");
		_currentHit = -1;
	}
	
	public void EnterCheatMenu() {
		CameraMover.Instance.WarpToMenu(this.gameObject);
	}
	
	public void OnMoneyPlusButton() {
		GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin += 100000;
	}
	
	public void OnMoneyPlus1000Button() {
		GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin += 1000;
	}
	
	
	// Update is called once per frame
	void Update () {
		// The flag is cleared first, so each tick of the box grows once.
		if(isGrowNow) {
			isGrowNow = false;
			GrowNow();
		}
	}
	
	public void GrowNow() {
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.eatenPoint += 99999;		
	}
	
}
