// Stand-in for Facebook's servers and the device's Facebook session, written for this project: the
// graph (users, friends, scores) kept in <STUBS_DATA_DIR>/facebook-graph.json, shared by every device
// on this machine, and the one session the FB SDK and Prime31 stand-ins both sign in to (a new run of
// the program, Engine.Reset, starts signed out).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Facebook.MiniJSON;

[assembly: InternalsVisibleTo("Prime31")]

namespace Facebook
{
	internal static class LocalGraph
	{
		const string DefaultGraph = @"{
	""users"": [
		{
			""id"": ""100000000000001"", ""name"": ""Alex Kim"", ""first_name"": ""Alex"", ""last_name"": ""Kim"",
			""gender"": ""male"", ""locale"": ""en_US"", ""email"": ""alex@example.com"", ""timezone"": 9, ""verified"": true,
			""link"": ""https://www.facebook.com/100000000000001"", ""updated_time"": ""2015-06-01T00:00:00+0000"",
			""location"": { ""id"": ""108259475871818"", ""name"": ""Seoul, Korea"" },
			""hometown"": { ""id"": ""110316298991399"", ""name"": ""Busan, Korea"" },
			""friends"": [ ""100000000000002"" ]
		},
		{
			""id"": ""100000000000002"", ""name"": ""Jamie Lee"", ""first_name"": ""Jamie"", ""last_name"": ""Lee"",
			""gender"": ""female"", ""locale"": ""en_US"", ""email"": ""jamie@example.com"", ""timezone"": 9, ""verified"": true,
			""link"": ""https://www.facebook.com/100000000000002"", ""updated_time"": ""2015-06-01T00:00:00+0000"",
			""location"": { ""id"": ""108259475871818"", ""name"": ""Seoul, Korea"" },
			""hometown"": { ""id"": ""108259475871818"", ""name"": ""Seoul, Korea"" },
			""friends"": [ ""100000000000001"" ],
			""score"": 5
		}
	]
}
";
		static readonly object fileLock = new object();

		static LocalGraph()
		{
			UnityEngine.Engine.Resetting += SignOut;
		}

		/// <summary>The signed-in user's id, null while signed out.</summary>
		public static string SignedInId { get; private set; }

		/// <summary>In STUBS_DATA_DIR (default ./StubsData): what the servers keep.</summary>
		static string FilePath { get { return Path.Combine(UnityEngine.DataFolder.Stubs, "facebook-graph.json"); } }

		/// <summary>The whole graph, written first with two users who are friends when the file is missing.</summary>
		public static Dictionary<string, object> Load()
		{
			lock (fileLock)
			{
				var path = FilePath;
				if (!File.Exists(path)) File.WriteAllText(path, DefaultGraph);
				var root = Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>;
				if (root == null) throw new InvalidDataException(path + " is not a JSON object");
				if (!(root.ContainsKey("users") && root["users"] is List<object>)) root["users"] = new List<object>();
				return root;
			}
		}

		public static void Save(Dictionary<string, object> root)
		{
			lock (fileLock)
			{
				File.WriteAllText(FilePath, Json.Serialize(root));
			}
		}

		public static Dictionary<string, object> FindUser(Dictionary<string, object> root, string id)
		{
			foreach (object u in (List<object>)root["users"])
			{
				var user = u as Dictionary<string, object>;
				if (user != null && user.ContainsKey("id") && Convert.ToString(user["id"]) == id) return user;
			}
			return null;
		}

		/// <summary>Signs in the user FACEBOOK_USER names (by id; the graph's first user by default). Null when there is none.</summary>
		public static string SignIn(out string error)
		{
			error = null;
			var root = Load();
			var users = (List<object>)root["users"];
			var wanted = Environment.GetEnvironmentVariable("FACEBOOK_USER");
			Dictionary<string, object> user;
			if (!string.IsNullOrEmpty(wanted)) user = FindUser(root, wanted);
			else user = users.Count > 0 ? users[0] as Dictionary<string, object> : null;
			if (user == null)
			{
				error = "No Facebook user " + (string.IsNullOrEmpty(wanted) ? "in " + FilePath : wanted);
				return null;
			}
			SignedInId = Convert.ToString(user["id"]);
			return SignedInId;
		}

		/// <summary>graph.facebook.com as a web server: "/{id}/picture" of a user the graph holds (a blank picture), else nothing.</summary>
		public static byte[] Picture(Uri url)
		{
			var segments = url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (segments.Length != 2 || segments[1] != "picture" || FindUser(Load(), segments[0]) == null) return null;
			return new byte[0];
		}

		public static void SignOut()
		{
			SignedInId = null;
		}

		/// <summary>The user's own fields as the graph's user node answers them (no friends, score or feed).</summary>
		public static Dictionary<string, object> Profile(Dictionary<string, object> user)
		{
			var profile = new Dictionary<string, object>();
			foreach (var pair in user)
				if (pair.Key != "friends" && pair.Key != "score" && pair.Key != "feed") profile[pair.Key] = pair.Value;
			return profile;
		}

		/// <summary>The user's friends that the graph holds.</summary>
		public static List<Dictionary<string, object>> Friends(Dictionary<string, object> root, Dictionary<string, object> user)
		{
			var friends = new List<Dictionary<string, object>>();
			var ids = user.ContainsKey("friends") ? user["friends"] as List<object> : null;
			if (ids == null) return friends;
			foreach (object id in ids)
			{
				var friend = FindUser(root, Convert.ToString(id));
				if (friend != null) friends.Add(friend);
			}
			return friends;
		}
	}
}
