/*
 * A static front for Flurry that passes every call to a fixed Android client. Functions lists the
 * Java or native method names that the clients call, and the Android LogEventMethod fragment uses
 * the same "LogEvent" name.
 */
using UnityEngine;

namespace RalroRo.Advertise
{
	public class Flurry
	{
		public const string LogEventFlurryMethodName = "LogEvent";
		public const string CheckFlurryMethodName = "CheckFlurry";
		public const string CheckFlurryRewardMethodName = "CheckFlurryReward";
		public const string ShowFlurryMethodName = "ShowFlurry";

		public static string[] Functions = new string[] {
			LogEventFlurryMethodName,
			CheckFlurryMethodName,
			CheckFlurryRewardMethodName,
			ShowFlurryMethodName,
		};
		
		/// <summary>
		/// Created once by the static initializer; every platform uses this Android client unless
		/// this line changes.
		/// </summary>
		private static readonly IFlurryFactory factory = new FlurryAndroidClient();
		
		
		public static void Show()
		{
			factory.Show();
		}
		
		public static void Log(string eventName)
		{
			factory.Log(eventName);
		}
		
		public static bool IsAvailable()
		{
			return factory.IsAvailable();
		}
		
		public static bool CheckReward()
		{
			return factory.CheckReward();
		}
		
	}
}
