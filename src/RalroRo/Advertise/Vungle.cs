/*
 * A static front for Vungle video ads that passes Show, IsAvailable and CheckReward to a fixed
 * Android client. The names in Functions are the Java methods called through AndroidHelper and the
 * iOS externs.
 */
using UnityEngine;

namespace RalroRo.Advertise
{
	public class Vungle
	{
		public const string CheckVungleMethodName = "CheckVungle";
		public const string CheckVungleRewardMethodName = "CheckVungleReward";
		public const string ShowVungleMethodName = "ShowVungle";
		
		public static string[] Functions = new string[] {
			CheckVungleMethodName,
			CheckVungleRewardMethodName,
			ShowVungleMethodName
		};
		
		private static readonly IVungleFactory factory = new VungleAndroidClient();
		
		
		
		public static void Show()
		{
			factory.Show();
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
