/*
 * Records where a person has lived from residence or location relations that point at a
 * geopolitical entity.
 */
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using System.Linq;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class HasLivedProcessor : BaseFactoryProcessor
    {
        /// <summary>
        /// Matches only residesIn or locatedAt relations whose first target entity is a
        /// GeopoliticalEntity.
        /// </summary>
        public override bool IsMatch(Relation relation)
        {
            switch (relation.ActionType)
            {
                case "residesIn":
                case "locatedAt":
                    // Indexes argument 1 directly, so a matching action type assumes at least two
                    // arguments.
                    switch (relation.Arguments[1].Entities.FirstOrDefault()?.EntityType)
                    {
                        case "GeopoliticalEntity":
                            return true;
                    }
                    break;
            }

            return false;
        }

        public override void ProcessRelation(Relation relation, ClientSession sessionNotes)
        {
            // Null targets are refused, so the location must already be a mentioned KnownLocation.
            // Each distinct location gets its own HasLived fact.
            CreateOrUpdateRelation<HasLived, KnownPerson, KnownLocation>(sessionNotes, relation, false);
        }
    }
}
