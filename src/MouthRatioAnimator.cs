using UnityEngine;

/// <summary>
/// Drives the head controller's mouth open ratio from an animatable field and blocks touch input
/// while enabled.
/// </summary>
public class MouthRatioAnimator : MonoBehaviour
{
		private HeadController _controller;
		private bool _canPressWhileEnable;
		
		public float targetHeadRatio;
		
		private void Start ()
		{
				if (_controller == null) {
						//for prefab test in editor
						_controller = GameObject.Find ("HeadParts").GetComponent<HeadController> ();
				}
		}

		#region Editor
		[ExecuteInEditMode]void Update ()
		{
				
				if (_controller == null) {
						//for prefab test in editor
						_controller = GameObject.Find ("HeadParts").GetComponent<HeadController> ();
				}
				// Throws if no object named "HeadParts" exists.
				_controller.ChangeMouthOpenRatio (targetHeadRatio,true);
		}
		[ExecuteInEditMode]public float MouthRatio {
				get {
						return targetHeadRatio;
				}
				set {		Debug.Log("ChangeMouthRatio: " + value);
						targetHeadRatio = value;
						_controller.ChangeMouthOpenRatio (value,true);
				}
		}
		#endregion
		
		private void OnEnable ()
		{
				//disable bribelix interaction when mouth ratio animator is enabled. data center will reset mouth ratio when FeedSpawnController.OnFeedEating triggered
				_canPressWhileEnable = InputController.Instance.touchController.canPress;
				InputController.Instance.touchController.canPress = false;				
		}

		private void OnDisable ()
		{
				InputController.Instance.touchController.canPress = _canPressWhileEnable;
		}
}
