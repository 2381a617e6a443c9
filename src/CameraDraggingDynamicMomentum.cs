/*
 * Decides how the camera keeps moving after a vertical drag in Soil mode. A press starts
 * recording, Update queues timestamped camera positions each frame, and the release runs
 * Calculate, which averages recent per-frame movement into a momentum amount. Mid-range results go
 * to UIDraggableCamera.momentumAmount. Results above MOMENTUM_MAX instead hand a timed scroll to
 * CameraMover and set _isKeepMoving, so the next press cancels that scroll rather than recording.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraDraggingDynamicMomentum : MonoBehaviour {
	private UIDraggableCamera _draggableCamera;
	private bool _isRecordingPosition;
	/// <summary>
	/// Pairs of realtimeSinceStartup and camera localPosition, oldest first.
	/// </summary>
	private System.Collections.Generic.Queue<KeyValuePair<float, Vector3>> _positionQueue;
	private bool _isKeepMoving;
	private Vector2 _moveDelta;
	
	public int POSITION_QUEUE_CAPACITY = 4;
	public float MOMENTUM_BASE = 20.0f;
	public float MOMENTUM_FACTOR = 10.0f;
	public float MOMENTUM_MIN = 100.0f;
	public float MOMENTUM_MAX = 1000.0f;
	public float SAMPLING_DURATION = 0.5f;
	
	// Use this for initialization
	void Start () 
	{
		_draggableCamera = TouchDetect.Instance.ControlCamera.gameObject.GetComponent<UIDraggableCamera>();		
		// The capacity argument only sizes the queue; Update enforces the limit.
		_positionQueue = new System.Collections.Generic.Queue<KeyValuePair<float, Vector3>>(POSITION_QUEUE_CAPACITY);
	}
	
	void OnPress(bool isPressed)
	{
		if(isPressed)
		{			
			if(_isKeepMoving)
			{
				_isKeepMoving = false;
				
				Holoville.HOTween.HOTween.Kill(_draggableCamera.transform);
				CameraMover.Instance.isScrolling = false;
				CameraMover.Instance.CAMERA_SCROLL_DURATION = CameraMover.CAMERA_SCROLL_DURATION_DEFAULT;
			}
			else
			{
				StartRecordPosition();
			}
		}
		else
		{
			Calculate();
		}			
	}
	
	public void StartRecordPosition()
	{
		// Recording only starts in Soil mode with no scroll running; otherwise the flag stays
		// false and Calculate returns at once.
		if(CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Soil ||
		   CameraMover.Instance.isScrolling
		   ) return;
		_isRecordingPosition = true;
		_positionQueue.Clear();
	}
	
	public void Calculate()
	{
		if(!_isRecordingPosition 
		   || CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Soil
		   || _positionQueue == null || _positionQueue.Count <= 1
		   ) return;
		
		_isRecordingPosition = false;
		
		Vector3 deltaSum = Vector3.zero;
		KeyValuePair<float, Vector3>[] pairs = _positionQueue.ToArray();
		Vector3[] positions = new Vector3[pairs.Length];
		float timeThreshold = Time.realtimeSinceStartup - SAMPLING_DURATION;
		float deltaSumCount = 0.0f;
		
		positions[0] = pairs[0].Value;
		for(int i = 1; i < positions.Length; i++)
		{
			positions[i] = pairs[i].Value;
			
			// A delta counts only if both samples fall within the last SAMPLING_DURATION seconds:
			// at time 10.0 with 0.5, samples at 9.4, 9.6 and 9.7 give one counted delta, from 9.6
			// to 9.7.
			if(pairs[i-1].Key < timeThreshold || pairs[i].Key < timeThreshold) continue;
			
			deltaSum += positions[i] - positions[i-1];
			deltaSumCount += 1.0f;
		}
		
		// Every sample is stale, as when the finger rests before release, so momentumAmount is
		// left unchanged.
		if(deltaSumCount == 0.0f) 
		{
			return;
		}
		
		deltaSum /= deltaSumCount;
		
		
		// With the defaults, an average y step of 15 gives (15 + 20) * 10 = 350, which is passed
		// on as is; the smallest possible result is 200, so MOMENTUM_MIN only matters after
		// tuning.
		float newMomentumAmount = (Mathf.Abs(deltaSum.y) + MOMENTUM_BASE) * MOMENTUM_FACTOR;
				
		_isKeepMoving = false;
		
		if(newMomentumAmount < MOMENTUM_MIN)
		{
			newMomentumAmount = 0.0f;
		}
		else if(newMomentumAmount > MOMENTUM_MAX)
		{
			_isKeepMoving = true;
			newMomentumAmount = 0.0f;
			
			//move critieria
			float distance, speed;
			Vector3 pos = _draggableCamera.transform.localPosition;
			distance = pos.y - GroundController.Instance.Stone.transform.localPosition.y;
			// Converts the per-frame step to units per second at 60 frames per second: an average
			// step of 100 gives 6000, so a camera 2000 units from its target scrolls for about
			// 0.33 seconds.
			speed = deltaSum.y * 60.0f;
			
			Holoville.HOTween.HOTween.Kill(_draggableCamera.transform);
			CameraMover.Instance.isScrolling = false;
			CameraMover.Instance.CAMERA_SCROLL_DURATION = CameraMover.CAMERA_SCROLL_DURATION_DEFAULT;
			_positionQueue.Clear();
			
			_draggableCamera.gameObject.GetComponent<SpringPosition>().enabled = false;
			if(deltaSum.y < 0)
			{
				CameraMover.Instance.CAMERA_SCROLL_DURATION = Mathf.Abs(distance / speed);
				CameraMover.Instance.ScrollToBottom();
			}
			else
			{
				CameraMover.Instance.CAMERA_SCROLL_DURATION = Mathf.Abs(_draggableCamera.transform.localPosition.y / speed);
				CameraMover.Instance.ScrollToTop();
			}
		}
		
		_draggableCamera.momentumAmount = newMomentumAmount;
	}
	
	void Update()
	{
		if(CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Soil) return;
		
		if(_isRecordingPosition)
		{
			//I use realtimeSinceStartup instead of Time.time because the absolute value of time is not important his time and I don't want the interfence of Time.timeScale.
			if(_positionQueue.Count >= POSITION_QUEUE_CAPACITY)
				_positionQueue.Dequeue();
			_positionQueue.Enqueue(
				new KeyValuePair<float, Vector3>(Time.realtimeSinceStartup, _draggableCamera.transform.localPosition)
			);
			
		}
		else if(_isKeepMoving)
		{
		}
	}
	
	#region Debug
	public void OnValueChangedByDebug()
	{
		Debug.Log("OnValueChangedByDebug");
		
		POSITION_QUEUE_CAPACITY = int.Parse(PlayerPrefs.GetString("PQC"));
		MOMENTUM_BASE = float.Parse(PlayerPrefs.GetString("MB"));
		MOMENTUM_FACTOR = float.Parse(PlayerPrefs.GetString("MF"));
		MOMENTUM_MIN = float.Parse(PlayerPrefs.GetString("MMin"));
		MOMENTUM_MAX = float.Parse(PlayerPrefs.GetString("MMax"));
		
		Debug.Log("POSITION_QUEUE_CAPACITY: " + POSITION_QUEUE_CAPACITY);
		Debug.Log("MOMENTUM_BASE: " + MOMENTUM_BASE);
		Debug.Log("MOMENTUM_FACTOR: " + MOMENTUM_FACTOR);
		Debug.Log("MOMENTUM_MIN: " + MOMENTUM_MIN);
		Debug.Log("MOMENTUM_MAX: " + MOMENTUM_MAX);
	}
	#endregion
}
