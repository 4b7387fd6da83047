/*
 * Forwards each Vungle call to a native function of the same name linked into the iOS player
 * through __Internal, returning the native result unchanged.
 */
using System.Runtime.InteropServices;

using RalroRo.Advertise;

public class VungleIOSClient : IVungleFactory {
	[DllImport ("__Internal")]
	public static extern bool CheckVungle();
	
	[DllImport ("__Internal")]
	public static extern bool CheckVungleReward();
	
	[DllImport ("__Internal")]
	public static extern void ShowVungle();
	
	public void Show () {
		ShowVungle();
	}

	public bool IsAvailable () {
		return CheckVungle();
	}

	public bool CheckReward () {
		return CheckVungleReward();
	}
}
