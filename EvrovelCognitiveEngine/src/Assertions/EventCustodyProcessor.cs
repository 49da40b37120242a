/*
 * Turns any relation whose second argument is an "EventCustody" entity into a single Arrested fact
 * on the subject person.
 */
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using System.Linq;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class EventCustodyProcessor : BaseFactoryProcessor
    {
        public override bool IsMatch(Relation relation)
        {
            // ElementAtOrDefault and the null-conditionals make relations with fewer than two
            // arguments, or no entities, fail to match instead of throwing.
            return relation.Arguments.ElementAtOrDefault(1)?.Entities.FirstOrDefault()?.EntityType == "EventCustody";
        }

        public override void ProcessRelation(Relation relation, ClientSession sessionNotes)
        {
            var person = Identify<KnownPerson>(sessionNotes.MentionedEntities, relation.Arguments[0]);
            if (person == null)
            {
                return;
            }

            // A person holds at most one Arrested fact through this path, and later mentions only
            // add citings.
            var knownAssertion = person.Assertions.OfType<Arrested>().FirstOrDefault();
            if (knownAssertion == null)
            {
                knownAssertion = new Arrested();
                person.AddAssertion(knownAssertion);
            }

            knownAssertion.AddCiting(relation.Sentence);
        }
    }
}
