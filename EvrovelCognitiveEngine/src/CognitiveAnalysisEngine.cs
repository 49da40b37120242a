/*
 * Runs one text through the Watson analysis wrapper and turns what comes back into a
 * ClientSession. As a separate step, it then resolves the entities and assertions in that session.
 * The constructor must come first, because it installs the logger used by every static Logger call
 * and builds the two detectors with their thresholds. Analyze copies each non-empty result list
 * into the session in RawData form and scales emotion and sentiment to integers.
 * DetectEntitiesAndAssertions then fills MentionedEntities and runs the relation processors over
 * it.
 */
using System.Linq;
using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;

namespace Evrovel.CognitiveEngine
{
    /// <summary>
    ///This class coordinates the different IBM analysis methods. It handles the calls
    /// and puts the results into the forms that we store.
    /// </summary>
    public class CognitiveAnalysisEngine
    {
        /// <summary>
        /// Entities and relations below this Confidence, on the same 0..100 scale, are skipped.
        /// </summary>
        public const int EntityConfidenceThreshold = 50;

        /// <summary>
        /// Relations below this Confidence, on the same 0..100 scale, make no assertion.
        /// </summary>
        public const int AssertionConfidenceThreshold = 50;

        private readonly WatsonEngine _watsonEngine;
        private readonly EntityDetector _entityDetector;
        private readonly AssertionDetector _assertionDetector;

        public CognitiveAnalysisEngine(ILogger logger)
        {
            // Logger is static, so the logger given here serves every instance; a null logger
            // throws before anything else is built.
            Logger.Initialize(logger);
            _watsonEngine = new WatsonEngine();
            _entityDetector = new EntityDetector(EntityConfidenceThreshold);
            // The int constant widens to the detector's double threshold.
            _assertionDetector = new AssertionDetector(AssertionConfidenceThreshold);
        }

        /// <summary>
        /// Fills MentionedEntities of a session that Analyze returned or that was read back from
        /// JSON, then adds the assertions that its relations make about them.
        /// </summary>
        public void DetectEntitiesAndAssertions(ClientSession sessionNotes)
        {
            // Entities come first, so relation processors receive a session whose
            // MentionedEntities is already filled, including the Myself entry.
            _entityDetector.DetectEntities(sessionNotes);
            _assertionDetector.DetectRelationships(sessionNotes);
        }

        public ClientSession Analyze(
            string conversation,
            bool categories = false,
            bool concepts = false,
            bool emotion = false,
            bool entities = false,
            bool keywords = false,
            bool relations = false,
            bool semanticRoles = false,
            bool sentiment = false,
            bool syntax = false)
        {
            // The lambda is handed over unevaluated and lists the nine flags in parameter order.
            Logger.Breadcrumb(() => $"{categories} {concepts} {emotion} {entities} {keywords} {relations} {semanticRoles} {sentiment} {syntax}");
            // Only analysis fields are filled below; id, account, title, notes, duration and
            // timestamp keep their defaults.
            var sessionNotes = new ClientSession();

            # region -- Get results

            var analysisResults = _watsonEngine.Analyze(
                conversation,
                categories: categories,
                concepts: concepts,
                emotion: emotion,
                entities: entities,
                keywords: keywords,
                relations: relations,
                semanticRoles: semanticRoles,
                sentiment: sentiment,
                syntax: syntax);

            // A null result from the wrapper makes Analyze itself return null, so callers must
            // check for it.
            if (analysisResults == null)
            {
                Logger.LogInfo("Analysis results were null");
                return null;
            }

            #endregion Make the call.

            #region -- Add to output

            // A missing list gives a null Count, and null > 0 is false. So absent and empty lists
            // are both skipped, and the session's array stays empty.
            if (analysisResults.Categories?.Count > 0)
            {
                sessionNotes.AddCategories(analysisResults.Categories.Select(c => new RawData.Category(c)));
            }

            if (analysisResults.Concepts?.Count > 0)
            {
                sessionNotes.AddConcepts(analysisResults.Concepts.Select(c => new RawData.Concept(c)));
            }

            if (analysisResults.Relations?.Count > 0)
            {
                sessionNotes.AddRelations(analysisResults.Relations.Select(r => new RawData.Relation(r)));
            }

            if (analysisResults.Keywords?.Count > 0)
            {
                sessionNotes.AddKeywords(analysisResults.Keywords.Select(k => new RawData.Keyword(k)));
            }

            if (analysisResults.SemanticRoles?.Count > 0)
            {
                sessionNotes.AddSemanticRoles(analysisResults.SemanticRoles.Select(s => new RawData.SemanticRole(s)));
            }

            if (analysisResults.Entities?.Count > 0)
            {
                sessionNotes.AddEntities(analysisResults.Entities.Select(e => new RawData.RawEntity(e)));
            }

            #endregion Add to output

            #region Emotions

            // Each emotion is a nullable double times 100, cast to int?. A null score stays null,
            // and 0.731 becomes 73 by truncation.
            if (analysisResults.Emotion?.Document != null)
            {
                sessionNotes.Anger = (int?)(analysisResults?.Emotion.Document.Emotion.Anger * 100);
                sessionNotes.Disgust = (int?)(analysisResults?.Emotion.Document.Emotion.Disgust * 100);
                sessionNotes.Fear = (int?)(analysisResults?.Emotion.Document.Emotion.Fear * 100);
                sessionNotes.Joy = (int?)(analysisResults?.Emotion.Document.Emotion.Joy * 100);
                sessionNotes.Sadness = (int?)(analysisResults?.Emotion.Document.Emotion.Sadness * 100);
            }

            #endregion Emotions

            #region Sentiment
            if (analysisResults.Sentiment?.Document != null)
            {
                sessionNotes.Sentiment = (int?)(analysisResults?.Sentiment.Document.Score * 100);
            }

            #endregion Sentiment

            return sessionNotes;

        }

    }
}
