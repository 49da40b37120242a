/*
 * Base for processors that turn one parsed relation into facts on the session's mentioned
 * entities. IsMatch decides whether a relation applies, and ProcessRelation records it.
 * CreateOrUpdateRelation resolves the subject and target arguments with Identify. It then finds or
 * creates an assertion of kind R on the subject and appends the relation's sentence as a citing.
 * As a result, facts that are mentioned again gather citings instead of multiplying.
 */
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using System.Collections.Generic;
using System.Linq;

namespace Evrovel.CognitiveEngine.Assertions
{
    public abstract class BaseFactoryProcessor : IFactoryProcessor
    {
        public abstract bool IsMatch(Relation relation);

        public abstract void ProcessRelation(Relation relation, ClientSession sessionNotes);

        /// <summary>
        /// Uses argument 0 as the subject and argument 1 as the target, so the relation needs at
        /// least two arguments.
        /// </summary>
        protected void CreateOrUpdateRelation<R, T1, T2>(ClientSession sessionNotes, Relation relation, bool allowNullTarget = true)
            where R : SingleEntityRelationBase<T2>, new()
            where T1 : KnownEntity
            where T2 : KnownEntity
        {
            CreateOrUpdateRelation<R, T1, T2>(sessionNotes, relation, relation.Arguments[0], relation.Arguments[1], allowNullTarget);
        }

        protected void CreateOrUpdateRelation<R, T1, T2>(ClientSession sessionNotes, Relation relation, RelationshipArgument relation0, RelationshipArgument relation1, bool allowNullTarget = true)
                    where R : SingleEntityRelationBase<T2>, new()
                    where T1 : KnownEntity
                    where T2 : KnownEntity
        {
            var subject = Identify<T1>(sessionNotes.MentionedEntities, relation0);
            // An unresolved subject records nothing, because there is no entity to attach the fact
            // to.
            if (subject == null)
            {
                return;
            }

            var target = Identify<T2>(sessionNotes.MentionedEntities, relation1);
            if (!allowNullTarget && target == null)
            {
                return;
            }

            // Looks for an existing assertion of this exact kind, not a derived one, before creating
            // one, so repeated mentions add citings rather than duplicate facts.
            var founds = subject.Assertions.OfType<R>().Where(r => r.GetType() == typeof(R));
            // A targetless fact also matches here and is filled in below. For example, a first
            // mention with no known child creates a ChildRelation whose Target is null. A later
            // mention resolving Anna reuses it, sets Target to Anna, and leaves one fact with two
            // citings.
            if (allowNullTarget)
            {
                founds = founds.Where(r => r.Target == null || r.Target == target);
            }
            else
            {
                founds = founds.Where(r => r.Target == target);
            }

            var found = founds.FirstOrDefault();
            if (found == null)
            {
                // The new fact keeps a null target when allowNullTarget is true and the target was
                // not identified.
                found = new R { Target = target };
                subject.AddAssertion(found);
            }
            else if (found.Target == null)
            {
                // found is the same object held in the subject's list, so setting Target here
                // updates the stored fact.
                found.Target = target;
            }

            found.AddCiting(relation.Sentence);
        }

        /// <summary>
        /// Returns the first entity of type T, in discussedEntities order, that matches any of the
        /// argument's entities by type and name. It returns null when none matches or when the
        /// argument has no entities.
        /// </summary>
        protected T Identify<T>(IEnumerable<KnownEntity> discussedEntities, RelationshipArgument argument) where T : KnownEntity
        {
            T target = default;
            foreach (var knownEntity in discussedEntities.OfType<T>().ToList())
            {
                foreach (var entity in argument.Entities)
                {
                    if (knownEntity.IsMatch(entity.EntityType, entity.Text))
                    {
                        target = knownEntity;
                        break;
                    }
                }

                // The inner break only leaves the inner loop, so this check stops the outer scan
                // at the first hit.
                if (target != null)
                {
                    break;
                }
            }

            return target;
        }
    }
}
