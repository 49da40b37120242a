/*
 * Launches the app through the Android host. It checks that MainActivity.Instance and the newest
 * host activity are the activity just started. It then checks that each Xamarin.Forms
 * DependencyService interface resolves to its Android implementation.
 */
using AndroidHost;
using Evrovel.Droid;
using Evrovel.Droid.AndroidImpl;
using Evrovel.Droid.Audio;
using Evrovel.Droid.Authentication;
using Evrovel.Framework;
using Xamarin.Forms;
using Xunit;

namespace Evrovel.Tests
{
    public class AppStartTests
    {
        [Fact]
        public void LaunchingMainActivityRegistersEachService()
        {
            // LaunchApp returns the activity it started, and the assertions compare it by
            // reference, so a different instance would fail them.
            var activity = Host.LaunchApp();

            Assert.Same(activity, MainActivity.Instance);
            Assert.Same(activity, Host.Activities[Host.Activities.Count - 1]);
            Assert.Equal("co.evrovel.mobile", Host.PackageName);
            Assert.IsType<AndroidAuth>(DependencyService.Get<IIdentityService>());
            Assert.IsType<AndroidAnalyticsService>(DependencyService.Get<IAnalyticsService>());
            Assert.IsType<AndroidStoreInterface>(DependencyService.Get<IStoreInterface>());
            Assert.IsType<AndroidAudioRecorder>(DependencyService.Get<IAudioRecorder>());
            Assert.IsType<AndroidAudioPlayer>(DependencyService.Get<IAudioPlayer>());
            Assert.IsType<AndroidPhotoPickerService>(DependencyService.Get<IPhotoPickerService>());
            Assert.IsType<ImageResizerAndroid>(DependencyService.Get<IImageResizer>());
        }
    }
}
