// Stand-in for the Facebook SDK (FB, FBResult, Facebook.HttpMethod): a sign-in service the host configures; no network.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Facebook {
	public enum HttpMethod {
		GET,
		POST
	}
}

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);
public delegate void FacebookDelegate(FBResult result);

/// <summary>
/// The answer to a call: Text on success, Error otherwise.
/// </summary>
public class FBResult {
	public string Error { get; private set; }
	public string Text { get; private set; }
	public Texture2D Texture { get; private set; }

	public FBResult(string text, string error = null) {
		Text = text;
		Error = error;
	}
}

/// <summary>
/// A friend's score as the host configures it.
/// </summary>
public class FBScore {
	public string Id;
	public string Name;
	public int Score;
}

public static class FB {
	public const string AppId = "100000000000000";
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }

	// Host controls (not SDK API).
	public static string HostUserId;
	public static string HostUserName;
	public static List<FBScore> HostScores = new List<FBScore>();
	public static List<string> AppRequests = new List<string>();

	public static void HostReset() {
		IsLoggedIn = false;
		UserId = null;
		HostUserId = null;
		HostUserName = null;
		HostScores.Clear();
		AppRequests.Clear();
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) {
		onInitComplete();
	}

	/// <summary>
	/// Signs in as the host's user; without one, answers an error.
	/// </summary>
	public static void Login(string scope, FacebookDelegate callback) {
		if (HostUserId == null) {
			Answer(callback, null, "login failed: no user");
			return;
		}
		IsLoggedIn = true;
		UserId = HostUserId;
		Answer(callback, User(), null);
	}

	/// <summary>
	/// Answers "me?fields=name" and "AppId/scores" (friends' scores, best first) for the signed-in user.
	/// </summary>
	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, WWWForm formData = null) {
		if (!IsLoggedIn) {
			Answer(callback, null, "not logged in");
		} else if (query == "me?fields=name") {
			Answer(callback, User(), null);
		} else if (query == AppId + "/scores") {
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("data");
			writer.WriteArrayStart();
			foreach (FBScore score in HostScores.OrderByDescending(s => s.Score)) {
				writer.WriteObjectStart();
				writer.WritePropertyName("user");
				writer.WriteObjectStart();
				writer.WritePropertyName("name");
				writer.Write(score.Name);
				writer.WritePropertyName("id");
				writer.Write(score.Id);
				writer.WriteObjectEnd();
				writer.WritePropertyName("score");
				writer.Write(score.Score);
				writer.WriteObjectEnd();
			}
			writer.WriteArrayEnd();
			writer.WriteObjectEnd();
			Answer(callback, writer.ToString(), null);
		} else {
			Answer(callback, null, "unsupported");
		}
	}

	/// <summary>
	/// Records the request's message and answers with the request's number.
	/// </summary>
	public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback) {
		AppRequests.Add(message);
		Debug.Log("FB.AppRequest: " + message);
		Answer(callback, JsonMapper.ToJson(new Dictionary<string, string> { { "request", AppRequests.Count.ToString() } }), null);
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null) {
		Debug.Log("FB.Feed: " + link);
		Answer(callback, null, "unsupported");
	}

	public static void PublishInstall(FacebookDelegate callback) {
		Debug.Log("FB.PublishInstall");
		Answer(callback, string.Empty, null);
	}

	/// <summary>
	/// The game was not opened from a link: an empty deep link.
	/// </summary>
	public static void GetDeepLink(FacebookDelegate callback) {
		Answer(callback, string.Empty, null);
	}

	public static class Canvas {
		public static void Pay(string product) {
			Debug.Log("FB.Canvas.Pay: " + product);
		}
	}

	public static class AppEvents {
		public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) {
			Debug.Log("FB.AppEvents.LogEvent: " + logEvent + " " + valueToSum);
		}
	}

	private static string User() {
		return JsonMapper.ToJson(new Dictionary<string, string> { { "id", UserId }, { "name", HostUserName } });
	}

	private static MonoBehaviour answers;

	/// <summary>
	/// Answers on the next frame, as the SDK's answers come back from its service.
	/// </summary>
	private static void Answer(FacebookDelegate callback, string text, string error) {
		if (callback != null) {
			if (answers == null) {
				answers = new GameObject("FacebookAnswers").AddComponent<Answers>();
			}
			answers.StartCoroutine(Later(callback, new FBResult(text, error)));
		}
	}

	private static IEnumerator Later(FacebookDelegate callback, FBResult result) {
		yield return null;
		callback(result);
	}

	private class Answers : MonoBehaviour {
	}
}
