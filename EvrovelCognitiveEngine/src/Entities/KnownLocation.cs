/*
 * Entity for places, matched under either "Location" or "GeopoliticalEntity".
 */
namespace Evrovel.CognitiveEngine.Entities
{
    [EntityType("Location")]
    [EntityType("GeopoliticalEntity")]
    public class KnownLocation : KnownEntity
    {
    }
}
