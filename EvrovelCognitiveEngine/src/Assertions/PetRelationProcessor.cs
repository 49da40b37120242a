/*
 * Records pets from "ownerOf" relations whose owned entity is an Animal, with the person as
 * subject.
 */
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using System.Linq;

namespace Evrovel.CognitiveEngine.Assertions
{
    public class PetRelationProcessor : BaseFactoryProcessor
    {
        public override bool IsMatch(Relation relation)
        {
            switch (relation.ActionType)
            {
                case "ownerOf":
                    switch (relation.Arguments[1].Entities.FirstOrDefault()?.EntityType)
                    {
                        case "Animal":
                            return true;
                    }
                    break;
            }

            return false;
        }

        public override void ProcessRelation(Relation relation, ClientSession sessionNotes)
        {
            this.CreateOrUpdateRelation<PetRelation, KnownPerson, KnownAnimal>(sessionNotes, relation, relation.Arguments[0], relation.Arguments[1], true);
        }
    }
}
