/*
 * Handles "spouseOf" relations by giving each side a MarriedRelation toward the other.
 */
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class SpouseOfProcessor : BaseFactoryProcessor
    {
        public override bool IsMatch(Relation relation)
        {
            return relation.ActionType == "spouseOf";
        }

        public override void ProcessRelation(Relation relation, ClientSession sessionNotes)
        {
            // Recording both directions keeps the fact symmetric. If one side is unresolved, the
            // resolved side gets a targetless fact and the other call records nothing.
            this.CreateOrUpdateRelation<MarriedRelation, KnownPerson, KnownPerson>(sessionNotes, relation, relation.Arguments[0], relation.Arguments[1], true);
            this.CreateOrUpdateRelation<MarriedRelation, KnownPerson, KnownPerson>(sessionNotes, relation, relation.Arguments[1], relation.Arguments[0], true);
        }
    }
}
