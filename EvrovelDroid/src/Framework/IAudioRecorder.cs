/*
 * The contract for a recorder that writes to one file. The caller asks for permission, starts with
 * Record, then may Pause, Resume and Stop; RecordingState, PeakPower and Duration can be read
 * while it runs.
 */
using System;
using System.Threading.Tasks;

namespace Evrovel.Framework
{
    /// <summary>
    /// Records a note's audio to a file.
    /// </summary>
    public interface IAudioRecorder
    {
        event EventHandler RecordingStateChanged;
        event EventHandler MetadataUpdate;
        RecordingStatus RecordingState { get; }
        double PeakPower { get; }
        TimeSpan Duration { get; }
        Task<bool> RequestPermissions();
        Task<AudioResults> Record(string audioFilePath);
        Task Resume();
        Task Pause();
        Task Stop();
    }
}
