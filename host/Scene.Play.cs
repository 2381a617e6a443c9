// The scene's play part: the creature (head, mouth, body, tail, touch layer), the food spawners, pool,
// paths and function foods, and the play HUD (eaten foods, grow bar, length label, eat gauge, revive offer).
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

namespace Host
{
	public static partial class Scene
	{
		static partial void Play()
		{
			// The creature. Food flies across y 100..300 at x 0, where the mouth's trigger waits.
			Add<UIRoot>("Bribelix");
			Add<BribelixActController>("Bribelix/Act");
			var touch = Add<TouchDetect>("Bribelix/TouchDetect");
			Add<BoxCollider>("Bribelix/TouchDetect");
			Add<UIDragCamera>("Bribelix/TouchDetect");
			Add<ScreenRaycaster>("Bribelix/TouchDetect");
			Add<SwipeRecognizer>("Bribelix/TouchDetect");
			Add<Animator>("Bribelix/TouchDetect/IdleHint");
			Add<TweenPosition>("Bribelix/TouchDetect/IdleHint").enabled = false;
			touch.IdleHint = Obj("Bribelix/TouchDetect/IdleHint");

			const string head = "Bribelix/HeadParts";
			const string parts = head + "/RootScale/RootAnimator/RootPosition/RootScale/";
			var headController = Add<HeadController>(head);
			Set(Add<Animator>(head + "/RootScale/RootAnimator"), "controller", Asset<RuntimeAnimatorController>("Art/Anim/BribelixHead"));
			Add<HeadAnimationTriggers>(head + "/RootScale/RootAnimator");
			var sprite = Asset<Sprite>("Art/BodySet/Body_Common01_Bribelix");
			Obj(parts + "BribelixHeadFace");
			Obj(parts + "AnchorLips_Down");
			Obj(parts + "BribelixHeadMouth").transform.localScale = new Vector3(1, 0, 1);
			Add<SpriteRenderer>(parts + "BribelixHeadMouth/BribelixHeadMouth_Main").sprite = sprite;
			Add<SpriteRenderer>(parts + "BribelixHeadMiddle/BribelixHeadMiddle_Img").sprite = sprite;
			Add<ParticleSystem>(head + "/Sfx_BombEffect");
			Off(head + "/Sfx_BombEffect");
			Add<EatCollider>(head + "/EatCollider");
			Add<BoxCollider>(head + "/EatCollider").size = new Vector3(300, 400, 1);
			Add<HeadCollision>(head + "/Mouth");
			Obj(head + "/Mouth").transform.localPosition = new Vector3(0, 200, 0);
			var mouth = Add<BoxCollider>(head + "/Mouth");
			mouth.isTrigger = true;
			mouth.size = new Vector3(40, 240, 1);
			headController.bombFlyingText = Add<UILabel>(head + "/BombText");
			var bombTween = Add<TweenPosition>(head + "/BombText");
			bombTween.enabled = false;
			bombTween.onFinished.Add(new EventDelegate(headController, "OnBombTextFinished"));
			Off(head + "/BombText");
			Add<HeadHint>(head + "/HeadHint");
			foreach (var hint in new[] { "CAP", "NEED_NEW_FOOD", "GROW_LIMIT" }) Obj(head + "/HeadHint/" + hint);
			Add<TweenPosition>(head + "/HeadHint/DIALOGUE").enabled = false;
			Add<TweenScale>(head + "/HeadHint/DIALOGUE").enabled = false;
			Add<UILabel>(head + "/HeadHint/DIALOGUE/Text");
			Add<BribelixHeadSFX>(head + "/HeadSFX");
			Add<IceSFX>(head + "/HeadSFX/ICE");
			Add<ParticleSystem>(head + "/HeadSFX/ICE/Sfx_IceEffect");
			Obj(head + "/HeadSFX/ICE/Ice_Feet");

			// The body column starts at the surface (y -400, where Ground/Soil lays its tiles), so
			// segment n lies on its own soil, GetSoilFromLength(n).
			const string body = "Bribelix/BodyParts";
			Add<BodyController>(body).transform.localPosition = new Vector3(0, -400, 0);
			Obj(body + "/Body");
			var removeTween = Add<TweenPosition>(body + "/BodyToBeRemoved");
			removeTween.to = new Vector3(0, -500, 0);
			removeTween.enabled = false;
			Add<SpriteRenderer>(body + "/Tail/BribelixHeadTail");
			Off(body + "/Tail/BribelixHeadTail/Hint");

			// Food: spawners, pool, bounds of the flight band, function foods and the named paths.
			Add<UIRoot>("Feed");
			Add<FeedSpawnController>("Feed/FeedSpawnController");
			Add<FeedController>("Feed/FeedController");
			Obj("Feed/FeedController/FlyBound/MinX").transform.localPosition = new Vector3(-360, 0, 0);
			Obj("Feed/FeedController/FlyBound/MaxX").transform.localPosition = new Vector3(360, 0, 0);
			Obj("Feed/FeedController/FlyBound/MinY").transform.localPosition = new Vector3(0, 100, 0);
			Obj("Feed/FeedController/FlyBound/MaxY").transform.localPosition = new Vector3(0, 300, 0);
			Add<FoodPoolController>("Feed/FoodPool");
			Add<FoodFunctionController>("Feed/FoodFunction");
			var wave = Add<iTweenPath>("Feed/FoodPath/Path_Wave");
			wave.pathName = "Path_Wave";
			wave.nodes = new List<Vector3> { new Vector3(-360, 200, 0), new Vector3(-120, 260, 0), new Vector3(0, 200, 0), new Vector3(120, 140, 0), new Vector3(360, 200, 0) };
			var speed = Add<PathSpeed>("Feed/FoodPath/Path_Wave");
			speed.pathName = "Path_Wave";
			speed.speed = new List<PathSpeedElement>();
			for (int i = 0; i < wave.nodes.Count; i++) speed.speed.Add(new PathSpeedElement { duration = 0.8f, easetype = EaseType.Linear });
			Add<FoodPathData>("Feed/FoodPath").pathSpeedList = new List<PathSpeed> { speed };

			// The play HUD.
			Add<UIRoot>("HUD");
			Add<HudController>("HUD/Hud");
			Add<EatenHudController>("HUD/Hud/FoodEatenPanel");
			Obj("HUD/Hud/MaskPanel");
			Add<gaugeUI>("HUD/ScorePanel/GrowBarPanel");
			Add<UI2DSprite>("HUD/ScorePanel/GrowBarPanel/Gauge");
			Add<TweenPosition>("HUD/ScorePanel/LengthPanel").enabled = false;
			var length = Add<LengthLabelLevelUpTween>("HUD/ScorePanel/LengthPanel/LengthLabel");
			Add<TweenScale>("HUD/ScorePanel/LengthPanel/LengthLabel").enabled = false;
			var play = Add<UIPlayTween>("HUD/ScorePanel/LengthPanel/LengthLabel");
			play.onFinished.Add(new EventDelegate(length, "RefreshLength"));
			play.onFinished.Add(new EventDelegate(length, "OnTweenFinish"));
			Add<UILabel>("HUD/ScorePanel/LengthPanel/LengthLabel/Label");
			Add<EatGauge>("HUD/EatGauge");
			Add<UI2DSprite>("HUD/EatGauge/Gauge");
			Add<ComboBonusManager>("HUD/ComboBonus");

			var revive = Add<ReviveController>("HUD/Revive");
			revive.bribelixNameLabel = Add<UILabel>("HUD/Revive/Root/Name");
			revive.loseLengthLabel = Add<UILabel>("HUD/Revive/Root/LoseLength");
			revive._conditionLabel = Add<UILabel>("HUD/Revive/Root/Condition");
			Add<UILabel>("HUD/Revive/Root/Title");
			Add<LocalizedText>("HUD/Revive/Root/Title").TextID = "Revive_Title";
			foreach (var choice in new[] { "Confirm", "Cancel" })
			{
				Button("HUD/Revive/Root/" + choice, revive, choice + "Revive");
				Add<UILabel>("HUD/Revive/Root/" + choice + "/Label");
				Add<LocalizedText>("HUD/Revive/Root/" + choice + "/Label").TextID = choice == "Confirm" ? "Revive_Yes" : "Revive_No";
			}
			Off("HUD/Revive/Root");
			Add<Animator>("HUD/Revive/ReviveSFX").enabled = false;
			revive.reviveSFX = Off("HUD/Revive/ReviveSFX");
		}
	}
}
