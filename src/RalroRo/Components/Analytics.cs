using System;
using RalroRo.Helpers;
using RalroRo.Settings.Component;

namespace RalroRo.Components
{
	public static class Analytics
	{
		/// <summary>
		/// With Analytics on in ComponentSettings, sends a Measurement Protocol screen view for the
		/// settings' TrackingID, AppName and AppVersion; with it off, nothing.
		/// </summary>
		public static void LogScreen(string name)
		{
			ComponentSettingsBase settings = ComponentSettings.Instance.Target;
			if (!settings.Analytics)
			{
				return;
			}
			NetworkManager.GET(string.Format("http://www.google-analytics.com/collect?v=1&t=screenview&tid={0}&cid={1}&an={2}&av={3}&cd={4}",
				Uri.EscapeDataString(settings.TrackingID), Uri.EscapeDataString(UUIDHelper.ID), Uri.EscapeDataString(settings.AppName),
				Uri.EscapeDataString(settings.AppVersion), Uri.EscapeDataString(name)), false);
		}
	}
}
