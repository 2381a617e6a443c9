/*
 * Inspector test helper: ticking isTestTailBody appends one segment, with a random tint written
 * into bodyData, to the BodyController on the same object, and then clears the flag.
 */
using System;
using UnityEngine;

public class BodyControllerTest : MonoBehaviour
{
	public BodyData bodyData;
    private BodyController _controller;
	public bool isTestTailBody = false;

	public BodyControllerTest () {}
	
	// Use this for initialization
	void Start ()
	{
	    _controller = gameObject.GetComponent<BodyController>();
	}


	
	// Update is called once per frame
	void Update ()
	{
		if (isTestTailBody)
		{
			isTestTailBody = false;
			bodyData.Tint = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
			_controller.TailBody(bodyData);
		}
	}
}
