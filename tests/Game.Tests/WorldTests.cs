using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WorldTests
	{
		const string Touch = "Cameras/Camera/TouchDetect";
		const string Fresh = ",'moldTimeLeft':900,'rottenTimeLeft':999";
		const string SixBodies = "[{'ID':'Body_Leaf01','index':0" + Fresh + "},{'ID':'Body_Leaf02','index':1" + Fresh + "},{'ID':'Body_Root01','index':2" + Fresh
			+ "},{'ID':'Body_Root02','index':3" + Fresh + "},{'ID':'Body_Stone01','index':4" + Fresh + "},{'ID':'Body_Stone01','index':5" + Fresh + "}]";

		const string AllBodies = "['Body_Common01_Bribelix','Body_Leaf01','Body_Leaf02','Body_Root01','Body_Root02','Body_Stone01','Body_Gold','Body_Crystal']";

		static Transform Camera { get { return Session.Find("Cameras/Camera").transform; } }

		static CameraMover.ECameraMode Mode { get { return CameraMover.Instance.cameraMode; } }

		static AudioSource Channel(string name) { return AudioManager.Instance.transform.Find(name).GetComponent<AudioSource>(); }

		/// <summary>A returning player past the tutorial who has seen every body, loaded through the title: bodies and best length from the save.</summary>
		static Game Returning(string bodies = "[]", int best = 0, bool musicMute = false, bool soundMute = false)
		{
			var dir = Game.FolderWithSave("{'Body':" + bodies + ",'isMusicMute':" + musicMute.ToString().ToLower()
				+ ",'isSoundMute':" + soundMute.ToString().ToLower() + ",'RateUsPressed':false,'TutorialProgress':7,'Collection':" + AllBodies + ",'TimeStamp':'"
				+ DateTime.Now.ToString("o") + "','BribelixDynamicData':{'Name':'Ann','totalLengthRecord':" + best + ",'currentFeedPackID':'FoodPack_Basic'}}");
			return Game.Restart(dir);
		}

		/// <summary>A finger on the play field: down, moved dy pixels up, held, lifted; then time to settle.</summary>
		static List<string> Drag(Game game, float dy)
		{
			return game.Run("press " + Touch, "drag " + Touch + " 0 " + dy, "wait 0.5", "release " + Touch, "wait 2");
		}

		// D1: a drag into the ground snaps to the soil view (soil theme, soil mask); deep down the fast-scroll
		// arrow shows and brings the camera back to the eating view.
		[Fact]
		public void DragSnapsToTheSoilAndTheFastScrollBringsItBack()
		{
			using (var game = Returning())
			{
				var lines = Drag(game, 400);
				Assert.Equal(CameraMover.ECameraMode.Soil, Mode);
				Assert.Equal(-1040f, Camera.localPosition.y, 1);
				Assert.Contains("Audio: Soil plays Soil", lines);
				Assert.True(Session.Find("Cameras/Camera/SoilModeMask").GetComponent<UIPanel>().enabled);

				Drag(game, 300);
				Assert.Contains("[Cameras/Camera/FastScroll/Root]", game.Run("show Cameras"));

				lines = game.Run("tap Cameras/Camera/FastScroll/Root", "wait 2", "show Cameras");
				Assert.Equal(CameraMover.ECameraMode.Eating, Mode);
				Assert.Equal(0f, Camera.localPosition.y, 1);
				Assert.Contains("Audio: Surface plays Surface", lines);
				Assert.DoesNotContain("[Cameras/Camera/FastScroll/Root]", lines);
				Assert.False(Session.Find("Cameras/Camera/SoilModeMask").GetComponent<UIPanel>().enabled);
			}
		}

		// Snap rules: from the eating view a release below -250 (camera y minus its momentum) goes to the
		// soil, else back to the top; in the soil a stop 500 above the ground top goes back to eating.
		[Theory]
		[InlineData(false, 100, CameraMover.ECameraMode.Eating, 0)]
		[InlineData(false, 400, CameraMover.ECameraMode.Soil, -1040)]
		[InlineData(true, -400, CameraMover.ECameraMode.Soil, -640)]
		[InlineData(true, -600, CameraMover.ECameraMode.Eating, 0)]
		public void ReleaseSnapsByTheThresholds(bool fromSoil, float dy, CameraMover.ECameraMode mode, float y)
		{
			using (var game = Returning())
			{
				if (fromSoil) Drag(game, 400);
				Drag(game, dy);
				Assert.Equal(mode, Mode);
				Assert.InRange(Camera.localPosition.y, y - 2, y + 2);
			}
		}

		// A drag on the ground past 100 pixels switches view: up into the soil, down out of it; a smaller
		// one in the soil scrolls the camera.
		[Theory]
		[InlineData(false, 50, CameraMover.ECameraMode.Eating, 0)]
		[InlineData(false, 150, CameraMover.ECameraMode.Soil, -1040)]
		[InlineData(true, -50, CameraMover.ECameraMode.Soil, -990)]
		[InlineData(true, -150, CameraMover.ECameraMode.Eating, 0)]
		public void GroundDragSwitchesViewPastTheThreshold(bool fromSoil, float dy, CameraMover.ECameraMode mode, float y)
		{
			using (var game = Returning())
			{
				if (fromSoil) Drag(game, 400);
				game.Run("drag Ground/GroundDrag 0 " + dy, "wait 2");
				Assert.Equal(mode, Mode);
				Assert.InRange(Camera.localPosition.y, y - 2, y + 2);
			}
		}

		// Only a closing pinch in the eating view enters the soil.
		[Theory]
		[InlineData(-1, CameraMover.ECameraMode.Soil)]
		[InlineData(1, CameraMover.ECameraMode.Eating)]
		public void PinchEntersTheSoilOnlyWhenClosing(float delta, CameraMover.ECameraMode mode)
		{
			using (var game = Returning())
			{
				game.Run("pinch " + delta, "wait 1");
				Assert.Equal(mode, Mode);
			}
		}

		// D1: the stomach slots follow the growing bodies (HudController into BodyCDStatus); a slot or the
		// slot hint scrolls to its growing body (a deep one below the soil view's top); with every slot busy
		// the clock shows, and it hides when a body is grown.
		[Fact]
		public void StomachSlotsFollowTheGrowingBodiesAndScrollToThem()
		{
			var bodies = "[" + string.Join(",", Enumerable.Range(0, 10).Select(i => "{'ID':'Body_Leaf01','index':" + i + ",'growingTimeLeft':" + (i == 0 ? 20 : 300) + Fresh + "}")) + "]";
			using (var game = Returning(bodies, 10))
			{
				var lines = game.Run("show Cameras");
				Assert.Contains("Cameras/Camera/SlotLabel: 10/10", lines);
				Assert.Contains("[Cameras/Camera/Slots/9]", lines);
				Assert.Equal(0f, Session.Find("Cameras/Camera/Slots/0").transform.localPosition.x);
				var clock = Session.Find("Cameras/Camera/Clock").GetComponent<TweenPosition>();
				Assert.Equal(clock.to, clock.transform.localPosition);
				Assert.NotEmpty(Session.Find("Cameras/Camera/Clock/Time").GetComponent<UILabel>().text);

				game.Run("tap Cameras/Camera/Slots/5", "wait 1");
				Assert.Equal(Session.Find("Bribelix/BodyParts/Body/5").transform.position.y, Camera.position.y, 1);
				Assert.True(Camera.position.y < Session.Find("Cameras/GroundTop").transform.position.y);
				game.Run("tap Cameras/Camera/SlotHint", "wait 1");
				Assert.Equal(Session.Find("Bribelix/BodyParts/Body/0").transform.position.y, Camera.position.y, 1);

				lines = game.Run("wait 20", "show Cameras");
				Assert.Contains("Cameras/Camera/SlotLabel: 9/10", lines);
				Assert.DoesNotContain("[Cameras/Camera/Slots/9]", lines);
				Assert.Equal(clock.from, clock.transform.localPosition);

				// With the soonest body grown there is no next one: in the eating view the hint leaves the camera
				// free, and a drag enters the soil.
				Drag(game, -1000);
				Assert.Equal(CameraMover.ECameraMode.Eating, Mode);
				game.Run("tap Cameras/Camera/SlotHint", "wait 1");
				Drag(game, 400);
				Assert.Equal(-1040f, Camera.localPosition.y, 1);
				// A device link's load (LoadFromString, as LinkDeviceController calls it) lays the slots out anew.
				SaveDataCenter.Instance.LoadFromString(SaveDataCenter.Instance.SaveToString());
				Assert.Contains("Cameras/Camera/SlotLabel: 9/10", game.Run("wait 1", "show Cameras/Camera/SlotLabel"));
				Assert.Equal(450f, Session.Find("Cameras/Camera/Slots/9").transform.localPosition.x);
			}
		}

		// D1: a slot bought, quit and started again: the load gives the stomach slots the bought count.
		[Fact]
		public void BoughtSlotIsCountedAfterALoad()
		{
			string dir;
			using (var game = new Game())
			{
				dir = game.DataDir;
				game.EnterNewGame();
				game.Run("tap Shop/ItemShop/Items/Grid/2ITEM_SLOT_UP_1", "wait 1", "tap Shop/ItemShop/DetailBox/BG/OK", "wait 1", "quit");
			}
			using (var game = Game.Restart(dir))
				Assert.Contains("Cameras/Camera/SlotLabel: 0/11", game.Run("show Cameras/Camera/SlotLabel"));
		}

		// D1: the head's cap hint scrolls to the bottom of the column; the one on the soil cap opens the
		// cheapest length-up item.
		[Fact]
		public void CapHintsScrollToTheBottomAndOfferTheLengthUp()
		{
			using (var game = Returning())
			{
				game.Run("set Bribelix/HeadParts HeadController IsCapReached true", "tap Bribelix/HeadParts/HeadHint/CAP", "wait 1");
				Assert.Equal(-(1280 + 13 * 256) + 1280, Camera.localPosition.y, 1); // the bound's height less the screen's
				var lines = game.Run("tap Ground/Soil/SoilCap/CapHint", "wait 1", "show Shop/ItemShop/DetailBox");
				Assert.Contains("[Shop/ItemShop/DetailBox/BG/OK]", lines);
			}
		}

		// D2: the column is laid for the level list (or a longer record), extended when the body grows
		// past it (the camera's bound by the two new tiles), and the best marker moves to the new record's soil.
		[Fact]
		public void TheColumnGrowsWithTheBodyAndTheBestMarkerFollows()
		{
			using (var game = Returning(SixBodies, 6))
			{
				var lines = game.Run("show Ground");
				Assert.Single(lines, l => l == "Ground/CutlineRoot/12/DepthLabel: 60mm"); // the start lays the column more than once
				Assert.DoesNotContain(lines, l => l.Contains("70mm"));
				int bound = GroundController.Instance.CameraBound.height;

				lines = game.Run("tap CHEAT/GrowNow", "press Bribelix/HeadParts/EatCollider", "wait 4", "release Bribelix/HeadParts/EatCollider", "wait 3", "show Ground");
				Assert.Contains("Ground/CutlineRoot/14/DepthLabel: 70mm", lines);
				Assert.Equal(15, GroundController.Instance.GroundCount);
				Assert.Equal(bound + 2 * 256, GroundController.Instance.CameraBound.height);
				Assert.Equal(Session.Find("Ground/Soil/14").transform.position, Session.Find("Ground/BestIndicator").transform.position);
			}
		}

		// The camera's bounds come from the column: the bound (from the screen top, 640) is the view's 1280
		// plus each tile's 256; a drag past its bottom springs back to it, and a longer record lays a longer
		// column.
		[Theory]
		[InlineData(0, 640 - (1280 + 13 * 256) + 640)]
		[InlineData(8, 640 - (1280 + 17 * 256) + 640)]
		public void TheCameraStopsAtTheColumnBottom(int best, float bottom)
		{
			using (var game = Returning(best: best))
			{
				Drag(game, 400);
				Drag(game, 6000);
				Assert.InRange(Camera.localPosition.y, bottom - 1, bottom + 1);
			}
		}

		// D2: a friend signed in through the ground's Facebook button sits at the depth of their score.
		[Fact]
		public void FacebookFriendsSitAtTheirDepth()
		{
			using (var game = Returning())
			{
				game.Run("tap Ground/FacebookButton", "wait 1", "tap Popups/MessageBox/TWO_BUTTONS/OKButton", "wait 3");
				Assert.True(Session.Find("Ground/Soil/5/FBFriendDock1").activeSelf);
				Assert.False(Session.Find("Ground/FacebookButton").activeSelf);
			}
		}

		// D3: the surface theme plays from the start, the soil theme with the soil view (the eating channel
		// silent there), the surface theme again back up; effects play on their channels.
		[Fact]
		public void MusicFollowsTheCameraAndEffectsPlay()
		{
			using (var game = Returning())
			{
				Assert.True(game.Printed("Audio: Surface plays Surface"));
				Assert.Contains("Audio: Soil plays Soil", Drag(game, 400));
				Assert.Equal(1f, Channel("Soil").volume);
				Assert.Equal(0f, Channel("Surface").volume);
				Assert.False(Channel("1").enabled);
				Assert.Contains("Audio: Surface plays Surface", Drag(game, -600));
				Assert.Contains("Audio: 0 plays SFX_BribelixOpen", game.Run("press Bribelix/HeadParts/EatCollider", "wait 0.5"));
			}
		}

		// Crossfade rule: each mode change fades to its theme, except the first change after the menu.
		[Theory]
		[InlineData("Soil", "Soil")]
		[InlineData("Soil,Eating", "Surface")]
		[InlineData("Menu,Soil", "Surface")]
		[InlineData("Menu,Eating,Soil", "Soil")]
		public void CrossfadeOnModeChange(string modes, string theme)
		{
			using (var game = Returning())
			{
				foreach (var mode in modes.Split(','))
				{
					CameraMover.Instance.isScrolling = false;
					CameraMover.Instance.cameraMode = (CameraMover.ECameraMode)Enum.Parse(typeof(CameraMover.ECameraMode), mode);
					game.Run("wait 1");
				}
				var other = Channel(theme == "Soil" ? "Surface" : "Soil");
				Assert.True(Channel(theme).isPlaying && Channel(theme).volume == 1f);
				Assert.True(!other.isPlaying || other.volume == 0f);
			}
		}

		// Mute holds: the saved settings mute the themes and the effect channels, and a crossfade keeps them so.
		[Theory]
		[InlineData(true, false)]
		[InlineData(false, true)]
		public void MuteHoldsThroughTheCrossfade(bool music, bool sound)
		{
			using (var game = Returning(musicMute: music, soundMute: sound))
			{
				var lines = Drag(game, 400);
				Assert.Contains("Audio: Soil plays Soil" + (music ? " (muted)" : ""), lines);
				Assert.Equal(music, Channel("Surface").mute);
				Assert.Equal(sound, Channel("0").mute);
			}
		}
	}
}
