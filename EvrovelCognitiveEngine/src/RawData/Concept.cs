using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Evrovel.CognitiveEngine.RawData
{
    /// <summary>
    /// A high-level concept that is not explicitly referenced in the document.
    /// </summary>
    public class Concept
    {
        /// <summary>
        /// The name of the concept within the document.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// DBpedia resource of the concept.
        /// </summary>
        [JsonProperty(PropertyName = "dbpedia")]
        public string Dbpedia { get; set; }

        /// <summary>
        /// Relevance score between 0 and 1. Higher scores indicate greater relevance.
        /// </summary>
        [JsonProperty(PropertyName = "relevance")]
        public int Relevance { get; set; }

        public Concept()
        {

        }

        /// <summary>
        /// Relevance is truncated to a percentage, so 0.999 becomes 99. Dbpedia may be null when
        /// the service returns no resource.
        /// </summary>
        public Concept(ConceptsResult concept)
        {
            Description = concept.Text;
            Relevance = (int)(concept.Relevance * 100);
            Dbpedia = concept.DbpediaResource;
        }

        /// <summary>
        /// Fetches the Dbpedia resource with a fresh HttpClient on each call. Returns the body on a
        /// success status and null on any other status. Network errors propagate to the caller.
        /// </summary>
        public async Task<string> GetOnlineArticle()
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(Dbpedia ?? "");

                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
