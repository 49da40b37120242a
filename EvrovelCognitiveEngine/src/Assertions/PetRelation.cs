/*
 * Owner's fact about an animal kept as a pet; the name appears only when Target is set.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class PetRelation : SingleEntityRelationBase<Entities.KnownAnimal>
    {
        public override string Title => (this.Target != null)
                    ? $"I have a pet {this.Target?.Name}"
                    : "I have a pet";
    }
}
