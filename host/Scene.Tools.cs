// The scene's tools: the data sync from the spreadsheet service (GoogleDocFetcher and its connector,
// RuntimeSyncDataController's sheet list and sync button), the inspector test components beside the
// objects they drive (their toggles are set with the host's `set`), and the editor helpers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scene
	{
		static partial void Tools()
		{
			// H1: the connector points at the services stand-in (a setting); the fetcher's connector and
			// data centers are the scene's only ones (generic step).
			Add<UnityDataConnector>("Tools/DataConnector").webServiceUrl = Session.ServicesUrl;
			Add<GoogleDocFetcher>("Tools/GoogleDocFetcher");
			const string sync = "Tools/SyncData";
			var syncer = Add<RuntimeSyncDataController>(sync);
			var popup = Add<UIPopupList>(sync);
			popup.onChange.Add(new EventDelegate(syncer, "OnListSelectionChange"));
			Set(popup, "valueText", "BodyData");
			Add<UILabel>(sync + "/Label").text = "BodyData";
			Button(sync + "/SyncButton", syncer, "SyncData");
			Add<PlaySelectedButtonSFX>(sync + "/SyncButton");

			// H3: the debug label others write to, and the editor helpers that run in the scene.
			Add<DebugLabel>("Tools/DebugLabel");
			Add<UILabel>("Tools/DebugLabel/Label");
			const string h = "Tools/Helpers";
			Add<SpriteRenderer2UI2DSprite>(h);
			Add<SpriteRenderer>(h + "/Sprite").sprite = Asset<Sprite>("Art/BodySet/Body_Common01_Bribelix");
			Add<BatchAdjustSpriteRendererOrder>(h).target = Obj(h);
			Add<FindingDrawingOrderUsage>(h);
			Add<UITweenSync>(h).uiTweenList = new List<UITweener> { Add<TweenScale>(h + "/Sprite") };
			Add<ScanUILabelAndTextMesh>(h);
			Add<ForceUpdateUIPanel>(h);
			Add<CharboostManager>(h);
			Add<Camera>(h + "/Viewport").cullingMask = 0;
			var viewport = Add<UIViewport>(h + "/Viewport");
			Add<OrthoCameraResolutionAdapter>(h + "/Viewport");
			viewport.topLeft = Obj(h + "/Viewport/TopLeft").transform;
			viewport.bottomRight = Obj(h + "/Viewport/BottomRight").transform;
			viewport.bottomRight.localPosition = new Vector3(200, -200, 0);
			Add<ParticleScaler>(h + "/Particles");
			Add<ParticleSystem>(h + "/Particles/Effect");
			Add<ParticleSystemRenderer>(h + "/Particles/Effect");
			Add<ParticleLayerChanger>(h + "/Particles/Effect").particleLayer = "Default";
			Add<LinkPosition>(h + "/Particles")._linkTarget = viewport.topLeft;

			// H2: the test components that stand alone, and those beside the component they drive; their
			// inspector values are read from Data/Scene/<Test>.fields.json.
			Add<GiftManagerTest>("Tools/Tests");
			Add<ParseTest>("Tools/Tests").enabled = false; // its Start writes to Parse: enabled by `set`
			Add<LeaderboardTest>("Tools/Tests");
			var shopTest = Add<ShopControllerTest>("Tools/Tests");
			foreach (var buy in new[] { "BuySlot", "BuyLength" })
			{
				Button("Tools/Tests/" + buy, shopTest, "Test" + buy);
			}
			Add<ResultScreenControllerTest>("Tools/Tests");
			Add<FoodpackPatternDataTest>("Tools/Tests");
			var spawnButton = Add<BoxCollider>("Tools/Tests/SpawnTest").gameObject;
			Link(() =>
			{
				Beside<BodyController, BodyControllerTest>();
				var spawn = Beside<FeedSpawnController, FeedSpawnControllerTest>();
				spawn.targetButton = spawnButton;
				spawnButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(spawn, "StartSpawnTest"));
				Beside<BodyCDStatus, BodyCDStatusTest>();
				Beside<FeedController, FlyControllerTest>();
				Beside<GroundController, GroundControllerTest>();
				Beside<MailBoxController, MailBoxControllerTest>();
				Beside<FacebookLeaderBoardFriendUI, FacebookLeaderBoardFriendUITest>();
			});
		}

		/// <summary>A test component on the object of the scene's T, which it drives.</summary>
		static TTest Beside<T, TTest>() where T : Component where TTest : Component
		{
			var go = roots.SelectMany(r => r.GetComponentsInChildren<T>(true)).First().gameObject;
			return go.GetComponent<TTest>() ?? go.AddComponent<TTest>();
		}
	}
}
