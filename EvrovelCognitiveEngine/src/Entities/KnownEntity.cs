/*
 * Base record for anything mentioned in a session: a person, place, vehicle, animal or condition.
 * It tracks the name, the latest mention time, a history of emotion snapshots, and the facts
 * asserted about it. IsMatch lets processors find an entity by a parsed type and name. The Update
 * overloads fold in new mentions or merge a duplicate record.
 */
using Evrovel.CognitiveEngine.Assertions;
using Evrovel.CognitiveEngine.RawData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Evrovel.CognitiveEngine.Entities
{
    public abstract class KnownEntity
    {
        /// <summary>
        /// Filled only by the constructor from the class chain and compared in IsMatch.
        /// </summary>
        private readonly List<string> _typeNames = new List<string>();

        private List<EmotionData> _emotionalHistory = new List<EmotionData>();
        private List<Assertion> _assertions = new List<Assertion>();

        [JsonProperty(PropertyName = "name")]
        public virtual string Name { get; set; }

        [JsonProperty(PropertyName = "lastMention")]
        public DateTime LastMention { get; set; }

        [JsonProperty(PropertyName = "emotionalHistory")]
        public EmotionData[] EmotionalHistory { get => _emotionalHistory.ToArray(); set => _emotionalHistory = new List<EmotionData>(value); }

        [JsonProperty(PropertyName = "assertions")]
        public Assertion[] Assertions { get => _assertions.ToArray(); set => _assertions = new List<Assertion>(value); }

        /// <summary>
        /// Gathers the type names that IsMatch compares against: the EntityType attributes of the
        /// instance's own class and of the classes it derives from, plus their class names, so that
        /// Myself answers to "Person" through KnownPerson.
        /// </summary>
        protected KnownEntity()
        {
            // The loop stops before KnownEntity, so that name is never added. For example, Myself
            // yields "Myself", then "Person" and "KnownPerson".
            for (var thisType = GetType(); thisType != typeof(KnownEntity); thisType = thisType.BaseType)
            {
                _typeNames.AddRange(thisType.GetCustomAttributes<EntityTypeAttribute>(false).Select(t => t.EntityType));
                _typeNames.Add(thisType.Name);
            }
        }

        /// <summary>
        /// Merges another record into this one. The name is replaced only when the other's is
        /// non-blank, and LastMention keeps the later time. Emotion history and facts are appended
        /// without removing duplicates.
        /// </summary>
        public virtual void Update(KnownEntity entity)
        {
            if (!string.IsNullOrWhiteSpace(entity.Name))
            {
                this.Name = entity.Name;
            }

            if (this.LastMention < entity.LastMention)
            {
                this.LastMention = entity.LastMention;
            }

            _emotionalHistory.AddRange(entity.EmotionalHistory);
            _assertions.AddRange(entity.Assertions);
        }

        /// <summary>
        /// Blank type or name never matches. The name is checked first, then the type against every
        /// gathered name, both ignoring case. For example, a KnownLocation named "Paris" matches
        /// ("GeopoliticalEntity", "paris") but not ("Person", "Paris").
        /// </summary>
        public bool IsMatch(string entityType, string name)
        {
            if (string.IsNullOrWhiteSpace(entityType) || string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            if (!this.IsNameMatch(name))
            {
                return false;
            }

            foreach (var typeName in _typeNames)
            {
                if (string.Equals(entityType, typeName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Override point for entities that answer to more than one name.
        /// </summary>
        protected virtual bool IsNameMatch(string name)
        {
            return string.Equals(name, this.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Timestamp defaults to the local time now, and LastMention only moves forward. One
        /// EmotionData is appended on every call, even for an older timestamp.
        /// </summary>
        public virtual void Update(RawEntity fullEntity, DateTime? timestamp = null)
        {
            timestamp = timestamp ?? DateTime.Now;
            if (timestamp > this.LastMention)
            {
                this.LastMention = (DateTime)timestamp;
            }

            _emotionalHistory.Add(new EmotionData
            {
                Timestamp = (DateTime)timestamp,
                Sentiment = fullEntity.Sentiment,
                Anger = fullEntity.Anger,
                Disgust = fullEntity.Disgust,
                Fear = fullEntity.Fear,
                Joy = fullEntity.Joy,
                Sadness = fullEntity.Sadness,
            });
        }

        /// <summary>
        /// Only advances LastMention, using the same default-to-now rule.
        /// </summary>
        public virtual void Update(Relation relation, DateTime? timestamp = null)
        {
            timestamp = timestamp ?? DateTime.Now;
            if (timestamp > this.LastMention)
            {
                this.LastMention = (DateTime)timestamp;
            }
        }

        public override string ToString()
        {
            return $"{this.Name}({this.GetType().Name})";
        }

        /// <summary>
        /// The only way to add one fact to the stored list, since the Assertions getter returns a
        /// copy.
        /// </summary>
        public void AddAssertion(Assertion assertion)
        {
            if (assertion == null)
            {
                throw new ArgumentNullException(nameof(assertion));
            }

            _assertions.Add(assertion);
        }
    }
}
