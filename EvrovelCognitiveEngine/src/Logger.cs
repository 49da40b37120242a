/*
 * Static front for a single ILogger: Initialize stores it, and every other method forwards its
 * arguments unchanged. The compiler fills callerName with the calling member's name. Initialize
 * must run first; before it, _logger is null and any call throws NullReferenceException.
 */
using System;
using System.Runtime.CompilerServices;

namespace Evrovel.CognitiveEngine
{
    /// <summary>
    /// A default logging mechanism that can be built upon later
    /// </summary>
    internal static class Logger
    {
        private static ILogger _logger;

        public static void Initialize(ILogger logger)
        {
            // A second call replaces the logger for all callers.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public static void Breadcrumb(Func<string> parameters = null, [CallerMemberName] string callerName = "")
        {
            _logger.Breadcrumb(parameters, callerName);
        }

        public static void LogException(Exception loggedException, string message = "", [CallerMemberName] string callerName = "")
        {
            _logger.LogException(loggedException, message, callerName);
        }

        public static void LogInfo(string message, [CallerMemberName] string callerName = "")
        {
            _logger.LogInfo(message, callerName);
        }

        public static void LogWarning(string message, [CallerMemberName] string callerName = "")
        {
            _logger.LogWarning(message, callerName);
        }
    }
}
