/*
 * The speaker as a person. It always shows as "Me" and also answers to first-person pronouns.
 * Because it derives from KnownPerson, it also matches type "Person", so ("Person", "my") resolves
 * to this entity.
 */
using System;

namespace Evrovel.CognitiveEngine.Entities
{
    public class Myself : KnownPerson
    {
        /// <summary>
        /// The setter discards values, so Update merges and JSON input cannot rename this entity.
        /// </summary>
        public override string Name { get => "Me"; set { } }

        /// <summary>
        /// First-person singular and plural forms all map to the one speaker entity.
        /// </summary>
        protected override bool IsNameMatch(string name)
        {
            return base.IsNameMatch(name)
                || string.Equals(name, "I", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "me", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "myself", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "my", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "we", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "us", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "our", StringComparison.CurrentCultureIgnoreCase)
                ;
        }
    }
}
