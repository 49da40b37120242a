/*
 * Entity for people, matched under "Person"; the subject of most facts.
 */
namespace Evrovel.CognitiveEngine.Entities
{
    [EntityType("Person")]
    public class KnownPerson : KnownEntity
    {
    }
}
