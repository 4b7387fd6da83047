/*
 * Decides when to ask the user to rate the app and shows that request through PopUpWindow.
 * OnInitComplete copies usage counters and the rated and declined version lists from
 * StorageManager. Init then sets the prompt thresholds and calls CheckForConnection, which runs
 * ShouldPromptForRating when the internet is available and may open the popup. OK records the
 * current version as rated and opens the store page, and Cancel declines the current version.
 * Texts come from the RateLanguages resource, keyed by language name, with "%@" replaced by
 * ApplicationName.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RateHelper : RalroRoSingleton<RateHelper>
{
	public int AppID;
	/// <summary>
	/// Days as a double, read with DateTime.FromOADate; a value of 0 is treated as no recorded
	/// first use.
	/// </summary>
	public double FirstUsedTime;
	/// <summary>
	/// Set by RemindLater as an OA date; at 0 it reads as a date far in the past, so the
	/// remind-period check passes.
	/// </summary>
	public double LastReminedDate;
	public int UsesCount;
	public int UsesPerWeek;
	public int EventCount;
	public string currentLocalization;
	public List<string> DeclinedVersions = new List<string>();
	public List<string> RatedVersions = new List<string>();
	
	Dictionary<string, Dictionary<string, string>> languages;
	/// <summary>
	/// Read from the RateLanguages resource on first access.
	/// </summary>
	Dictionary<string, Dictionary<string, string>> Languages { 
		get { 
			if (languages == null) {
				languages = LoadLanguages();
			}
			return languages;
		}
	}

	// Application info
	public string ApplicationName;
	public string CurrentVersion;

	/// <summary>
	/// The thresholds below are set only by Init; until it runs they keep their defaults of false
	/// and 0.
	/// </summary>
	bool useAllAvailableLanguages;
	bool promptForNewVersionIfUserRated;
	bool onlyPromptIfLatestVersion;
	bool onlyPromptIfMainWindowIsAvailable;
	bool promptAtLaunch;
	int usesUntilPrompt;
	int eventsUntilPrompt;
	int daysUntilPrompt;
	int usesPerWeekForPrompt;
	int remindPeriod;
	bool verboseLogging;
	bool previewMode;

	/// <summary>
	/// Copies saved values from storage onto the singleton after base init; the version lists are
	/// shared references, not copies. An unset localization becomes the system language's name,
	/// or English when RateLanguages holds no texts for it.
	/// </summary>
	public override void OnInitComplete ()
	{
		base.OnInitComplete ();

		RateHelper rateHelper = StorageManager.Data<RateHelper> ();
		
		Instance.AppID 				= rateHelper.AppID;
		Instance.FirstUsedTime 		= rateHelper.FirstUsedTime;
		Instance.LastReminedDate 	= rateHelper.LastReminedDate;
		Instance.UsesCount 			= rateHelper.UsesCount;
		Instance.UsesPerWeek 		= rateHelper.UsesPerWeek;
		Instance.EventCount 		= rateHelper.EventCount;
		string systemLanguage = Application.systemLanguage.ToString();
		Instance.currentLocalization = rateHelper.currentLocalization ?? (Languages.ContainsKey(systemLanguage) ? systemLanguage : SystemLanguage.English.ToString());
		Instance.DeclinedVersions 	= rateHelper.DeclinedVersions;
		Instance.RatedVersions 		= rateHelper.RatedVersions;
	}

	public bool DeclinedAnyVersion {
		get { 
			// The lists start empty and are replaced by the stored ones in OnInitComplete.
			return DeclinedVersions.Count > 0; 
		}
	}

	public bool RatedAnyVersion {
		get { 
			return RatedVersions.Count > 0; 
		}
	}

	public bool RatedThisVersion {
		get {
			return RatedVersions.Contains(CurrentVersion);
		}
		set { 
			// Setting false is ignored, and the version is never added twice.
			if (value && !RatedVersions.Contains(CurrentVersion)) {
				RatedVersions.Add(CurrentVersion);
			}
		}
	}
	
	public string Title {
		get { 
			// The dictionary indexer throws KeyNotFoundException if the localization or key is
			// missing; unlike the other texts, the title gets no %@ substitution.
			return Languages[currentLocalization]["Title"];
		}
	}
		
	public string Message {
		get {
			// For example, "Rate %@" with ApplicationName "Demo" yields "Rate Demo".
			return Languages[currentLocalization]["Message"].Replace("%@", ApplicationName); 
		}
	}
	
	public string UpdateMessage {
		get {
			return Languages[currentLocalization]["UpdateMessage"].Replace("%@", ApplicationName); 
		}
	}

	public string CancelButtonLabel {
		get {
			return Languages[currentLocalization]["CancelButtonLabel"].Replace("%@", ApplicationName); 
		}
	}

	public string RateButtonLabel {
		get {
			return Languages[currentLocalization]["RateButtonLabel"].Replace("%@", ApplicationName); 
		}
	}

	public string RemindButtonLabel {
		get {
			return Languages[currentLocalization]["RemindButtonLabel"].Replace("%@", ApplicationName); 
		}
	}

	public void Init ()
	{
		useAllAvailableLanguages 	= true;
		promptForNewVersionIfUserRated = false;
		onlyPromptIfLatestVersion 	= true;
		onlyPromptIfMainWindowIsAvailable = true;
		promptAtLaunch 				= true;
		usesUntilPrompt 			= 10;
		eventsUntilPrompt 			= 10;
		daysUntilPrompt				= 10;
		usesPerWeekForPrompt		= 0;
		remindPeriod				= 1;
		verboseLogging				= false;
		
		//turn on preview mode while testing
		previewMode 				= Debug.isDebugBuild;
		
		// In development builds previewMode makes ShouldPromptForRating return true at once, so
		// users who are online are always prompted.
		CheckForConnection();
	}

	/// <summary>
	/// The checks run in order, and the first one that fails returns false; verbose logging names
	/// which check stopped the prompt.
	/// </summary>
	public bool ShouldPromptForRating()
	{
		if (previewMode) {
			Debug.Log(@"iRate preview mode is enabled - make sure you disable this for release");
			return true;
		}
		
		if (RatedThisVersion) {
			if(verboseLogging) {
				Debug.Log(@"iRate did not prompt for rating because the user has already rated this version");
			}
			return false;
		}
		
		if (RatedAnyVersion && !promptForNewVersionIfUserRated) {
			if (verboseLogging) {
				Debug.Log(@"iRate did not prompt for rating because the user has already rated this app, and promptForNewVersionIfUserRated is disabled");
			}
			return false;
		}
		
		if (DeclinedAnyVersion) {
			if (verboseLogging) {
				Debug.Log(@"iRate did not prompt for rating because the user has declined to rate the app");
			}
			return false;
		}
		
		// The first-launch guard applies only when a day threshold or weekly-use threshold is set;
		// with both at 0, a FirstUsedTime of 0 falls through and reads as a very old date.
		if (daysUntilPrompt > 0 || usesPerWeekForPrompt > 0) {
			if (FirstUsedTime == 0) {
				if (verboseLogging) {
					Debug.Log(@"iRate did not prompt for rating because this is the first time the app has been launched");
				}
				return false;
			}
		}

		// With daysUntilPrompt at 10, a first use 3 days ago gives 3 days < 10 days, so there is
		// no prompt.
		if (DateTime.Now - DateTime.FromOADate (FirstUsedTime) < new TimeSpan (daysUntilPrompt, 0, 0, 0)) {
			if (verboseLogging) {
				Debug.Log(string.Format(@"iRate did not prompt for rating because the app was first used less than {0} days ago", daysUntilPrompt));
			}
			return false;
		}

		// Reaching either threshold is enough: UsesCount 4 with EventCount 12 passes against the
		// defaults of 10.
		if (UsesCount < usesUntilPrompt && EventCount < eventsUntilPrompt) {
			if (verboseLogging) {
				Debug.Log(string.Format(@"iRate did not prompt for rating because the app has only been used {0} times and only {1} events have been logged", UsesCount, EventCount));
			}
			return false;
		}

		// usesPerWeekForPrompt is 0 after Init, so this check does not block any non-negative
		// count.
		if (UsesPerWeek < usesPerWeekForPrompt) {
			if (verboseLogging) {
				Debug.Log(string.Format(@"iRate did not prompt for rating because the app has only been used {0} times per week on average since it was installed", UsesPerWeek));
			}
			return false;
		}

		// With remindPeriod at 1, a reminder set less than a day ago blocks the prompt.
		if (DateTime.Now - DateTime.FromOADate (LastReminedDate) < new TimeSpan (remindPeriod, 0, 0, 0)) {
			if (verboseLogging) {
				Debug.Log(string.Format(@"iRate did not prompt for rating because the user last asked to be reminded less than {0} days ago", remindPeriod));
			}
			return false;
		}
		return true;
	}
	
	public void CheckForConnection()
	{
		if (NetworkManager.IsInternetAvailable()) {
			ConnectionSucceeded();
		}
		else {
			ConnectionError();
		}
	}
	
	public void ConnectionSucceeded()
	{
		if (ShouldPromptForRating()) {
			PromptForRating();
		}
	}
	
	public void ConnectionError()
	{
		Debug.Log(@"iRate rating process failed because an unknown error occured");
	}

	public void PromptForRating ()
	{
		// The window shows only OK and Cancel, so the remind-later path of RatePanelCancelled is
		// not reached from here.
		PopUpWindow.Show(new PopUpWindow.Window(Title, Message, true, true, delegate(bool ok) {
			if (ok) {
				RatePanelRated();
				Application.OpenURL("market://details?id=" + RalroRo.Settings.Component.ComponentSettings.Instance.Target.ReleaseBundleIdentifier);
			}
			else {
				// Declining adds the version to DeclinedVersions, and DeclinedAnyVersion then
				// blocks prompts for every later version too.
				RatePanelCancelled(false);
			}
		}));
	}

	void OnApplicationPause (bool paused)
	{
		
	}

	public void IncrementUseCount ()
	{
		++UsesCount;
	}

	void DeclineThisVersion ()
	{
		DeclinedVersions.Add(CurrentVersion);
	}

	void RemindLater ()
	{
		LastReminedDate = DateTime.Now.ToOADate();
	}

	void LogEvent ()
	{
		++EventCount;
		CheckForConnection();
	}
	
	public void RatePanelCancelled (bool remindLater)
	{
		if (remindLater) {
			RemindLater();
		}
		else {
			DeclineThisVersion();
		}
	}
	
	public void RatePanelRated ()
	{
		RatedThisVersion = true;
	}

	Dictionary<string, Dictionary<string, string>> LoadLanguages ()
	{
		Dictionary<string, Dictionary<string, string>> retval = new Dictionary<string, Dictionary<string, string>>();
		
		// Each Language's Version string becomes the outer key and is compared with localization
		// names such as "English".
		RateLanguages languages = Resources.Load<RateLanguages>("RateLanguages");
		
		foreach (Language language in languages.Languages) {
			// Add throws on a duplicate Version, and a repeated entry Key within one language
			// keeps the last value.
			retval.Add(language.Version, new Dictionary<string, string>());
			foreach (LanguageEntry entry in language.Entries) {
				retval[language.Version][entry.Key] = entry.Value;
			}
		}
		
		return retval;
	}
}
