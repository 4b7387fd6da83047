/*
 * A stub Vungle client: it shows nothing and reports no video and no reward.
 */
using RalroRo.Advertise;

public class VungleWin8Client : IVungleFactory {
	public void Show () {}
	public bool IsAvailable () {return false;}
	public bool CheckReward () {return false;}
}
