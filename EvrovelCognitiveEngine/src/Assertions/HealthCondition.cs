/*
 * Fact linking a person to a known health condition; a null target gives a generic title.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class HealthCondition : SingleEntityRelationBase<Entities.KnownHealthCondition>
    {
        public override string Title => (this.Condition?.Name != null)
                    ? $"I have a health condition called {this.Condition.Name}"
                    : "I have a health condition";

        /// <summary>
        /// Alias of Target, read by both titles, including the one in DiedOfHealthIssue.
        /// </summary>
        public Entities.KnownHealthCondition Condition => Target;
    }
}
