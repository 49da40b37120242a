using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using Newtonsoft.Json;

namespace Evrovel.CognitiveEngine.RawData
{
    public class RelationshipEntity
    {
        public RelationshipEntity()
        {

        }
        /// <summary>
        /// Only the text and the type are kept from the service entity.
        /// </summary>
        public RelationshipEntity(RelationEntity e)
        {
            Text = e.Text;
            EntityType = e.Type;
        }

        /// <summary>
        /// The text of the entity type, such as "company".
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        /// <summary>
        /// The entity type as defined by Watson (Company, Organization, Location, etc).
        /// </summary>
        [JsonProperty(PropertyName = "entityType")]
        public string EntityType { get; set; }
    }
}
