/*
 * Holds one Unity asset of platform settings, loaded lazily from Resources and cached in a static
 * field, whose Target property creates its stored Android settings on first use.
 */
using RalroRo.Settings.Platform;
using System.Xml.Serialization;
using UnityEngine;

namespace RalroRo.Settings.Platform
{
	public class PlatformSettings : ScriptableObject
	{
		public const string PlatformSettingsAssetNameAndroid = "PlatformSettingsAsset_Android";
		public const string PlatformSettingsAssetNameiOS = "PlatformSettingsAsset_iOS";
		public const string PlatformSettingsAssetNameStandalone = "PlatformSettingsAsset_Standalone";
		public const string PlatformSettingsAssetNameWin8 = "PlatformSettingsAsset_Win8";
		
		private static string PlatformSettingsAssetName = "PlatformSettingsAsset";

		private const string PlatformSettingsPath = "Resources";
		private const string PlatformSettingsAssetExtension = ".asset";

		private static PlatformSettings instance;
		
		public static PlatformSettings Instance
		{
			get
			{
				// The name is reset to the Android constant on every read, so the lookup below
				// always uses the Android asset name.
				PlatformSettingsAssetName = PlatformSettingsAssetNameAndroid;
				if(instance == null)
				{
					instance = Resources.Load(PlatformSettingsAssetName) as PlatformSettings;
					// If no asset with that name loads as PlatformSettings, a new in-memory
					// instance is cached instead, so Instance never returns null.
					if (instance == null)
					{
                        instance = ScriptableObject.CreateInstance<PlatformSettings>();
                    }
				}
				return instance;
			}
		}

		[SerializeField]
		private PlatformSettingsAndroid target;

		public PlatformSettingsAndroid Target
		{ 
			get
			{
				if (target == null)
				{
					target = new PlatformSettingsAndroid();
				}
				return target;
			}
		}

        public void DirtyEditor()
        {
        }
	}
}
