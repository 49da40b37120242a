using System;
using Evrovel.CognitiveEngine;
using Newtonsoft.Json;

namespace Evrovel.Examples.AnalyzeNote
{
    /// <summary>
    /// Does what a caller of the library does: analyses a note (the arguments, or standard input)
    /// with every feature on, prints the session as JSON, then the entities it mentions and the
    /// titles of their assertions.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var note = args.Length > 0 ? string.Join(" ", args) : Console.In.ReadToEnd();
            var engine = new CognitiveAnalysisEngine(new ConsoleLogger());
            var session = engine.Analyze(note, categories: true, concepts: true, emotion: true, entities: true,
                keywords: true, relations: true, semanticRoles: true, sentiment: true, syntax: true);
            if (session == null)
            {
                Console.Error.WriteLine("The analysis failed; see the log above.");
                return 1;
            }

            Console.WriteLine(JsonConvert.SerializeObject(session, Formatting.Indented));

            engine.DetectEntitiesAndAssertions(session);
            foreach (var entity in session.MentionedEntities)
            {
                Console.WriteLine(entity);
                foreach (var assertion in entity.Assertions)
                {
                    Console.WriteLine("  " + assertion.Title);
                }
            }
            return 0;
        }

        /// <summary>
        /// Writes the engine's log to standard error, so standard output holds only the JSON.
        /// </summary>
        private class ConsoleLogger : ILogger
        {
            public void LogException(Exception loggedException, string message = "", string callerName = "") => Console.Error.WriteLine($"error {callerName}: {message} {loggedException}");

            public void LogWarning(string message, string callerName = "") => Console.Error.WriteLine($"warning {callerName}: {message}");

            public void LogInfo(string message, string callerName = "") => Console.Error.WriteLine($"info {callerName}: {message}");

            public void Breadcrumb(Func<string> parameters = null, string callerName = "") => Console.Error.WriteLine($"breadcrumb {callerName}: {parameters?.Invoke()}");
        }
    }
}
