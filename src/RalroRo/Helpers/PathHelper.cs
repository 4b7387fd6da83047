using System.IO;
using UnityEngine;

namespace RalroRo.Helpers
{
	public static class PathHelper
	{
		/// <summary>
		/// The Documents folder under the persistent data path, created if missing.
		/// </summary>
		public static string Documents
		{
			get
			{
				string path = Application.persistentDataPath + "/Documents";
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
