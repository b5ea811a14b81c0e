/*
 * Turns logging off: every method below has an empty body, so calls that bind to this class do
 * nothing.
 */
using UnityEngine;

public static class Debug
{
    public static void Log(object message)
    {
    }

    public static void LogError(object message)
    {
    }

    public static void LogWarning(object message)
    {
    }

    public static void ClearDeveloperConsole()
    {
    }

    public static void Break()
    {
    }
}
