/*
 * Shows an AdMob banner to users who are not ad-free, and retries when an ad fails to load. Awake
 * stores the instance and subscribes to AdMob's receive and fail events, and OnDestroy removes
 * both handlers. Start creates the banner view once, guarded by AdMob.Started, and then requests
 * an ad. When a request fails, another is scheduled after AdMob.RepeatTime seconds. The static
 * enabled flag, set by Show and Hide, decides whether an ad that arrives is displayed.
 */
using UnityEngine;
using RalroRo.Advertise;

public class AD : MonoBehaviour 
{
	public enum LayoutEnum
	{
		/// <summary>
		/// Several names share a value: Top and TopLeft are both 0, and Bottom and BottomLeft are
		/// both 1, so comparing against Top also matches TopLeft.
		/// </summary>
		Manual = -1,
		Top = 0,
		TopLeft = 0,
		BottomLeft = 1,
		Bottom = 1,
		CenterLeft = 2,
		TopRight = 4,
		BottomRight = 5,
		CenterRight = 6,
		TopCenter = 8,
		BottomCenter = 9,
		Center = 10,
	}
	
	/// <summary>
	/// Static, so it is shared by every AD component and is set by the static Show and Hide as well
	/// as by Start.
	/// </summary>
	static public bool			Log;
	static public float			BannerLoadingTimeout= 10.0f;
	static public bool			enabled				= true;
	

	private string				admobId;

	public GUITexture			BonusAD;
	public LayoutEnum			Layout;

	static public AD instance	= null;

	void Awake()
	{
		instance = this;
		AdMob.ReceivedAd 					+= this.GoogleReceivedAd;
		AdMob.FailedToReceiveAd				+= this.FailedToReceiveGoogleAd;
	}

	void OnDestroy()
	{
		AdMob.ReceivedAd 					-= this.GoogleReceivedAd;
		AdMob.FailedToReceiveAd				-= this.FailedToReceiveGoogleAd;
	}
	
	
	public string AdmobId
	{
		get
		{ 
			if (admobId == null) 
			{
				// Loaded only on the first read and then cached in admobId, so later changes to
				// the settings asset are not picked up while this component lives.
				RalroRo.Settings.Platform.PlatformSettings settings	= Resources.Load(RalroRo.Settings.Platform.PlatformSettings.PlatformSettingsAssetNameAndroid) as RalroRo.Settings.Platform.PlatformSettings;
				admobId = settings.Target.AdMobId;
			}
			return admobId;	
		}
	}	
	
	public static bool isAdFree 
	{ 
		get 
		{ 
			// Any one of three flags removes ads: the stored AdFree flag, the stored Pro flag, or
			// a build configured as the pro version.
			return StorageManager.Data<UserData>().AdFree || StorageManager.Data<UserData>().Pro || RalroRo.Settings.Component.ComponentSettings.Instance.Target.BuildProVersion;
		} 
	}
	
	void Start()
	{
		if (isAdFree) return;
		StartGoogleAd();
		enabled = true;
	}
	
	void StartGoogleAd()
	{
		if (!AdMob.Started)
		{
			// Only layouts equal to 0 (Top or TopLeft) put the banner at the top; every other
			// value, Manual included, places it at the bottom.
			AdMob.CreateBannerView(AdmobId, AdMob.SmartBanner, Layout == LayoutEnum.Top);
			print("Creating Google Ad");
		}
		print("Requesting Google Ad");
		AdMob.RequestBannerAd(false, extras);
		AdMob.Started = true;
	}
	
	private string extras = "{\"color_bg\":\"AAAAFF\", \"color_bg_top\":\"FFFFFF\"}";
	
	public void GoogleReceivedAd()
	{
		// An ad that arrives after Hide, or after the user became ad-free, is received but not
		// shown.
		if (enabled) if(!isAdFree) AdMob.ShowBannerView();
		print("Google Ad Received");
	}

	void FailedToReceiveGoogleAd(string message)
	{
		// Invoke looks StartGoogleAd up by name, so renaming that method stops the retry; with
		// RepeatTime 5 the next request comes 5 seconds after each failure.
		Invoke("StartGoogleAd", AdMob.RepeatTime);
		print("Failed to receive Google Ad " + message);
	}
	
	static public bool		addDisplayed	= false;


	public static void Show()
	{
		enabled = true;
		if (isAdFree) Hide();
		else 
		{
			AdMob.ShowBannerView();
		}
	}
	
	public static void Hide()
	{
		enabled = false;
		AdMob.HideBannerView();
	}
}
