/*
 * Starts the Android app. On creation it stores itself as Instance and initializes Xamarin.Forms.
 * It then builds each platform service once and registers it as the singleton for its interface.
 * Every service also goes into one list. Later, activity results and permission results from
 * Android are passed to each listed service that implements IRequireActivityResults or
 * IRequirePermissions. A service therefore receives these callbacks just by implementing the
 * interface.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Evrovel.Droid.AndroidImpl;
using Evrovel.Droid.Audio;
using Evrovel.Droid.Authentication;
using Evrovel.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Evrovel.Droid
{
    /// <summary>
    /// The app's start: it sets up Xamarin.Forms, registers the Android services and hands activity
    /// and permission results on to the services that wait for them.
    /// </summary>
    [Activity(Label = "Evrovel", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Holds every service, the photo picker included, even though the picker is not registered
        /// here, so the callbacks below reach it too.
        /// </summary>
        private readonly List<object> _services = new List<object>();

        /// <summary>
        /// The running activity, which the services use as their Context.
        /// </summary>
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set before any service is built, so a service that reads Instance in its constructor
            // already sees this activity.
            Instance = this;
            Forms.Init(this, savedInstanceState);

            // The same AndroidAuth object is the IIdentityService and is also handed to the
            // analytics service.
            var identityService = new AndroidAuth();
            Register<IIdentityService>(identityService);
            Register<IAnalyticsService>(new AndroidAnalyticsService(identityService));
            Register<IStoreInterface>(new AndroidStoreInterface());
            Register<IAudioRecorder>(new AndroidAudioRecorder());
            Register<IAudioPlayer>(new AndroidAudioPlayer());
            Register<IImageResizer>(new ImageResizerAndroid());
            // The photo picker registers itself through its [assembly: Dependency].
            _services.Add(DependencyService.Get<IPhotoPickerService>());
        }

        /// <summary>
        /// RegisterSingleton is keyed on T, so Register&lt;IIdentityService&gt;(x) makes
        /// DependencyService.Get&lt;IIdentityService&gt;() return x. Passing the concrete type as T
        /// would register it under that type instead.
        /// </summary>
        private void Register<T>(T service) where T : class
        {
            DependencyService.RegisterSingleton(service);
            _services.Add(service);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // OfType tests the runtime type, so a service registered under any interface still
            // gets the callback if it also implements IRequireActivityResults. The base handler
            // runs first.
            foreach (var service in _services.OfType<IRequireActivityResults>())
            {
                service.OnActivityResult(requestCode, resultCode, data);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            foreach (var service in _services.OfType<IRequirePermissions>())
            {
                service.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }
    }
}
