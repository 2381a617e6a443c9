/*
 * Shows a remaining time on this object's UILabel and can count it down once a second. When auto
 * countdown is on, SetTimeInSecond renders the value and calls CountDown, which decrements it and
 * schedules SetTimeInSecond a second later; this repeats until zero. Pause cancels the pending
 * tick, and Resume subtracts the paused seconds before restarting.
 */
using UnityEngine;

public class TimeFormatText : MonoBehaviour, IPauseable {
	private UILabel	_label;
	private int		_timeLeft;
	private bool	_autoCountDown;

	public int		TestValue;
	public bool		isTest;

	void Awake() {
		_label = gameObject.GetComponent<UILabel>();
	}

	// Use this for initialization
	void Start () {
		PauseManager.Instance.targetList.Add( this.gameObject );
	}
	
	public void SetTimeInSecond() {
		SetTimeInSecond( _timeLeft );
	}

	public void SetTimeInSecond( int sec ) {
		_timeLeft = sec;
		
		if( _timeLeft < 0 ) {
			_timeLeft = 0;
		}
		
		// under an hour, show 05:40
		if( sec < 3600 ) {
			_label.text = ( _timeLeft /60 ).ToString("00") + ":" + ( _timeLeft % 60 ).ToString("00");
		} else if( sec < 3600 * 24 ) {
			// Under a day it shows hours and minutes: 7500 seconds gives 2h:05.
			_label.text = ( _timeLeft / 3600 ) + "h:" + ( ( _timeLeft % 3600 ) / 60 ).ToString("00");
		} else {
			// From a day up it shows days and hours: 90000 seconds gives 1d:1h.
			_label.text = ( _timeLeft / ( 3600 * 24 ) ) + "d:" + ( ( _timeLeft % ( 3600 * 24 ) ) / 3600 ) + "h";
		}
		
		if( _autoCountDown ) {
			CountDown();
		}
	}

	public void Clear() {
		_label.text	= string.Empty;
		_timeLeft	= 0;
	}

	public bool	isAutoCountDown {
		set {
			if( _autoCountDown != value ) {
				_autoCountDown = value;
			}
		}
		
		get {
			return _autoCountDown;
		}
	}

	public void CountDown() {
		if( _timeLeft <= 0 ) {
			return;
		}

		_timeLeft--;

		CancelInvoke( "SetTimeInSecond" );
		Invoke( "SetTimeInSecond", 1.0f );
	}

	// Update is called once per frame
	public void Update () {
		if( isTest ) {
			isTest = false;
			SetTimeInSecond( TestValue );
		}
	}

	#region IPauseable implementation
	public void Pause ()
	{
		CancelInvoke( "SetTimeInSecond" );
	}

	public void Resume (float _timePass)
	{
		_timeLeft -= (int)_timePass;
		
		if( _timeLeft <= 0 ) {
			_timeLeft = 0;
		}
		
		if( _autoCountDown ) {
			CountDown();
		}
	}
	#endregion
}
