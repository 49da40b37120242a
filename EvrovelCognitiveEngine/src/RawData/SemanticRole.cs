/*
 * Flattens an IBM Watson Natural Language Understanding semantic-roles result into a
 * JSON-serializable record. The record holds subject, action and object text, the subject's
 * entities, keyword lists, and accessors that default to empty or zero.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;

namespace Evrovel.CognitiveEngine.RawData
{
    public class SemanticRole
    {
        [JsonProperty(PropertyName = "subject")]
        public string Subject { get; set; }

        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        [JsonProperty(PropertyName = "actionVerb")]
        public string ActionVerb { get; set; }

        [JsonProperty(PropertyName = "actionVerbTense")]
        public string ActionVerbTense { get; set; }

        [JsonProperty(PropertyName = "actionNormalized")]
        public string ActionNormalized { get; set; }

        [JsonProperty(PropertyName = "target")]
        public string Target { get; set; }

        [JsonProperty(PropertyName = "sentence")]
        public string Sentence { get; set; }

        [JsonProperty(PropertyName = "subjectEntities")]
        public SemanticEntity[] SubjectEntities { get; set; }

        [JsonProperty(PropertyName = "subjectKeywords")]
        public SemanticKeyword[] SubjectKeywords { get; set; }

        [JsonProperty(PropertyName = "targetKeywords")]
        public SemanticKeyword[] TargetKeywords { get; set; }

        /// <summary>
        /// Parameterless form for deserialization or manual filling.
        /// </summary>
        public SemanticRole() { }

        /// <summary>
        /// Action, Action.Verb and Subject are read without null checks. Entity and keyword lists
        /// use null-conditionals, so a missing list stays null instead of empty.
        /// </summary>
        public SemanticRole(SemanticRolesResult semantics)
        {
            this.Action = semantics.Action.Text;
            this.ActionVerb = semantics.Action.Verb.Text;
            this.ActionNormalized = semantics.Action.Normalized;
            this.ActionVerbTense = semantics.Action.Verb.Tense;
            this.Sentence = semantics.Sentence;
            this.Subject = semantics.Subject.Text;
            this.SubjectEntities = semantics.Subject.Entities?
                .Select(entity => new SemanticEntity(entity)).ToArray();

            this.SubjectKeywords = semantics.Subject.Keywords?
                .Select(keyword => new SemanticKeyword(keyword)).ToArray();

            // The object part is optional. Without it, Target and TargetKeywords stay null.
            if (semantics._Object != null)
            {
                this.Target = semantics._Object.Text;
                this.TargetKeywords = semantics._Object.Keywords?
                    .Select(keyword => new SemanticKeyword(keyword)).ToArray();

            }
        }

        /// <summary>
        /// Derived and not serialized. It returns an empty string when the list is null or empty,
        /// so callers need no null check.
        /// </summary>
        [JsonIgnore]
        public string SubjectEntity => (this.SubjectEntities?.Length > 0) ? this.SubjectEntities[0].Text : string.Empty;

        [JsonIgnore]
        public string SubjectFirstKeyword => (this.SubjectKeywords?.Length > 0) ? this.SubjectKeywords[0].Text : string.Empty;

        [JsonIgnore]
        public string TargetFirstKeyword => (this.TargetKeywords?.Length > 0) ? this.TargetKeywords[0].Text : string.Empty;

        /// <summary>
        /// Treats a null list as zero.
        /// </summary>
        [JsonIgnore]
        public int SubjectEntityCount => this.SubjectEntities?.Length ?? 0;

        [JsonIgnore]
        public int SubjectKeywordCount => this.SubjectKeywords?.Length ?? 0;

        [JsonIgnore]
        public int TargetKeywordsCount => this.TargetKeywords?.Length ?? 0;
    }

    /// <summary>
    /// Keeps only the text and type of an entity found in the subject.
    /// </summary>
    public class SemanticEntity
    {
        public SemanticEntity() { }

        public SemanticEntity(SemanticRolesEntity entity)
        {
            this.Text = entity.Text;
            this.Type = entity.Type;
        }

        /// <summary>
        /// Private setters are still filled from JSON, because the property carries JsonProperty.
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; private set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; private set; }
    }

    /// <summary>
    /// Keeps only a keyword's text.
    /// </summary>
    public class SemanticKeyword
    {
        public SemanticKeyword() { }

        public SemanticKeyword(SemanticRolesKeyword keyword)
        {
            this.Text = keyword.Text;
        }

        [JsonProperty(PropertyName = "text")]
        public string Text { get; private set; }
    }
}
