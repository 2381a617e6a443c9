// The scene's social part: Facebook and Google sign-in, the friends leaderboard (the social panel's top
// four and the friends in the ground), the friend messages (mailbox, friend detail panel, superballs)
// and the Google Play leaderboards.
using Socializations;
using UnityEngine;

namespace Host
{
	public static partial class Scene
	{
		static partial void Social()
		{
			Add<FacebookHelper>("Social/FacebookHelper");
			var google = Add<GoogleHelper>("Social/GoogleHelper");
			Add<ParseManager>("Social/ParseManager");
			// FacebookLeaderBoardAndroid writes to the tools' DebugLabel in its Start: made last.
			var sync = Add<LeaderboardSync>("Social/LeaderboardSync");
			Link(() =>
			{
				sync.webserviceSync = Obj("Social/WebService");
				Add<FacebookSync>("Social/WebService");
				Add<FacebookLeaderBoard>("Social/WebService");
				Add<FacebookLeaderBoardAndroid>("Social/WebService");
			});
			var gameCenter = Add<GameCenter>("Social/GameCenter");
			Add<FacebookLeaderBoardFriendUI>("Ground/FacebookFriends");

			// The social panel: the login button, then the top four and the friend functions.
			const string p = "Social/Panel";
			var panel = Add<SocialPanel>(p);
			panel.loginButton = SocialButton(p + "/Login", panel, "OnLoginButtonPressed", "Facebook");
			Add<UI2DSprite>(p + "/Login/Sprite");
			panel.loginButtonNormalSprite = Asset<Sprite>("GUI/Social/Login");
			panel.loginButtonConnectingSprite = Asset<Sprite>("GUI/Social/Connecting");
			panel.friendUI = Off(p + "/Friends");
			for (int i = 1; i <= 4; i++)
			{
				// SocialPanel finds the rows at "/GUI/FacebookFriend_Result<n>" under the friend UI.
				var row = p + "/Friends//GUI/FacebookFriend_Result" + i;
				foreach (var label in new[] { "Rank", "UserName", "Score" }) Add<UILabel>(row + "/" + label);
				Add<UITexture>(row + "/Pic");
				Add<FacebookFriendUI>(row);
			}
			panel.functionsUI = Off(p + "/Functions");
			var server = Add<ServerMessageManager>("Social/ServerMessageManager");
			SocialButton(p + "/Functions/Mail", panel, "OpenMessageBox", "Mailbox");
			server.messageCountLabel = Off(p + "/Functions/Mail/Count");
			Add<UILabel>(p + "/Functions/Mail/Count");
			SocialButton(p + "/Functions/Request", panel, "OpenGiftReqList", "Request superball");
			var superball = Add<SuperballController>(p + "/Superball");
			SocialButton(p + "/Superball", superball, "TryUseSuperball", "Superball");
			superball.superballCountLabel = Add<UILabel>(p + "/Superball/Count");
			SocialButton(p + "/Leaderboard", gameCenter, "SetLeaderboard", "Leaderboard");
			SocialButton(p + "/Google", google, "Login", "Google");

			// The mailbox: its frame and title, then the list with its count.
			const string m = "Social/MailBox";
			var mail = Add<MailBoxController>(m);
			mail.pivot = Off(m + "/Pivot");
			mail.titleLabel = Add<UILabel>(m + "/Pivot/Title");
			SocialButton(m + "/Pivot/Close", mail, "ClearAndClose", "Close");
			mail.contentPivot = Off(m + "/Pivot/Content");
			mail.messageCountLabel = Add<UILabel>(m + "/Pivot/Content/Count");
			mail.scrollView = Add<UIScrollView>(m + "/Pivot/Content/Scroll");
			mail.mailItemGrid = Add<UIGrid>(m + "/Pivot/Content/Scroll/Grid");
			mail.mailItemGrid.arrangement = UIGrid.Arrangement.Vertical;

			// The friend detail panel (its Awake takes "BG" as its pivot).
			const string d = "Social/Detail";
			var detail = Add<FacebookUserInfoDetailPanel>(d);
			Off(d + "/BG");
			detail.userNameLabel = Add<UILabel>(d + "/BG/Name");
			detail.collectionTitleLabel = Add<UILabel>(d + "/BG/Title");
			detail.lengthRecordLabel = Add<UILabel>(d + "/BG/Length");
			detail.userPic = Add<UITexture>(d + "/BG/Pic");
			SocialButton(d + "/BG/Gift", detail, "GiveGift", "Gift");
			detail.GiftButtonSprite = Add<UI2DSprite>(d + "/BG/Gift");
			SocialButton(d + "/BG/Poke", detail, "Poke", "Poke");
			detail.PokeButtonSprite = Add<UI2DSprite>(d + "/BG/Poke");
			SocialButton(d + "/BG/Close", detail, "Hide", "Close");
			detail.normalGiftSprite = Asset<Sprite>("GUI/Social/Gift");
			detail.normalPokeSprite = Asset<Sprite>("GUI/Social/Poke");
			detail.disabledSprite = Asset<Sprite>("GUI/Social/Disabled");
		}

		/// <summary>A button with its label whose click calls the method.</summary>
		static GameObject SocialButton(string path, MonoBehaviour target, string method, string text)
		{
			Button(path, target, method);
			Add<UILabel>(path + "/Label").text = text;
			return Obj(path);
		}
	}
}
