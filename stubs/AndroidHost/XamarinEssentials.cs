// Stand-in for Xamarin.Essentials' platform side (its NuGet build for net10.0 throws
// NotImplementedInReferenceAssemblyException): MainThread on the host's main thread, and Connectivity.
using System;
using System.Threading.Tasks;
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        /// <summary>
        /// On the main thread the work runs at once; elsewhere it is queued there.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Action action) => Host.RunAsync(() => { action(); return Task.CompletedTask; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Host.RunAsync(() => Task.FromResult(func()));

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Host.RunAsync(funcTask);

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => Host.RunAsync(funcTask);
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Host.NetworkAccess;
    }
}
