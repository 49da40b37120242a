/*
 * Records an arrest as a fact with a fixed title and no linked entity.
 */
namespace Evrovel.CognitiveEngine.Assertions
{
    public class Arrested : Assertion
    {
        public override string Title => "I was arrested";
    }
}
