/*
 * Carries one journal entry and its language-analysis results as a JSON-mapped record. Each raw
 * field has a fixed JSON name, and each result array is a copy taken from a private list. The
 * internal Add methods append to those lists. MentionedEntities is left out of JSON and is filled
 * later by entity detection.
 */
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evrovel.CognitiveEngine
{
    public class ClientSession
    {
        #region Raw Properties
        [JsonProperty(PropertyName = "id")]
        public string JournalEntryID { get; set; }

        [JsonProperty(PropertyName = "accountID")]
        public string AccountID { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "notes")]
        public string Notes { get; set; }

        [JsonProperty(PropertyName = "duration")]
        public TimeSpan Duration { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Analyze sets this to the document sentiment score times 100, truncated toward zero, so
        /// -0.456 gives -45. It stays null when sentiment was not requested.
        /// </summary>
        [JsonProperty(PropertyName = "sentiment")]
        public int? Sentiment { get; set; }

        /// <summary>
        /// Like the other emotion fields, this is a score times 100, truncated, so 0.731 gives 73.
        /// </summary>
        [JsonProperty(PropertyName = "anger")]
        public int? Anger { get; set; }

        [JsonProperty(PropertyName = "disgust")]
        public int? Disgust { get; set; }

        [JsonProperty(PropertyName = "fear")]
        public int? Fear { get; set; }

        [JsonProperty(PropertyName = "joy")]
        public int? Joy { get; set; }

        [JsonProperty(PropertyName = "sadness")]
        public int? Sadness { get; set; }

        /// <summary>
        /// Backing list that both Categories and AddCategories work on.
        /// </summary>
        private List<Category> _categories = new List<Category>();

        [JsonProperty(PropertyName = "categories")]
        public Category[] Categories
        {
            // Returns a new array on each read, so writes to it never reach the list.
            get { return _categories.ToArray(); }
            // Replaces the list with a copy of the array, as JSON reading does; a null array
            // throws ArgumentNullException.
            set { _categories = new List<Category>(value); }
        }

        private List<Concept> _concepts = new List<Concept>();

        [JsonProperty(PropertyName = "concepts")]
        public Concept[] Concepts
        {
            get { return _concepts.ToArray(); }
            set { _concepts = new List<Concept>(value); }
        }

        private List<Keyword> _keywords = new List<Keyword>();

        [JsonProperty(PropertyName = "keywords")]
        public Keyword[] Keywords
        {
            get { return _keywords.ToArray(); }
            set { _keywords = new List<Keyword>(value); }
        }

        /// <summary>
        /// Both detectors read Relations, and each read copies this list.
        /// </summary>
        private List<Relation> _relations = new List<Relation>();

        [JsonProperty(PropertyName = "relations")]
        public Relation[] Relations
        {
            get { return _relations.ToArray(); }
            set { _relations = new List<Relation>(value); }
        }

        private List<SemanticRole> _semanticRoles = new List<SemanticRole>();

        [JsonProperty(PropertyName = "semanticRoles")]
        public SemanticRole[] SemanticRoles
        {
            get { return _semanticRoles.ToArray(); }
            set { _semanticRoles = new List<SemanticRole>(value); }
        }

        private List<RawEntity> _entities = new List<RawEntity>();

        [JsonProperty(PropertyName = "entities")]
        public RawEntity[] Entities
        {
            get { return _entities.ToArray(); }
            set { _entities = new List<RawEntity>(value); }
        }
        #endregion Raw Properties


        #region Deserialized Properties

        /// <summary>
        /// Not written to or read from JSON, so a session read back starts with this list empty.
        /// </summary>
        [JsonIgnore]
        public List<KnownEntity> MentionedEntities { get; } = new List<KnownEntity>();
        #endregion

        #region Constructor and public methods

        /// <summary>
        /// Appends without any duplicate check; EntityDetector searches the list before it adds.
        /// </summary>
        internal void AddMentionedEntity(KnownEntity entity)
        {
            MentionedEntities.Add(entity);
        }

        /// <summary>
        /// Each Add method appends, so repeated calls accumulate rather than replace; a null
        /// sequence throws ArgumentNullException.
        /// </summary>
        internal void AddCategories(IEnumerable<Category> categories)
        {
            _categories.AddRange(categories);
        }

        internal void AddConcepts(IEnumerable<Concept> concepts)
        {
            _concepts.AddRange(concepts);
        }

        internal void AddRelations(IEnumerable<Relation> relations)
        {
            _relations.AddRange(relations);
        }

        internal void AddKeywords(IEnumerable<Keyword> keywords)
        {
            _keywords.AddRange(keywords);
        }

        internal void AddSemanticRoles(IEnumerable<SemanticRole> semantics)
        {
            _semanticRoles.AddRange(semantics);
        }

        internal void AddEntities(IEnumerable<RawEntity> entities)
        {
            _entities.AddRange(entities);
        }

        #endregion
    }
}
