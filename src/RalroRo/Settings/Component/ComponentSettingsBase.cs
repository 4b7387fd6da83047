/*
 * Serializable container of public fields for bundle identifiers, build flags, an integer key
 * array, feature switches and app identity.
 */
using System;
using System.Xml.Serialization;

namespace RalroRo.Settings.Component
{
	[Serializable]
	public class ComponentSettingsBase
	{
		public string SharedBundleIdentifier;
		public string ReleaseBundleIdentifier;
		public bool BuildProVersion;
		public int[] CryptoBaseKey;
		public bool LeaderBoard;
		public bool Session;
		public bool Analytics;
		public string TrackingID;
		public string AppName;
		public string AppVersion;
	}
}
