// Stand-in for Android.App, Android.Content, Android.Content.PM, Android.OS, Android.Net, Android.Runtime and
// Android.Manifest (the Android OS's Java bindings, which need the Android workload): activities, intents,
// bundles, URIs and permissions, run by AndroidHost.Host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidHost;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// One screen of the app. The host creates it for an Intent and calls OnCreate on the main thread.
    /// </summary>
    public class Activity : Context
    {
        public Intent Intent { get; internal set; }

        public Window Window { get; } = new Window();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Host.PendingRequest = (this, intent, requestCode);
        }

        public Permission CheckSelfPermission(string permission) => Host.CheckPermission(permission);

        public void RequestPermissions(string[] permissions, int requestCode) => Host.RequestPermissions(this, permissions, requestCode);

        public void Finish() => Host.Finish(this);
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    /// <summary>
    /// Declares an activity of the app, as the manifest's activity element would.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    /// <summary>
    /// Declares which implicit Intents an activity answers: an action, and the scheme and path of the data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string[] DataSchemes { get; set; }
        public string[] DataPaths { get; set; }

        internal bool Matches(Intent intent) =>
            Actions.Contains(intent.Action)
            && (DataSchemes == null || DataSchemes.Contains(intent.Data?.Scheme))
            && (DataPaths == null || DataPaths.Contains(intent.Data?.Path));
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>
        /// Android hands the Intent to the activity it names or the one whose filter matches.
        /// </summary>
        public void StartActivity(Intent intent) => Host.StartActivity(intent);
    }

    /// <summary>
    /// What to start: an activity class, or an action with its data.
    /// </summary>
    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent()
        {
        }

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// The activity class an explicit Intent names.
        /// </summary>
        internal Type Component { get; set; }

        /// <summary>
        /// The Intent a chooser offers to pick for.
        /// </summary>
        public Intent Target { get; private set; }

        /// <summary>
        /// Set on the Intent that opens an authenticator's page in the browser.
        /// </summary>
        internal Xamarin.Auth.OAuth2Authenticator Authenticator { get; set; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser) { Target = target };

        public override string ToString() => $"Intent {{ act={Action} dat={Data} typ={Type} cmp={Component?.Name} }}";
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Opens the content behind a URI; here file URIs.
    /// </summary>
    public class ContentResolver
    {
        public Stream OpenInputStream(Android.Net.Uri uri) =>
            uri.Scheme == "file" ? File.OpenRead(uri.Path) : throw new FileNotFoundException($"No content provider: {uri}");
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.OS
{
    /// <summary>
    /// A set of named values.
    /// </summary>
    public class Bundle
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public void PutString(string key, string value) => _values[key] = value;

        public override string ToString() => "{" + string.Join(", ", _values.Select(v => $"{v.Key}={v.Value}")) + "}";
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string _uri;

        private Uri(string uri)
        {
            _uri = uri;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _uri.Split(':')[0];

        /// <summary>
        /// The part after the scheme and authority, up to the query or fragment.
        /// </summary>
        public string Path
        {
            get
            {
                var rest = _uri.Substring(Scheme.Length + 1).Split('?', '#')[0];
                var path = rest.StartsWith("//") ? rest.IndexOf('/', 2) : 0;
                return path < 0 ? string.Empty : rest.Substring(path);
            }
        }

        public override string ToString() => _uri;
    }
}

namespace Android.Runtime
{
    /// <summary>
    /// Marks a value that Java gives as an int and the binding as an enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On a device this fixes up library resource ids at start; here no library resources are loaded.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
        }
    }
}
