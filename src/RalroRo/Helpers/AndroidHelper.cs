/*
 * Each call fetches the current activity afresh from UnityPlayer's static currentActivity field,
 * then invokes the named Java method on it; the generic form returns that method's result as T.
 */
using UnityEngine;

namespace RalroRo.Helpers
{
	/// <summary>
	/// Calls methods of the game's Android activity.
	/// </summary>
	public class AndroidHelper
	{
		public static readonly AndroidHelper Instance = new AndroidHelper();

		public AndroidJavaObject GetActivity()
		{
			return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		}

		public void JavaCall(string method, params object[] args)
		{
			GetActivity().Call(method, args);
		}

		public T JavaCall<T>(string method, params object[] args)
		{
			return GetActivity().Call<T>(method, args);
		}
	}
}
