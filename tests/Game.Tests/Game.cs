// Runs the game in this process through the host's own session, as the host's standard input does,
// with a fresh data folder for the device and the stand-in servers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class Game : IDisposable
	{
		public readonly List<string> Lines = new List<string>();
		public readonly string DataDir;
		readonly Session session;

		public Game(string dataDir = null)
		{
			DataDir = dataDir ?? NewFolder();
			Directory.CreateDirectory(DataDir);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
			if (Environment.GetEnvironmentVariable("STUBS_DATA_DIR") == null)
				Environment.SetEnvironmentVariable("STUBS_DATA_DIR", Path.Combine(DataDir, "stubs"));
			// A new run of the program: an earlier game's quit shuts every Singleton for the rest of that run.
			foreach (var type in typeof(Singleton<>).Assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>)))
				type.BaseType.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			Debug.onLog += Lines.Add;
			session = new Session(Lines.Add);
			session.Start();
		}

		/// <summary>Runs the commands and answers the lines they printed.</summary>
		public List<string> Run(params string[] commands)
		{
			int from = Lines.Count;
			foreach (var c in commands) session.Execute(c);
			return Lines.Skip(from).ToList();
		}

		/// <summary>A new folder of its own for a test's data.</summary>
		public static string NewFolder()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"))).FullName;
		}

		/// <summary>A new data folder holding the save (none when it is null).</summary>
		public static string FolderWithSave(string save)
		{
			var dir = NewFolder();
			if (save != null) File.WriteAllText(Path.Combine(dir, "Save.txt"), save);
			return dir;
		}

		/// <summary>The game started again on a data folder with a save: the title's tap loads it.</summary>
		public static Game Restart(string dir)
		{
			var game = new Game(dir);
			game.Run("wait 1", "tap Opening", "wait 3");
			return game;
		}

		/// <summary>The new-game path: title tap, intro skipped, naming page, a name submitted, the tap that enters the game.</summary>
		public List<string> EnterNewGame(string name = "Bob")
		{
			return Run("wait 1", "tap Opening/TitlePage", "wait 1", "press Opening", "wait 0.5", "tap Opening", "wait 1",
				"type Opening/Naming/Input " + name, "tap Opening/Naming/Submit", "wait 1", "tap Opening", "wait 2");
		}

		public bool Printed(string text) { return Lines.Any(l => l.Contains(text)); }

		public void Dispose() { Debug.onLog -= Lines.Add; }
	}
}
