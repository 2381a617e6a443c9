/*
 * Fills one mailbox row from a SocialMail by starting the sender's picture load and picking
 * description and button text by mail type. When the action button is pressed, it reports the
 * row's fbID through the onButtonPressed callback.
 */
using UnityEngine;

public class MailItemController : MonoBehaviour {
	
	public SocialMail mailAttached;

	public string fbID;

	public UITexture profilePic;

	public UILabel         userNameLabel;
	public UILabel         descriptionLabel;
	public UILabel         actionLabel;
	
	public FacebookFriendUI picLoader;
	
	public UI2DSprite buttonSprite;
	public Sprite		  buttonNormalSprite;
	public Sprite		 buttonPressedSprite;

	public bool isActionDone;


	public delegate void OnButtonPressed (string id);
	public OnButtonPressed onButtonPressed;
	
	void Start () {		
	}
	
	/// <summary>
	/// The pressed sprite is set on every press. Because of the early return after it, the callback
	/// fires and the flag is set only on a press made while isActionDone is false.
	/// </summary>
	public void actionButtonPressed () {
		buttonSprite.sprite2D = buttonPressedSprite;

		if(isActionDone)
			return;

		if(onButtonPressed != null)
			onButtonPressed (fbID);

		isActionDone = true;
	}

	public void SetItem(SocialMail mail) {

		mailAttached = mail;
		fbID = mail.fbID;
		picLoader.userID = fbID;
		picLoader.RequestImage ();
		userNameLabel.text = mail.fbName;

		// Mail types not listed here leave both labels with their previous text. The [FF0000]
		// prefix is NGUI color markup that turns the rest of the label red.
		switch (mail.type) {
		case global::SocialMail.EMailType.SYSTEM_GIFT :
			descriptionLabel.text = "system gift: "+mail.info;
			actionLabel.text = "Claim";
			break;
		case global::SocialMail.EMailType.USER_GIFT :
			descriptionLabel.text = "Super ball get!";
			actionLabel.text = "Claim";
			break;
		case global::SocialMail.EMailType.USER_POKE :
			descriptionLabel.text = "[FF0000]Poke! "+mail.info;
			actionLabel.text = "Poke";
			break;

		case global::SocialMail.EMailType.USER_GIFT_REQ :
			descriptionLabel.text = "[FF0000]Help! Need a superball! "+mail.info;
			actionLabel.text = "Send";
			break;
		case global::SocialMail.EMailType.USER_LIST :
			descriptionLabel.text = "[FF0000]Ask for a superball! "+mail.info;
			actionLabel.text = "Request";
			break;
		}
	}
}
