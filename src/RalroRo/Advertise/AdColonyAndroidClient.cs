/*
 * Holds Java fragments, resource names, permissions and imports that add AdColony rewarded video
 * to an Android activity, plus C# calls into them through AndroidHelper. AdColonyCreate configures
 * the SDK, stores the ad object in the field declared by Property and registers a reward listener.
 * ShowAdColony and IsAdColonyAvailable use that object, so Create has to run first. Resume and
 * Pause forward the activity's lifecycle callbacks.
 */
namespace RalroRo.Advertise
{
public class AdColonyAndroidClient : IAdColonyFactory
{
	public const string Property = "private AdColonyV4VCAd adColony;";
	public const string AppId = "adcolonyAppId";
	public const string ZoneId = "adcolonyZoneId";
	
	public const string CreateMethodName = "AdColonyCreate";
	public const string CreateMethodInCreate = "\t\tAdColonyCreate();";
	
	public const string ResumeMethodName = "AdColonyResume";
	public const string ResumeMethodInResume = "\t\tAdColonyResume();";
	public const string ResumeMethod = @"
	public void AdColonyResume() {
		AdColony.resume(this);
	}";
	
	public const string PauseMethodName = "AdColonyPause";
	public const string PauseMethodInPause = "\t\tAdColonyPause();";
	public const string PauseMethod = @"
	public void AdColonyPause() {
		AdColony.pause();
	}";		
	public const string ShowAdColonyMethod = @"
	public void ShowAdColony() {
		adColony.show();
	}";
	
	public const string IsAdColonyAvailableMethod = @"
	public boolean IsAdColonyAvailable() {
		return adColony.isReady();
	}";
	
	public static string[] Permissions = new string[] {
		"android.permission.INTERNET",
		"android.permission.WRITE_EXTERNAL_STORAGE",
		"android.permission.ACCESS_NETWORK_STATE",
		"android.permission.READ_PHONE_STATE",
	};
	
	public static readonly string[] Import = new string[]{
		"com.jirbo.adcolony.AdColony",
		"com.jirbo.adcolony.AdColonyV4VCAd",
		"com.jirbo.adcolony.AdColonyV4VCListener",
		"com.jirbo.adcolony.AdColonyV4VCReward", 
	};

	public static string[] Functions = new string[] {
		CreateMethodName,
		ResumeMethodName,
		PauseMethodName,
	};

	/// <summary>
	/// Doubled braces in this interpolated string become single braces in the Java, so {{ yields {.
	/// Only a successful reward is forwarded: its amount goes as decimal text to RewardReceived on
	/// the GameObject named AdColony, so an amount of 25 arrives as "25".
	/// </summary>
	public static string CreateMethod(string callbackScript, string callbackMethod) { 
		return $@"
	public void AdColonyCreate() {{
		AdColony.configure(this, ""store:google"", getText(R.string.adcolonyAppId).toString(), getText(R.string.adcolonyZoneId).toString());
		adColony = new AdColonyV4VCAd(getText(R.string.adcolonyZoneId).toString());
		AdColony.addV4VCListener( new AdColonyV4VCListener() {{
			@Override
			public void onAdColonyV4VCReward(AdColonyV4VCReward reward) {{
				if (reward.success())
					UnityPlayer.UnitySendMessage(""AdColony"", ""RewardReceived"", Integer.toString(reward.amount()));
			}}
		}});
	}}";
	}
	
	public void Show()
	{
		RalroRo.Helpers.AndroidHelper.Instance.JavaCall(AdColony.ShowAdColonyMethodName);
	}
	
	public bool IsAvailable()
	{
		return RalroRo.Helpers.AndroidHelper.Instance.JavaCall<bool>(AdColony.IsAdColonyAvailableMethodName);
	}
	
	public bool ReceivesCallback ()
	{
		// True because the Android listener from CreateMethod delivers rewards through
		// UnitySendMessage.
		return true;
	}
}
}
