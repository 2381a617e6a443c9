// The scene's world part: the draggable main camera with the touch layer's camera scripts, the HUD
// parts that ride on it (stomach slots, clock, slot hint, fast scroll arrow, soil and front masks), and
// the ground: the soil column GroundController builds, its camera bound, cut lines, cap, best marker.
// Screen 720x1280 at UIRoot height 1280: one unit a pixel. The eating view is the camera at y 0; the
// surface lies at y -400, so the soil view (cameraGroundTop) is the camera at y -1040.
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scene
	{
		static partial void World()
		{
			const string cam = "Cameras/Camera";
			Add<UIRoot>("Cameras");
			Obj("Cameras/GroundTop").transform.localPosition = new Vector3(0, -1040, 0);
			var ui = Add<UICamera>(cam);
			var main = Add<Camera>(cam);
			main.tag = "MainCamera";
			main.orthographicSize = 640; // half the 1280-pixel screen: one unit a pixel
			Add<AudioListener>(cam);
			var drag = Add<UIDraggableCamera>(cam);
			drag.rootForBounds = Obj("Ground").transform;
			Add<CameraStopDetector>(cam);
			Add<SpringPosition>(cam).enabled = false;

			// HUD parts on the camera: stomach slots with their count and the clock, the slot hint.
			var slots = Add<BodyCDStatus>(cam + "/Slots");
			slots.transform.localPosition = new Vector3(-300, 560, 0);
			Add<UIGrid>(cam + "/Slots").cellWidth = 50;
			slots.hudSlotLabel = Add<UILabel>(cam + "/SlotLabel");
			slots.hudSlotLabel.transform.localPosition = new Vector3(-300, 600, 0);
			slots.hudSlotColor = Color.white;
			var clock = Add<TweenPosition>(cam + "/Clock");
			clock.from = new Vector3(-300, 800, 0);
			clock.to = new Vector3(-300, 500, 0);
			clock.duration = 0.3f;
			clock.enabled = false;
			slots.hudCDClock = clock.gameObject;
			slots.shortestCDOnClock = Add<UILabel>(cam + "/Clock/Time");
			Add<SlotHint>(cam + "/SlotHint");
			Add<BoxCollider>(cam + "/SlotHint");

			// The fast scroll arrow: its root shows in the soil view, its button scrolls back up.
			var fast = Add<FastScrollPanel>(cam + "/FastScroll");
			Add<TweenScale>(cam + "/FastScroll").enabled = false;
			Off(cam + "/FastScroll/Root");
			Button(cam + "/FastScroll/Root", fast, "OnFastScrollPressed");

			Add<UIPanel>(cam + "/SoilModeMask").enabled = false;
			Add<SoilModeMask>(cam + "/SoilModeMask");
			Add<UI2DSprite>(cam + "/FrontMostMask/Mask");
			Add<FrontMostMask>(cam + "/FrontMostMask");

			// The ground: GroundController lays the tiles under Ground/Soil from the surface down.
			Add<UIRoot>("Ground");
			var bound = Add<UIWidget>("Ground/CameraBound");
			bound.pivot = UIWidget.Pivot.TopLeft;
			bound.transform.localPosition = new Vector3(-360, 640, 0);
			bound.width = 720;
			bound.height = 1280; // the view; the tiles add their own heights
			var ground = Add<GroundController>("Ground/Soil");
			ground.transform.localPosition = new Vector3(0, -400, 0);
			ground.CameraBound = bound;
			ground.CutlineRoot = Obj("Ground/CutlineRoot");
			ground.CutlineRoot.transform.localPosition = ground.transform.localPosition;
			var cap = Add<UndergroundCapHint>("Ground/Soil/SoilCap/CapHint");
			Add<BoxCollider>("Ground/Soil/SoilCap/CapHint");
			Off("Ground/Soil/SoilCap/CapHint");
			var facebook = Add<UIButton>("Ground/FacebookButton");
			facebook.onClick.Add(new EventDelegate(ground, "OnFacebookConnect"));
			Add<BoxCollider>("Ground/FacebookButton");
			Set(ground, "facebookButton", facebook);
			Set(ground, "baestIndicator", Obj("Ground/BestIndicator"));
			Set(ground, "slide", Obj("Ground/Slide"));
			Add<BestIndicatorController>("Ground/BestIndicator");
			Add<UILabel>("Ground/BestIndicator/Label").text = "BEST";
			var groundDrag = Add<BoxCollider>("Ground/GroundDrag");
			groundDrag.center = new Vector3(0, -2000, 0);
			groundDrag.size = new Vector3(720, 3300, 0);
			Add<GroundDragDetect>("Ground/GroundDrag");
			Add<MoldController>("Ground/Mold");

			Link(() =>
			{
				// The touch layer (TouchDetect) rides on the camera and carries the camera's scripts.
				var touch = roots.SelectMany(r => r.GetComponentsInChildren<TouchDetect>(true)).First();
				touch.transform.SetParent(Find(cam).transform, false);
				touch.ControlCamera = ui;
				var mover = touch.gameObject.AddComponent<CameraMover>();
				mover.cameraGroundTop = Find("Cameras/GroundTop").transform;
				touch.gameObject.AddComponent<CameraSnap>();
				touch.gameObject.AddComponent<CameraDraggingDynamicMomentum>();
				touch.gameObject.AddComponent<PinchRecognizer>();
				touch.gameObject.AddComponent<MouseWheelHandler>();
				touch.GetComponent<UIDragCamera>().draggableCamera = drag;
				foreach (var input in roots.SelectMany(r => r.GetComponentsInChildren<InputController>(true)))
				{
					input.uiCamera.Add(ui);
					input.DRAG_EAT_TO_SOIL_EXTRA_THRESHOLD = 100; // a drag on the ground past 100 pixels switches view
				}

				// The head's cap hint scrolls to the bottom; its twin sits on the soil cap.
				foreach (var hint in roots.SelectMany(r => r.GetComponentsInChildren<HeadHint>(true)))
				{
					hint.UndergroundCapHint = cap.gameObject;
					var capHint = hint.transform.Find("CAP").gameObject;
					capHint.AddComponent<CapHint>();
					capHint.AddComponent<BoxCollider>();
				}

				// The themes the music crossfades between.
				foreach (var audio in roots.SelectMany(r => r.GetComponentsInChildren<AudioManager>(true)))
					foreach (var theme in new[] { "Surface", "Soil" })
					{
						var source = audio.transform.Find(theme).GetComponent<AudioSource>();
						if (source.clip == null) source.clip = Asset<AudioClip>("Audio/Music/" + theme);
					}
			});
		}
	}
}
