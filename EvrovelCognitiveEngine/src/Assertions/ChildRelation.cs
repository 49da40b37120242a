/*
 * Parent's fact about a child. The title names the child when Target is set and reads generically
 * otherwise.
 */
using Evrovel.CognitiveEngine.Entities;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class ChildRelation : SingleEntityRelationBase<Entities.KnownPerson>
    {
        public override string Title => (this.Target != null)
                    ? $"{this.Target.Name} is my Child"
                    : "I have a child";
    }
}
