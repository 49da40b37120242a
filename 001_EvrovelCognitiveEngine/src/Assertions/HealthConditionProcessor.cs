using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class HealthConditionProcessor : BaseFactoryProcessor
    {
        /// <summary>
        /// Reads argument 1's first entity without checks, so it must exist.
        /// </summary>
        public override bool IsMatch(Relation relation)
        {
            return relation.Arguments[1].Entities[0].EntityType == "HealthCondition";
        }

        public override void ProcessRelation(Relation relation, ClientSession sessionNotes)
        {
            this.CreateOrUpdateRelation<HealthCondition, KnownPerson, KnownHealthCondition>(sessionNotes, relation, true);
        }
    }
}
