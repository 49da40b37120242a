/*
 * Handles "ownerOf" relations, and only acts when the owned thing is a vehicle. It records
 * ownership in both directions, so the person has the vehicle and the vehicle is owned by the
 * person.
 */
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using System.Linq;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class OwnershipProcessor : BaseFactoryProcessor
    {
        public override bool IsMatch(Relation relation)
        {
            switch (relation.ActionType)
            {
                case "ownerOf":
                    return true;
            }

            return false;
        }

        public override void ProcessRelation(Relation relation, ClientSession sessionNotes)
        {
            // Other owned types match IsMatch but do nothing here. For example, animals are also
            // matched by PetRelationProcessor.
            switch (relation.Arguments[1].Entities.FirstOrDefault()?.EntityType)
            {
                case "Vehicle":
                    // Both calls refuse null targets, so each side must be a mentioned entity.
                    // Argument 0 is the owner and argument 1 is the vehicle, swapped for the
                    // reverse fact.
                    this.CreateOrUpdateRelation<HaveVehicle, KnownPerson, KnownVehicle>(sessionNotes, relation, relation.Arguments[0], relation.Arguments[1], false);
                    this.CreateOrUpdateRelation<OwnedBy, KnownVehicle, KnownPerson>(sessionNotes, relation, relation.Arguments[1], relation.Arguments[0], false);
                    break;
            }
        }
    }
}
