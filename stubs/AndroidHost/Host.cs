// Stand-in for the Android device and OS that the app runs on: one main thread, the app's manifest, the
// activity stack, permission prompts, activity results, the browser, the network, the mail that Firebase sends,
// the analytics log and the Play Store. Examples and tests play the user's part through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.BillingClient.Api;
using Android.Content;
using Android.Content.PM;
using Xamarin.Auth;
using Xamarin.Essentials;

namespace AndroidHost
{
    /// <summary>
    /// The device: what the app asks of Android arrives here, and what the user does is told to it.
    /// </summary>
    public static class Host
    {
        private static readonly BlockingCollection<Action> MainQueue = new BlockingCollection<Action>();
        private static readonly Thread Main = StartMainThread();
        private static readonly List<Activity> Stack = new List<Activity>();
        private static readonly Lazy<XElement> Manifest = new Lazy<XElement>(() => XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")));
        private static readonly XNamespace AndroidXml = "http://schemas.android.com/apk/res/android";
        private static readonly HashSet<string> Granted = new HashSet<string>();
        private static OAuth2Authenticator _browserAuthenticator;

        #region Main thread

        private static Thread StartMainThread()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
                foreach (var work in MainQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        work();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine($"Unhandled exception on the main thread: {e}");
                    }
                }
            })
            { IsBackground = true, Name = "main" };
            thread.Start();
            return thread;
        }

        public static bool IsMainThread => Thread.CurrentThread == Main;

        /// <summary>
        /// Queues work for the main thread, as a Handler on the main Looper does.
        /// </summary>
        public static void Post(Action work) => MainQueue.Add(work);

        /// <summary>
        /// Runs the work on the main thread and waits for it; on the main thread it runs at once.
        /// </summary>
        public static void Run(Action work) => RunAsync(() => { work(); return Task.CompletedTask; }).GetAwaiter().GetResult();

        /// <summary>
        /// Starts the work on the main thread; the task ends when the work's own task does.
        /// </summary>
        public static Task<T> RunAsync<T>(Func<Task<T>> work)
        {
            if (IsMainThread)
            {
                return work();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    done.SetResult(await work());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        public static Task RunAsync(Func<Task> work) => RunAsync(async () => { await work(); return true; });

        private class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
        }

        #endregion Main thread

        #region Activities

        /// <summary>
        /// The activities, the one in front last.
        /// </summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { lock (Stack) { return Stack.ToList(); } }
        }

        public static string PackageName => (string)Manifest.Value.Attribute("package");

        /// <summary>
        /// Taps the app's icon: launches the activity marked MainLauncher.
        /// </summary>
        public static Activity LaunchApp()
        {
            var launcher = ActivityTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
            var intent = new Intent(Intent.ActionMain);
            intent.Component = launcher;
            return Launch(intent, launcher);
        }

        private static IEnumerable<Type> ActivityTypes() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic)
            .SelectMany(a => a.GetTypes())
            .Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>() != null);

        private static Activity Launch(Intent intent, Type activityType)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent;
            lock (Stack)
            {
                Stack.Add(activity);
            }
            Run(() => activity.OnCreate(new Android.OS.Bundle()));
            return activity;
        }

        /// <summary>
        /// An explicit intent starts its activity (ClearTop brings back one that runs); an intent
        /// from an authenticator opens the browser; any other goes to the activity whose
        /// [IntentFilter] matches it.
        /// </summary>
        internal static void StartActivity(Intent intent)
        {
            if (intent.Authenticator != null)
            {
                _browserAuthenticator = intent.Authenticator;
                BrowserPage = intent.Data.ToString();
                return;
            }

            var type = intent.Component ?? ActivityTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Matches(intent)))
                ?? throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            lock (Stack)
            {
                var running = Stack.FindLastIndex(a => a.GetType() == type);
                if (running >= 0 && intent.Flags.HasFlag(ActivityFlags.ClearTop))
                {
                    Stack.RemoveRange(running + 1, Stack.Count - running - 1);
                    return;
                }
            }
            Launch(intent, type);
        }

        internal static void Finish(Activity activity)
        {
            lock (Stack)
            {
                Stack.Remove(activity);
            }
        }

        #endregion Activities

        #region Permissions and activity results

        /// <summary>
        /// The user's tap on the next permission prompt.
        /// </summary>
        public static Permission PermissionTap { get; set; } = Permission.Denied;

        internal static Permission CheckPermission(string permission)
        {
            lock (Granted)
            {
                return Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        /// <summary>
        /// A permission the manifest does not declare is denied without a prompt; the others get
        /// the user's tap. The answer reaches the activity later, on the main thread.
        /// </summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var declared = Manifest.Value.Elements("uses-permission").Select(p => (string)p.Attribute(AndroidXml + "name")).ToList();
            var answers = permissions.Select(p => declared.Contains(p) ? PermissionTap : Permission.Denied).ToArray();
            lock (Granted)
            {
                Granted.UnionWith(permissions.Where((p, i) => answers[i] == Permission.Granted));
            }
            Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, answers));
        }

        /// <summary>
        /// The request the activity in front is waiting on: the Intent and its request code.
        /// </summary>
        public static (Activity Activity, Intent Intent, int RequestCode)? PendingRequest { get; internal set; }

        /// <summary>
        /// The user answers the pending request: a picked item (Result.Ok and its Intent) or a cancel.
        /// </summary>
        public static void AnswerPendingRequest(Result result, Intent data = null)
        {
            var (activity, _, requestCode) = PendingRequest ?? throw new InvalidOperationException("No activity is waiting for a result.");
            PendingRequest = null;
            Post(() => activity.OnActivityResult(requestCode, result, data));
        }

        #endregion Permissions and activity results

        #region Browser and network

        /// <summary>
        /// The address the open browser shows, or null when no browser is open.
        /// </summary>
        public static string BrowserPage { get; private set; }

        /// <summary>
        /// The user ended up at the address. An embedded page hands the redirect to its
        /// authenticator; a custom tab sends it as an ActionView Intent to the app.
        /// </summary>
        public static void BrowserNavigatedTo(string address)
        {
            var authenticator = CloseBrowserPage();
            if (authenticator.IsUsingNativeUI)
            {
                Run(() => StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(address))));
            }
            else
            {
                Run(() => authenticator.OnPageLoading(new Uri(address)));
            }
        }

        /// <summary>
        /// The user closes the browser without signing in.
        /// </summary>
        public static void CloseBrowser()
        {
            var authenticator = CloseBrowserPage();
            Run(authenticator.OnBrowsingCompleted);
        }

        private static OAuth2Authenticator CloseBrowserPage()
        {
            var authenticator = _browserAuthenticator ?? throw new InvalidOperationException("No browser is open.");
            _browserAuthenticator = null;
            BrowserPage = null;
            return authenticator;
        }

        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;

        #endregion Browser and network

        #region Firebase and the Play Store

        /// <summary>
        /// The mail Firebase sent: its kind (verification or password reset) and the address.
        /// </summary>
        public static List<(string Kind, string Address)> SentMail { get; } = new List<(string, string)>();

        /// <summary>
        /// The user follows the verification link sent to the address.
        /// </summary>
        public static void FollowVerificationLink(string address) => Firebase.Auth.FirebaseAuth.Instance.MarkVerified(address);

        /// <summary>
        /// How long Firebase takes to send a new ID token over the network.
        /// </summary>
        public static TimeSpan IdTokenRefreshTime { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// How long an ID token lives after Firebase issued it.
        /// </summary>
        public static TimeSpan IdTokenLifetime { get; set; } = TimeSpan.FromHours(1);

        /// <summary>
        /// Moves the signed-in user's sign-in that far into the past.
        /// </summary>
        public static void BackdateSignIn(TimeSpan age) => Firebase.Auth.FirebaseAuth.Instance.CurrentUser.BackdateSignIn(age);

        /// <summary>
        /// What Firebase Analytics was told, a line each.
        /// </summary>
        public static List<string> AnalyticsLog { get; } = new List<string>();

        /// <summary>
        /// Puts a product into the store's catalogue.
        /// </summary>
        public static void AddProduct(string sku, string type, string title, string description, string price, string currencyCode,
            string introductoryPrice = "", string subscriptionPeriod = "") =>
            PlayStore.Catalogue.Add(new SkuDetails(sku, type, title, description, price, currencyCode, introductoryPrice, subscriptionPeriod));

        /// <summary>
        /// Adds a purchase that the user made earlier, acknowledged or not.
        /// </summary>
        public static Purchase AddPurchase(string sku, bool acknowledged = false) => PlayStore.AddPurchase(sku, acknowledged);

        /// <summary>
        /// What the user does on the next store sheet. Nobody pays unless a test sets Ok here;
        /// after each sheet it is back to UserCancelled.
        /// </summary>
        public static BillingResponseCode StoreSheetAnswer
        {
            get => PlayStore.SheetAnswer;
            set => PlayStore.SheetAnswer = value;
        }

        #endregion Firebase and the Play Store
    }
}
