/*
 * Result-screen back button that, on release, runs whichever single callback is currently set, or
 * does nothing when none is set.
 */
using UnityEngine;

public class ResultScreenBackButton : MonoBehaviour {

	//references
	private static ResultScreenBackButton _instance;
	public static ResultScreenBackButton Instance {
		get {
			return _instance;
		}
	}
	
	//process
	public delegate void OnPressed ();
	public OnPressed onPressed;
	
	void Awake () {
		if(_instance == null){
			_instance = this;
		}
	}
	
	public void OnPress (bool isPressed) {
		if(!isPressed && onPressed != null){
			onPressed();
		}
	}
}
