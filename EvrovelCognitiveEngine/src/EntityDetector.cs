using System;
using System.Collections.Generic;
using System.Linq;
using Evrovel.CognitiveEngine.Entities;

namespace Evrovel.CognitiveEngine
{
    /// <summary>
    /// Detects Entities utilizing the attributes of the ClientSession.
    /// </summary>
    internal class EntityDetector
    {
        /// <summary>
        /// Compared against the Confidence of entities and relations, so it must use the same scale
        /// as those values.
        /// </summary>
        public int ConfidenceThreshold { get; set; }

        #region -- Private Class Members --

        /// <summary>
        /// Pronouns and vague words that the service may report as names; they are compared in
        /// lower case.
        /// </summary>
        private readonly List<string> _invalidNames = new List<string> { "ann", "anne", "you", "your", "his", "hers", "her", "him", "he", "she", "they", "them", "people", "person", "there", "area", "here" };

        private readonly Dictionary<string, Type> _entityTypes = new Dictionary<string, Type>();
        #endregion Private Class Members

        #region Public API
        /// <summary>
        /// Initializes the Entity Detector by Reading the attributes of entity objects to populate handlers.
        /// </summary>
        /// <param name="confidenceThreshold"></param>
        public EntityDetector(int confidenceThreshold)
        {
            ConfidenceThreshold = confidenceThreshold;
            var knownEntityType = typeof(KnownEntity);
            // Maps each EntityTypeAttribute value to the KnownEntity subclass that carries it. Two
            // classes that claim the same type make Add throw in the constructor.
            foreach (var entityClass in AppDomain.CurrentDomain
                    .GetAssemblies()
                    .SelectMany(s => s.GetTypes())
                    .Where(p => knownEntityType.IsAssignableFrom(p) && !p.IsAbstract))
            {
                foreach (var type in entityClass.GetCustomAttributes(typeof(EntityTypeAttribute), true)
                        .OfType<EntityTypeAttribute>()
                        .Select(t => t.EntityType)
                        .ToList())
                {
                    _entityTypes.Add(type, entityClass);
                }
            }
        }

        /// <summary>
        /// Rosolves EntityDetection in the ClientSession's Entities array
        /// </summary>
        /// <param name="sessionNotes"></param>
        public void DetectEntities(ClientSession sessionNotes)
        {
            // Myself is added first on every call, so calling this twice on one session adds it
            // twice.
            sessionNotes.AddMentionedEntity(new Myself());
            foreach (var entity in sessionNotes.Entities)
            {
                if (entity.Confidence >= ConfidenceThreshold)
                {
                    // Entity types with no registered class return null here and are skipped.
                    AddOrUpdate(sessionNotes, entity.EntityType, entity.Text)?.Update(entity, sessionNotes.Timestamp);
                }
            }

            foreach (var relation in sessionNotes.Relations)
            {
                if (relation.Confidence >= ConfidenceThreshold)
                {
                    foreach (var argument in relation.Arguments)
                    {
                        foreach (var entity in argument.Entities)
                        {
                            // The argument text is tried as a second name, so a relation can still
                            // place an entity when the entity's own text is filtered out.
                            AddOrUpdate(sessionNotes, entity.EntityType, entity.Text, argument.Text)?.Update(relation, sessionNotes.Timestamp);
                        }
                    }
                }
            }
        }
        #endregion Public API

        #region Private Methods
        /// <summary>
        /// Gets an existing or creates a new entity for processing
        /// </summary>
        /// <param name="sessionNotes"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <param name="altName"></param>
        /// <returns></returns>
        private KnownEntity AddOrUpdate(ClientSession sessionNotes, string type, string name, string altName = null)
        {
            if (string.IsNullOrWhiteSpace(type))
            {
                throw new ArgumentNullException(nameof(type));
            }

            // Filter any of the invalid names
            altName = FilterInvalidNames(altName);
            // Falls back to the argument text when the entity's own name is filtered out.
            name = FilterInvalidNames(name) ?? altName;

            // shouldn't need this, but just in case filter somehow returned a white space or null string
            if (string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(altName))
            {
                return null;
            }

            // The first entity matching either name wins, so one spelling can merge into an entity
            // already known under the other.
            KnownEntity knownEntity = sessionNotes.MentionedEntities.FirstOrDefault(p => p.IsMatch(type, name) || p.IsMatch(type, altName));
            if (knownEntity == null && _entityTypes.TryGetValue(type, out Type entity))
            {
                knownEntity = (KnownEntity)Activator.CreateInstance(entity);
                // Name can still be null at this point, when only altName was given and it was
                // filtered out.
                knownEntity.Name = name;
                sessionNotes.AddMentionedEntity(knownEntity);
            }
            return knownEntity;
        }

        /// <summary>
        /// Searches for names against our Invalid Names list to remove invalid names
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string FilterInvalidNames(string name)
        {
            // Null, blank and listed words all come back as null, so callers can chain with ??.
            if (string.IsNullOrWhiteSpace(name) || _invalidNames.Contains(name.ToLowerInvariant()))
            {
                return null;
            }
            return name;
        }
        #endregion
    }
}
