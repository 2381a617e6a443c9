/*
 * Inspector test harness for MailBoxController on the same object. Each public flag acts as a
 * one-shot button: Update clears the flag first and then sends testMailList, clears every item, or
 * clears only claimed items.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailBoxControllerTest : MonoBehaviour {

	private MailBoxController _controller;
	public List<SocialMail> testMailList;
	public bool isSendTestMail;
	public bool isClearMailBox;
	public bool isClearReadMail;

	// Use this for initialization
	void Awake () 
	{
		_controller = this.gameObject.GetComponent<MailBoxController>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isSendTestMail)
		{
			isSendTestMail = false;
			_controller.ProcessMail(testMailList);
		}

		if (isClearMailBox)
		{
			isClearMailBox = false;
			_controller.ClearMail(false);
		}

		if (isClearReadMail)
		{
			isClearReadMail = false;
			_controller.ClearMail(true);
		}
	}
}
