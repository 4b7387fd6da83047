/*
 * Serializable Android settings that add ad network and analytics identifier strings to the
 * feature toggles inherited from PlatformSettingsBase.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace RalroRo.Settings.Platform
{
	[Serializable]
	public class PlatformSettingsAndroid : PlatformSettingsBase
	{
        public string AdColonyAppId;
        public string AdColonyCallbackMethod;
        public string AdColonyCallbackScript;
        public string AdColonyZoneId;
        public string AdMobId;

        public string ChartboostAppId;
        public string ChartboostAppSignature;

        public string FlurryAnalyticsId;

        public string VungleAppId;
	}
}
