/*
 * Checks two input rules of CognitiveAnalysisEngine: text made only of line breaks throws
 * ArgumentException, and a call with no feature flags returns a session whose lists are empty and
 * whose scores are null.
 */
using System;
using Evrovel.CognitiveEngine;
using Xunit;

namespace Evrovel.Tests
{
    public class WatsonEngineRulesTests
    {
        [Fact]
        public void LineBreaksAreRejectedAndNoFeatureSendsNoRequest()
        {
            var logger = new RecordingLogger();
            var engine = new CognitiveAnalysisEngine(logger);

            Assert.Throws<ArgumentException>(() => engine.Analyze("\n\n\r\r", entities: true));

            var session = engine.Analyze("Anna lives in Paris.");

            Assert.NotNull(session);
            Assert.Empty(session.Entities);
            Assert.Empty(session.Keywords);
            Assert.Empty(session.Relations);
            Assert.Null(session.Sentiment);
            Assert.Null(session.Joy);
            // The recorded log lines show that the engine stopped before starting analysis: the
            // no-features message must appear and the start message must not.
            Assert.Contains(logger.Lines, l => l.Contains("did not request any features"));
            Assert.DoesNotContain(logger.Lines, l => l.Contains("Starting Watson analysis"));
        }
    }
}
