// The scene's menus and the rest of the game: bottom menu, collection board, options and device link,
// tutorial panels, message box and modal mask, new body page, rate-us, screenshot, notifications,
// titles, Twitter and the cheat panel.
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scene
	{
		static partial void Menus()
		{
			TweenPosition Slide(string path, MonoBehaviour finished, string method, float fromY = -1500f)
			{
				var t = Add<TweenPosition>(path);
				t.enabled = false;
				t.duration = 0.3f;
				t.from = new Vector3(0f, fromY, 0f);
				if (finished != null) t.onFinished.Add(new EventDelegate(finished, method));
				return t;
			}

			// Bottom menu (F1) and its swipe pages.
			var press = Add<PressMenuController>("Menu");
			Slide("Menu", null, null, 0f).to = new Vector3(0f, -300f, 0f);
			Button("Menu/UIGeneralMain_Bribelix", press, "OnBribelixButtonClicked");
			Label("Menu/UIGeneralMain_Bribelix/Label", "Menu_Playfield");
			Button("Menu/UIGeneralMain_Research", press, "OnResearchButtonClicked");
			Label("Menu/UIGeneralMain_Research/Label", "Menu_Research");
			Button("Menu/UIGeneralMain_Collection", press, "OnCollectionButtonClicked");
			Label("Menu/UIGeneralMain_Collection/Label", "Menu_Collection");
			var hint = Add<NewCollectionHint>("Menu/UIGeneralMain_Collection/NewHint");
			hint.BGSprite = Add<UI2DSprite>("Menu/UIGeneralMain_Collection/NewHint/BG");
			hint.NumberLabel = Label("Menu/UIGeneralMain_Collection/NewHint/Number");
			hint.tweenScale = Add<TweenScale>("Menu/UIGeneralMain_Collection/NewHint/Number");
			hint.tweenScale.enabled = false;
			var pages = Add<MenuController>("Menu/Pages");
			Add<UIPanel>("Menu/Pages");
			Add<UIDragObject>("Menu/Pages");
			Obj("Menu/Pages/Grid");
			// The grid's pages, whose places give the docks: the play screen, then the lab and the collection a screen apart.
			Obj("Menu/Pages/Grid/Research").transform.localPosition = new Vector3(720, 0, 0);
			Obj("Menu/Pages/Grid/Collection").transform.localPosition = new Vector3(1440, 0, 0);
			pages.pageIndicator = Add<MenuPageIndicator>("Menu/Pages/Indicator");
			foreach (var n in new[] { "1", "2", "3" }) Add<SpriteRenderer>("Menu/Pages/Indicator/Root/" + n);
			// The pages a finger swipes: a drag on one moves the pages sideways, its release snaps them to a dock.
			foreach (var swiped in new[] { "Shop/ItemShop", "Collection" })
			{
				Add<BoxCollider>(swiped);
				var swipe = Add<UIDragObject>(swiped);
				swipe.target = pages.transform;
				swipe.dragMovement = new Vector3(1, 0, 0);
			}

			// Collection board (F2) with its title (F5).
			var collection = Add<CollectionController>("Collection");
			Label("Collection/TitleLabel");
			Button("Collection/CloseButton", press, "OnBribelixButtonClicked");
			Label("Collection/Header", "Collection_Title");
			var board = Add<CollectionButtonController>("Collection/Board");
			Add<UIPanel>("Collection/Board");
			Add<UITweenSync>("Collection/Board");
			Slide("Collection/Board", null, null, 0f).to = new Vector3(0f, -2000f, 0f);
			var grid = Add<UIGrid>("Collection/Board/Grid");
			grid.arrangement = UIGrid.Arrangement.Vertical;
			grid.maxPerLine = 2;
			var scroll = Add<UIScrollView>("Collection/Board/Grid");
			board.DraggableBG = Add<BoxCollider>("Collection/Board/DragBG");
			Add<UIDragScrollView>("Collection/Board/DragBG").scrollView = scroll;
			collection.dragBG = Obj("Collection/Board/DragBG");
			Button("Collection/Board/Next", board, "TurnNextPage");
			Button("Collection/Board/Last", board, "TurnLastPage");
			board.currentPageNumberLabel = Label("Collection/Board/CurrentPage");
			board.maxPageNumberLabel = Label("Collection/Board/MaxPage");
			Add<TitleManager>("Collection/Title");

			// Options (F3) and the device link.
			var option = Add<OptionController>("Option");
			Slide("Option/Panel", option, "OnPanelTweenFinished");
			Off("Option/Panel");
			Label("Option/Panel/Title", "Option_Title");
			Button("Option/Panel/Sound", option, "OnSoundButtonClicked");
			option.soundButton = Add<UI2DSprite>("Option/Panel/Sound");
			Label("Option/Panel/Sound/Label", "Option_Sound");
			Button("Option/Panel/Music", option, "OnMusicButtonClicked");
			option.musicButton = Add<UI2DSprite>("Option/Panel/Music");
			Label("Option/Panel/Music/Label", "Option_Music");
			option.normalSoundButton = Asset<Sprite>("GUI/Option/SoundOn");
			option.disabledSoundButton = Asset<Sprite>("GUI/Option/SoundOff");
			option.normalMusicButton = Asset<Sprite>("GUI/Option/MusicOn");
			option.disabledMusicButton = Asset<Sprite>("GUI/Option/MusicOff");
			Button("Option/Panel/Facebook", option, "OnLinkFacebook");
			option.facebookButton = option.normalFacebookButton = Add<UI2DSprite>("Option/Panel/Facebook");
			Label("Option/Panel/Facebook/Label", "Option_Facebook");
			Button("Option/Panel/FacebookLinked", option, "OnLinkFacebook");
			option.disabledFacebookButton = Add<UI2DSprite>("Option/Panel/FacebookLinked");
			Button("Option/Panel/FacebookPage", option, "OnFacebookPage");
			Button("Option/Panel/TwitterPage", option, "OnTwitterPage");
			Button("Option/Panel/LinkDevice", option, "OnLinkDevice");
			Label("Option/Panel/LinkDevice/Label", "Option_LinkDevice");
			Button("Option/Panel/Close", option, "Hide");
			Button("Menu/Option", option, "Show");

			const string L = "Option/LinkDevice/";
			var link = Add<LinkDeviceController>("Option/LinkDevice");
			Off("Option/LinkDevice");
			Set(link, "choose", Obj(L + "Choose"));
			Button(L + "Choose/Old", link, "OnOldDeviceClick");
			Button(L + "Choose/New", link, "OnNewDeviceClick");
			Button(L + "Choose/Cancel", link, "OnCancel");
			Set(link, "confirm", Obj(L + "Confirm"));
			Set(link, "confirmTitle", Label(L + "Confirm/Title"));
			Set(link, "confirmMessage", Label(L + "Confirm/Message"));
			Set(link, "confirmData", Label(L + "Confirm/Data"));
			Button(L + "Confirm/Ok", link, "OnConfirmOkClick");
			Button(L + "Confirm/Cancel", link, "OnCancel");
			Set(link, "generate", Obj(L + "Generate"));
			Set(link, "generateTimer", Label(L + "Generate/Timer"));
			Set(link, "generateCode", Label(L + "Generate/Code"));
			Button(L + "Generate/Close", link, "OnCancel");
			Set(link, "input", Obj(L + "Input"));
			var code = Add<UIInput>(L + "Input/Code");
			code.label = Label(L + "Input/Code/Label");
			Set(link, "inputCode", code);
			Button(L + "Input/Ok", link, "OnInputOkClick");
			Button(L + "Input/Cancel", link, "OnCancel");
			Set(link, "loading", Obj(L + "Loading"));
			Set(link, "restartMask", Obj(L + "RestartMask"));

			// Tutorial (F4): popup panel, option hints, click mask.
			var tutorial = Add<TutorialController>("Tutorial");
			tutorial.popupPanel = Off("Tutorial/PopupPanel");
			Button("Tutorial/PopupPanel", tutorial, "OnPopupPressed");
			Add<UIPlayTween>("Tutorial/PopupPanel");
			Add<UI2DSprite>("Tutorial/PopupPanel/BG");
			Slide("Tutorial/PopupPanel/ContentDock", null, null).to = new Vector3(0f, -100f, 0f);
			tutorial.popupBG = Asset<Sprite>("GUI/Tutorial/PopupBG");
			tutorial.popupBGTextOnly = Asset<Sprite>("GUI/Tutorial/PopupBGTextOnly");
			tutorial.optionHint = Off("Tutorial/OptionHint");
			Slide("Tutorial/OptionHint", null, null);
			var hintContent = Add<TutorialPopupContent>("Tutorial/OptionHint");
			hintContent.sprite = Add<UI2DSprite>("Tutorial/OptionHint/Sprite");
			hintContent.text = Label("Tutorial/OptionHint/Text");
			tutorial.clickMaskPanel = Off("Tutorial/ClickMask");
			Obj("Tutorial/ClickMask/MaskDock");
			Button("Option/Panel/Hint", tutorial, "ShowOptionHints");

			// Message box (F12); its modal mask hangs under the HUD's HudController (MaskPanel).
			const string M = "Popups/MessageBox/";
			var box = Add<MessageBox>("Popups/MessageBox");
			Add<UIPanel>("Popups/MessageBox");
			foreach (var type in new[] { "NORMAL", "TWO_BUTTONS" })
			{
				Off(M + type);
				Slide(M + type, box, "OnBoxReverseTweenFinished");
				Label(M + type + "/Title");
				Label(M + type + "/Message");
				foreach (var b in type == "NORMAL" ? new[] { "Button" } : new[] { "OKButton", "NoButton" })
				{
					Add<MessageBoxInput>(M + type + "/" + b);
					Add<BoxCollider>(M + type + "/" + b);
				}
			}
			Link(() =>
			{
				var hud = roots.SelectMany(r => r.GetComponentsInChildren<HudController>(true)).FirstOrDefault();
				if (hud == null) return;
				var path = "MaskPanel";
				for (var t = hud.transform; t != null; t = t.parent) path = t.name + "/" + path;
				Add<UIPanel>(path);
				Add<Mask>(path);
				Add<BoxCollider>(path + "/Black");
				Add<MaskInput>(path + "/Black");
				Off(path + "/Black");
			});

			// New body page (F2): the body's info and its shares.
			const string N = "Popups/NewBodyPage/NewBody";
			var page = Add<NewBodyPage>("Popups/NewBodyPage");
			Add<UIPanel>(N).sortingOrder = 10;
			Off(N);
			Slide(N, page, "HideAfterTween");
			foreach (var n in new[] { "1", "2", "3", "4" }) Add<UI2DSprite>(N + "/Rarity/" + n);
			foreach (var n in new[] { "Price", "BodyDescription", "BodyName", "Depth" }) Label(N + "/" + n);
			Add<UI2DSprite>(N + "/BodyBG");
			Add<UI2DSprite>(N + "/Body/BodySprite");
			Add<AnimatedBodyController>(N + "/Body/BodySprite");
			Obj(N + "/Body/BodyRest");
			Add<BoxCollider>(N + "/CloseButton");
			Add<UIButton>(N + "/CloseButton");
			Button(N + "/FacebookShare", page, "ShareFacebook");
			Button(N + "/TwitterShare", page, "ShareTwitter");
			Label(N + "/NewTag").text = "NEW";
			Label(N + "/NewTag2").text = "NEW";

			// Rate-us reminder (F6).
			var rate = Add<RateReminder>("Popups/RateReminder");
			rate._root = Off("Popups/RateReminder/Root");
			Slide("Popups/RateReminder/Root", rate, "HideAfterTween");
			Button("Popups/RateReminder/Root/BG", rate, "OnBackgroundClicked");
			Label("Popups/RateReminder/Root/Message", "RateUs_Message");
			Button("Popups/RateReminder/Root/Yes", rate, "OnOKButtonClicked");
			Label("Popups/RateReminder/Root/Yes/Label", "RateUs_Yes");
			Button("Popups/RateReminder/Root/No", rate, "OnNoButtonClicked");
			Label("Popups/RateReminder/Root/No/Label", "RateUs_No");

			// Screenshot and share (F10), Twitter.
			var shot = Add<ScreenShotController>("Popups/ScreenShot");
			shot.root = Off("Popups/ScreenShot/Root");
			shot.preview = Add<UITexture>("Popups/ScreenShot/Root/Preview");
			Button("Popups/ScreenShot/Root/Facebook", shot, "ShareFacebook");
			Button("Popups/ScreenShot/Root/Twitter", shot, "ShareTwitter");
			Button("Popups/ScreenShot/Root/Close", shot, "Hide");
			shot.frame = Off("Popups/ScreenShot/Frame");
			shot.nameLabel = Label("Popups/ScreenShot/Frame/Name");
			shot.targetCamera = Add<Camera>("Popups/ScreenShot/Camera");
			shot.targetCamera.enabled = false;
			shot.objToBeDisabledWhileCapturing.Add(Obj("Menu"));
			Button("Menu/Screenshot", shot, "Show");
			Add<Twitter>("Popups/Twitter");
			Add<TwitterShareAndroid>("Popups/Twitter");

			// Local notifications (F9).
			Add<NotificationManager>("Popups/Notification");

			// Cheat panel (F11): seven quick taps on the hidden corner open it.
			var cheat = Add<CheatManager>("CHEAT");
			cheat.transform.localPosition = new Vector3(3000f, 0f, 0f);
			Button("Menu/CheatCorner", cheat, "TryToEnterCheat");
			Button("CHEAT/MoneyPlus", cheat, "OnMoneyPlusButton");
			Button("CHEAT/MoneyPlus1000", cheat, "OnMoneyPlus1000Button");
			Button("CHEAT/GrowNow", cheat, "GrowNow");
		}
	}
}
