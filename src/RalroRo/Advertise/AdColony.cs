/*
 * A Unity singleton, kept across scene loads, that routes AdColony calls to the Android client and
 * relays rewards. Android code sends RewardReceived to the GameObject named AdColony with the
 * amount as text, and that method raises OnRewardReceived. The event starts with an empty handler,
 * so raising it with no subscribers does nothing.
 */
using System;
using UnityEngine;
//http://www.adcolony.com/developers/iphone/documentation/html/index.html
namespace RalroRo.Advertise
{
	[RalroRo.Attributes.RalroRoSingleton(DontDestroyOnLoad = true)]
	public class AdColony : RalroRoSingleton<AdColony>
	{
		public const string ShowAdColonyMethodName = "ShowAdColony";
		public const string IsAdColonyAvailableMethodName = "IsAdColonyAvailable";
		public static string[] Functions = new string[] {
			ShowAdColonyMethodName,
			IsAdColonyAvailableMethodName,
		};
		
		/// <summary>
		/// Fixed to the Android client when the class is first used; other platforms need this line
		/// changed.
		/// </summary>
		private static readonly IAdColonyFactory factory = new AdColonyAndroidClient();
		static public event Action<string>	OnRewardReceived 	= delegate(string a){ return;};
		public void 				RewardReceived(string value)
		{
			OnRewardReceived(value);
		}
		
		public static void Show()
		{
			factory.Show();
		}
		
		public static bool IsAvailable()
		{
			return factory.IsAvailable();
		}
		
		public static bool ReceivesCallback()
		{
			return factory.ReceivesCallback();
		}
		
	}
}
