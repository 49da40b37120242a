/*
 * Exposes the six emotion scores that EmotionData stores for each mention.
 */
namespace Evrovel.CognitiveEngine.RawData
{
    public interface IContainEmotions
    {
        int Anger { get; }
        int Disgust { get; }
        int Fear { get; }
        int Joy { get; }
        int Sadness { get; }
        int Sentiment { get; }
    }
}
