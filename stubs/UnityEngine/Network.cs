// Stand-in for the Unity engine's WWW and WWWForm, written for this project's callers: real HTTP
// through HttpClient. WWW.Redirects (filled by the host from its setting) points a host name at another
// base address, as a hosts file would, so the URLs written in the code stay as they are.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			// Binary data becomes a base64 text field in this stub, while Unity's WWWForm sends it
			// as a multipart/form-data part.
			AddField(fieldName, Convert.ToBase64String(contents ?? new byte[0]));
		}
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")))); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	public class WWW : YieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		/// <summary>Host name to base address (scheme://host:port) that requests to it go to instead.</summary>
		public static readonly Dictionary<string, string> Redirects = new Dictionary<string, string>();

		/// <summary>Host name to an in-process stand-in server: the answer's bytes for a GET URL, null for "404 Not Found".</summary>
		public static readonly Dictionary<string, Func<Uri, byte[]>> Servers = new Dictionary<string, Func<Uri, byte[]>>();

		readonly Task task;
		byte[] body = new byte[0];

		public string url { get; private set; }
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Uri uri;
			Func<Uri, byte[]> server;
			if (postData == null && Uri.TryCreate(url, UriKind.Absolute, out uri) && Servers.TryGetValue(uri.Host, out server))
			{
				body = server(uri);
				error = body == null ? "404 Not Found" : null;
				body = body ?? new byte[0];
				responseHeaders = new Dictionary<string, string>();
				task = Task.CompletedTask;
				return;
			}
			task = Send(Redirect(url), postData, headers ?? new Dictionary<string, string>());
		}

		static string Redirect(string url)
		{
			Uri uri;
			string target;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !Redirects.TryGetValue(uri.Host, out target)) return url;
			return target.TrimEnd('/') + uri.PathAndQuery;
		}

		async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, address);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					string type;
					request.Content.Headers.TryAddWithoutValidation("Content-Type", headers.TryGetValue("Content-Type", out type) ? type : "application/x-www-form-urlencoded");
				}
				foreach (var h in headers.Where(h => h.Key != "Content-Type")) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				var response = await client.SendAsync(request).ConfigureAwait(false);
				body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				var result = new Dictionary<string, string>();
				foreach (var h in response.Headers.Concat(response.Content.Headers)) result[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				result["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
				responseHeaders = result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				responseHeaders = new Dictionary<string, string>();
				error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }

		/// <summary>Waits for the answer, so a coroutine that yields this resumes once it arrived.</summary>
		internal bool WaitDone()
		{
			try { task.Wait(TimeSpan.FromSeconds(15)); } catch (AggregateException) { }
			return task.IsCompleted;
		}

		public string text { get { WaitDone(); return Encoding.UTF8.GetString(body); } }
		public byte[] bytes { get { WaitDone(); return body; } }
		public Texture2D texture
		{
			get
			{
				WaitDone();
				// Gives a blank 100x100 texture in this stub, while Unity decodes the downloaded
				// image.
				return new Texture2D(100, 100) { name = url };
			}
		}
		/// <summary>
		/// The texture passed in is left untouched here, while Unity loads the downloaded image
		/// into it.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D tex) { WaitDone(); }
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
	}
}
