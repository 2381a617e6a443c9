using System;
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

		static Transform Camera { get { return Session.Find("Cameras/Camera").transform; } }

		static CameraMover.ECameraMode Mode { get { return CameraMover.Instance.cameraMode; } }

		/// <summary>A returning player past the tutorial, with best length `best`, in play.</summary>
		static Game Returning(int best = 0)
		{
			var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "Save.txt"), "{'Body':[],'isMusicMute':false,'isSoundMute':false,'TutorialProgress':7,"
				+ "'Collection':[],'TimeStamp':'" + DateTime.Now.ToString("o") + "','BribelixDynamicData':{'Name':'Ann','totalLengthRecord':" + best
				+ ",'currentFeedPackID':'FoodPack_Basic','isResearchLocked':false,'isCollectionLocked':false}}");
			var game = new Game(dir);
			game.Run("wait 1", "tap Opening", "wait 3");
			return game;
		}

		/// <summary>A finger on the play field: down, moved dy pixels up, held, lifted; then time to settle.</summary>
		static System.Collections.Generic.List<string> Drag(Game game, float dy)
		{
			return game.Run("press " + Touch, "drag " + Touch + " 0 " + dy, "wait 0.5", "release " + Touch, "wait 2");
		}

		// D1: a drag down into the ground snaps to the soil view (the soil theme plays); deep down the
		// fast-scroll arrow shows and brings the camera back to the eating view.
		[Fact]
		public void DragSnapsToTheSoilAndTheFastScrollBringsItBack()
		{
			using (var game = Returning())
			{
				var lines = Drag(game, 400);
				Assert.Equal(CameraMover.ECameraMode.Soil, Mode);
				Assert.Equal(-1040f, Camera.localPosition.y, 1);
				Assert.Contains("Audio: Soil plays Soil", lines);

				lines = Drag(game, 300);
				lines = game.Run("show Cameras");
				Assert.Contains("[Cameras/Camera/FastScroll/Root]", lines);

				lines = game.Run("tap Cameras/Camera/FastScroll/Root", "wait 2", "show Cameras");
				Assert.Equal(CameraMover.ECameraMode.Eating, Mode);
				Assert.Equal(0f, Camera.localPosition.y, 1);
				Assert.Contains("Audio: Surface plays Surface", lines);
				Assert.DoesNotContain("[Cameras/Camera/FastScroll/Root]", lines);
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
	}
}
