/*
 * Entity for vehicles, matched under "Vehicle".
 */
namespace Evrovel.CognitiveEngine.Entities
{
    [EntityType("Vehicle")]
    public class KnownVehicle : KnownEntity
    {
    }
}
