/*
 * Checks that CognitiveAnalysisEngine.Analyze turns a note into a ClientSession of raw results. It
 * also checks how Analyze behaves on a too-short note and when the service never answers. Both
 * tests call WatsonServiceHost.PointEngineAtStandIn before analysing. The second test then moves
 * the service address through an environment variable, so the tests share state held by the
 * process.
 */
using System;
using System.Linq;
using Evrovel.CognitiveEngine;
using Xunit;

namespace Evrovel.Tests
{
    public class AnalyzeNoteTests
    {
        /// <summary>
        /// Builds a fresh engine with its own RecordingLogger on each call and turns on every
        /// feature, syntax included, so one note fills every result list at once.
        /// </summary>
        private static ClientSession AnalyzeEverything(string note) =>
            new CognitiveAnalysisEngine(new RecordingLogger()).Analyze(note, categories: true, concepts: true, emotion: true,
                entities: true, keywords: true, relations: true, semanticRoles: true, sentiment: true, syntax: true);

        [Fact]
        public void ANoteBecomesASessionOfRawData()
        {
            WatsonServiceHost.PointEngineAtStandIn();

            // The note names Anna twice and Paris twice, which the mention count of 2 and the
            // keyword count of 2 below depend on.
            var session = AnalyzeEverything("I am married to Anna. Anna loves Paris and we are happy. Tom lives in Paris.");

            Assert.Contains(session.Entities, e => e.EntityType == "Person" && e.Text == "Anna" && e.Confidence > 50 && e.Mentions.Length == 2);
            Assert.Contains(session.Entities, e => e.EntityType == "GeopoliticalEntity" && e.Text == "Paris");
            Assert.Contains(session.Keywords, k => k.Text == "Paris" && k.Count == 2 && k.Relevance == 100);
            var spouse = Assert.Single(session.Relations, r => r.ActionType == "spouseOf");
            Assert.Equal(new[] { "I", "Anna" }, spouse.Arguments.Select(a => a.Text));
            Assert.Equal("I am married to Anna.", spouse.Sentence);
            Assert.Contains(session.Relations, r => r.ActionType == "residesIn" && r.TargetType == "GeopoliticalEntity");
            // The verb is expected as "live" although the note says "lives", and the target keeps
            // its preposition.
            Assert.Contains(session.SemanticRoles, s => s.Subject == "Tom" && s.ActionVerb == "live" && s.Target == "in Paris" && s.SubjectEntity == "Tom");
            Assert.Contains(session.Categories, c => c.Label == "/family and parenting" && c.FirstExplanation == "married");
            Assert.Contains(session.Concepts, c => c.Description == "Paris" && c.Dbpedia.EndsWith("/Paris"));
            // Sentiment and emotions are checked as ranges on a 0 to 100 scale rather than as
            // exact values; joy above 50 and sadness below 50 fit a note saying "we are happy".
            Assert.InRange(session.Sentiment.Value, 1, 100);
            Assert.InRange(session.Joy.Value, 51, 100);
            Assert.InRange(session.Sadness.Value, 0, 49);
        }

        [Fact]
        public void ATooShortNoteIsEmptyAndAnUnansweredCallIsNull()
        {
            WatsonServiceHost.PointEngineAtStandIn();
            // Two words count as too short, but the session still comes back: its lists are empty
            // and Sentiment is null, rather than the whole session being null.
            var tooShort = AnalyzeEverything("Hello there");
            Assert.NotNull(tooShort);
            Assert.Empty(tooShort.Entities);
            Assert.Null(tooShort.Sentiment);

            // Points the engine at a port from FreePort, where nothing in this test answers. The
            // call fails, so Analyze returns null and logs an exception line that carries the note
            // text.
            Environment.SetEnvironmentVariable("NATURAL_LANGUAGE_UNDERSTANDING_URL", $"http://127.0.0.1:{WatsonServiceHost.FreePort()}");
            var logger = new RecordingLogger();
            var unanswered = new CognitiveAnalysisEngine(logger).Analyze("Anna lives in Paris.", entities: true);
            Assert.Null(unanswered);
            Assert.Contains(logger.Lines, l => l.StartsWith("exception") && l.Contains("Anna lives in Paris."));
        }
    }
}
