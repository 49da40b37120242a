/*
 * Vehicle's fact naming its owner; the title requires Target to be set.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class OwnedBy : SingleEntityRelationBase<Entities.KnownPerson>
    {
        public override string Title => $"I am owned by {this.Target.Name}";
    }
}
