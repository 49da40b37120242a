/*
 * Fact that a person lived at a location. The title reads Target.Name, so Target must be set.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class HasLived : SingleEntityRelationBase<Entities.KnownLocation>
    {
        public override string Title => $"I have lived in {this.Target.Name}";
    }
}
