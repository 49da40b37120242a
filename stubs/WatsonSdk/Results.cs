// Stand-in for the result types of IBM.Watson.NaturalLanguageUnderstanding.v1.Model (the IBM Watson Natural
// Language Understanding SDK, not served here): the fields of the service's answer that the engine reads.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IBM.Watson.NaturalLanguageUnderstanding.v1.Model
{
    /// <summary>
    /// The answer of /v1/analyze; a feature that was not requested stays null.
    /// </summary>
    public class AnalysisResults
    {
        /// <summary>
        /// Only the fields below are mapped, so the usage, language and syntax parts of an answer
        /// are dropped; the SDK's AnalysisResults also carries Usage, Language and Syntax, among
        /// others.
        /// </summary>
        public string AnalyzedText { get; set; }
        public List<CategoriesResult> Categories { get; set; }
        public List<ConceptsResult> Concepts { get; set; }
        public EmotionResult Emotion { get; set; }
        public List<EntitiesResult> Entities { get; set; }
        public List<KeywordsResult> Keywords { get; set; }
        public List<RelationsResult> Relations { get; set; }
        public List<SemanticRolesResult> SemanticRoles { get; set; }
        public SentimentResult Sentiment { get; set; }
    }

    public class CategoriesResult
    {
        public string Label { get; set; }
        public double? Score { get; set; }
        public CategoriesResultExplanation Explanation { get; set; }
    }

    public class CategoriesResultExplanation
    {
        public List<CategoriesRelevantText> RelevantText { get; set; }
    }

    public class CategoriesRelevantText
    {
        public string Text { get; set; }
    }

    public class ConceptsResult
    {
        public string Text { get; set; }
        public double? Relevance { get; set; }
        public string DbpediaResource { get; set; }
    }

    public class EmotionResult
    {
        /// <summary>
        /// Only the document scores are kept; the SDK's EmotionResult also holds results for each
        /// target.
        /// </summary>
        public DocumentEmotionResults Document { get; set; }
    }

    public class DocumentEmotionResults
    {
        public EmotionScores Emotion { get; set; }
    }

    /// <summary>
    /// Emotion scores between 0 and 1.
    /// </summary>
    public class EmotionScores
    {
        public double? Anger { get; set; }
        public double? Disgust { get; set; }
        public double? Fear { get; set; }
        public double? Joy { get; set; }
        public double? Sadness { get; set; }
    }

    public class SentimentResult
    {
        public DocumentSentimentResults Document { get; set; }
    }

    public class DocumentSentimentResults
    {
        /// <summary>
        /// The service's label is dropped here; the SDK's DocumentSentimentResults holds Label
        /// beside Score.
        /// </summary>
        public double? Score { get; set; }
    }

    /// <summary>
    /// A sentiment score between -1 and 1.
    /// </summary>
    public class FeatureSentimentResults
    {
        public double? Score { get; set; }
    }

    public class EntitiesResult
    {
        public string Type { get; set; }
        public string Text { get; set; }
        public double? Relevance { get; set; }
        public double? Confidence { get; set; }
        public long? Count { get; set; }
        public List<EntityMention> Mentions { get; set; }
        public EmotionScores Emotion { get; set; }
        public FeatureSentimentResults Sentiment { get; set; }
        public DisambiguationResult Disambiguation { get; set; }
    }

    public class EntityMention
    {
        public string Text { get; set; }
        public List<long?> Location { get; set; }
        public double? Confidence { get; set; }
    }

    public class DisambiguationResult
    {
        public string Name { get; set; }
        public string DbpediaResource { get; set; }
        public List<string> Subtype { get; set; }
    }

    public class KeywordsResult
    {
        public string Text { get; set; }
        public long? Count { get; set; }
        public double? Relevance { get; set; }
        public EmotionScores Emotion { get; set; }
        public FeatureSentimentResults Sentiment { get; set; }
    }

    public class RelationsResult
    {
        public double? Score { get; set; }
        public string Sentence { get; set; }
        public string Type { get; set; }
        public List<RelationArgument> Arguments { get; set; }
    }

    public class RelationArgument
    {
        public string Text { get; set; }
        public List<long?> Location { get; set; }
        public List<RelationEntity> Entities { get; set; }
    }

    public class RelationEntity
    {
        public string Text { get; set; }
        public string Type { get; set; }
    }

    public class SemanticRolesResult
    {
        public string Sentence { get; set; }
        public SemanticRolesResultSubject Subject { get; set; }
        public SemanticRolesResultAction Action { get; set; }

        [JsonProperty("object")]
        public SemanticRolesResultObject _Object { get; set; }
    }

    public class SemanticRolesResultSubject
    {
        public string Text { get; set; }
        public List<SemanticRolesEntity> Entities { get; set; }
        public List<SemanticRolesKeyword> Keywords { get; set; }
    }

    public class SemanticRolesResultAction
    {
        public string Text { get; set; }
        public string Normalized { get; set; }
        public SemanticRolesVerb Verb { get; set; }
    }

    public class SemanticRolesVerb
    {
        public string Text { get; set; }
        public string Tense { get; set; }
    }

    public class SemanticRolesResultObject
    {
        public string Text { get; set; }
        public List<SemanticRolesKeyword> Keywords { get; set; }
    }

    public class SemanticRolesEntity
    {
        public string Type { get; set; }
        public string Text { get; set; }
    }

    public class SemanticRolesKeyword
    {
        public string Text { get; set; }
    }
}
