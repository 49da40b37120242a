using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using Newtonsoft.Json;
using System.Linq;

namespace Evrovel.CognitiveEngine.RawData
{
    /// <summary>
    /// An entity detected in the document, including common entity types such as companies,
    /// people, geographic locations, and products. 
    /// If no entities were found in the text, the entities field is omitted.
    /// </summary>
    public class RawEntity : IContainEmotions
    {
        /// <summary>
        /// Confidence score for the correctness of the entity type. Higher scores indicate greater
        /// confidence.
        /// </summary>
        [JsonProperty(PropertyName = "confidence")]
        public int Confidence { get; set; }

        /// <summary>
        /// Sentiment score of the text as expressed toward the entity (between -1.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "sentiment")]
        public int Sentiment { get; set; }

        /// <summary>
        /// How many times the entity was mentioned in the text.
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public long? Count { get; set; }

        /// <summary>
        /// The name of the entity as it is mentioned in the text.
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        /// <summary>
        /// Relevance score between 0 and 1. Higher scores indicate greater relevance.
        /// </summary>
        [JsonProperty(PropertyName = "relevance")]
        public int Relevance { get; set; }

        /// <summary>
        /// The entity type as defined by Watson (Company, Organization, Location, etc).
        /// </summary>
        [JsonProperty(PropertyName = "entityType")]
        public string EntityType { get; set; }

        /// <summary>
        /// DBpedia resource of the entity.
        /// </summary>
        [JsonProperty(PropertyName = "dbpedia")]
        public string DBPedia { get; set; }

        /// <summary>
        /// Resulting entity name from the disambiguation process.
        /// </summary>
        [JsonProperty(PropertyName = "disambiguation")]
        public string Disambiguation { get; set; }

        /// <summary>
        /// Types as presented in the disambiguation structure.
        /// </summary>
        [JsonProperty(PropertyName = "disambiguationType")]
        public string DisambiguationType { get; set; }

        /// <summary>
        /// Anger emotion score inferred from the entities (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "anger")]
        public int Anger { get; set; }

        /// <summary>
        /// Disgust emotion score inferred from the entities (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "disgust")]
        public int Disgust { get; set; }

        /// <summary>
        /// Fear emotion score inferred from the entities (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "fear")]
        public int Fear { get; set; }

        /// <summary>
        /// Joy emotion score inferred from the entities (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "joy")]
        public int Joy { get; set; }

        /// <summary>
        /// Sadness emotion score inferred from the entities (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "sadness")]
        public int Sadness { get; set; }

        /// <summary>
        /// The list of mentions of this entity in the source.
        /// </summary>
        [JsonProperty(PropertyName = "mentions")]
        public Mention[] Mentions { get; set; }

        public RawEntity()
        {

        }

        /// <summary>
        /// Confidence, emotions, relevance and sentiment are stored as truncated percentages, like
        /// Keyword. Emotion, Sentiment and Mentions must be non-null, which the EntitiesOptions in
        /// WatsonEngine request.
        /// </summary>
        public RawEntity(EntitiesResult e)
        {
            Confidence = (int)(e.Confidence * 100);
            Count = e.Count;
            Text = e.Text;
            EntityType = e.Type;

            // Disambiguation is optional. Without it, DBPedia, Disambiguation and
            // DisambiguationType stay null.
            if (e.Disambiguation != null)
            {
                DBPedia = e.Disambiguation.DbpediaResource;
                Disambiguation = e.Disambiguation.Name;
                if (e.Disambiguation.Subtype != null)
                {
                    // Subtypes are joined with a trailing separator. For example, ["Person",
                    // "Athlete"] becomes "Person | Athlete | ".
                    foreach (string subType in e.Disambiguation.Subtype)
                    {
                        DisambiguationType += subType + " | ";
                    }
                }
            }
            Anger = (int)(e.Emotion.Anger * 100);
            Disgust = (int)(e.Emotion.Disgust * 100);
            Fear = (int)(e.Emotion.Fear * 100);
            Joy = (int)(e.Emotion.Joy * 100);
            Sadness = (int)(e.Emotion.Sadness * 100);
            Relevance = (int)(e.Relevance * 100);
            Sentiment = (int)(e.Sentiment.Score * 100);
            Mentions = e.Mentions.Select(m => new Mention(m)).ToArray();
        }

        /// <summary>
        /// Cache for AllMentions. It is built once on first read, so later changes to Mentions are
        /// not reflected.
        /// </summary>
        private string _allMentions;
        [JsonIgnore]
        public string AllMentions
        {
            get
            {
                if (_allMentions == null)
                {
                    // Each mention text is followed by " | ", including the last one. For example,
                    // "Ann" and "she" give "Ann | she | ".
                    var sb = new System.Text.StringBuilder();
                    foreach (var mention in Mentions)
                    {
                        sb.Append(mention.Text);
                        sb.Append(" | ");
                    }
                    _allMentions = sb.ToString();
                }
                return _allMentions;
            }
        }

        /// <summary>
        /// Derived from Mentions and not serialized. It reads Mentions.Length directly, so Mentions
        /// must be set.
        /// </summary>
        [JsonIgnore]
        public int MentionCount => Mentions.Length;
    }
}
