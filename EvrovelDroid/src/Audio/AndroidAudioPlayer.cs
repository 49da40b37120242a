/*
 * Plays one audio file at a time through Android's MediaPlayer. Each Task-returning operation runs
 * on the main thread, and a lock serializes loading and unloading. Load checks the path, tears
 * down any previous player, opens the file as a stream whose descriptor feeds a new player, and
 * prepares it synchronously. Play, Pause, Stop and SetPosition then act on that player. A timer
 * raises MeteringInfoUpdate every 100 ms while playing and is halted by Pause, Stop, Unload and
 * playback completion; Unload releases the player and closes the stream, and Dispose runs it once.
 */
using Android.Media;
using Evrovel.Framework;
using System;
using System.Diagnostics.Contracts;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Evrovel.Droid.Audio
{
    public class AndroidAudioPlayer : IAudioPlayer
    {
        public event EventHandler PlayingStateChanged;
        public event EventHandler Error;
        public event EventHandler MeteringInfoUpdate;

        /// <summary>
        /// Built with no due time, so it stays idle until Play arms it; its callback runs on a
        /// thread-pool thread, not the main thread.
        /// </summary>
        private readonly System.Threading.Timer _timer;

        private MediaPlayer _player;
        private Java.IO.FileInputStream _inStream;

        public string PlayingAudioFilePath { get; private set; }

        public bool IsPlaying => _player?.IsPlaying ?? false;

        /// <summary>
        /// Length and Position are MediaPlayer milliseconds and read 0 with no player loaded;
        /// Duration converts Length, so 90000 becomes 1 minute 30 seconds.
        /// </summary>
        public double Length => _player?.Duration ?? 0;

        public double Position => _player?.CurrentPosition ?? 0;

        public TimeSpan Duration => TimeSpan.FromMilliseconds(Length);

        public AndroidAudioPlayer()
        {
            _timer = new System.Threading.Timer(OnTimerTick);
        }

        /// <summary>
        /// Guards swapping the player and stream between Load, Unload and Dispose; C# locks are
        /// reentrant, so Load can call Unload while holding it.
        /// </summary>
        readonly object _locker = new object();
        public Task<AudioResults> Load(string audioFilePath)
        {
            return MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(audioFilePath))
                {
                    throw new ArgumentException("audioFilePath");
                }
                else if (!File.Exists(audioFilePath))
                {
                    throw new FileNotFoundException("File does not exist " + audioFilePath + ".");
                }
                else if (string.Equals(audioFilePath, PlayingAudioFilePath,
                         StringComparison.OrdinalIgnoreCase))
                {
                    _player?.SeekTo(0);
                    return AudioResults.ExtentLoaded;
                }

                lock (_locker)
                {
                    if (_player != null)
                    {
                        Unload();
                    }

                    var success = false;
                    try
                    {
                        _player = new MediaPlayer();
                        // The player reads through the stream's file descriptor, so the stream has
                        // to stay open while the player uses it; Unload closes it.
                        _inStream = new Java.IO.FileInputStream(new Java.IO.File(audioFilePath));
                        _player.SetDataSource(_inStream.FD);
                        _player.Error += OnPlayerError;
                        _player.Completion += OnPlayerCompletion;
                        // Prepare blocks until the file is ready, so a returned ExtentLoaded means
                        // Play can start at once.
                        _player.Prepare();

                        // Recorded only after Prepare succeeds, so a failed load never leaves a
                        // path behind.
                        PlayingAudioFilePath = audioFilePath;
                        success = true;
                        return AudioResults.ExtentLoaded;
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e, "Exception occurred when loading " + audioFilePath, null, null, false);
                        throw;
                    }
                    finally
                    {
                        // On failure the half-built player and stream are torn down before the
                        // already logged exception propagates.
                        if (!success)
                        {
                            Unload();
                        }
                    }
                }
            });
        }

        public Task Unload()
        {
            return MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Read before stopping, because once stopped IsPlaying is false and the state
                // event below would never be raised.
                var wasPlaying = _player?.IsPlaying ?? false;
                if (_player == null)
                {
                    return;
                }

                lock (_locker)
                {
                    try
                    {
                        // Cleared first so a later Load of the same path builds a new player
                        // instead of rewinding a released one.
                        PlayingAudioFilePath = null;
                        _timer.Change(Timeout.Infinite, Timeout.Infinite);
                        _player?.Stop();
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                        throw;
                    }
                    finally
                    {
                        if (_player != null)
                        {
                            // Handlers are detached before Release so this instance keeps no
                            // subscription on the freed player.
                            _player.Error -= OnPlayerError;
                            _player.Completion -= OnPlayerCompletion;
                        }
                        _player?.Release();
                        _player = null;
                        _inStream?.Close();
                        _inStream = null;
                    }
                }

                if (wasPlaying)
                {
                    PlayingStateChanged?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public Task Play()
        {
            return MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Read once so the null check and Start act on the same instance.
                var player = _player;
                if (player == null)
                {
                    throw new InvalidOperationException("Audio file must be loaded first");
                }

                player.Start();
                PlayingStateChanged?.Invoke(this, EventArgs.Empty);
                // Metering starts after Start: first tick after 100 ms, then every 100 ms until
                // halted.
                _timer.Change(100, 100);
            });
        }

        public Task Pause()
        {
            return MainThread.InvokeOnMainThreadAsync(() =>
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _player?.Pause();
                PlayingStateChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public Task Stop()
        {
            return MainThread.InvokeOnMainThreadAsync(() =>
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _player?.Stop();
                // A stopped player has to be prepared again before the next Play.
                _player?.Prepare();
                PlayingStateChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public Task SetPosition(double newPosition)
        {
            return MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Positions are milliseconds and are truncated, so 1500.9 seeks to 1500.
                _player?.SeekTo((int)newPosition);
            });
        }

        private void OnPlayerCompletion(object sender, EventArgs e)
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            // Rewinds after the end so the next Play starts from the beginning.
            _player.SeekTo(0);
            PlayingStateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnPlayerError(object sender, MediaPlayer.ErrorEventArgs e)
        {
            // Resets the player through Stop, then raises Error without the details carried in the
            // event args.
            Stop();
            Error?.Invoke(this, EventArgs.Empty);
        }

        private void OnTimerTick(object state)
        {
            MeteringInfoUpdate?.Invoke(this, EventArgs.Empty);
        }

        private bool _isDisposed = false;
        public void Dispose()
        {
            // Checked outside the lock and again inside it so concurrent calls unload only once.
            if (_isDisposed)
            {
                return;
            }

            lock (_locker)
            {
                if (_isDisposed)
                {
                    return;
                }
                _isDisposed = true;
                Unload();
                GC.SuppressFinalize(this);
            }
        }
    }
}
