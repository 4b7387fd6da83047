using RalroRo.Settings.Component;

namespace RalroRo.Helpers
{
	public static class URLHelper
	{
		public static string SharedBundleIdentifier
		{
			get { return ComponentSettings.Instance.Target.SharedBundleIdentifier; }
		}

		/// <summary>
		/// The game's folder on the games server, e.g. http://games.example/games/com.example.flyer.
		/// </summary>
		public static string BaseGamesURLWithBundle
		{
			get { return "http://games.example/games/" + SharedBundleIdentifier; }
		}
	}
}
