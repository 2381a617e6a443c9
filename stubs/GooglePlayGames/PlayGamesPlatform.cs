// Stand-in for Google Play Games for Unity (GooglePlayGames.PlayGamesPlatform), written for this
// project's callers. Activating it makes the engine's local social platform the active one: it signs in
// a local user and keeps reported scores (UnityEngine.SocialPlatforms.LocalPlatform).
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public static class PlayGamesPlatform
	{
		public static bool DebugLogEnabled { get; set; }

		/// <summary>Keeps the local platform already active (and its signed-in user), or makes one active.</summary>
		public static void Activate()
		{
			if (!(Social.Active is LocalPlatform)) Social.Active = new LocalPlatform();
			if (DebugLogEnabled) Debug.Log("PlayGamesPlatform activated");
		}
	}
}
