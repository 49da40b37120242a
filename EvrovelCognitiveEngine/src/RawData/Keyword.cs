using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using Newtonsoft.Json;

namespace Evrovel.CognitiveEngine.RawData
{
    /// <summary>
    /// Keyword data from cloud service.
    /// </summary>
    public class Keyword
    {
        /// <summary>
        /// The keyword text as it appears in the source.
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        /// <summary>
        /// How many time the keyword appeared in the source.
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public long? Count { get; set; }

        /// <summary>
        /// Anger emotion score inferred from the keyword (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "anger")]
        public int Anger { get; set; }

        /// <summary>
        /// Disgust emotion score inferred from the keyword (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "disgust")]
        public int Disgust { get; set; }

        /// <summary>
        /// Fear emotion score inferred from the keyword (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "fear")]
        public int Fear { get; set; }

        /// <summary>
        /// Joy emotion score inferred from the keyword (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "joy")]
        public int Joy { get; set; }

        /// <summary>
        /// Sadness emotion score inferred from the keyword (between 0.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "sadness")]
        public int Sadness { get; set; }

        /// <summary>
        /// Relevance score between 0 and 1. Higher scores indicate greater relevance.
        /// </summary>
        [JsonProperty(PropertyName = "relevance")]
        public int Relevance { get; set; }

        /// <summary>
        /// Sentiment score of the text as expressed toward the keyword (between -1.0 and 1.0).
        /// </summary>
        [JsonProperty(PropertyName = "sentiment")]
        public int Sentiment { get; set; }

        public Keyword()
        {

        }

        /// <summary>
        /// Every score is scaled by 100 and truncated toward zero. Emotions and relevance give 0 to
        /// 100. Sentiment gives -100 to 100, so -0.456 becomes -45. Emotion and Sentiment must be
        /// present in the result.
        /// </summary>
        public Keyword(KeywordsResult keyword)
        {
            Text = keyword.Text;
            Count = keyword.Count;
            Anger = (int)(keyword.Emotion.Anger * 100);
            Disgust = (int)(keyword.Emotion.Disgust * 100);
            Fear = (int)(keyword.Emotion.Fear * 100);
            Joy = (int)(keyword.Emotion.Joy * 100);
            Sadness = (int)(keyword.Emotion.Sadness * 100);
            Relevance = (int)(keyword.Relevance * 100);
            Sentiment = (int)(keyword.Sentiment.Score * 100);
        }
    }
}
