/*
 * Marriage fact on a person. The title names the spouse only when Target is set.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class MarriedRelation : SingleEntityRelationBase<Entities.KnownPerson>
    {
        public override string Title => (this.Target != null)
                    ? $"I am married to {this.Target?.Name}"
                    : "I am married";
    }
}
