/*
 * Keeps a stack of GUI panels with click handlers. On each frame with a left mouse press, it calls
 * only the handler of the most recently added panel, passing the mouse position. IsButtonPressed
 * acts as a short debounce window measured in real time.
 */
using System.Collections.Generic;
using RalroRo.Components;
using RalroRo.Extensions;
using UnityEngine;

public class InputManager : RalroRoSingleton<InputManager>
{
    private const float repeatTime = 0.5f; //half a second
    private static float lastButtonTime;

    private readonly List<KeyValuePair<CyriTiaGUIPanel, OnResult>> Entries = new List<KeyValuePair<CyriTiaGUIPanel, OnResult>>();

    public static bool IsButtonPressed
    {
        // True for 0.5 real seconds after the last set to true; realtimeSinceStartup ignores
        // Time.timeScale, so the window also runs while paused. Setting false has no effect.
        get { return (Time.realtimeSinceStartup < (lastButtonTime + repeatTime)); }
        set
        {
            if (value)
            {
                lastButtonTime = Time.realtimeSinceStartup;
            }
        }
    }

    public static void AddToTop(CyriTiaGUIPanel panel, OnResult result)
    {
        RalroRoSingleton<InputManager>.Instance.Entries.Add(new KeyValuePair<CyriTiaGUIPanel, OnResult>(panel,result));
        Analytics.LogScreen(panel.name);
    }

    public static void RemoveLast()
    {
        RalroRoSingleton<InputManager>.Instance.Entries.RemoveLast();
    }

    public static void Remove(CyriTiaGUIPanel panel)
    {
        // Removes every entry for the panel, not only the topmost one.
        RalroRoSingleton<InputManager>.Instance.Entries.RemoveAll(e=>e.Key == panel);
    }

	public void Update()
    {
        if (Input.GetMouseButtonDown(0) && Entries.Count > 0)
        {
            Entries.Last().Value(Entries.Last().Key, Input.mousePosition);
        }
    }


    public delegate void OnResult(CyriTiaGUIPanel panel, Vector2 mousePos);
}
