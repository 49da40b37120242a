/*
 * Handles "parentOf" relations by recording a child fact on the parent (argument 0) and a parent
 * fact on the child (argument 1).
 */
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class ParentOfProcessor : BaseFactoryProcessor
    {
        public override bool IsMatch(Relation relation)
        {
            switch (relation.ActionType)
            {
                case "parentOf":
                    return true;
            }

            return false;
        }

        public override void ProcessRelation(Relation relation, ClientSession sessionNotes)
        {
            this.CreateOrUpdateRelation<ChildRelation, KnownPerson, KnownPerson>(sessionNotes, relation, relation.Arguments[0], relation.Arguments[1], true);
            this.CreateOrUpdateRelation<ParentRelation, KnownPerson, KnownPerson>(sessionNotes, relation, relation.Arguments[1], relation.Arguments[0], true);
        }
    }
}
