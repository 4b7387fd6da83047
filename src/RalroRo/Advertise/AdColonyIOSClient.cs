/*
 * Calls the native AdColony functions linked through __Internal. ReceivesCallback returns false
 * here, unlike the Android client.
 */
using System.Runtime.InteropServices;

namespace RalroRo.Advertise
{
public class AdColonyIOSClient : IAdColonyFactory {
	[DllImport ("__Internal")]
	public static extern void ShowAdColony();

	[DllImport ("__Internal")]
	public static extern bool IsAdColonyAvailable();

	public void Show ()
	{
		ShowAdColony();
	}
	public bool IsAvailable ()
	{
		return IsAdColonyAvailable();
	}

	public bool ReceivesCallback () {
		return false;
	}
}
}
