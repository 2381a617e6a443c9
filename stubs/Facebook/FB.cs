// Stand-in for the Facebook SDK for Unity (FB, FBResult, HttpMethod), written for this project's
// callers. Login signs in the local graph's user (LocalGraph); API answers from the graph file and keeps
// posted scores there. Each call is answered after it returns, on the main thread (MainThread.Post), as
// the SDK answers once Facebook did. Init also makes graph.facebook.com's picture URLs answer from the
// graph (WWW.Servers), as profile pictures are fetched by URL.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod
	{
		GET,
		POST,
	}

	public class FBResult
	{
		internal FBResult(string text, string error = null, Texture2D texture = null)
		{
			Text = text;
			Error = error;
			Texture = texture;
		}

		public string Text { get; private set; }
		public string Error { get; private set; }
		public Texture2D Texture { get; private set; }
	}

	public static class FB
	{
		static FB()
		{
			Engine.Resetting += () => IsInitialized = false;
		}

		const int PictureSize = 100;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return LocalGraph.SignedInId != null; } }
		public static string UserId { get { return LocalGraph.SignedInId ?? ""; } }
		public static string AppId { get { return "local-app"; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			WWW.Servers["graph.facebook.com"] = LocalGraph.Picture;
			MainThread.Post(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null) onInitComplete();
			});
		}

		public static void ActivateApp() { }

		public static void Login(string scope, FacebookDelegate callback)
		{
			MainThread.Post(() =>
			{
				string error;
				string id = LocalGraph.SignIn(out error);
				FBResult result;
				if (id == null) result = new FBResult("", error);
				else result = new FBResult(Json.Serialize(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", id }, { "access_token", "local-token-" + id } }));
				if (callback != null) callback(result);
			});
		}

		public static void Logout()
		{
			LocalGraph.SignOut();
		}

		/// <summary>
		/// Answers "/me" (with ?fields=), "/{id}", "/{id}/friends", "/{app}/scores" (me and friends),
		/// "/{id}/scores" (GET that user's, POST the signed-in user's, form "score"), "/me/feed" (POST: printed and kept as the user's "feed")
		/// and "/{id}/picture".
		/// A leading version ("v2.1/") is skipped.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData)
		{
			MainThread.Post(() =>
			{
				FBResult result;
				try
				{
					result = Answer(query, method, formData);
				}
				catch (Exception e)
				{
					result = new FBResult("", e.Message);
				}
				if (callback != null) callback(result);
			});
		}

		static FBResult Answer(string query, HttpMethod method, Dictionary<string, string> formData)
		{
			if (!IsLoggedIn) return new FBResult("", "An active access token must be used to query information about the current user.");

			string path = query;
			string fields = null;
			int q = query.IndexOf('?');
			if (q >= 0)
			{
				path = query.Substring(0, q);
				foreach (var part in query.Substring(q + 1).Split('&'))
					if (part.StartsWith("fields=")) fields = Uri.UnescapeDataString(part.Substring(7));
			}
			var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			if (segments.Count > 0 && segments[0].Length > 1 && segments[0][0] == 'v' && char.IsDigit(segments[0][1])) segments.RemoveAt(0);
			if (segments.Count == 0 || segments.Count > 2) return Unsupported(query);

			var root = LocalGraph.Load();
			string id = segments[0] == "me" ? UserId : segments[0];
			string edge = segments.Count > 1 ? segments[1] : null;

			if (edge == "scores" && id == AppId && method == HttpMethod.GET)
			{
				var me = LocalGraph.FindUser(root, UserId);
				var players = new List<Dictionary<string, object>> { me };
				players.AddRange(LocalGraph.Friends(root, me));
				return Text(new Dictionary<string, object> { { "data", Scores(players) } });
			}

			var user = LocalGraph.FindUser(root, id);
			if (user == null) return new FBResult("", "(#803) Some of the aliases you requested do not exist: " + id);

			if (edge == null && method == HttpMethod.GET)
			{
				var profile = LocalGraph.Profile(user);
				if (fields != null)
				{
					var wanted = fields.Split(',').Select(f => f.Trim()).ToList();
					foreach (var key in profile.Keys.ToList())
						if (key != "id" && !wanted.Contains(key)) profile.Remove(key);
				}
				return Text(profile);
			}
			if (edge == "friends" && method == HttpMethod.GET)
			{
				var data = LocalGraph.Friends(root, user).Select(f => (object)new Dictionary<string, object> { { "id", f["id"] }, { "name", f["name"] } }).ToList();
				return Text(new Dictionary<string, object> { { "data", data } });
			}
			if (edge == "scores" && method == HttpMethod.GET)
			{
				return Text(new Dictionary<string, object> { { "data", Scores(new List<Dictionary<string, object>> { user }) } });
			}
			if (edge == "scores" && method == HttpMethod.POST)
			{
				int score;
				if (formData == null || !formData.ContainsKey("score") || !int.TryParse(formData["score"], out score)) return new FBResult("", "(#100) Missing or invalid score");
				LocalGraph.FindUser(root, UserId)["score"] = (long)score;
				LocalGraph.Save(root);
				return Text(new Dictionary<string, object> { { "success", true } });
			}
			if (edge == "feed" && method == HttpMethod.POST && formData != null && formData.ContainsKey("message"))
			{
				Debug.Log("Facebook post: " + formData["message"] + (formData.ContainsKey("link") ? " [" + formData["link"] + "]" : ""));
				var me = LocalGraph.FindUser(root, UserId);
				if (!(me.ContainsKey("feed") && me["feed"] is List<object>)) me["feed"] = new List<object>();
				((List<object>)me["feed"]).Add(formData.ToDictionary(p => p.Key, p => (object)p.Value));
				LocalGraph.Save(root);
				return Text(new Dictionary<string, object> { { "id", UserId + "_post" } });
			}
			if (edge == "picture" && method == HttpMethod.GET)
			{
				return new FBResult("", null, new Texture2D(PictureSize, PictureSize));
			}
			return Unsupported(query);
		}

		/// <summary>The players that have a score, best first, as the scores edge lists them.</summary>
		static List<object> Scores(List<Dictionary<string, object>> players)
		{
			return players
				.Where(p => p.ContainsKey("score"))
				.OrderByDescending(p => Convert.ToInt64(p["score"]))
				.Select(p => (object)new Dictionary<string, object>
				{
					{ "user", new Dictionary<string, object> { { "id", p["id"] }, { "name", p["name"] } } },
					{ "score", Convert.ToInt64(p["score"]) },
				})
				.ToList();
		}

		static FBResult Text(object value)
		{
			return new FBResult(Json.Serialize(value));
		}

		static FBResult Unsupported(string query)
		{
			return new FBResult("", "(#2500) Unknown path components: " + query);
		}
	}
}
