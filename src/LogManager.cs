/*
 * Gates debug logging by category flags. Enabled(type) is true only when LogEnabled is set and
 * Type contains every bit of type; with Type as All, any mix of the four flags passes. Since
 * LogEnabled is false, every check returns false.
 */
using UnityEngine;

public static class LogManager
{
    [System.Flags]
    public enum LogType
    {
        Null = 0,
        All = 0xFFFFFF,
        Event = 1 << 0,
        Network = 1 << 1,
        Session = 1 << 2,
        ApplicationState = 1 << 3,
    }

    private const bool LogEnabled = false;


    public const LogType Type = LogType.All;

    public static bool Enabled()
    {
        return LogEnabled;
    }

    public static bool Enabled(LogType type)
    {
        return LogEnabled && (Type & type) == type;
    }

    public static void LogTest()
    {
        if (Enabled (LogType.All))
            Debug.Log ("Log enabled");

        if (Enabled (LogType.Event))
            Debug.Log ("LogEvent enabled");

        if (Enabled (LogType.Network))
            Debug.Log ("LogNetwork enabled");
    }
}
