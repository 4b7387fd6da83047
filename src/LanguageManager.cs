/*
 * Loads localized strings as key/value entries from JSON files stored under persistentDataPath,
 * one per language name, falling back to a bundled English resource. All strings are served from
 * one dictionary. InitializeLanguage loads a stored or bundled English set and then fetches the
 * list of available languages. OnLanguagesLoaded picks the device language if it is listed,
 * otherwise English, loads it through LoadLanguage and asks the server for its version. A missing
 * local file or a newer server version leads to a download that is written to disk, read back and
 * applied through CreateDictionary.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalroRo.Extensions;
using RalroRo.Helpers;
using RalroRo.Settings.Component;
using UnityEngine;
using File = System.IO.File;

[System.Serializable]
public class Language
{
    public string Version;

    public List<LanguageEntry> Entries = new List<LanguageEntry>();
}

[System.Serializable]
public class LanguageEntry
{
    public string Key;

    public string Value;
}

public class LanguageManager : DataManager
{
    public static List<string> Languages = new List<string>();

    public static Language SelectedLanguage;

    private static readonly Dictionary<string, string> languageElements = new Dictionary<string, string>();
    /// <summary>
    /// An empty dictionary triggers InitializeLanguage on access, so a language with no entries
    /// triggers it again on every access.
    /// </summary>
    public static Dictionary<string, string> LanguageElements
    {
        get
        {
            if (languageElements.Count == 0)
            {
                InitializeLanguage();
            }
            return languageElements;
        }
    }

    private static string FileLocation
    {
        get
        {
            if (Directory.Exists(Application.persistentDataPath + "/Documents/Language") == false)
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Documents");
                Directory.CreateDirectory(Application.persistentDataPath + "/Documents/Language");
            }

            return Application.persistentDataPath + "/Documents/Language";
        }
    }

    public static string Get(string key)
    {
        // Throws KeyNotFoundException for a key the loaded language does not contain.
        return LanguageElements[key]; 
    }

    public static void InitializeLanguage()
    {
        string systemLanguage = null;
        // Languages is still empty on the first call, so Contains is false there and English is
        // chosen whatever the device language is.
        if (Languages.Contains(Application.systemLanguage.ToString())) 
        {
            systemLanguage = Application.systemLanguage.ToString();
        }
        else
        {
            systemLanguage = SystemLanguage.English.ToString();
        }
   
        // Once Languages holds names, this method loads nothing.
        if (Languages.Count == 0)
        {
            // Stored files are matched by exact file name, which is the language name such as
            // English.
            SelectedLanguage = Directory.GetFiles(FileLocation).Select(Path.GetFileName).Contains(systemLanguage) == false 
                ? ((TextAsset) Resources.Load("DefaultLanguage/English")).text.FromJsonString<Language>()
                : (FileLocation + "/" + systemLanguage).FromJson<Language>();
            CreateDictionary(SelectedLanguage);
            UpdateLanguage();
        }
    }

    /// <summary>
    /// Requests the language list; the language is chosen when the list arrives.
    /// </summary>
    public static void UpdateLanguage()
    {
        LoadLanguages();
    }

    public static void CheckForUpdates(string key)
    {
        NetworkManager.GET(GetVersionCheckURL(key), OnCheckForUpdatesResult, key);
    }

    private static void OnCheckForUpdatesResult(bool success, WWW result, object[] holder)
    {
        if (success)
        {
            long onlineVersion = 0;
            if (long.TryParse(result.text, out onlineVersion) == false)
            {
                return;
            }

            // Compared with whatever SelectedLanguage is when the reply arrives, which may still
            // be the earlier set if a download started by LoadLanguage has not finished.
            if (long.Parse(SelectedLanguage.Version) >= onlineVersion)
            {
                return;
            }

            // The language key travels in holder[0] so that OnLanguageResult knows which file name
            // to write.
            NetworkManager.GET(DownloadLanguageURL((string) holder[0]), OnLanguageResult, holder[0]);
        }
    }

    private static void OnLanguageResult(bool success, WWW result, object[] holder)
    {
        if (success == false)
        {
            return;
        }

        // Stored under the language name, so LoadLanguage and the offline path find it on later
        // runs.
        File.WriteAllText(FileLocation + "/" + (string)holder[0], result.text);

        var language = (FileLocation + "/" + (string)holder[0]).FromJson<Language>();
        CreateDictionary(language);
        SelectedLanguage = language;
    }

    public static string GetVersionCheckURL(string key)
    {
        return "http://games.example/games/version.php?game=" + 
               ComponentSettings.Instance.Target.SharedBundleIdentifier
            + "&language=" + key;
    }

    public static string GetLanguagesURL()
    {
        return "http://games.example/games/version.php?gamelanguages=" + ComponentSettings.Instance.Target.SharedBundleIdentifier;
    }

    public static string DownloadLanguageURL(string key)
    {
        return "http://games.example/games/version.php?game=" + 
                ComponentSettings.Instance.Target.SharedBundleIdentifier
                + "&language=" + key + "&download=1";
    }

    public static void LoadLanguage(string key)
    {
        if (NetworkManager.IsInternetAvailable())
        {
            Debug.Log("checkinternetconnections");
            // Online, a language with no local file is downloaded and applied when the response
            // arrives; otherwise the stored file is used and no download starts here.
            if (Directory.GetFiles(FileLocation).Select(Path.GetFileName).Contains(key) == false)
            {
                NetworkManager.GET(DownloadLanguageURL(key), OnLanguageResult, key);
            }
            else
            {
                SelectedLanguage = (FileLocation + "/" + key).FromJson<Language>();
                CreateDictionary(SelectedLanguage);
            }
            Debug.Log("fromxml");
        }
        else 
        {
            Language language;
            if (Directory.GetFiles(FileLocation).Select(Path.GetFileName).Contains(key))
            {
                language = (FileLocation + "/" + key).FromJson<Language>();
                Debug.Log("fromxml2");
            }
            else
            {
                // The offline fallback order is the requested language file, then a stored English
                // file, then the bundled English resource.
                language = Directory.GetFiles(FileLocation).Select(Path.GetFileName).Contains(SystemLanguage.English.ToString()) == false
                    ? ((TextAsset) Resources.Load("DefaultLanguage/English")).text.FromJsonString<Language>()
                    : (FileLocation + "/" + SystemLanguage.English.ToString()).FromJson<Language>();
                Debug.Log("fromxml3");
            }
            CreateDictionary(language);
            SelectedLanguage = language;
        }
    }

    public static void LoadLanguages()
    {
        NetworkManager.GET(GetLanguagesURL(), OnLanguagesLoaded);
    }

    private static void OnLanguagesLoaded(bool success, WWW result)
    {
        Languages.Clear();
        if (success)
        {
            // The server list has one name per line; "English\nGerman\n" yields English and
            // German, and empty lines are dropped.
            Languages.AddRange(result.text.Split(new[] {"\n"}, System.StringSplitOptions.RemoveEmptyEntries));
        }
        else
        {
            // Without a response, the names of the files already stored act as the list of
            // available languages.
            Languages.AddRange(Directory.GetFiles(FileLocation).Select(Path.GetFileName));
        }

        string systemLanguage = null;

        if (Languages.Contains(Application.systemLanguage.ToString()))
        {
            systemLanguage = Application.systemLanguage.ToString();
        }
        else
        {
            systemLanguage = SystemLanguage.English.ToString();
        }

        Debug.Log("loadlanguage");
        LoadLanguage(systemLanguage);

        // The version check starts right after LoadLanguage, without waiting for any download that
        // call began.
        CheckForUpdates(systemLanguage);

		Debug.Log("Language loaded: " + systemLanguage);
    }

    private static void CreateDictionary(Language language)
    {
        languageElements.Clear();

        foreach (var e in language.Entries)
        {
            // Add throws on a key that appears twice in the entries; the earlier Clear keeps keys
            // from the previous language from lingering.
            languageElements.Add(e.Key, e.Value);
            Debug.Log(e.Key + " " + e.Value);
            Debug.Log(FileLocation);
        }
    }
}
