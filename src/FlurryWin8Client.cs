/*
 * A stub Flurry client: it logs and shows nothing and reports no ad and no reward.
 */
using RalroRo.Advertise;

public class FlurryWin8Client : IFlurryFactory {
	public void Log (string eventName) {}
	public void Show () {}
	public bool IsAvailable () { return false; }
	public bool CheckReward () { return false; }
}
