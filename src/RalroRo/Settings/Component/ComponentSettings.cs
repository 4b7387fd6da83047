/*
 * Provides project component settings as a ScriptableObject loaded lazily from Resources, with an
 * in-memory fallback. It exposes a Target settings object that is created on first access if the
 * serialized field is empty.
 */
using UnityEngine;

namespace RalroRo.Settings.Component
{
	public class ComponentSettings : ScriptableObject
	{
		public const string ComponentSettingsAssetName = "ComponentSettingsAsset";
		
		private const string ComponentSettingsPath = "Resources";
		
		private const string ComponentSettingsAssetExtension = ".asset";
		
		private static ComponentSettings instance;
		
		public static ComponentSettings Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load(ComponentSettingsAssetName) as ComponentSettings;
					
					if (instance == null)
					{
						// If not found, an in-memory default is used; it is never saved as an asset.
						instance = CreateInstance<ComponentSettings>();
					}
				}
				
				return instance;
			}
		}
		
		[SerializeField]
		private ComponentSettingsBase target;		// Target component
		
		public ComponentSettingsBase Target
		{
			get
			{
				// The created default is stored in the field, so later reads return the same
				// object.
				return target ?? (target = new ComponentSettingsBase());
			}
		}
		
		public void DirtyEditor()
		{
			
		}
	}
}
