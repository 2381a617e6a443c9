using UnityEngine;

public class MaxFPSSetter : MonoBehaviour {
	public int		maxFPS = 60;
	public float	timeScale = 1f;
	public bool		isSetTimeScale;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Clearing the flag applies the time scale once per toggle, not every frame.
		if( isSetTimeScale ) {
			isSetTimeScale = false;
			Time.timeScale = timeScale;
		}
	}
}
