/*
 * Holds Java source fragments, string resource names, imports and permissions that add Chartboost
 * to an Android activity, plus C# calls that reach the added methods by name. Each lifecycle step
 * has a method name, a one-line call to put inside the matching activity callback, and the method
 * text itself. The Create fragment assigns the cb field declared by Property, so it has to run
 * before the Start, Stop, Destroy, show and back-button fragments, which all use cb. Show,
 * MoreGames and IsAvailable call Java through AndroidHelper using the names in Chartboost, which
 * match the method names inside these fragments.
 */
using System.Collections.Generic;

using RalroRo.Advertise;

public class ChartboostAndroidClient : IChartboostFactory
{
	public const string Property = "private Chartboost cb;";
	
	/// <summary>
	/// These name Android string resources; CreateMethod reads them with
	/// getText(R.string.chartboostAppId) and getText(R.string.chartboostAppSignature), so the
	/// resources must exist under exactly these names.
	/// </summary>
	public const string AppId = "chartboostAppId";
	public const string AppSignature = "chartboostAppSignature";
	
	public const string CreateMethodName = "ChartboostCreate";
	/// <summary>
	/// Two leading tabs so that the call lines up inside the activity's onCreate body.
	/// </summary>
	public const string CreateMethodInCreate = "\t\tChartboostCreate();";
	/// <summary>
	/// onCreate receives the chartBoostDelegate field, so the delegate fragment has to be inserted
	/// into the same class.
	/// </summary>
	public const string CreateMethod = @"
	public void ChartboostCreate() {
		this.cb = Chartboost.sharedChartboost();
		this.cb.onCreate(this, getText(R.string.chartboostAppId).toString(), getText(R.string.chartboostAppSignature).toString(), this.chartBoostDelegate);
		CBPreferences.getInstance().setImpressionsUseActivities(true);
	}";
	
	public const string StartMethodName = "ChartboostStart";
	public const string StartMethodInStart = "\t\tChartboostStart();";
	/// <summary>
	/// Starting a session also pre-caches an interstitial and a more-apps page, so the first
	/// ShowChartboost or ChartboostMoreGames call can find one ready.
	/// </summary>
	public const string StartMethod = @"
	public void ChartboostStart() {
		this.cb.onStart(this);
		this.cb.startSession();
		this.cb.cacheInterstitial();
		this.cb.cacheMoreApps();
	}";
	
	public const string StopMethodName = "ChartboostStop";
	public const string StopMethodInStop = "\t\tChartboostStop();";
	public const string StopMethod = @"
	public void ChartboostStop() {
		this.cb.onStop(this);
	}";
	
	public const string DestroyMethodName = "ChartboostDestroy";
	public const string DestroyMethodInDestroy = "\t\tChartboostDestroy();";
	public const string DestroyMethod = @"
	public void ChartboostDestroy() {
		this.cb.onDestroy(this);
	}";
		
	public const string ChartboostDelegateMethodName = "chartBoostDelegate";
	/// <summary>
	/// After an interstitial is dismissed, closed, clicked or shown, the delegate starts caching
	/// the next one for that location, so repeated shows usually find a cached ad. Every
	/// should-display and should-request query answers true, and the age-gate confirmation answers
	/// false.
	/// </summary>
	public const string ChartboostDelegateMethod = @"
    private ChartboostDelegate chartBoostDelegate = new ChartboostDelegate() {

	    @Override
	    public boolean shouldDisplayInterstitial(String location) {
	        return true;
	    }


	    @Override
	    public boolean shouldRequestInterstitial(String location) {
	        return true;
	    }

	    @Override
	    public void didCacheInterstitial(String location) {
			android.util.Log.d(""Chartboost"", ""AD has been chached!"");
	    }

	    @Override
	    public void didDismissInterstitial(String location) {
	        cb.cacheInterstitial(location);
			android.util.Log.d(""Chartboost"", ""Starts chaching ad!"");
	    }

	    @Override
	    public void didCloseInterstitial(String location) {
	        cb.cacheInterstitial(location);
			android.util.Log.d(""Chartboost"", ""Starts chaching ad!"");
	    }

	    @Override
	    public void didClickInterstitial(String location) {
	        cb.cacheInterstitial(location);
			android.util.Log.d(""Chartboost"", ""Starts chaching ad!"");
	    }

	    @Override
	    public void didShowInterstitial(String location) {
	        cb.cacheInterstitial(location);
			android.util.Log.d(""Chartboost"", ""Starts chaching ad!"");
	    }

	    @Override
	    public boolean shouldDisplayLoadingViewForMoreApps() {
	        return true;
	    }

	    @Override
	    public boolean shouldRequestMoreApps() {
	        return true;
	    }

	    @Override
	    public boolean shouldDisplayMoreApps() {
	        return true;
	    }

	    @Override
	    public void didCacheMoreApps() {
	    }

	    @Override
	    public void didDismissMoreApps() {
	    }

	    @Override
	    public void didCloseMoreApps() {
	    }

	    @Override
	    public void didClickMoreApps() {
	    }

	    @Override
	    public void didShowMoreApps() {
	    }

	    @Override
	    public boolean shouldRequestInterstitialsInFirstSession() {
	        return true;
	    }

		@Override
		public void didFailToLoadInterstitial(String arg0, CBImpressionError arg1) {
		}


		@Override
		public void didFailToLoadMoreApps(CBImpressionError arg0) {
		}


		@Override
		public void didFailToRecordClick(String arg0, CBClickError arg1) {
		}


		@Override
		public boolean shouldPauseClickForConfirmation(CBAgeGateConfirmation arg0) {
			return false;
		}
	};";
	
