/*
 * One timestamped snapshot of emotion scores for an entity, serialized with lowercase JSON names.
 * KnownEntity.Update(RawEntity) appends one per mention.
 */
using Newtonsoft.Json;
using System;

namespace Evrovel.CognitiveEngine.Entities
{
    public class EmotionData
    {
        /// <summary>
        /// The parameterless form leaves Timestamp at DateTime.MinValue and every score at 0 until
        /// they are set.
        /// </summary>
        public EmotionData() { }

        public EmotionData(DateTime timestamp)
        {
            this.Timestamp = timestamp;
        }

        [JsonProperty(PropertyName = "timestamp")]
        public DateTime Timestamp { get; set; }

        [JsonProperty(PropertyName = "sentiment")]
        public int Sentiment { get; set; }

        [JsonProperty(PropertyName = "anger")]
        public int Anger { get; set; }

        [JsonProperty(PropertyName = "disgust")]
        public int Disgust { get; set; }

        [JsonProperty(PropertyName = "fear")]
        public int Fear { get; set; }

        [JsonProperty(PropertyName = "joy")]
        public int Joy { get; set; }

        [JsonProperty(PropertyName = "sadness")]
        public int Sadness { get; set; }
    }
}
