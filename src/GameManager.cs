/*
 * Keeps a pause flag and the time scale to restore in static fields. Level loads and bullet time
 * run as coroutines on the shared CoroutineHandler, so static callers need no MonoBehaviour of
 * their own. Pause and BulletTimeEnumerator both store Time.timeScale in timeScaleBefore, so
 * whichever ran last decides what is restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameManager : MonoBehaviour
{
    public static bool isPaused;

    public static float timeScaleBefore = 1f;

    public static void Pause()
    {
        // A second Pause while paused returns early, so timeScaleBefore keeps the value from
        // before the first Pause.
        if (isPaused)
        {
            return;
        }

        timeScaleBefore = Time.timeScale;
        isPaused = true;
        Time.timeScale = 0;
    }

    public static void Resume()
    {
        if (!isPaused)
        {
            return;
        }

        isPaused = false;
        Time.timeScale = timeScaleBefore;
    }

    public static void LoadLevel(string name,float waitTime = 0)
    {
        RalroRoSingleton<CoroutineHandler>.Instance.StartCoroutine(LoadLevelEnumerator(name,waitTime));
    }

    public static IEnumerator LoadLevelEnumerator(string name, float waitTime)
    {
        // WaitForSeconds counts scaled time, so the delay stretches or stops with Time.timeScale.
        yield return new WaitForSeconds(waitTime);

        Application.LoadLevel(name);
        Resources.UnloadUnusedAssets();
    }

    public static void BulletTime(float scale, float duration)
    {
        RalroRoSingleton<CoroutineHandler>.Instance.StartCoroutine(BulletTimeEnumerator(scale, duration));
    }

    public static IEnumerator BulletTimeEnumerator(float scale, float duration)
    {
        if (scale <= 0)
        {
            Debug.LogError("BulletTime time scale cannot be 0");
        }

        timeScaleBefore = Time.timeScale;
        Time.timeScale = scale;

        // WaitForSeconds uses scaled time, so multiplying by scale makes the wait last duration
        // real seconds: scale 0.5 and duration 2 wait 1 scaled second, which takes 2 real seconds.
        yield return new WaitForSeconds(duration*scale);

        Time.timeScale = timeScaleBefore;
    }
}
public class GameSettings
{
    public string Version;

    public List<GameSettingsEntry> Entries = new List<GameSettingsEntry>();
}

public class GameSettingsEntry
{
    public string Key;
    public string Value;
}
