using UnityEngine;

public class OrthoCameraResolutionAdapter : MonoBehaviour {
	public const float DEFAULT_WIDTH  = 640;
	public const float DEFAULT_HEIGHT = 1136;

	// Use this for initialization
	void Awake () {
		// Read in Awake so the scene's authored size is known before Start calls AdjustSize.
		_defaultSize = camera.orthographicSize;
	}

	void Start () {
		AdjustSize();
	}

	public void AdjustSize() {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public float	_defaultSize;
}
