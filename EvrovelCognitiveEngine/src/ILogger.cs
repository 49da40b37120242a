/*
 * Logging contract for exceptions, warnings, info messages and breadcrumbs, each with an optional
 * caller name.
 */
using System;

namespace Evrovel.CognitiveEngine
{
    public interface ILogger
    {
        void LogException(Exception loggedException, string message = "", string callerName = "");
        void LogWarning(string message, string callerName = "");
        void LogInfo(string message, string callerName = "");
        /// <summary>
        /// Takes a function, so an implementation can build the parameter text only when it needs
        /// it.
        /// </summary>
        void Breadcrumb(Func<string> parameters = null, string callerName = "");
    }
}
