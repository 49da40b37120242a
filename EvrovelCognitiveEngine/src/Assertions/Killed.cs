/*
 * Death fact with a free-text cause, used when the cause is not a known health condition. A blank
 * description gives the generic title.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class Killed : Assertion
    {
        public override string Title => (!string.IsNullOrWhiteSpace(this.EventDescription))
                    ? $"Being dead was discussed, reason: {this.EventDescription}"
                    : "Being dead was discussed";

        /// <summary>
        /// Compared ignoring case by DiedOfProcessor to decide whether to reuse the fact.
        /// </summary>
        public string EventDescription { get; set; }

    }
}
