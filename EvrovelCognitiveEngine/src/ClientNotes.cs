/*
 * Holds a list of KnownEntity objects, which starts empty rather than null.
 */
using Evrovel.CognitiveEngine.Entities;
using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using System.Collections.Generic;

namespace Evrovel.CognitiveEngine
{
    public class ClientNotes
    {
        public List<KnownEntity> ImportantEntities { get; set; } = new List<KnownEntity>();
    }
}
