/*
 * An ILogger for tests that turns each call into one line starting with its kind, then the caller
 * name, so tests can match lines by prefix and content.
 */
using System;
using System.Collections.Generic;
using Evrovel.CognitiveEngine;

namespace Evrovel.Tests
{
    /// <summary>
    /// Keeps every line the engine logs, so a test can read what happened.
    /// </summary>
    public class RecordingLogger : ILogger
    {
        public List<string> Lines { get; } = new List<string>();

        /// <summary>
        /// Exception lines hold both the message and the exception's own Message, so a test can
        /// search for text passed in either.
        /// </summary>
        public void LogException(Exception loggedException, string message = "", string callerName = "") => Lines.Add($"exception {callerName}: {message} {loggedException.Message}");

        public void LogWarning(string message, string callerName = "") => Lines.Add($"warning {callerName}: {message}");

        public void LogInfo(string message, string callerName = "") => Lines.Add($"info {callerName}: {message}");

        /// <summary>
        /// The delegate is invoked only here, and a null one leaves the text after the colon empty.
        /// </summary>
        public void Breadcrumb(Func<string> parameters = null, string callerName = "") => Lines.Add($"breadcrumb {callerName}: {parameters?.Invoke()}");
    }
}
