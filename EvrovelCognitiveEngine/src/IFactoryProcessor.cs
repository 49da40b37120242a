/*
 * Contract for turning one matched relation into facts on the session's entities. It has no access
 * modifier, so it is internal to the assembly.
 */
using Evrovel.CognitiveEngine.RawData;

namespace Evrovel.CognitiveEngine
{
    interface IFactoryProcessor
    {
        bool IsMatch(Relation relation);

        void ProcessRelation(Relation relation, ClientSession sessionNotes);
    }
}
