/*
 * Base for facts that point at one other entity. Target may stay null when that entity was not
 * identified.
 */
using Evrovel.CognitiveEngine.Entities;

namespace Evrovel.CognitiveEngine.Assertions
{
    public abstract class SingleEntityRelationBase<T> : Assertion
        where T : KnownEntity
    {
        public T Target { get; set; }
    }
}
