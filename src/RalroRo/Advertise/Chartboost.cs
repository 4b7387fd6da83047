namespace RalroRo.Advertise
{
	public class Chartboost
	{
		public const string IsChartboostAvailableMethodName = "IsChartboostAvailable";
		public const string ShowChartboostMethodName = "ShowChartboost";
		public const string InitChartboostMethodName = "InitChartboost";
		public const string ChartboostMoreGamesMethodName = "ChartboostMoreGames";
		
		public static string[] Functions = new string[] {
			IsChartboostAvailableMethodName,
			ShowChartboostMethodName,
			InitChartboostMethodName,
			ChartboostMoreGamesMethodName,
		};
		
		/// <summary>
		/// The Android client is used on every platform.
		/// </summary>
		private static readonly IChartboostFactory factory = new ChartboostAndroidClient();

		public static void Init()
		{
			// Only the AdFree flag stops Init and Show here. The Pro flag and pro builds do not, and
			// IsAvailable and MoreGames are never gated.
			if (StorageManager.Data<UserData>().AdFree) return;
			factory.Init();
		}
		
		public static void Show()
		{
			if (StorageManager.Data<UserData>().AdFree) return;
			factory.Show();
		}
		
		public static bool IsAvailable()
		{
			return factory.IsAvailable();
		}
		
		public static void MoreGames()
		{
			factory.MoreGames(); 
		}
	}
}
