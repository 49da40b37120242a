/*
 * Handles "diedOf" relations. When argument 1 names a known health condition, the person gets a
 * DiedOfHealthIssue linked to it through the shared helper. Otherwise the person gets a Killed
 * fact that holds argument 1's raw text as the cause.
 */
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using System;
using System.Linq;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class DiedOfProcessor : BaseFactoryProcessor
    {
        public override bool IsMatch(Relation relation)
        {
            return relation.ActionType == "diedOf";
        }

        public override void ProcessRelation(Relation relation, ClientSession sessionNotes)
        {
            // This lookup only picks the path. CreateOrUpdateRelation resolves the condition again
            // itself.
            var condition = Identify<KnownHealthCondition>(sessionNotes.MentionedEntities, relation.Arguments[1]);
            if (condition != null)
            {
                this.CreateOrUpdateRelation<DiedOfHealthIssue, KnownPerson, KnownHealthCondition>(sessionNotes, relation, true);
                return;
            }

            // Reached only when the cause is not a known condition. The person must still be
            // resolved, or nothing is recorded.
            var person = Identify<KnownPerson>(sessionNotes.MentionedEntities, relation.Arguments[0]);
            if (person == null)
            {
                return;
            }

            var definiteDesc = relation.Arguments[1].Text;
            // Reuses a Killed fact whose description is null or equal ignoring case. For example,
            // an existing "the crash" matches "The Crash", so the fact gains a second citing
            // instead of a duplicate. A null-description match is reused as it stands.
            var knownAssertion = person.Assertions.OfType<Killed>().FirstOrDefault(r => r.EventDescription == null || string.Equals(r.EventDescription, definiteDesc, StringComparison.OrdinalIgnoreCase));
            if (knownAssertion == null)
            {
                knownAssertion = new Killed { EventDescription = definiteDesc };
                person.AddAssertion(knownAssertion);

            }

            knownAssertion.AddCiting(relation.Sentence);
        }
    }
}
