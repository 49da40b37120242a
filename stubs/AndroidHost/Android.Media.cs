// Stand-in for Android.Media (the Android OS's Java bindings) on a device with no microphone or speaker: the
// recorder writes silence at its encoding bit rate, and the player plays a file's length at that rate by the clock.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AndroidHost;
using Java.IO;
using Java.Lang;

namespace Android.Media
{
    public enum AudioSource
    {
        Mic = 1,
    }

    public enum OutputFormat
    {
        AacAdts = 6,
    }

    public enum AudioEncoder
    {
        Aac = 3,
    }

    /// <summary>
    /// Records from Start to Stop, pauses left out, as a stream of silence: the encoding bit rate's
    /// bytes for each second recorded.
    /// </summary>
    public class MediaRecorder
    {
        private int _bitRate = 128000;
        private string _outputFile;
        private FileStream _output;
        private readonly Stopwatch _segment = new Stopwatch();

        public void SetAudioSamplingRate(int samplingRate)
        {
        }

        public void SetAudioEncodingBitRate(int bitRate) => _bitRate = bitRate;

        public void SetAudioChannels(int numChannels)
        {
        }

        public void SetAudioSource(AudioSource audioSource)
        {
        }

        public void SetOutputFormat(OutputFormat outputFormat)
        {
        }

        public void SetAudioEncoder(AudioEncoder audioEncoder)
        {
        }

        public void SetOutputFile(string path) => _outputFile = path;

        public void Prepare()
        {
            _output = new FileStream(_outputFile ?? throw new IllegalStateException("No output file"), FileMode.Create);
        }

        public void Start()
        {
            if (_output == null)
            {
                throw new IllegalStateException("Start called before Prepare");
            }
            _segment.Restart();
        }

        /// <summary>
        /// There is no microphone, so the peak is always 0.
        /// </summary>
        public int MaxAmplitude => 0;

        public void Pause() => WriteSegment();

        public void Resume() => _segment.Restart();

        public void Stop()
        {
            if (_output == null)
            {
                throw new IllegalStateException("Stop called in an invalid state");
            }
            WriteSegment();
            _output.Dispose();
            _output = null;
        }

        public void Release() => Reset();

        public void Reset()
        {
            _output?.Dispose();
            _output = null;
            _outputFile = null;
            _segment.Reset();
        }

        private void WriteSegment()
        {
            if (!_segment.IsRunning)
            {
                return;
            }
            _segment.Stop();
            var silence = new byte[(long)(_segment.Elapsed.TotalSeconds * _bitRate / 8)];
            _output.Write(silence, 0, silence.Length);
        }
    }

    /// <summary>
    /// Plays a file whose length gives its duration at the app's recording rate; the position
    /// follows the clock while playing, and Completion comes on the main thread at the end.
    /// </summary>
    public class MediaPlayer
    {
        /// <summary>
        /// 32000 bit/s, the rate at which the app records.
        /// </summary>
        public const int BytesPerSecond = 4000;

        private FileDescriptor _source;
        private int _duration = -1;
        private int _position;
        private readonly Stopwatch _playing = new Stopwatch();
        private Timer _end;
        private int _started;
        private bool _stopped;

        public class ErrorEventArgs : EventArgs
        {
        }

        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler Completion;

        public void SetDataSource(FileDescriptor fd) => _source = fd;

        /// <summary>
        /// Reads the source; an empty one cannot be played. A stopped player is playable again
        /// after it.
        /// </summary>
        public void Prepare()
        {
            _stopped = false;
            var stream = _source?.Stream ?? throw new IllegalStateException("No data source");
            stream.Position = 0;
            var length = stream.Length;
            if (length == 0)
            {
                throw new Java.IO.IOException("Prepare failed.: status=0x1");
            }
            _duration = (int)(length * 1000 / BytesPerSecond);
        }

        public int Duration => _duration < 0 ? 0 : _duration;

        public int CurrentPosition => Math.Min(Duration, _position + (int)_playing.ElapsedMilliseconds);

        public bool IsPlaying => _playing.IsRunning;

        public void Start()
        {
            if (_duration < 0 || _stopped)
            {
                throw new IllegalStateException("Start called before Prepare");
            }
            if (_position >= _duration)
            {
                _position = 0;
            }
            _playing.Restart();
            _end?.Dispose();
            var started = ++_started;
            _end = new Timer(_ => Host.Post(() => OnEnd(started)), null, _duration - _position, Timeout.Infinite);
        }

        public void Pause()
        {
            _position = CurrentPosition;
            _playing.Reset();
            _end?.Dispose();
        }

        public void Stop()
        {
            Pause();
            _position = 0;
            _stopped = true;
        }

        public void SeekTo(int msec)
        {
            var playing = IsPlaying;
            Pause();
            _position = Math.Max(0, Math.Min(msec, Duration));
            if (playing)
            {
                Start();
            }
        }

        public void Release()
        {
            Stop();
            _source = null;
            _duration = -1;
        }

        /// <summary>
        /// Ends the playing started then, unless it was paused or started again since.
        /// </summary>
        private void OnEnd(int started)
        {
            if (!IsPlaying || started != _started)
            {
                return;
            }
            Pause();
            _position = _duration;
            Completion?.Invoke(this, EventArgs.Empty);
        }
    }
}
