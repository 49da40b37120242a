using System;
using AndroidHost;
using Evrovel.Framework;
using Xamarin.Forms;

namespace Evrovel.Examples.DroidHost
{
    /// <summary>
    /// Does the host's part: launches the app's MainActivity on the Android host stand-in and
    /// prints the services that the app registered.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var activity = Host.LaunchApp();
            Console.WriteLine($"{Host.PackageName}: launched {activity.GetType().FullName}");
            Print(DependencyService.Get<IIdentityService>());
            Print(DependencyService.Get<IAnalyticsService>());
            Print(DependencyService.Get<IStoreInterface>());
            Print(DependencyService.Get<IAudioRecorder>());
            Print(DependencyService.Get<IAudioPlayer>());
            Print(DependencyService.Get<IPhotoPickerService>());
            Print(DependencyService.Get<IImageResizer>());
        }

        private static void Print<T>(T service) where T : class
        {
            Console.WriteLine($"  {typeof(T).Name}: {service?.GetType().FullName ?? "none"}");
        }
    }
}
