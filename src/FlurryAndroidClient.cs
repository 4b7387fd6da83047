/*
 * Supplies Java fragments that open and close a Flurry analytics session in an Android activity
 * and add a LogEvent method, plus C# calls that reach Java methods by the names in Flurry. The
 * start fragment turns off location reporting before opening the session with the id from the
 * flurryAnalyticsId string resource.
 */
using RalroRo.Advertise;

public class FlurryAndroidClient : IFlurryFactory
{
	public const string AnalyticsId = "flurryAnalyticsId";
	
	public const string Import = "com.flurry.android.FlurryAgent";
	
	public const string FlurryAnalyticsStartMethodName = "FlurryAnalyticsStart";
	public const string FlurryAnalyticsStartMethodInStart = "\t\tFlurryAnalyticsStart();";
	public const string FlurryAnalyticsStartMethod = @"
	public void FlurryAnalyticsStart() {
		FlurryAgent.setReportLocation(false);
		FlurryAgent.onStartSession(this, getText(R.string.flurryAnalyticsId).toString());
	}";
	
	public const string FlurryAnalyticsStopMethodName = "FlurryAnalyticsStop";
	public const string FlurryAnalyticsStopMethodInStop = "\t\tFlurryAnalyticsStop();";
	public const string FlurryAnalyticsStopMethod = @"
	public void FlurryAnalyticsStop() {
		FlurryAgent.onEndSession(this);
	}";
	
	public const string LogEventMethod = @"
	public void LogEvent(String logtext) {
		FlurryAgent.logEvent(logtext);
	}";
	
	/// <summary>
	/// Only the session start and stop are listed here; LogEvent is reached through
	/// Flurry.LogEventFlurryMethodName, whose value "LogEvent" matches LogEventMethod.
	/// </summary>
	public static string[] Functions = new string[] {
		FlurryAnalyticsStartMethodName,
		FlurryAnalyticsStopMethodName,
	};
	
	public void Log(string eventName)
	{
		// The event name becomes the single String argument of the Java method.
		RalroRo.Helpers.AndroidHelper.Instance.JavaCall(Flurry.LogEventFlurryMethodName, eventName);
	}

	public void Show()
	{
		RalroRo.Helpers.AndroidHelper.Instance.JavaCall(Flurry.ShowFlurryMethodName);
	}

	public bool IsAvailable()
	{
		return RalroRo.Helpers.AndroidHelper.Instance.JavaCall<bool>(Flurry.CheckFlurryMethodName);
	}

	public bool CheckReward()
	{
		return RalroRo.Helpers.AndroidHelper.Instance.JavaCall<bool>(Flurry.CheckFlurryRewardMethodName);
	}
}
