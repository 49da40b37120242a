using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using Newtonsoft.Json;
using System.Linq;

namespace Evrovel.CognitiveEngine.RawData
{
    /// <summary>
    /// The categories of the document.
    /// </summary>
    public class Category
    {
        /// <summary>
        /// The name of the category, such as finance and technology.
        /// </summary>
        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        /// <summary>
        /// Confidence score for the matches to the document. Higher scores indicate greater confidence.
        /// </summary>
        [JsonProperty(PropertyName = "confidence")]
        public int Confidence { get; set; }

        /// <summary>
        /// Information on the categorical match of the document.
        /// </summary>
        [JsonProperty(PropertyName = "explanation")]
        public string[] Explanation { get; set; }

        public Category()
        {

        }

        /// <summary>
        /// Scores from 0 to 1 become whole percentages, truncated toward zero. For example, 0.876
        /// becomes 87. Explanation must be present, which depends on CategoriesOptions.Explanation
        /// being true.
        /// </summary>
        public Category(CategoriesResult category)
        {
            Label = category.Label;
            Confidence = (int)(category.Score * 100);
            Explanation = category.Explanation.RelevantText.Select(t => t.Text).ToArray();
        }

        /// <summary>
        /// Returns null when no relevant text was returned. Not serialized, because it is derived
        /// from Explanation.
        /// </summary>
        [JsonIgnore]
        public string FirstExplanation => Explanation.FirstOrDefault();
    }
}
