/*
 * Maps each Flurry call onto the native function of matching purpose, linked into the iOS player
 * through __Internal. Log, Show, IsAvailable and CheckReward each run one extern and return its
 * result unchanged.
 */
using System.Runtime.InteropServices;

using RalroRo.Advertise;

//Very simmilar to AdColony implementation :)
//https://support.flurry.com/index.php?title=AnalyticsIOS/AddProject/IntegrateCode
public class FlurryIOSClient : IFlurryFactory {
	[DllImport ("__Internal")]
	public static extern void LogEvent(string eventname);
	[DllImport ("__Internal")]
	public static extern bool CheckFlurry();
	[DllImport ("__Internal")]
	public static extern bool CheckFlurryReward();
	[DllImport ("__Internal")]
	public static extern void ShowFlurry();
	
	public void Log (string eventName) {
		LogEvent (eventName);
	}
	public void Show () {
		ShowFlurry ();
	}
	public bool IsAvailable () {
		return CheckFlurry ();
	}
	public bool CheckReward () {
		return CheckFlurryReward ();
	}
}
