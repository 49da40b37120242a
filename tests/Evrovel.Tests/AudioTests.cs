/*
 * Tests the Android recorder and player through the services the app registers at launch.
 * Host.LaunchApp starts the app, and Host.PermissionTap decides how a permission prompt is
 * answered. The first test records with a pause, then checks the state changes, the keep-screen-on
 * flag and the file size. The second plays a short file to its end and seeks within a long one.
 * The third checks what the recorder and player refuse.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Media;
using Android.Views;
using AndroidHost;
using Evrovel.Droid;
using Evrovel.Framework;
using Xamarin.Forms;
using Xunit;

namespace Evrovel.Tests
{
    public class AudioTests
    {
        /// <summary>
        /// Slack for the bytes a recorder writes in one go, beyond the time the test measured.
        /// </summary>
        private const int OneBuffer = 1024;

        /// <summary>
        /// A new name on every call, so no test shares a file or finds a leftover one. Record
        /// refuses a path that already exists, as the last test shows.
        /// </summary>
        private static string NewPath() => Path.Combine(Path.GetTempPath(), $"note-{Guid.NewGuid():N}.aac");

        private static IAudioRecorder LaunchRecorder(Permission tap)
        {
            Host.LaunchApp();
            // The answer is chosen before RequestPermissions is called, since the prompt is
            // answered as it appears.
            Host.PermissionTap = tap;
            return DependencyService.Get<IAudioRecorder>();
        }

        [Fact]
        public async Task RecordingWritesTheTimeRecordedWithoutThePause()
        {
            var recorder = LaunchRecorder(Permission.Granted);
            var changes = 0;
            recorder.RecordingStateChanged += (s, e) => changes++;
            var path = NewPath();

            Assert.True(await recorder.RequestPermissions().Within());
            var firstSpan = Stopwatch.StartNew();
            Assert.Equal(AudioResults.Recording, await recorder.Record(path));
            Assert.Equal(RecordingStatus.Recording, recorder.RecordingState);
            Assert.True(MainActivity.Instance.Window.Attributes.Flags.HasFlag(WindowManagerFlags.KeepScreenOn));
            await Task.Delay(400);
            await recorder.Pause();
            firstSpan.Stop();
            // Duration read right after Pause must not grow during the 600 ms pause. It must also
            // lie between 350 ms and the stopwatch time. The stopwatch spans Record through Pause,
            // so it bounds the recorded time from above.
            var recorded = recorder.Duration;
            await Task.Delay(600);
            Assert.Equal(recorded, recorder.Duration);
            Assert.InRange(recorded, TimeSpan.FromMilliseconds(350), firstSpan.Elapsed);
            var secondSpan = Stopwatch.StartNew();
            await recorder.Resume();
            await Task.Delay(400);
            await recorder.Stop();
            secondSpan.Stop();

            // Record, Pause, Resume and Stop each raise RecordingStateChanged once, giving 4.
            Assert.Equal(4, changes);
            Assert.Equal(RecordingStatus.Initialized, recorder.RecordingState);
            Assert.False(MainActivity.Instance.Window.Attributes.Flags.HasFlag(WindowManagerFlags.KeepScreenOn));
            // The app records at the player's rate; the pause writes nothing.
            var recordedSeconds = (firstSpan.Elapsed + secondSpan.Elapsed).TotalSeconds;
            // Each second recorded may add at most MediaPlayer.BytesPerSecond bytes, plus one
            // buffer written in one go. Only the two timed spans count, so bytes written during
            // the pause would push the size over the bound.
            Assert.InRange(new FileInfo(path).Length, 2800, (long)(MediaPlayer.BytesPerSecond * recordedSeconds) + OneBuffer);
            File.Delete(path);
        }

        [Fact]
        public async Task PlaybackRunsToTheEndAndRewinds()
        {
            Host.LaunchApp();
            var player = DependencyService.Get<IAudioPlayer>();
            var path = NewPath();
            File.WriteAllBytes(path, new byte[2000]);
            var stateChanges = 0;
            var meterings = 0;
            var ended = new TaskCompletionSource<bool>();
            // The first state change is Play and the second is the end of playback. The handler
            // records whether Position had returned to 0 by then.
            player.PlayingStateChanged += (s, e) => { if (++stateChanges == 2) ended.TrySetResult(player.Position == 0); };
            player.MeteringInfoUpdate += (s, e) => Interlocked.Increment(ref meterings);

            Assert.Equal(AudioResults.ExtentLoaded, await player.Load(path));
            // Length and Position are in milliseconds, as the seek check below shows, where
            // Position is compared with elapsed milliseconds.
            Assert.Equal(500, player.Length);
            var played = Stopwatch.StartNew();
            await player.Play();
            Assert.True(player.IsPlaying);
            Assert.True(await ended.Task.Within());
            var updates = Volatile.Read(ref meterings);
            played.Stop();
            Assert.False(player.IsPlaying);
            // Metering comes at most once every 100 ms. Over 520 ms of playback, for example,
            // updates must lie between 1 and 6, since 520 / 100 + 1 = 6.
            Assert.InRange(updates, 1, played.ElapsedMilliseconds / 100 + 1);

            // A minute long, so playback cannot reach its end while the test waits.
            var longPath = NewPath();
            File.WriteAllBytes(longPath, new byte[60 * MediaPlayer.BytesPerSecond]);
            Assert.Equal(AudioResults.ExtentLoaded, await player.Load(longPath));
            await player.SetPosition(200);
            Assert.Equal(200, player.Position);
            var seeked = Stopwatch.StartNew();
            await player.Play();
            await Task.Delay(100);
            await player.Pause();
            seeked.Stop();
            // After seeking to 200 and playing about 100 ms, Position must have moved past 200. It
            // must not run ahead of the measured wall time, nor reach the end.
            Assert.InRange(player.Position, 201, Math.Min(player.Length - 1, 200 + seeked.ElapsedMilliseconds));
            // Stop leaves the file loaded, so Play works again; only Unload clears the path and
            // the length.
            await player.Stop();
            await player.Play();
            Assert.True(player.IsPlaying);
            await player.Unload();
            Assert.Null(player.PlayingAudioFilePath);
            Assert.Equal(0, player.Length);
            File.Delete(path);
            File.Delete(longPath);
        }

        [Fact]
        public async Task RecorderAndPlayerRefuseWhatTheyCannotDo()
        {
            var recorder = LaunchRecorder(Permission.Denied);
            // A denied prompt makes RequestPermissions yield false, and Record then returns
            // PermissionDenied rather than throwing.
            Assert.False(await recorder.RequestPermissions().Within());
            Assert.Equal(AudioResults.PermissionDenied, await recorder.Record(NewPath()));

            recorder = LaunchRecorder(Permission.Granted);
            Assert.True(await recorder.RequestPermissions().Within());
            var existing = NewPath();
            File.WriteAllBytes(existing, new byte[0]);
            // Record will not overwrite an existing file, even an empty one.
            await Assert.ThrowsAsync<IOException>(() => recorder.Record(existing));

            var player = DependencyService.Get<IAudioPlayer>();
            // A missing file gives FileNotFoundException and a blank path gives ArgumentException.
            // An empty file gives the Java IOException raised by the Android media layer. None of
            // these leaves a path loaded.
            await Assert.ThrowsAsync<FileNotFoundException>(() => player.Load(NewPath()));
            await Assert.ThrowsAsync<ArgumentException>(() => player.Load(" "));
            await Assert.ThrowsAsync<Java.IO.IOException>(() => player.Load(existing));
            Assert.Null(player.PlayingAudioFilePath);
            File.Delete(existing);
        }
    }
}
