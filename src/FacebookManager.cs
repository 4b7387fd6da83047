/*
 * Wraps the Facebook SDK behind a lazily created ScriptableObject singleton: GetInstance creates
 * the object once and starts FB.Init, and OnInitComplete marks it initialised and requests the
 * user's name from the Graph API. Login proceeds only after that initialisation and while no user
 * is logged in. OnLogin raises OnFacebookLogin on success and hands the result to Callback.
 * Callback records the response text or texture and then requests the name again, so every result
 * passed to Callback is followed by OnNameCallback. OnNameCallback stores the name and, for a user
 * already registered locally, the Facebook id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;
using RalroRo.Helpers;
using RalroRo.Managers;
using UnityEngine;

/// <summary>
/// http://developers.facebook.com/docs/reference/dialogs/
/// </summary>
public class FacebookManager : ScriptableObject
{
	private const string DirectRequestTo = "";
	/// <summary>
	/// Raised from OnLogin only when the login result has no error; the empty delegate lets it be
	/// invoked without a null check.
	/// </summary>
	public static event Action OnFacebookLogin = delegate { };
    public static FacebookManager instance;
    private string lastResponse = string.Empty;
    private Vector2 scrollPosition = Vector2.zero;

    private Texture2D lastResponseTexture;

    /// <summary>
    /// Becomes true only in OnInitComplete, after FB.Init has reported back; Login does nothing
    /// while it is false.
    /// </summary>
    public bool isInit = false;

    // Friend Selector dialog parameters
    public string FriendSelectorData = "{}";
    public string FriendSelectorExcludeIds = string.Empty;
    public string FriendSelectorFilters = "[\"all\",\"app_users\",\"app_non_users\"]";
    public string FriendSelectorMax = string.Empty;
    public string FriendSelectorMessage = "Derp";
	public string FriendSelectorTitle = string.Empty;

    // For controlling the example
    private string status = "Ready";

    // Direct Request dialog params
    public string DirectRequestMessage = "Herp";
	public string DirectRequestTitle = string.Empty;

    public bool IncludeFeedProperties = false;
    private readonly Dictionary<string, string[]> FeedProperties = new Dictionary<string, string[]>();

    // Feed dialog parameters
    public string FeedActionLink = string.Empty;
    public string FeedActionName = string.Empty;
    public string FeedLink = string.Empty;
    public string FeedLinkCaption = string.Empty;
    public string FeedLinkDescription = string.Empty;
    public string FeedLinkName = string.Empty;
    public string FeedMediaSource = string.Empty;
    public string FeedPicture = string.Empty;
    public string FeedReference = string.Empty;
    public string FeedToId = string.Empty;

    // Pay params
    public string PayProduct = string.Empty;

    // API param
    public string ApiQuery = string.Empty;

	#region Singleton
	private void Awake()
	{
		instance = this;
	}

	public static void GetInstance()
	{
		// Only the first call creates the object and starts FB.Init; later calls do nothing, so
		// Init and Login can be called repeatedly.
		if (instance == null)
		{
			instance = CreateInstance<FacebookManager>();
			instance.CallFBInit();
		}
	}
	#endregion

	public static void Init()
	{
		GetInstance();
	}

	public static void Login()
	{
		GetInstance();
		
		// FB.Init completes asynchronously, so a Login issued before OnInitComplete has run is
		// dropped, not queued; an already logged-in user is also skipped.
		if (instance.isInit && !FB.IsLoggedIn)
		{
			instance.CallFBLogin();
			instance.status = "Login called";
		}
	}

	private void OnLogin(FBResult result)
	{
		if (string.IsNullOrEmpty(result.Error))
		{
			OnFacebookLogin();
		}
		// Runs whether or not login succeeded, so the response is recorded and the name lookup is
		// attempted in both cases.
		Callback(result);
	}

	private void Callback(FBResult result)
	{
		this.lastResponseTexture = null;
		// A non-null Error takes precedence; otherwise the current ApiQuery picks the branch, so a
		// result is kept as a texture whenever the last API query named a picture endpoint,
		// whichever call produced it.
		if (result.Error != null)
		{
			this.lastResponse = "Error Response:\n" + result.Error;
		}
		else if (!this.ApiQuery.Contains("/picture"))
		{
			this.lastResponse = "Success Response:\n" + result.Text;
		}
		else
		{
			this.lastResponseTexture = result.Texture;
			this.lastResponse = "Success Response:\n";

		}

        // Sent after every result that reaches Callback, including login, feed, app request and
        // screenshot upload, so OnNameCallback runs once per handled response.
        FB.API("me?fields=name", HttpMethod.GET, OnNameCallback);
	}

	private IEnumerator TakeScreenshot()
	{
		// Waiting for the end of the frame makes ReadPixels copy the fully rendered screen.
		yield return new WaitForEndOfFrame();

		var width = Screen.width;
		var height = Screen.height;
		var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		byte[] screenshot = tex.EncodeToPNG();

		var wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", screenshot, "InteractiveConsole.png");
		wwwForm.AddField("message", "herp derp.  I did a thing!  Did I do this right?");

		// The form carries the PNG as the image field plus a caption and is posted as a photo of
		// the current user; the result goes to Callback.
		FB.API("me/photos", HttpMethod.POST, this.Callback, wwwForm);
	}

	private void CallFBInit()
	{
		FB.Init(this.OnInitComplete, this.OnHideUnity);
	}

	private void OnInitComplete()
	{
		Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);

		if (FB.IsLoggedIn)
		{
			NotificationManager.Show("Facebook logged in:" + FB.UserId, 5f);
		}

        // The name is requested whether or not FB.IsLoggedIn is true; OnNameCallback decides from
        // the result's Error what to show.
        FB.API("me?fields=name", HttpMethod.GET, OnNameCallback);
        isInit = true;
	}

    private void OnNameCallback(FBResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            // The response is expected to be a JSON object with a name field; a missing field
            // makes the lookup throw, and a non-object body makes the cast throw.
            Dictionary<string, object> resultDictionary = (Dictionary<string, object>)Json.Deserialize(result.Text);
            NotificationManager.Show("Facebook logged in:" + resultDictionary["name"], 5f);
            StorageManager.Data<User>().FBName = (string)resultDictionary["name"];

            //if this user is already registered, immediately sync the facebook id
            if (StorageManager.Data<User>().ID > 0)
            {
                // The Facebook id is copied onto the stored user and sent through UserManager with
                // null callbacks before storage is saved.
                StorageManager.Data<User>().FBID = FB.UserId;
                UserManager.UpdateFacebookInfo(StorageManager.Data<User>(), null, null);
                StorageManager.Save(typeof(UserData));
            }
        }
        else
        {
            NotificationManager.Show("Facebook not logged in.", 3f);
        }
    }

	private void OnHideUnity(bool isGameShown)
	{
		Debug.Log("Is game showing? " + isGameShown);
	}

	private void CallFBLogin()
	{
		// Requests the email and publish_actions permissions; the result goes to OnLogin.
		FB.Login("email,publish_actions", this.OnLogin);
	}


	private void CallFBPublishInstall()
	{
		FB.PublishInstall(this.PublishComplete);
	}

	private void PublishComplete(FBResult result)
	{
		Debug.Log("publish response: " + result.Text);
	}

	private void CallAppRequestAsFriendSelector()
	{
		int? maxRecipients = null;
		// An empty field leaves the maximum null. A value that fails to parse, such as "ten", also
		// leaves it null and puts the exception message in status instead of stopping the request.
		if (this.FriendSelectorMax != string.Empty)
		{
			try
			{
				maxRecipients = Int32.Parse(this.FriendSelectorMax);
			}
			catch (Exception e)
			{
				this.status = e.Message;
			}
        }


		// A comma list such as "1,2" becomes ["1","2"]; an empty field passes null rather than an
		// array holding one empty id.
		string[] excludeIds = (this.FriendSelectorExcludeIds == string.Empty) ? null : this.FriendSelectorExcludeIds.Split(',');
        FB.AppRequest(
			this.FriendSelectorMessage,
			null,
			this.FriendSelectorFilters,
			excludeIds,
			maxRecipients,
			this.FriendSelectorData,
			this.FriendSelectorTitle,
			this.Callback
		);
	}

	private void CallAppRequestAsDirectRequest()
	{ 
		throw new ArgumentException("\"To Comma Ids\" must be specificed", "to");
    }

	private void CallFBFeed()
	{
		Dictionary<string, string[]> feedProperties = null;
		// The properties dictionary is sent only when IncludeFeedProperties is set; otherwise null
		// is passed.
		if (this.IncludeFeedProperties)
		{
			feedProperties = this.FeedProperties;
		}
		FB.Feed(
			toId: this.FeedToId,
			link: this.FeedLink,
			linkName: this.FeedLinkName,
			linkCaption: this.FeedLinkCaption,
			linkDescription: this.FeedLinkDescription,
			picture: this.FeedPicture,
			mediaSource: this.FeedMediaSource,
			actionName: this.FeedActionName,
			actionLink: this.FeedActionLink,
			reference: this.FeedReference,
			properties: feedProperties,
			callback: this.Callback
		);
	}

	private void CallFBPay()
	{
		// Call the pay dialog with the product name
		FB.Canvas.Pay(this.PayProduct);
	}

    /// <summary>
    /// This is a general URL-based API call.  It supports GET but not POST.
    /// http://developers.facebook.com/docs/reference/api/
    /// Most of the endpoints here require authentication https://developers.facebook.com/docs/authentication/
    /// </summary>
    private void CallFBAPI()
    {
		// Callback also reads ApiQuery to decide whether the result is kept as text or as a
		// picture texture.
		FB.API(this.ApiQuery, HttpMethod.GET, this.Callback);
    }

    private void CallFBGetDeepLink()
    {
        FB.GetDeepLink(this.Callback);
    }

    public float PlayerLevel = 1;
    public void CallAppEventLogEvent()
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        eventParameters["fb_level"] = "Player Level";

        // Logs the current level first and increments afterwards, so successive calls report 1, 2,
        // 3 from the default of 1.
        FB.AppEvents.LogEvent("fb_mobile_level_achieved", PlayerLevel, eventParameters);
        PlayerLevel++;
    }
}
