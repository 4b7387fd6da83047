/*
 * Forwards each Chartboost call to a native function of the same name linked into the iOS player
 * through __Internal. Init is the only method that calls InitChartboost.
 */
using System.Runtime.InteropServices;

using RalroRo.Advertise;

public class ChartboostIOSClient : IChartboostFactory
{
	[DllImport ("__Internal")]
	private static extern void ShowChartboost();
	
	[DllImport ("__Internal")]
	private static extern void InitChartboost();
	
	[DllImport ("__Internal")]
	private static extern bool IsChartboostAvailable();

	[DllImport ("__Internal")]
	private static extern void ChartboostMoreGames();
	
	public void Init()
	{
		InitChartboost();
	}

	public void Show()
	{
		ShowChartboost();
	}

	public void MoreGames()
	{
		ChartboostMoreGames();
	}

	public bool IsAvailable()
	{
		return IsChartboostAvailable();
	}
}
