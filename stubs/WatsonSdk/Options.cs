// Stand-in for the option types of IBM.Watson.NaturalLanguageUnderstanding.v1.Model (the IBM Watson Natural
// Language Understanding SDK, not served here); each is sent as the JSON of one requested feature.
using System.Collections.Generic;

namespace IBM.Watson.NaturalLanguageUnderstanding.v1.Model
{
    /// <summary>
    /// The features to analyse; a feature left null is not requested.
    /// </summary>
    public class Features
    {
        /// <summary>
        /// Only these features can be requested; the SDK's Features also offers others, such as
        /// Metadata.
        /// </summary>
        public CategoriesOptions Categories { get; set; }
        public ConceptsOptions Concepts { get; set; }
        public EmotionOptions Emotion { get; set; }
        public EntitiesOptions Entities { get; set; }
        public KeywordsOptions Keywords { get; set; }
        public RelationsOptions Relations { get; set; }
        public SemanticRolesOptions SemanticRoles { get; set; }
        public SentimentOptions Sentiment { get; set; }
        public SyntaxOptions Syntax { get; set; }
    }

    public class CategoriesOptions
    {
        public bool? Explanation { get; set; }
        public long? Limit { get; set; }
    }

    public class ConceptsOptions
    {
        public long? Limit { get; set; }
    }

    public class EmotionOptions
    {
        public bool? Document { get; set; }
        public List<string> Targets { get; set; }
    }

    public class EntitiesOptions
    {
        public long? Limit { get; set; }
        public bool? Mentions { get; set; }
        public bool? Sentiment { get; set; }
        public bool? Emotion { get; set; }
    }

    public class KeywordsOptions
    {
        public long? Limit { get; set; }
        public bool? Sentiment { get; set; }
        public bool? Emotion { get; set; }
    }

    /// <summary>
    /// Empty here, so a relations request carries no options; the SDK's RelationsOptions can name a
    /// custom model.
    /// </summary>
    public class RelationsOptions
    {
    }

    public class SemanticRolesOptions
    {
        public long? Limit { get; set; }
        public bool? Keywords { get; set; }
        public bool? Entities { get; set; }
    }

    public class SentimentOptions
    {
        public bool? Document { get; set; }
        public List<string> Targets { get; set; }
    }

    public class SyntaxOptions
    {
        public bool? Sentences { get; set; }
        public SyntaxOptionsTokens Tokens { get; set; }
    }

    public class SyntaxOptionsTokens
    {
        public bool? Lemma { get; set; }
        public bool? PartOfSpeech { get; set; }
    }
}
