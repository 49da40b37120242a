using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using Newtonsoft.Json;
using System.Linq;

namespace Evrovel.CognitiveEngine.RawData
{
    /// <summary>
    /// The relationships between entities in the document. 
    /// If no relations were found in the text, the relations field is omitted.
    /// </summary>
    public class Relation
    {
        /// <summary>
        /// Confidence score rating the accuracy of the detected relationship(between 0 and 1).Higher
        /// scores indicate greater confidence.
        /// </summary>
        [JsonProperty(PropertyName = "confidence")]
        public int Confidence { get; set; }

        /// <summary>
        /// Sentence defining the relationship, with entity mentions surrounded by <b></b>.
        /// </summary>
        [JsonProperty(PropertyName = "sentence")]
        public string Sentence { get; set; }

        /// <summary>
        /// Entity mentions arguments of a relationship.
        /// </summary>
        [JsonProperty(PropertyName = "arguments")]
        public RelationshipArgument[] Arguments { get; set; }

        /// <summary>
        /// Action type of the relationship.
        /// </summary>
        [JsonProperty(PropertyName = "actionType")]
        public string ActionType { get; set; }

        public Relation()
        {

        }

        /// <summary>
        /// Each argument is converted in the service's order. The Source properties use index 0 and
        /// the Target properties use index 1. Score becomes a truncated percentage.
        /// </summary>
        public Relation(RelationsResult relation)
        {
            Arguments = relation.Arguments.Select(a => new RelationshipArgument(a)).ToArray();
            Confidence = (int)(relation.Score * 100);
            Sentence = relation.Sentence;
            ActionType = relation.Type;
        }

        /// <summary>
        /// Returns an empty string when there are no arguments.
        /// </summary>
        [JsonIgnore]
        public string SourceText => ((Arguments?.Length ?? 0) == 0) ? string.Empty : Arguments[0].Text;

        /// <summary>
        /// Takes the first entity of the first argument, so that argument must have at least one
        /// entity.
        /// </summary>
        [JsonIgnore]
        public string SourceEntityName => ((Arguments?.Length ?? 0) == 0) ? string.Empty : Arguments[0].Entities[0].Text;

        [JsonIgnore]
        public string SourceType => ((Arguments?.Length ?? 0) == 0) ? string.Empty : Arguments[0].Entities[0].EntityType;

        /// <summary>
        /// A target exists only when there are at least two arguments. Otherwise an empty string is
        /// returned.
        /// </summary>
        [JsonIgnore]
        public string TargetText => ((Arguments?.Length ?? 0) < 2) ? string.Empty : Arguments[1].Text;

        [JsonIgnore]
        public string TargetEntity => ((Arguments?.Length ?? 0) < 2) ? string.Empty : Arguments[1].Entities[0].Text;

        [JsonIgnore]
        public string TargetType => ((Arguments?.Length ?? 0) < 2) ? string.Empty : Arguments[1].Entities[0].EntityType;

        /// <summary>
        /// The relation type label is used as the display text.
        /// </summary>
        public override string ToString()
        {
            return ActionType;
        }
    }
}
