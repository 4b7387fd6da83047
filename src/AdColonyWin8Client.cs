/*
 * A stub AdColony client: it shows nothing and reports no ad and no reward callbacks.
 */
using RalroRo.Advertise;

public class AdColonyWin8Client : IAdColonyFactory {
	public void Show () {}
	public bool IsAvailable () {return false;}

	public bool ReceivesCallback () {
		return false;
	}
}
