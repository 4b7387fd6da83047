/*
 * A stub Chartboost client: every call does nothing, and no ad is ever available.
 */
using RalroRo.Advertise;

public class ChartboostWin8Client : IChartboostFactory
{
	public void Init () {}
	public void Show () {}
	public void MoreGames() {}
	public bool IsAvailable () { return false; }
}
