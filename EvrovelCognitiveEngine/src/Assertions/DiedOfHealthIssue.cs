/*
 * Death fact with a known condition as its cause. It derives from HealthCondition, but the
 * exact-type lookup in CreateOrUpdateRelation keeps the two kinds apart.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class DiedOfHealthIssue : HealthCondition
    {
        public override string Title => (this.Condition?.Name != null)
                    ? $"Being dead was discussed, due to {this.Condition.Name}"
                    : "Being dead was discussed";

    }
}
