/*
 * Keeps a confidence threshold fixed at construction and walks the relations of one analysis
 * result for a set of client notes.
 */
using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;

namespace Evrovel.CognitiveEngine
{
    internal class IntuitionDetector
    {
        private readonly double _confidenceThreshold;

        public IntuitionDetector(double confidenceThreshold)
        {
            _confidenceThreshold = confidenceThreshold;
        }

        public void DetectIntuition(ClientNotes notes, AnalysisResults results)
        {
            foreach (var relation in results.Relations)
            {
            }
        }
    }
}
