namespace RalroRo.Helpers
{
	/// <summary>
	/// Base of the managers of downloadable data (LanguageManager, GameSettingsManager).
	/// </summary>
	public class DataManager
	{
	}
}
