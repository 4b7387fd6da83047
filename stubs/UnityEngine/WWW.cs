// Stand-in for the Unity engine (UnityEngine.dll): WWW does real HTTP in the background through .NET's
// HttpClient (a new one per request, so HttpClient.DefaultProxy / HTTP_PROXY apply); WWWForm keeps nothing.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		string errorText;
		byte[] body;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry h in headers)
					if (!request.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value);
			Task.Run(() => Fetch(request));
		}

		async Task Fetch(HttpRequestMessage request)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					HttpResponseMessage response = await client.SendAsync(request, cancel.Token);
					body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				if (cancel.IsCancellationRequested) return;
				errorText = e.Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? errorText : null; } }
		public string text { get { return done && body != null ? Encoding.UTF8.GetString(body) : ""; } }

		public void Dispose() { cancel.Cancel(); }

		public static string EscapeURL(string s, Encoding e) { return HttpUtility.UrlEncode(s, e); }
	}

	/// <summary>
	/// Both methods ignore their arguments, so a form built here stays empty, unlike Unity's
	/// WWWForm, which collects the fields and files into form data.
	/// </summary>
	public class WWWForm
	{
		public void AddField(string fieldName, string value) { }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { }
	}
}
