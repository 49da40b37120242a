/*
 * Child's fact about a parent; the title falls back to a generic phrase when Target is null.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class ParentRelation : SingleEntityRelationBase<Entities.KnownPerson>
    {
        public override string Title => (this.Target != null)
                    ? $"{this.Target.Name} is my Parent"
                    : "I have discussed my parent";
    }
}
