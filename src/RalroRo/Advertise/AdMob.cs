using System;

using UnityEngine;

using Helpers = RalroRo.Helpers;

namespace RalroRo.Advertise
{
	public class AdMob : MonoBehaviour 
	{
		/// <summary>
		/// Size names passed as text to the Java plugin's createBannerView.
		/// </summary>
		public const string Banner						= "BANNER";
		public const string MediumRectangle				= "IAB_MRECT";
		public const string IABBanner					= "IAB_BANNER";
		public const string Leaderboard 				= "IAB_LEADERBOARD";
		public const string SmartBanner					= "SMART_BANNER";

		public const float RepeatTime					= 5f;

		private const bool LOG							= true;

		private const string AdmobJavaClass 			= "com.google.unity.GoogleMobileAdsPlugin";

		private static AndroidJavaClass admobJava;

		/// <summary>
		/// Set by AD after the first request. True means the banner view already exists.
		/// </summary>
		public static bool Started;

		/// <summary>
		/// Occurs when a banner ad is successfully received.
		/// </summary>
		public static event Action							ReceivedAd 					= delegate { return; };
		
		/// <summary>
		/// Occurs when a banner ad fails to be received.  Check console for possible error codes.
		/// </summary>
		public static event Action<string>					FailedToReceiveAd 			= delegate { return; };
		
		/// <summary>
		/// Occurs when the user has tapped on an ad and will be shown a full screen view.
		/// </summary>
		public static event Action							ShowingOverlay 				= delegate { return; };
		
		/// <summary>
		/// Occurs right before dismissing the full screen view.
		/// </summary>
		public static event Action							DismissingOverlay 			= delegate { return; };
		
		/// <summary>
		/// Occurs when the user has closed out of the full screen view.
		/// </summary>
		public static event Action							DismissedOverlay 			= delegate { return; };
		
		/// <summary>
		/// Occurs when the user is about to leave the application.
		/// </summary>
		public static event Action							LeavingApplication 			= delegate { return; };

		private void Awake()
		{
			// The Java plugin sends its callbacks to the object with this name. So the On* methods
			// must stay on this object, and it must outlive scene loads.
			SetCallbackHandlerName(gameObject.name);
			DontDestroyOnLoad(this);
			// Reset here so that the first AD.StartGoogleAd call creates the banner view.
			Started							= false;
		}
		
		/// <summary>
		/// Created lazily, so the Java class is loaded only on the first Admob call.
		/// </summary>
		private static AndroidJavaClass Admob
		{
			get
			{	
				if (admobJava == null)
				{
					admobJava 			= new AndroidJavaClass(AdmobJavaClass);
					if (admobJava == null)
					{
						throw new MissingReferenceException(string.Format("Admob failed to load {0} class",AdmobJavaClass));
					}
				}
				return admobJava;
			}
		}
		
		public static void CreateBannerView(string publisherId, string adSize, bool positionAtTop)
		{
			Admob.CallStatic("createBannerView", Helpers.AndroidHelper.Instance.GetActivity(), publisherId, adSize, positionAtTop);
			Debug.Log("CreateBannerView");
		}
		
		public static void RequestBannerAd(bool isTesting)
		{
			Admob.CallStatic("requestBannerAd", isTesting);
			Debug.Log("RequestBannerAd");
		}
		
		public static void RequestBannerAd(bool isTesting, string extras)
		{
			// extras is a JSON object string passed to the plugin alongside the request.
			Admob.CallStatic("requestBannerAd", isTesting, extras);
			Debug.Log("RequestBannerAd");
		}
		
		public static void SetCallbackHandlerName(string callbackHandlerName)
		{
			Admob.CallStatic("setCallbackHandlerName", callbackHandlerName);
			Debug.Log("SetCallbackHandlerName");
		}
		
		public static void HideBannerView()
		{
			Admob.CallStatic("hideBannerView");
			Debug.Log("HideBannerView");
		}
		
		public static void ShowBannerView()
		{
			Admob.CallStatic("showBannerView");
			Debug.Log("ShowBannerView");
		}

		/// <summary>
		/// Invoked by name from the Java plugin. The message text is ignored.
		/// </summary>
		public void OnReceiveAd(string unusedMessage)
		{
			ReceivedAd();
		}
		
		public void OnFailedToReceiveAd(string message)
		{
			FailedToReceiveAd(message);
		}
		
		public void OnPresentScreen(string unusedMessage)
		{
			ShowingOverlay();
		}
		
		public void OnDismissScreen(string unusedMessage)
		{
			DismissedOverlay();
		}
		
		public void OnLeaveApplication(string unusedMessage)
		{
			LeavingApplication();
		}
	}
}
