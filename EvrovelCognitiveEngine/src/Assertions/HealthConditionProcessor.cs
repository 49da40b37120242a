using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using System.Linq;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class HealthConditionProcessor : BaseFactoryProcessor
    {
        /// <summary>
        /// Matches when argument 1's first entity is a HealthCondition; a relation without one
        /// does not match.
        /// </summary>
        public override bool IsMatch(Relation relation)
        {
            return relation.Arguments.ElementAtOrDefault(1)?.Entities.FirstOrDefault()?.EntityType == "HealthCondition";
        }

        public override void ProcessRelation(Relation relation, ClientSession sessionNotes)
        {
            this.CreateOrUpdateRelation<HealthCondition, KnownPerson, KnownHealthCondition>(sessionNotes, relation, true);
        }
    }
}
