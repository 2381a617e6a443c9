// The scene's opening: title, intro, naming, sign-in, and the data and managers the game starts with.
using System.Collections.Generic;
using GalnoVik;
using GalnoVik.Menu.Opening;
using UnityEngine;

namespace Host
{
	public static partial class Scene
	{
		static readonly string[] dataCenters = { "FoodData", "BodyData", "FoodPackData", "ShopData", "EnvironmentData", "SoilData",
			"TreasureData", "MoldData", "NewShopData", "ItemData", "TitleData", "FoodPackProgressionData", "FoodPackPatternData",
			"TutorialData", "BribelixData" };

		static partial void Opening()
		{
			// Managers: what every part reaches through Instance.
			Set(Add<SaveDataCenter>("Managers/SaveDataCenter"), "isAutoLoading", false);
			Add<LocalizationManager>("Managers/LocalizationManager");
			Add<AudioSource>("Managers/AudioManager");
			Add<AudioListener>("Managers/AudioManager");
			foreach (var channel in new[] { "Surface", "Soil", "0", "1", "2", "3", "4", "5", "6", "7" })
				Add<AudioSource>("Managers/AudioManager/" + channel);
			Add<AudioManager>("Managers/AudioManager");
			Add<GoogleAnalyticsV4>("Managers/AnalyticManager");
			Add<AnalyticManager>("Managers/AnalyticManager");
			Add<PauseManager>("Managers/PauseManager");
			Add<BribelixUtilInstance>("Managers/BribelixUtilInstance");
			Add<TextDataCenter>("Managers/TextDataCenter");
			Add<MaxFPSSetter>("Managers/MaxFPSSetter");

			// The game's UI camera, switched on when the opening closes; the title camera sees the opening.
			var gameCamera = Add<UICamera>("UI Root/Camera");
			Off("UI Root/Camera");
			var titleCamera = Add<UICamera>("Opening/TitleCamera");
			Add<InputController>("Managers/InputController").uiCamera = new List<UICamera> { titleCamera, gameCamera };

			// The opening: its background takes the taps (OnPress arrives as NGUI's message). The title
			// starts first: the opening's Start plays its animator.
			var title = Add<TitleController>("Opening");
			var opening = Add<OpeningController>("Opening");
			Button("Opening", opening, "OnBackgroundClick");
			opening.uiCamera = gameCamera;
			opening.lengthLabel = Add<UILabel>("Opening/LengthLabel");
			Add<SpriteRenderer>("Opening/WhiteMask");
			Add<FadeoutMask>("Opening/WhiteMask");
			Off("Opening/WhiteMask");
			Add<LoginController>("Opening/Login");
			Add<LoginManager>("Opening/Login");
			Add<FirebaseManager>("Opening/Login").projectName = "bribelix";
			Add<OpeningCutsceneController>("Opening/Cutscene");
			Add<GameData>("Opening/GameData");

			title.titleCamera = titleCamera.gameObject;
			title.titleObj = Obj("Opening/TitleObj");
			Set(Add<Animator>("Opening/TitleObj/Logo"), "controller", Asset<RuntimeAnimatorController>("Art/Anim/Title"));
			title.skipText = Off("Opening/SkipText");
			title.skipButton = Off("Opening/SkipButton");
			title.openingAnimation = Off("Opening/OpeningAnimation");
			Set(Add<Animator>("Opening/OpeningAnimation"), "controller", Asset<RuntimeAnimatorController>("Art/Anim/Intro"));
			Add<OpeningAnimationEndTrigger>("Opening/OpeningAnimation");
			title.titlePage = Obj("Opening/TitlePage");
			Button("Opening/TitlePage", opening, "OnBackgroundClick");
			Label("Opening/TitlePage/TapLabel", "Opening_TapToStart");
			Add<NewGameController>("Opening/TitlePage/NewGameButton");
			Add<BoxCollider>("Opening/TitlePage/NewGameButton");
			Add<OurGameController>("Opening/TitlePage/OurGameButton");
			Add<BoxCollider>("Opening/TitlePage/OurGameButton");

			// The naming page slides in from below; the hide tween's end finishes naming.
			var naming = Add<NamingController>("Opening/Naming");
			Off("Opening/Naming");
			var tween = Add<TweenPosition>("Opening/Naming");
			tween.from = new Vector3(0, -800, 0);
			tween.duration = 0.3f;
			tween.enabled = false;
			tween.onFinished.Add(new EventDelegate(naming, "OnTweenFinished"));
			Label("Opening/Naming/Title", "Naming_Title");
			var input = Add<UIInput>("Opening/Naming/Input");
			Add<BoxCollider>("Opening/Naming/Input");
			input.label = Add<UILabel>("Opening/Naming/Input/Label");
			Set(naming, "namingField", input);
			Label("Opening/Naming/Submit", "Naming_Submit");
			Button("Opening/Naming/Submit", naming, "Submit");

			// The data centers, as GameDataCenter's children; the root is made last so that it wakes
			// after every other part's objects (BribelixDataCenter's Awake starts a new game on them).
			Link(() =>
			{
				var center = Add<GameDataCenter>("GameDataCenter");
				center.isNewGameButtonEnabled = true;
				center.newGameButton = Find("Opening/TitlePage/NewGameButton");
				foreach (var name in dataCenters)
				{
					var asset = Asset<GameObject>(GameDataCenter.DATA_PREFAB_PATH + name);
					// Cloned inactive so that it wakes with the root, not at once.
					asset.SetActive(false);
					var go = (GameObject)Object.Instantiate(asset);
					asset.SetActive(true);
					go.name = name;
					go.transform.SetParent(center.transform, false);
					go.SetActive(true);
				}
			});
		}
	}
}
