/*
 * Runs HTTP GET and POST requests through Unity's WWW inside coroutines started on
 * CoroutineHandler.Instance and reports the results through callbacks. Each request is tracked in
 * the static Requests dictionary: GETs under their URL, POSTs under the URL plus a time and
 * counter suffix, or under the bare URL when a response is needed. A routine waits until its key
 * is free, adds the request and waits until it finishes, is cancelled or times out; a Process
 * method then decides success or failure. Failures dispose and remove the entry, and on success
 * the callback usually takes the WWW out with GetResult.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using RalroRo;
using RalroRo.Extensions;
using RalroRo.Helpers;

public static class NetworkManager 
{
	private const bool Notification = false;
	
	public const string ClassName = "NetworkManager";
	/// <summary>
	/// Seconds WaitTillFinish waits before giving up; a request still running then counts as
	/// failed.
	/// </summary>
	public const float WaitThreshold = 10f;

    /// <summary>
    /// Headers sent with every POST, declaring the body as plain UTF-8 text.
    /// </summary>
    private static Hashtable baseHeader;

    static NetworkManager()
    {
        baseHeader = new Hashtable();
        baseHeader.Add("Content-Type", "text/plain; charset=UTF-8");
        Requests = new Dictionary<string, DisposableWWW>();
    }

	/// <summary>
	/// Checks only that a connection type is present, not that the server answers; every public
	/// entry point tests it before starting a routine.
	/// </summary>
	public static bool IsInternetAvailable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public delegate void OnResult(bool success, WWW result);

    /// <summary>
    /// The holder values go back to the callback unchanged, so a caller can carry context through
    /// the request.
    /// </summary>
    public delegate void OnHolderResult(bool success, WWW result, params object[] holder);
    
    public class DisposableWWW
    {
        public WWW www;
        public bool disposed;

        public DisposableWWW(string url)
        {
            www = new WWW(url);
        }

        public DisposableWWW(string url, byte[] data, Hashtable headers)
        {
            www = new WWW(url, data, headers);
        }

        /// <summary>
        /// Sets the flag so WaitTillFinish and the Process methods treat a cancelled request as
        /// finished and failed.
        /// </summary>
        public void Dispose()
        {
            www.Dispose();
            disposed = true;
        }
    }

	/// <summary>
	/// A key stays taken until its entry is removed. Routines for the same key wait while it is
	/// present, except the GET without a callback, which gives up.
	/// </summary>
	public static Dictionary<string, DisposableWWW> Requests;

	private static void InitializeGETRequest(string url)
	{
        if (LogManager.Enabled(LogManager.LogType.Network))
			Debug.Log(string.Format("GET: {0}", url));

        // Dictionary.Add throws on a duplicate key, so every caller first waits or returns while
        // the URL is present.
        Requests.Add(url, new DisposableWWW(url));
	}

    private static void InitializePOSTRequest(string url, string content, string date, bool encrypt)
    {
        if (LogManager.Enabled(LogManager.LogType.Network))
			Debug.Log(string.Format("POST: {0}, date: {1},\n content: {2}", url, date, content));

        // Content is encrypted before UTF-8 encoding when encrypt is set; the key is url + date,
        // and the routines wait until no POST with the same key is in flight.
        Requests.Add(url + date, new DisposableWWW(url, Encoding.UTF8.GetBytes(encrypt ? CryptoHelper.Encrypt(content) : content), baseHeader));
    }

    /// <summary>
    /// Returns when the request is done or cancelled, or after WaitThreshold seconds of frame time,
    /// about 600 frames at 60 frames per second. A timed-out request is not cancelled here; the
    /// Process methods fail and dispose it.
    /// </summary>
    private static IEnumerator WaitTillFinish(DisposableWWW request)
    {
        float elapsedTime = 0;
        while (!(request.disposed || request.www.isDone))
        {
            elapsedTime += Time.deltaTime;

            if (elapsedTime >= WaitThreshold)
                break;

            yield return null;
        }
    }

    /// <summary>
    /// A request fails if it was cancelled, did not finish in time or has a non-empty error; the
    /// entry is then disposed and removed, freeing the key. On success the entry stays, and
    /// removing it is left to the success action.
    /// </summary>
    private static void ProcessGETRequest(string url, Action success, Action error)
    {
        if (Requests[url].disposed || !Requests[url].www.isDone || !string.IsNullOrEmpty(Requests[url].www.error))
        {
			if (LogManager.Enabled(LogManager.LogType.Network))
                Debug.Log(string.Format("GET Failed: {0}, error message: {1}", url, Requests[url].www.error));
            Requests[url].Dispose();
            Requests.Remove(url);
            if (error != null)
                error();
        }
        else
        {
			if (LogManager.Enabled(LogManager.LogType.Network))
                Debug.Log(string.Format("GET Success!", url, Requests[url].www.error));
            if (success != null)
                success();
        }
    }

    /// <summary>
    /// Same rules as ProcessGETRequest under the key url + date; when no success action is given, a
    /// successful entry is removed here.
    /// </summary>
    private static void ProcessPOSTRequest(string url, Action success, Action error, string date)
    {
        if (Requests[url + date].disposed || !Requests[url + date].www.isDone || !string.IsNullOrEmpty(Requests[url + date].www.error))
        {
			if (LogManager.Enabled(LogManager.LogType.Network))
                Debug.Log(string.Format("POST Failed: {0}, date: {1},\n error: {2} \n ERROR END", url, date, Requests[url + date].www.error));
            Requests[url + date].Dispose();
            Requests.Remove(url + date);

            if (error != null)
                error();
        }
        else
        {
			if (LogManager.Enabled(LogManager.LogType.Network))
			    Debug.Log(string.Format("POST Success: {0}, date: {1}", url, date));
            if (success != null)
                success();
            else
                Requests.Remove(url + date);  
        }
    }

    /// <summary>
    /// Hands back the WWW and frees the key; the WWW is not disposed here.
    /// </summary>
    private static WWW GetResult(string key)
    {
        WWW result = Requests[key].www;
        Requests.Remove(key);
        
        return result;
    }

    #region GET

    private static IEnumerator GETRoutine(string url, OnResult result)
    {
        // A GET already in flight for the same URL is waited for, then this one is sent.
        while (Requests.ContainsKey(url))
            yield return null;
        InitializeGETRequest(url);
        // This routine resumes only after the nested WaitTillFinish coroutine ends.
        yield return CoroutineHandler.Instance.StartCoroutine(WaitTillFinish(Requests[url]));

        ProcessGETRequest(url,
        () =>
        {
            result(true, GetResult(url));
        },
        () =>
        {
            result(false, null);
        });
    }

    /// <summary>
    /// When offline, the callback runs at once with false and null, before this method returns.
    /// </summary>
    public static void GET(string url, OnResult result)
    {
        if (IsInternetAvailable())
            CoroutineHandler.Instance.StartCoroutine(GETRoutine(url, result));
        else
            result(false, null);
    }

    private static IEnumerator GETRoutine(string url, OnHolderResult result, params object[] holder)
    {
        while (Requests.ContainsKey(url))
            yield return null;
        InitializeGETRequest(url);
        yield return CoroutineHandler.Instance.StartCoroutine(WaitTillFinish(Requests[url]));

        ProcessGETRequest(url,
        () =>
        {
            result(true, GetResult(url), holder);
        },
        () =>
        {
            result(false, null, holder);
        });
    }

    public static void GET(string url, OnHolderResult result, params object[] holder)
    {
        if (IsInternetAvailable())
            CoroutineHandler.Instance.StartCoroutine(GETRoutine(url, result, holder));
        else
            result(false, null, holder);
    }

    /// <summary>
    /// Unlike the other GET routines, this one returns at once if the URL is already in flight.
    /// With needresponse false a success frees the key; otherwise the finished request stays in
    /// Requests under its URL.
    /// </summary>
    private static IEnumerator GETRoutine(string url, bool needresponse = true)
    {
        if (Requests.ContainsKey(url))
            yield break;
        InitializeGETRequest(url);
        yield return CoroutineHandler.Instance.StartCoroutine(WaitTillFinish(Requests[url]));

        ProcessGETRequest(url, () => { if (!needresponse) Requests.Remove(url); }, null);
    }

    /// <summary>
    /// When offline, the request is dropped and nothing is reported.
    /// </summary>
    public static void GET(string url, bool needresponse = true)
    {
        if (IsInternetAvailable())
        {
            CoroutineHandler.Instance.StartCoroutine(GETRoutine(url, needresponse));
        }
    }

    #endregion

    #region POST
	
    // no response
    private static IEnumerator POSTRoutine(string url, string content, bool needresponse = false, bool encrypt = true)
    {
        string date = string.Empty;
        if (!needresponse)
        {
            // Fire-and-forget POSTs get a time plus counter suffix so repeats to one URL get
            // distinct keys; POSTs that need a response share the bare URL key, one at a time.
            date = DateHelper.GetRealTime() + counter;
            ++counter;
        }

        while (Requests.ContainsKey(url + date))
            yield return null;
        InitializePOSTRequest(url, content, date, encrypt);
        yield return CoroutineHandler.Instance.StartCoroutine(WaitTillFinish(Requests[url + date]));

        // Passes no success or error action, so ProcessPOSTRequest removes a successful entry
        // itself and the outcome is not reported.
        ProcessPOSTRequest(url, null, null, date);
    }

    /// <summary>
    /// When offline, the post is dropped and nothing is reported.
    /// </summary>
    public static void POST(string url, string content, bool needresponse = false)
    {
        if (IsInternetAvailable())
            CoroutineHandler.Instance.StartCoroutine(POSTRoutine(url, content, needresponse));
    }

    private static IEnumerator POSTRoutine(string url, string content, Action success, Action error, bool needresponse = false, bool encrypt = true)
    {
        string date = string.Empty;
        if (!needresponse)
        {
            date = DateHelper.GetRealTime() + counter;
            ++counter;
        }

        while (Requests.ContainsKey(url + date))
            yield return null;
        InitializePOSTRequest(url, content, date, encrypt);
        yield return CoroutineHandler.Instance.StartCoroutine(WaitTillFinish(Requests[url + date]));

        // The WWW is taken out only to free the key; success receives no response data.
        ProcessPOSTRequest(url, () =>
        {
            GetResult(url + date);
            success();
        },
        error, date);
    }

    /// <summary>
    /// success must not be null, since the routine calls it without a check. error is called
    /// directly when offline, and the routine skips it only when null.
    /// </summary>
    public static void POST(string url, string content, Action success, Action error, bool needresponse = false)
    {
        if (IsInternetAvailable())
            CoroutineHandler.Instance.StartCoroutine(POSTRoutine(url, content, success, error, needresponse));
        else
            error();
    }

    private static IEnumerator POSTRoutine(string url, string content, OnResult result, bool needresponse = false, bool encrypt = true)
    {
        string date = string.Empty;
        if (!needresponse)
        {
            date = DateHelper.GetRealTime() + counter;
            ++counter;
        }

        while (Requests.ContainsKey(url + date))
            yield return null;
        InitializePOSTRequest(url, content, date, encrypt);
        yield return CoroutineHandler.Instance.StartCoroutine(WaitTillFinish(Requests[url + date]));

        ProcessPOSTRequest(url, () =>
        {
            result(true, GetResult(url + date));
        },
        () =>
        {
            result(false, null);
        }, date);
    }

    public static void POST(string url, string content, OnResult result, bool needresponse = false)
    {
        if (IsInternetAvailable())
            CoroutineHandler.Instance.StartCoroutine(POSTRoutine(url, content, result, needresponse));
        else
            result(false, null);
    }

    /// <summary>
    /// needresponse and encrypt come before holder, so callers pass them explicitly ahead of any
    /// holder values.
    /// </summary>
    private static IEnumerator POSTRoutine(string url, string content, OnHolderResult result, bool needresponse = false, bool encrypt = true, params object[] holder)
    {
        string date = string.Empty;
        if (!needresponse)
        {
            date = DateHelper.GetRealTime() + counter;
            ++counter;
        }

        while (Requests.ContainsKey(url + date))
            yield return null;
        InitializePOSTRequest(url, content, date, encrypt);
        yield return CoroutineHandler.Instance.StartCoroutine(WaitTillFinish(Requests[url + date]));

        ProcessPOSTRequest(url, () =>
        {
            result(true, GetResult(url + date), holder);
        },
        () =>
        {
            result(false, null, holder);
        }, date);
    }

    public static void POST(string url, string content, OnHolderResult result, bool needresponse = false, params object[] holder)
    {
        if (IsInternetAvailable())
            CoroutineHandler.Instance.StartCoroutine(POSTRoutine(url, content, result, needresponse, true, holder));
        else
            result(false, null, holder);
    }

    /// <summary>
    /// Only disposes; the waiting routine then sees the flag, fails the request and removes the
    /// entry. Fire-and-forget POST keys carry a suffix, so the URL alone matches only GETs and
    /// POSTs with needresponse true.
    /// </summary>
    public static void CANCEL(string url)
    {
        if (Requests.ContainsKey(url))
            Requests[url].Dispose();
    }

    /// <summary>
    /// Shortcut for a suffixed, encrypted POST that still reports its result along with the holder
    /// values.
    /// </summary>
    public static void POST(string url, string content, OnHolderResult result, params object[] holder)
    {
        if (IsInternetAvailable())
            CoroutineHandler.Instance.StartCoroutine(POSTRoutine(url, content, result, false, true, holder));
        else
            result(false, null, holder);
    }

    /// <summary>
    /// Shared by all POST routines and never reset; each fire-and-forget POST increments it, so two
    /// posts to one URL within the same time reading still get distinct keys.
    /// </summary>
    private static int counter;

    #endregion
}
