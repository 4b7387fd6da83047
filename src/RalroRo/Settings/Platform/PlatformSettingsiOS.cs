/*
 * Serializable iOS settings that pair name constants for system frameworks, a library, ad SDKs and
 * extra options with boolean switches, plus iOS ad and analytics ID strings. Every switch starts
 * as true, so each item stays on until it is turned off. Constants and switches are paired only by
 * their names; nothing in this class ties one to the other.
 */
using RalroRo.Settings.Platform;
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace RalroRo.Settings.Platform
{
	[Serializable]
	public class PlatformSettingsiOS : PlatformSettingsBase
	{
		/// <summary>
		/// A dylib file name, unlike the constants below, which all end in .framework.
		/// </summary>
		public const string LibsqliteId = "libsqlite3.0.dylib";

		public const string AccountsId = "Accounts.framework";
		public const string AdSupportId = "AdSupport.framework";
		public const string MediaPlayerId = "MediaPlayer.framework";
		public const string CoreLocationId = "CoreLocation.framework";
		public const string SystemConfigurationId = "SystemConfiguration.framework";
		public const string SocialId = "Social.framework";
		public const string StoreKitId = "StoreKit.framework";
		public const string TwitterId = "Twitter.framework";
		public const string SenTestingKitId = "SenTestingKit.framework";
		public const string SecurityId = "Security.framework";
		public const string MessageUIId = "MessageUI.framework";
		public const string EventKitId = "EventKit.framework";
		public const string EventKitUIId = "EventKitUI.framework";
		public const string CoreTelephonyId = "CoreTelephony.framework";

		/// <summary>
		/// Bare names with no file extension, unlike the entries above.
		/// </summary>
		public const string iAdId = "iAd";
		public const string AdMobId = "AdMob";
		public const string VungleId = "Vungle";
		public const string AdColonyId = "AdColony";
		public const string FlurryId = "Flurry";
		public const string ChartboostId = "Chartboost";
		public const string FacebookId = "Facebook";

		/// <summary>
		/// Readable labels containing spaces, named to match the IAP and ClearNotifications
		/// switches.
		/// </summary>
		public const string IAPId = "In App Purchases";
		public const string ClearNotificationsId = "Clear Notifications on Start";

		public bool Accounts = true;
		public bool AdSupport = true;
		public bool CoreLocation = true;
		public bool CoreTelephony = true;
		public bool EventKit = true;
		public bool EventKitUI = true;
		public bool Libsqlite = true;
		public bool MediaPlayer = true;
		public bool MessageUI = true;
		public bool Security = true;
		public bool SenTestingKit = true;
		public bool Social = true;
		public bool StoreKit = true;
		public bool SystemConfiguration = true;
		public bool Twitter = true;

		public bool iAd = true;

		// ADDL
	    public bool IAP = true;
	    public bool ClearNotifications = true;

	    /// <summary>
	    /// The iOS counterparts of the Android IDs, spelled "ID" rather than "Id".
	    /// </summary>
	    public string AdColonyAppID;
	    public string AdColonyZoneID;

	    public string AdMobAppID;

	    public string ChartboostAppID;
	    public string ChartboostAppSignature;

	    /// <summary>
	    /// Flurry takes both an ad space and an app ID here, where the Android class has only
	    /// FlurryAnalyticsId.
	    /// </summary>
	    public string FlurryAdSpace;
	    public string FlurryAppID;

	    public string VungleAppID;
	}
}
