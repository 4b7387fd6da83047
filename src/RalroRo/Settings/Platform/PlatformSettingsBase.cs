/*
 * Serializable feature toggles shared by each platform settings class; Skillz starts off, with its
 * ID kept as a string.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace RalroRo.Settings.Platform {
	[Serializable]
	public class PlatformSettingsBase
	{
	    public bool AdColony;
	    public bool AdMob;
	    public bool Chartboost;
	    public bool Facebook;
	    public bool Flurry;
	    public bool FlurryAnalytics;
	    public bool Vungle;

	    public bool Skillz = false;
		public string SkillzID;
	}
}
