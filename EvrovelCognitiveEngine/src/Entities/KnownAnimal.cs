/*
 * Entity for animals, matched under the "Animal" type.
 */
namespace Evrovel.CognitiveEngine.Entities
{
    [EntityType("Animal")]
    public class KnownAnimal : KnownEntity
    {
    }
}
