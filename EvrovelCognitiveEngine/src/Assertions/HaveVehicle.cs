/*
 * Fact that a person owns a vehicle; the title requires Target to be set.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class HaveVehicle : SingleEntityRelationBase<Entities.KnownVehicle>
    {
        public override string Title => $"I have a {this.Target.Name}";
    }
}
