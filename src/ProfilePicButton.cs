/*
 * When a press is released, opens the detail panel for this row's user and closes the mailbox.
 */
using UnityEngine;

public class ProfilePicButton : MonoBehaviour {
	
	public MailItemController controller;
	
	void OnPress (bool isPress) {

		if(!isPress) {
			FacebookUserInfoDetailPanel.Instance.Show(controller.fbID ,controller.profilePic);
			MailBoxController.Instance.Close(false);
			// Removing before adding keeps ShowContent subscribed only once, however many times
			// the picture is pressed.
			FacebookUserInfoDetailPanel.Instance.onPanelClosed -= MailBoxController.Instance.ShowContent;
			FacebookUserInfoDetailPanel.Instance.onPanelClosed += MailBoxController.Instance.ShowContent;
		}
	}
}
