/*
 * Attribute that tags an entity class with the type names used by the language analysis, which
 * KnownEntity matches against.
 */
using System;

namespace Evrovel.CognitiveEngine.Entities
{
    /// <summary>
    /// AllowMultiple lets KnownLocation answer to two types. Inherited is false, but the
    /// KnownEntity constructor walks the base classes itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class EntityTypeAttribute : Attribute
    {
        public string EntityType { get; }
        public EntityTypeAttribute(string entityType)
        {
            this.EntityType = entityType;
        }
    }
}
