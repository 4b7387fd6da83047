using System;
using System.Globalization;

namespace RalroRo.Helpers
{
	public static class DateHelper
	{
		/// <summary>
		/// Local time as yyyyMMddHHmmss, so stamps compare ordinally.
		/// </summary>
		public static string GetTimeStamp()
		{
			return DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The current time in ticks (100 ns), for request keys.
		/// </summary>
		public static string GetRealTime()
		{
			return DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
		}
	}
}
