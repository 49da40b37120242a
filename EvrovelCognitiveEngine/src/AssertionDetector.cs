/*
 * Finds every concrete IFactoryProcessor type in the loaded assemblies and creates one instance of
 * each. It then hands each sufficiently confident relation of a ClientSession to every processor
 * whose IsMatch accepts it. Processors run one after another, and each one covers the whole
 * relation list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evrovel.CognitiveEngine
{
    internal class AssertionDetector
    {
        public double ConfidenceThreshold { get; set; }
        private List<IFactoryProcessor> _processors = new List<IFactoryProcessor>();

        public AssertionDetector(double confidenceThreshold)
        {
            ConfidenceThreshold = confidenceThreshold;
            var factoryProcessorType = typeof(IFactoryProcessor);
            // The IsAbstract filter also drops the interface itself. Each type found needs a
            // public parameterless constructor for Activator.
            foreach (var processorType in AppDomain.CurrentDomain
                .GetAssemblies()
                .SelectMany(s => s.GetTypes())
                .Where(p => factoryProcessorType.IsAssignableFrom(p) && !p.IsAbstract))
            {
                _processors.Add((IFactoryProcessor) Activator.CreateInstance(processorType));
            }
        }

        public void DetectRelationships(ClientSession sessionNotes)
        {
            foreach (var processor in _processors)
            {
                // Relations is read again for each processor, and each read gives a fresh copy.
                foreach (var relationship in sessionNotes.Relations)
                {
                    // Ignore low-confidence responses
                    if (relationship.Confidence < ConfidenceThreshold)
                    {
                        continue;
                    }

                    if (processor.IsMatch(relationship))
                    {
                        processor.ProcessRelation(relationship, sessionNotes);
                    }
                }
            }
        }
    }
}
