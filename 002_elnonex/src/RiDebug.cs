/*
 * Routes every game log call to UnityEngine.Debug at the matching level. The Format variants build
 * the text with string.Format before Unity sees it, and LogColor prefixes a bracketed tag in a
 * rich-text color.
 */
using System;

/// <summary>
/// The game's log: hands each message on to UnityEngine.Debug.
/// </summary>
public static class RiDebug
{
    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void LogFormat(string format, params object[] args)
    {
        // Formatting happens here, so a format with unmatched braces or too few args throws
        // FormatException instead of logging.
        UnityEngine.Debug.Log(string.Format(format, args));
    }

    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogWarningFormat(string format, params object[] args)
    {
        UnityEngine.Debug.LogWarning(string.Format(format, args));
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
        UnityEngine.Debug.LogError(message, context);
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        UnityEngine.Debug.LogError(string.Format(format, args));
    }

    public static void LogException(Exception exception)
    {
        UnityEngine.Debug.LogException(exception);
    }

    /// <summary>
    /// Logs the message under a tag; the color is for rich-text consoles.
    /// </summary>
    public static void LogColor(string tag, string color, object message)
    {
        // Example: tag "Net", color "red", message "up" gives "<color=red>[Net]</color> up"; a
        // null message formats as empty.
        UnityEngine.Debug.Log(string.Format("<color={0}>[{1}]</color> {2}", color, tag, message));
    }

    public static void LogColorFormat(string tag, string color, string format, params object[] args)
    {
        // The formatted text goes in as an argument, so braces it contains are not parsed again.
        LogColor(tag, color, string.Format(format, args));
    }

    public static void WebLog(object message)
    {
        UnityEngine.Debug.Log(message);
    }
}
