using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests' host: a fresh engine, data folder and game state per test, frames, clicks, and the
/// server stand-in that the game's HTTP reaches as its proxy.
/// </summary>
public static class World
{
    private static GameServer.Server server;
    private static string folder;

    /// <summary>
    /// Empties the engine, the game's static caches and the Facebook stand-in; a new data folder
    /// in place of the last one, or the same one for a restart on the same device.
    /// </summary>
    public static void Reset(bool keepData = false)
    {
        EngineHost.Reset();
        if (!keepData)
        {
            if (folder != null && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
        }
        EngineHost.PersistentDataPath = folder;
        FB.HostReset();
        Clear(typeof(StorageManager), "data");
        Set(typeof(SessionManager), "sessionEnd", null);
        Set(typeof(SessionManager), "sessionHistory", null);
        Clear(typeof(PopUpWindow), "Windows");
        NetworkManager.Requests.Clear();
        LanguageManager.Languages.Clear();
        Clear(typeof(LanguageManager), "languageElements");
        LanguageManager.SelectedLanguage = null;
        GameSettingsManager.SelectedGameSettings = null;
        LoginManager.userid = null;
        GameManager.isPaused = false;
        foreach (Type type in typeof(GameControl).Assembly.GetTypes())
        {
            Prune(type);
        }
    }

    /// <summary>
    /// Builds the example's scene and runs its first half second (Start; buttons take input from
    /// then on, as at an app start).
    /// </summary>
    public static void Scene()
    {
        Reset();
        global::Scene.Build();
        Frames(16);
    }

    /// <summary>
    /// A new server stand-in for this test, which the game's requests reach through the proxy.
    /// </summary>
    public static GameServer.Server Server()
    {
        if (server != null)
        {
            server.Dispose();
        }
        server = GameServer.Server.Start(0);
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        return server;
    }

    public static void Frames(int count, float deltaTime = 1f / 30f)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.RunFrame(deltaTime);
        }
    }

    /// <summary>
    /// Runs frames in real time until the condition holds; false when it does not within the time.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds = 10f)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end)
            {
                return false;
            }
            Thread.Sleep(10);
            EngineHost.RunFrame(1f / 30f);
        }
        return true;
    }

    /// <summary>
    /// Presses and releases the mouse at a screen point, then lets a button's pop animation end.
    /// </summary>
    public static void Click(float x, float y)
    {
        EngineHost.SetMouse(x, y, true);
        Frames(1);
        EngineHost.SetMouse(x, y, false);
        Frames(16);
    }

    /// <summary>
    /// Centre of an element's hit area.
    /// </summary>
    public static Vector2 Centre(CyriTiaGUIBase element)
    {
        Rect r = element is CyriTiaGUILabel ? ((CyriTiaGUILabel)element).CalculatePosition() : ((CyriTiaGUISprite)element).Position;
        return new Vector2(r.x + r.width / 2f, r.y + r.height / 2f);
    }

    public static void Click(CyriTiaGUIBase element)
    {
        Vector2 c = Centre(element);
        Click(c.x, c.y);
    }

    public static object Get(Type type, string field)
    {
        return type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
    }

    private static void Set(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    private static void Clear(Type type, string field)
    {
        object value = Get(type, field);
        if (value is IDictionary)
        {
            ((IDictionary)value).Clear();
        }
        else
        {
            ((IList)value).Clear();
        }
    }

    /// <summary>
    /// Drops handlers of destroyed objects from the game's static events, as a reloaded process
    /// would not have them.
    /// </summary>
    private static void Prune(Type type)
    {
        if (type.IsGenericTypeDefinition)
        {
            return;
        }
        foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
        {
            Delegate d = typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsLiteral ? field.GetValue(null) as Delegate : null;
            if (d == null)
            {
                continue;
            }
            Delegate[] kept = d.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object) || (UnityEngine.Object)h.Target != null).ToArray();
            if (kept.Length != d.GetInvocationList().Length && !field.IsInitOnly)
            {
                field.SetValue(null, Delegate.Combine(kept));
            }
        }
    }
}
