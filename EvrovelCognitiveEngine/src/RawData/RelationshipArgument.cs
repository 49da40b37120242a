using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using Newtonsoft.Json;
using System.Linq;

namespace Evrovel.CognitiveEngine.RawData
{
    /// <summary>
    /// Entity mentions extracted from the input document.
    /// </summary>
    public class RelationshipArgument
    {
        public RelationshipArgument()
        {

        }

        /// <summary>
        /// Location and Entities are copied into new arrays. Entity order is kept, because Relation
        /// reads Entities[0].
        /// </summary>
        public RelationshipArgument(RelationArgument arg)
        {
            Text = arg.Text;
            Location = arg.Location.ToArray();
            Entities = arg.Entities.Select(e => new RelationshipEntity(e)).ToArray();
        }

        /// <summary>
        /// Entities extracted from argument mention.
        /// </summary>
        [JsonProperty(PropertyName = "entities")]
        public RelationshipEntity[] Entities { get; set; }

        /// <summary>
        /// Character offsets of the mention.
        /// </summary>
        [JsonProperty(PropertyName = "location")]
        public long?[] Location { get; set; }

        /// <summary>
        /// Entity mention as it is displayed in the text.
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
    }
}
