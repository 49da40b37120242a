using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using Newtonsoft.Json;

namespace Evrovel.CognitiveEngine.RawData
{
    /// <summary>
    /// One occurrence of an entity in the text. The default constructor lets Json.NET rebuild it
    /// from stored JSON.
    /// </summary>
    public class Mention
    {
        public Mention()
        {

        }
        /// <summary>
        /// Location is copied into a new array. For example, [10, 13] marks characters 10 to 13 of
        /// the analyzed text. Confidence becomes a truncated percentage, so 0.95 becomes 95.
        /// </summary>
        public Mention(EntityMention mention)
        {
            Text = mention.Text;
            Location = mention.Location.ToArray();
            Confidence = (int)(mention.Confidence * 100);
        }

        /// <summary>
        /// The name of the entity as mentioned in the text.
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        /// <summary>
        /// Character indexes. Marks the beginning and end of the mention entity as displayed in the text.
        /// </summary>
        [JsonProperty(PropertyName = "location")]
        public long?[] Location { get; set; }

        /// <summary>
        /// Confidence score for the found entity. Higher scores indicate greater confidence.
        /// </summary>
        [JsonProperty(PropertyName = "confidence")]
        public int Confidence { get; set; }
    }
}
