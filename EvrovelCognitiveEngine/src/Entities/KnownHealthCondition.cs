/*
 * Entity for health conditions, matched under "HealthCondition" and referenced by health and death
 * facts.
 */
namespace Evrovel.CognitiveEngine.Entities
{
    [EntityType("HealthCondition")]
    public class KnownHealthCondition : KnownEntity
    {
    }
}