	/// <summary>
	/// Shows only an interstitial that is already cached. Otherwise it starts caching and shows
	/// nothing, so the first call may only prepare an ad for a later call.
	/// </summary>
	public const string ShowChartboostMethod = @"
    public void ShowChartboost()
    {
        android.util.Log.d(""Chartboost"", ""Got chartboost to show? "" + this.cb.hasCachedInterstitial());
        if (this.cb.hasCachedInterstitial())
            this.cb.showInterstitial();
        else
        {
            android.util.Log.d(""Chartboost"", ""Then start caching one"");
            this.cb.cacheInterstitial();
        }
    }
";
	
	/// <summary>
	/// Chartboost gets the back press first; when it returns true the press is consumed, otherwise
	/// the activity's normal back handling runs.
	/// </summary>
	public const string BackPressedMethod = @"
	@Override
	public void onBackPressed() {
	    if (this.cb.onBackPressed())
	        return;
	    else
	        super.onBackPressed();
	}";		
	
	/// <summary>
	/// Reports only whether an interstitial is cached; the more-apps cache is not checked.
	/// </summary>
	public const string IsChartboostAvailableMethod = @"
    public boolean IsChartboostAvailable()
    {
        return this.cb.hasCachedInterstitial();
    }";
	
	/// <summary>
	/// Works like ShowChartboost but uses the more-apps cache.
	/// </summary>
	public const string ChartboostMoreGamesMethod = @"
    public void ChartboostMoreGames() {
        android.util.Log.d(""Chartboost"", ""Got chartboost more apps to show? "" + this.cb.hasCachedMoreApps());
        if (this.cb.hasCachedMoreApps())
            this.cb.showMoreApps();
        else
        {
            android.util.Log.d(""Chartboost"", ""Then start caching one"");
            this.cb.cacheMoreApps();
        }
    }";
	
	public static List<string> Imports;
 	/// <summary>
 	/// Fills Imports once, before first use, with fully qualified Java class names, nested error
 	/// and age-gate types included.
 	/// </summary>
 	static ChartboostAndroidClient()
	{
		List<string> imports = new List<string>();
		imports.Add("com.chartboost.sdk.Chartboost");
		imports.Add("com.chartboost.sdk.ChartboostDelegate");
		imports.Add("com.chartboost.sdk.CBPreferences");
		imports.Add("com.chartboost.sdk.Model.CBError.CBClickError");
		imports.Add("com.chartboost.sdk.Model.CBError.CBImpressionError");
		imports.Add("com.chartboost.sdk.Chartboost.CBAgeGateConfirmation");
		Imports = imports;
	}
 	
	public static string[] Permissions = new string[] {
		"android.permission.INTERNET",
		"android.permission.WRITE_EXTERNAL_STORAGE",
		"android.permission.ACCESS_NETWORK_STATE",
		"android.permission.ACCESS_WIFI_STATE",
	};

	/// <summary>
	/// Lists the lifecycle methods and the delegate field only; the names that C# calls are listed
	/// in Chartboost.Functions.
	/// </summary>
	public static string[] Functions = new string[] {
		CreateMethodName,
		StartMethodName,
		StopMethodName,
		DestroyMethodName,
		ChartboostDelegateMethodName,
	};

	/// <summary>
	/// Does nothing on Android; cb is set up by the injected ChartboostCreate fragment.
	/// </summary>
	public void Init()
	{
	}
	
	public void Show()
	{
		RalroRo.Helpers.AndroidHelper.Instance.JavaCall(Chartboost.ShowChartboostMethodName);
	}

	public void MoreGames()
	{
		RalroRo.Helpers.AndroidHelper.Instance.JavaCall(Chartboost.ChartboostMoreGamesMethodName);
	}
	
	public bool IsAvailable()
	{
		// Returns the Java hasCachedInterstitial result as a C# bool.
		return RalroRo.Helpers.AndroidHelper.Instance.JavaCall<bool>(Chartboost.IsChartboostAvailableMethodName);
	}
}
