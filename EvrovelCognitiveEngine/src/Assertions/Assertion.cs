/*
 * Base for every fact recorded about an entity. Subclasses supply a display title, and each fact
 * keeps the sentences that cite it, serialized as "citings".
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Evrovel.CognitiveEngine.Assertions
{
    public abstract class Assertion
    {
        private List<string> _citings = new List<string>();

        public abstract string Title { get; }

        [JsonProperty(PropertyName = "citings")]
        public string[] Citings { get => _citings.ToArray(); set => _citings = new List<string>(value); }

        public void AddCiting(string citing)
        {
            _citings.Add(citing);
        }
    }
}
