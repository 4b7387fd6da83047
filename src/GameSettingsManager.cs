/*
 * Loads key/value game settings from a stored JSON file or, when none exists, from a bundled
 * default. It sorts the entries into typed lookup tables according to the form of each value.
 * After loading, it requests a fresh copy and a version number from the server. A downloaded copy
 * is written to disk, read back and replaces the tables, and the version check starts another
 * download only when the server number is higher than the loaded Version. The Get methods load the
 * settings on first use.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using RalroRo.Extensions;
using RalroRo.Helpers;
using RalroRo.Settings.Component;
using UnityEngine;

public class GameSettingsManager : DataManager
{
    private static readonly Dictionary<string, string> gameSettingsElementsString = new Dictionary<string, string>();

    private static readonly Dictionary<string, float> gameSettingsElementsFloat = new Dictionary<string, float>();
    private static readonly Dictionary<string, int> gameSettingsElementsInt = new Dictionary<string, int>();

    private static readonly Dictionary<string, bool> gameSettingsElementsBoolean = new Dictionary<string, bool>();

    public static GameSettings SelectedGameSettings;

    /// <summary>
    /// Creates the settings directory under persistentDataPath on each read if it is missing, so
    /// callers can write to the returned path directly.
    /// </summary>
    private static string FileLocation
    {
        get
        {
            if (Directory.Exists(Application.persistentDataPath + "/Documents/GameSettings") == false)
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Documents/GameSettings");
            }

            return Application.persistentDataPath + "/Documents/GameSettings";
        }
    }

    public static float GetFloat(string key)
    {
        if (SelectedGameSettings == null)
        {
            InitializeGameSettings();
        }

        // The indexer throws KeyNotFoundException when the key is absent or its value was sorted
        // into another table, for example a key holding "true" read with GetFloat.
        return gameSettingsElementsFloat[key];
    }

    public static int GetInt(string key)
    {
        if (SelectedGameSettings == null)
        {
            InitializeGameSettings();
        }

        return gameSettingsElementsInt[key];
    }

    public static bool GetBoolean(string key)
    {
        if (SelectedGameSettings == null)
        {
            InitializeGameSettings();
        }

        return gameSettingsElementsBoolean[key];
    }

    public static string GetString(string key)
    {
        if (SelectedGameSettings == null)
        {
            InitializeGameSettings();
        }

        return gameSettingsElementsString[key];
    }

    public static void InitializeGameSettings()
    {
        // The test matches any file whose full path contains "settings"; when none does, the
        // bundled DefaultGameSettings resource is parsed, otherwise the stored file is read.
        SelectedGameSettings = Directory.GetFiles(FileLocation).Any(item => item.Contains("settings")) == false
            ? ((TextAsset)Resources.Load("DefaultGameSettings/settings")).text.FromJsonString<GameSettings>()
            : (FileLocation + "/settings").FromJson<GameSettings>();

        CreateDictionary(SelectedGameSettings);
        // The network refresh starts after the tables are built from local data, so Get calls work
        // before any response arrives.
        UpdateGameSettings();
    }

    public static void UpdateGameSettings()
    {
        NetworkManager.GET(DownloadGameSettingsURL(), OnGameSettingsLoaded);
        NetworkManager.GET(GetVersionCheckURL(), OnVersionCheck);
    }

    private static void OnGameSettingsLoaded(bool success, WWW result)
    {
        if (success)
        {
            // The response is saved before it is parsed, so a later InitializeGameSettings reads
            // this copy even without a connection.
            File.WriteAllText(FileLocation + "/settings", result.text);
            SelectedGameSettings = (FileLocation + "/settings").FromJson<GameSettings>();

            CreateDictionary(SelectedGameSettings);
        }
        else if (Directory.GetFiles(FileLocation).Any(item => item.Contains("settings")))
        {
            SelectedGameSettings = (FileLocation + "/settings").FromJson<GameSettings>();
            CreateDictionary(SelectedGameSettings);
        }
        else
        {
            Debug.LogError("Game Settings not found!");
        }
    }

    private static void OnVersionCheck(bool success, WWW result)
    {
        if (success)
        {
            long onlineVersion;
            if (long.TryParse(result.text, out onlineVersion) == false)
            {
                return;
            }

            // Version must hold a whole number: with local 3 and server 4 a new download starts,
            // and with local 4 and server 4 nothing happens. A server reply that does not parse is
            // ignored.
            if (long.Parse(SelectedGameSettings.Version) >= onlineVersion)
            {
                return;
            }

            NetworkManager.GET(DownloadGameSettingsURL(), OnGameSettingsLoaded);
        }
    }

    public static string GetVersionCheckURL()
    {
        return "http://games.example/games/version.php?operation=GetGameSettingsVersion&gid=" +
               ComponentSettings.Instance.Target.SharedBundleIdentifier;
    }

    public static string DownloadGameSettingsURL()
    {
        return "http://games.example/games/version.php?operation=DownloadGameSettings&gid=" +
               ComponentSettings.Instance.Target.SharedBundleIdentifier;
    }

    private static void CreateDictionary(GameSettings gameSettings)
    {
        // All four tables are emptied first so a reload keeps no keys from the previous settings;
        // Add throws ArgumentException if a key appears twice in Entries.
        gameSettingsElementsBoolean.Clear();
        gameSettingsElementsFloat.Clear();
        gameSettingsElementsString.Clear();
        gameSettingsElementsInt.Clear();

        foreach (GameSettingsEntry e in gameSettings.Entries)
        {
            // Only the exact lowercase strings true and false become booleans; "True" also fails
            // the float parse and goes to the string table.
            switch (e.Value)
            {
                case "true":
                    gameSettingsElementsBoolean.Add(e.Key, true);
                    break;
                case "false":
                    {
                        gameSettingsElementsBoolean.Add(e.Key, false);
                        break;
                    }
                default:
                {
                    float floatvalue;
                    if (float.TryParse(e.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatvalue))
                    {
                        gameSettingsElementsFloat.Add(e.Key, floatvalue);
                        // Whole-number floats are also stored as ints: "3" goes to both tables,
                        // "2.5" only to the float table, and "1e3" to both as 1000.
                        if (floatvalue % 1 == 0) gameSettingsElementsInt.Add(e.Key, (int)floatvalue);
                    }
                    else
                    {
                        gameSettingsElementsString.Add(e.Key, e.Value);
                    }
                    break;
                }
            }
        }
    }
}
