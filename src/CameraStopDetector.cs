/*
 * Turns the per-frame distance moved by this object's local position into start and stop events. A
 * step above THRESHOLD while still fires onCameraStartMoving once, and a step below it while
 * moving fires onCameraStopMoving once. A step exactly at THRESHOLD changes nothing.
 */
using UnityEngine;

public class CameraStopDetector : MonoBehaviour {
	public delegate void OnCameraStartMoving();
	public delegate void OnCameraStopMoving();
	
	public OnCameraStartMoving onCameraStartMoving;
	public OnCameraStopMoving onCameraStopMoving;
	
	public float THRESHOLD = 5.0f;
	
	Vector3 _lastPosition;
	bool _isMoving;

	// Use this for initialization
	void Awake () {
		_lastPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		float delta = Vector3.Distance(_lastPosition, transform.localPosition);
		if(!_isMoving)
		{
			if(delta > THRESHOLD){
				_isMoving = true;
				
				if(onCameraStartMoving != null){
					onCameraStartMoving();
				}
			}
		}
		else{
			if(delta < THRESHOLD){
				_isMoving = false;
				
				if(onCameraStopMoving != null){
					onCameraStopMoving();
				}
			}
		}
		
		_lastPosition = transform.localPosition;
	}
}
