/*
 * Tests how localised strings and game settings are resolved: built-in values first, then server
 * downloads kept as JSON files under Documents in the persistent data folder, and those kept
 * copies when offline. NewRun clears the managers' static state, including LanguageManager's
 * private languageElements through World.Get, so a test can act as a later start on the same
 * folder. Keep writes a language file that holds a version and a single Play entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using RalroRo.Extensions;
using UnityEngine;
using Xunit;

public class DataTests
{
    private static string Folder(string name)
    {
        return Path.Combine(Application.persistentDataPath, "Documents", name);
    }

    /// <summary>
    /// A new run on the same data folder: strings and settings not loaded yet.
    /// </summary>
    private static void NewRun()
    {
        LanguageManager.Languages.Clear();
        ((IDictionary)World.Get(typeof(LanguageManager), "languageElements")).Clear();
        LanguageManager.SelectedLanguage = null;
        GameSettingsManager.SelectedGameSettings = null;
        NetworkManager.Requests.Clear();
    }

    [Fact]
    public void LocalisedStrings()
    {
        World.Server();
        World.Reset();
        // Get answers at once with the built-in text, and the server's text replaces it once the
        // download has arrived.
        Assert.Equal("Play", LanguageManager.Get("Play"));
        Assert.True(World.Until(() => LanguageManager.Get("Play") == "Play now" && LanguageManager.Languages.Count > 0));
        Assert.Equal("English,German", string.Join(",", LanguageManager.Languages));
        // The downloaded language is kept on disk with the server's version, which is what a later
        // offline run reads.
        Assert.Equal("10", Path.Combine(Folder("Language"), "English").FromJson<Language>().Version);
        NewRun();
        EngineHost.Reachability = NetworkReachability.NotReachable;
        Assert.Equal("No connection.", LanguageManager.Get("ConnectionError"));
    }

    private static void Keep(string language, string version, string play)
    {
        Directory.CreateDirectory(Folder("Language"));
        File.WriteAllText(Path.Combine(Folder("Language"), language), "{\"Version\":\"" + version + "\",\"Entries\":[{\"Key\":\"Play\",\"Value\":\"" + play + "\"}]}");
    }

    [Fact]
    public void Languages_KeptCopyReplacedByNewerVersionOnly()
    {
        // Versions are numbers: the server's 10 is newer than a kept 9.
        World.Server();
        World.Reset();
        // A kept 9 loses to the server's 10 because versions are compared as numbers; compared as
        // strings, "9" would sort after "10" and the old copy would stay.
        Keep("English", "9", "Old");
        LanguageManager.Get("Play");
        Assert.True(World.Until(() => LanguageManager.Get("Play") == "Play now", 5f));
        Assert.Equal("10", Path.Combine(Folder("Language"), "English").FromJson<Language>().Version);

        NewRun();
        // When the kept version equals the server's, the kept text stays even after every request
        // has finished.
        Keep("English", "10", "Old");
        Assert.Equal("Old", LanguageManager.Get("Play"));
        Assert.True(World.Until(() => NetworkManager.Requests.Count == 0));
        Assert.Equal("Old", LanguageManager.Get("Play"));
    }

    [Fact]
    public void Languages_OfflinePicksKeptSystemLanguage()
    {
        World.Reset();
        EngineHost.Reachability = NetworkReachability.NotReachable;
        EngineHost.Language = SystemLanguage.German;
        // Offline, with copies kept for both languages, the German system language decides which
        // one is used.
        Keep("English", "10", "Play");
        Keep("German", "10", "Spielen");
        Assert.Equal("Spielen", LanguageManager.Get("Play"));
    }

    [Fact]
    public void Languages_OfflineWithoutKeptEnglishUsesBuiltIn()
    {
        World.Reset();
        EngineHost.Reachability = NetworkReachability.NotReachable;
        Assert.Equal("Play", LanguageManager.Get("Play"));

        // Only file names count, not a data folder whose path holds a language's name.
        NewRun();
        // The data folder is moved under a directory named English, so every kept file's path
        // contains that word while only a German file exists.
        EngineHost.PersistentDataPath = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "English")).FullName;
        Keep("German", "10", "Spielen");
        Assert.Equal("Play", LanguageManager.Get("Play"));
    }

    [Fact]
    public void Languages_SystemLanguageChosenWhenListArrives()
    {
        World.Server();
        World.Reset();
        // With no kept copy, German is picked once the server's language list arrives.
        EngineHost.Language = SystemLanguage.German;
        LanguageManager.Get("Play");
        Assert.True(World.Until(() => LanguageManager.Get("Play") == "Spielen" && NetworkManager.Requests.Count == 0, 5f));

        // The next start, with an English copy kept as well.
        NewRun();
        Keep("English", "10", "Play");
        // On the next start a kept English copy answers first, and German takes over when the list
        // arrives.
        Assert.Equal("Play", LanguageManager.Get("Play"));
        Assert.True(World.Until(() => LanguageManager.Get("Play") == "Spielen" && NetworkManager.Requests.Count == 0, 5f));
    }

    [Fact]
    public void GameSettings()
    {
        World.Server();
        World.Reset();
        // Each typed getter answers from built-in values before any download, then returns the
        // server's value once the settings arrive.
        Assert.Equal(2.5f, GameSettingsManager.GetFloat("ScrollSpeed"));
        Assert.Equal(3, GameSettingsManager.GetInt("StartPotions"));
        Assert.True(GameSettingsManager.GetBoolean("ShowTutorial"));
        Assert.Equal("Tap to fly", GameSettingsManager.GetString("WelcomeText"));
        Assert.True(World.Until(() => GameSettingsManager.GetString("WelcomeText") == "Tap to flap"));
        Assert.Equal(3.5f, GameSettingsManager.GetFloat("ScrollSpeed"));
        Assert.Equal(5, GameSettingsManager.GetInt("StartPotions"));
        Assert.False(GameSettingsManager.GetBoolean("ShowTutorial"));
        Assert.Equal("10", Path.Combine(Folder("GameSettings"), "settings").FromJson<GameSettings>().Version);
        NewRun();
        // Offline on the next run, the kept settings file with version 10 supplies 3.5 instead of
        // the built-in 2.5.
        EngineHost.Reachability = NetworkReachability.NotReachable;
        Assert.Equal(3.5f, GameSettingsManager.GetFloat("ScrollSpeed"));
    }

    [Fact]
    public void GameSettings_TypedLookupsWithoutServer()
    {
        World.Reset();
        EngineHost.Reachability = NetworkReachability.NotReachable;
        // An integer setting can be read as a float (3 as 3f), but GetInt does not find a float
        // setting and GetString does not find a boolean one; both throw KeyNotFoundException.
        Assert.Equal(3f, GameSettingsManager.GetFloat("StartPotions"));
        Assert.Throws<KeyNotFoundException>(() => GameSettingsManager.GetInt("ScrollSpeed"));
        Assert.Throws<KeyNotFoundException>(() => GameSettingsManager.GetString("ShowTutorial"));
        // Three frames offline change nothing, and ScrollSpeed keeps its built-in 2.5.
        World.Frames(3);
        Assert.Equal(2.5f, GameSettingsManager.GetFloat("ScrollSpeed"));
    }

    [Fact]
    public void GameSettings_DottedValuesUnderCommaCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture uses a comma as the decimal separator, yet the dotted value must still
        // read as 2.5; the culture is restored in finally so that later tests are unaffected.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            World.Reset();
            EngineHost.Reachability = NetworkReachability.NotReachable;
            Assert.Equal(2.5f, GameSettingsManager.GetFloat("ScrollSpeed"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
