/*
 * Records microphone audio to a new AAC file with Android's MediaRecorder, moving RecordingState
 * between Initialized, Recording and Paused. RequestPermissions has to grant access first; it asks
 * the OS and waits on a completion source that OnRequestPermissionsResult fills in. Record stops
 * any session still running or paused, configures and starts a fresh recorder and keeps the screen
 * on. Pause and Resume bank elapsed time so Duration counts only time spent recording, and Stop
 * resets the recorder and releases the screen flag. While recording, a 100 ms timer samples the
 * input peak into PeakPower and raises MetadataUpdate.
 */
using Android.Media;
using Evrovel.Framework;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Evrovel.Droid.Audio
{
    public class AndroidAudioRecorder : IAudioRecorder, IRequirePermissions
    {
        /// <summary>
        /// Request code that pairs the permission request with its result callback; results
        /// carrying any other code are ignored.
        /// </summary>
        public const int MicrophonePermission = 1445;

        private readonly System.Threading.Timer _timer;

        private MediaRecorder _recorder;
        /// <summary>
        /// _startTime marks the start of the current segment and is null while paused or stopped;
        /// _additionalDuration holds time banked from earlier segments.
        /// </summary>
        private DateTime? _startTime;
        private TimeSpan _additionalDuration;
        private bool _microphoneAccessGranted;
        private TaskCompletionSource<bool> _microphonePermissionCompletionSource;
        public event EventHandler RecordingStateChanged;
        public event EventHandler MetadataUpdate;

        public RecordingStatus RecordingState { get; private set; }

        public double PeakPower { get; private set; }

        public AndroidAudioRecorder()
        {
            _timer = new System.Threading.Timer(OnTimerTick);
        }

        public TimeSpan Duration
        {
            get
            {
                // Example: 5 s recorded, then paused, then resumed 3 s ago gives 5 s banked plus 3
                // s live, so 8 s.
                TimeSpan res = _additionalDuration;
                if (_startTime.HasValue)
                {
                    res += (DateTime.Now - _startTime.Value);
                }
                return res;
            }
        }

        /// <summary>
        /// Requests microphone permission for the application.
        /// </summary>
        public Task<bool> RequestPermissions()
        {
            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var activity = MainActivity.Instance;
                // Asks again when access was not granted here or the OS no longer reports it
                // granted; otherwise returns the cached true at once.
                if (!_microphoneAccessGranted || activity.CheckSelfPermission(Android.Manifest.Permission.RecordAudio) != Android.Content.PM.Permission.Granted)
                {
                    _microphonePermissionCompletionSource = new TaskCompletionSource<bool>();
                    activity.RequestPermissions(new[] { Android.Manifest.Permission.RecordAudio },
                        MicrophonePermission);

                    // Awaits the callback below; the stored flag is what Record checks.
                    _microphoneAccessGranted = await _microphonePermissionCompletionSource.Task;
                }
                return _microphoneAccessGranted;
            });
        }

        void IRequirePermissions.OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == MicrophonePermission)
            {

                // An empty result array counts as denied.
                bool permissionGranted = grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted;

                // TrySetResult keeps a repeated callback from throwing on an already completed
                // source.
                _microphonePermissionCompletionSource.TrySetResult(permissionGranted);
            }
        }

        public Task<AudioResults> Record(string audioFilePath)
        {
            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Record never asks for permission itself; without an earlier granted
                // RequestPermissions it returns PermissionDenied.
                if (!_microphoneAccessGranted)
                {
                    return AudioResults.PermissionDenied;
                }

                // A running or paused session is stopped before the new path is even checked.
                if (RecordingState != RecordingStatus.Initialized)
                {
                    await Stop();
                }

                if (string.IsNullOrWhiteSpace(audioFilePath))
                {
                    throw new ArgumentException("audioFilePath");
                }

                // Refuses to overwrite an existing file.
                if (File.Exists(audioFilePath))
                {
                    throw new IOException("File already exists " + audioFilePath + ".");
                }

                // Set before setup so that, if setup fails, the Stop in finally sees a state other
                // than Initialized and really resets the recorder and screen flag.
                RecordingState = RecordingStatus.Recording;

                var success = false;
                try
                {
                    // Any earlier recorder is released and replaced by a fresh one.
                    _recorder?.Release();
                    _recorder = new MediaRecorder();
                    // Mono AAC at 22050 Hz and 32 kbps in an ADTS stream; source, output format,
                    // encoder and output file follow the order MediaRecorder requires before
                    // Prepare and Start.
                    _recorder.SetAudioSamplingRate(22050);
                    _recorder.SetAudioEncodingBitRate(32000);
                    _recorder.SetAudioChannels(1);
                    _recorder.SetAudioSource(AudioSource.Mic);
                    _recorder.SetOutputFormat(OutputFormat.AacAdts);
                    _recorder.SetAudioEncoder(AudioEncoder.Aac);
                    _recorder.SetOutputFile(audioFilePath);
                    _recorder.Prepare();
                    _recorder.Start();

                    _additionalDuration = new TimeSpan();
                    _startTime = DateTime.Now;
                    StartTimer();

                    // Keeps the display awake for the whole recording; Stop clears it.
                    MainActivity.Instance.Window.SetFlags(Android.Views.WindowManagerFlags.KeepScreenOn, Android.Views.WindowManagerFlags.KeepScreenOn);
                    RecordingStateChanged?.Invoke(this, EventArgs.Empty);

                    success = true;
                    Logger.LogInfo("Recording Started");

                    return AudioResults.Recording;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    // Setup errors are logged and reported as UnknownError instead of thrown.
                    return AudioResults.UnknownError;
                }
                finally
                {
                    if (!success)
                        await Stop();
                }
            });
        }

        public Task Resume()
        {
            // Checked here to skip the main-thread hop and again inside, since the state can
            // change before the queued action runs.
            if (RecordingState != RecordingStatus.Paused)
            {
                return Task.CompletedTask;
            }

            return MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (RecordingState != RecordingStatus.Paused)
                {
                    return;
                }

                RecordingState = RecordingStatus.Recording;
                StartTimer();
                _recorder?.Resume();
                // Starts a new live segment; time before the pause stays banked in
                // _additionalDuration.
                _startTime = DateTime.Now;

                RecordingStateChanged?.Invoke(this, EventArgs.Empty);
                Logger.LogInfo("Recording Resumed");
            });
        }

        public Task Pause()
        {
            if (RecordingState != RecordingStatus.Recording)
            {
                return Task.CompletedTask;
            }

            return MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (RecordingState != RecordingStatus.Recording)
                {
                    return;
                }

                RecordingState = RecordingStatus.Paused;
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _recorder?.Pause();
                // Banks the segment just ended: 4 s live on top of 5 s banked leaves 9 s banked,
                // and Duration stays at 9 s while paused.
                _additionalDuration += (DateTime.Now - _startTime.Value);
                _startTime = null;

                RecordingStateChanged?.Invoke(this, EventArgs.Empty);
                Logger.LogInfo("Recording Paused");
            });
        }

        public Task Stop()
        {
            if (RecordingState == RecordingStatus.Initialized)
            {
                return Task.CompletedTask;
            }

            return MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (RecordingState == RecordingStatus.Initialized)
                {
                    return;
                }

                // The state changes first so repeated Stop calls return early; PeakPower drops to
                // 0 for listeners.
                RecordingState = RecordingStatus.Initialized;
                PeakPower = 0;
                try
                {
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                    _recorder?.Stop();
                    _additionalDuration = new TimeSpan();
                    _startTime = null;
                }
                catch (Exception e)
                {
                    // Stop failures are logged, not rethrown, so the cleanup below still runs and
                    // Record's finally is not interrupted.
                    Logger.LogException(e);
                }
                finally
                {
                    // Reset returns the recorder to its idle state whether or not Stop succeeded.
                    _recorder?.Reset();
                    MainActivity.Instance.Window.ClearFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
                }

                RecordingStateChanged?.Invoke(this, EventArgs.Empty);
                Logger.LogInfo("Recording Stopped");
            });
        }

        private void OnTimerTick(object state)
        {
            int amplitude = _recorder?.MaxAmplitude ?? 0;
            // MaxAmplitude is the peak since its previous read, scaled by 32767, so 16384 gives
            // about 0.5.
            PeakPower = amplitude / (double)short.MaxValue;
            MetadataUpdate?.Invoke(this, EventArgs.Empty);
        }

        private void StartTimer()
        {
            // First tick after 100 ms, then every 100 ms, on a thread-pool thread.
            _timer.Change(100, 100);
        }
    }
}
