/*
 * The contract for a player that holds one loaded file at a time. It plays, pauses, stops and
 * seeks within that file, and raises events when the playing state changes, when an error occurs
 * and when new metering figures are ready.
 */
using System;
using System.Threading.Tasks;

namespace Evrovel.Framework
{
    /// <summary>
    /// Plays a note's audio file.
    /// </summary>
    public interface IAudioPlayer : IDisposable
    {
        event EventHandler PlayingStateChanged;
        event EventHandler Error;
        event EventHandler MeteringInfoUpdate;
        string PlayingAudioFilePath { get; }
        bool IsPlaying { get; }
        double Length { get; }
        double Position { get; }
        TimeSpan Duration { get; }
        Task<AudioResults> Load(string audioFilePath);
        Task Unload();
        Task Play();
        Task Pause();
        Task Stop();
        Task SetPosition(double newPosition);
    }
}
