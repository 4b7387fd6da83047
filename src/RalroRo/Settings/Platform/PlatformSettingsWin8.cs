/*
 * Windows 8 settings that add nothing to the inherited toggles.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace RalroRo.Settings.Platform
{
	[Serializable]
	public class PlatformSettingsWin8 : PlatformSettingsBase
	{
	}
}
