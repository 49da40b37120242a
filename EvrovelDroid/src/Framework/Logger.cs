/*
 * Writes one line per call to standard error, made of the local time, a level, the calling member
 * and the message. Each public method picks a level, builds its message and hands it to Write.
 * CallerMemberName fills the caller's name, so callers never pass it.
 */
using System;
using System.Runtime.CompilerServices;

namespace Evrovel.Framework
{
    /// <summary>
    /// The app's log, written to standard error.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// The message is built only when the breadcrumb is written.
        /// </summary>
        public static void Breadcrumb(Func<string> parameters = null, [CallerMemberName] string callerName = "")
        {
            // With no delegate the message is null, and interpolation prints nothing for it, so
            // the line ends right after "callerName:".
            Write("breadcrumb", callerName, parameters?.Invoke());
        }

        public static void LogException(Exception loggedException, string message = "", [CallerMemberName] string callerName = "", [CallerFilePath] string callerFile = "", bool logDeviceInfo = false)
        {
            // The exception is interpolated through its ToString, so the line carries its type,
            // message and stack trace. The OS version is appended only when logDeviceInfo is true.
            Write("exception", callerName, $"{message} {loggedException}" + (logDeviceInfo ? $" | device: {Environment.OSVersion}" : string.Empty));
        }

        public static void LogInfo(string message, [CallerMemberName] string callerName = "")
        {
            Write("info", callerName, message);
        }

        public static void LogWarning(string message, [CallerMemberName] string callerName = "")
        {
            Write("warning", callerName, message);
        }

        private static void Write(string level, string callerName, string message)
        {
            // DateTime.Now is local time; a line reads, for example, "14:03:07.245 info OnCreate:
            // started".
            Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} {callerName}: {message}");
        }
    }
}
