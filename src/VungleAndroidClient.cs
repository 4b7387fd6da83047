/*
 * Holds Java fragments that initialise Vungle in an Android activity with the vungleAppId string
 * resource, forward pause and resume, and show or check videos, plus C# calls that reach them by
 * the names in Vungle. VungleCreate has to run before ShowVungle or CheckVungle.
 */
using RalroRo.Advertise;

public class VungleAndroidClient : IVungleFactory {
	public const string AppId = "vungleAppId";

	public const string VungleCreateMethodName = "VungleCreate";
	public const string VungleCreateMethodInCreate = "\t\tVungleCreate();";
	public const string VungleCreateMethod = @"
	public void VungleCreate() {
		VunglePub.init(this, getText(R.string.vungleAppId).toString());
	}";
	
	public const string VunglePauseMethodName = "VunglePause";
	public const string VunglePauseMethodInPause = "\t\tVunglePause();";
	public const string VunglePauseMethod = @"
	public void VunglePause() {
		VunglePub.onPause();
	}";

	public const string VungleResumeMethodName = "VungleResume";
	public const string VungleResumeMethodInResume = "\t\tVungleResume();";
	public const string VungleResumeMethod = @"
	public void VungleResume() {
		VunglePub.onResume();
	}";
	
	/// <summary>
	/// Shows an incentivized ad and passes Installation.id(this) as the first argument.
	/// </summary>
	public const string ShowVungleMethod = @"
	public void ShowVungle() {
		VunglePub.displayIncentivizedAdvert(Installation.id(this), false);
	}";
	
	public const string CheckVungleMethod = @"
	public boolean CheckVungle() {
		return VunglePub.isVideoAvailable();
	}";
	
	/// <summary>
	/// Lists only the lifecycle methods; ShowVungle and CheckVungle are reached through the names
	/// in Vungle.
	/// </summary>
	public static string[] Functions = new string[] {
		VungleCreateMethodName,
		VunglePauseMethodName,
		VungleResumeMethodName,
	};

	public static string[] Permissions = new string[] {
		"android.permission.INTERNET",
		"android.permission.WRITE_EXTERNAL_STORAGE",
		"android.permission.ACCESS_NETWORK_STATE",
		"android.permission.ACCESS_WIFI_STATE",
	};

	public void Show()
	{
		RalroRo.Helpers.AndroidHelper.Instance.JavaCall(Vungle.ShowVungleMethodName);
	}

	public bool IsAvailable()
	{
		return RalroRo.Helpers.AndroidHelper.Instance.JavaCall<bool>(Vungle.CheckVungleMethodName);
	}

	public bool CheckReward()
	{
		// Calls the Java method named CheckVungleReward and returns its result as a C# bool.
		return RalroRo.Helpers.AndroidHelper.Instance.JavaCall<bool>(Vungle.CheckVungleRewardMethodName);
	}
}
