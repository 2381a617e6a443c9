/*
 * Calls TailGround with groundName on the GroundController of the same GameObject, once each time
 * IsChangeGround is set.
 */
using UnityEngine;

public class GroundControllerTest : MonoBehaviour {
    public bool IsChangeGround;
    public string groundName = string.Empty;

    private GroundController _controller;

    private void Awake()
    {
        _controller = this.gameObject.GetComponent<GroundController>();
    }

    private void Start () {
	
	}
	
	private void Update () {
        if (IsChangeGround)
        {
            // The flag is reset before the call, so each toggle runs it once.
            IsChangeGround = false;
            _controller.TailGround(groundName);
        }
	}
}
