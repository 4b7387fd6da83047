using UnityEngine;

namespace RalroRo.Helpers
{
	public static class UUIDHelper
	{
		/// <summary>
		/// The device's own identifier.
		/// </summary>
		public static string ID
		{
			get { return SystemInfo.deviceUniqueIdentifier; }
		}
	}
}
