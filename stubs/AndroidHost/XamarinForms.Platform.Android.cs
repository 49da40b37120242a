// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android, which needs the Android
// workload): Forms.Init, the activity base, renderer registration and creation, and the picker renderer.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Registers a renderer for a Xamarin.Forms element type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        /// <summary>
        /// Gives Xamarin.Forms its platform services and registers the [assembly: ExportRenderer]
        /// renderers and the [assembly: Dependency] services of the loaded assemblies.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        /// <summary>
        /// The services Xamarin.Forms asks of the platform; those no job here needs are not supported.
        /// </summary>
        private class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Host.IsMainThread;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => Host.Post(action);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        /// <summary>
        /// Creates the renderer registered for the element's type, with the Context, and sets the
        /// element, as the platform does for an element on screen.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context)
                ?? throw new InvalidOperationException($"No renderer is registered for {element.GetType()}");
            renderer.SetElement(element);
            return renderer;
        }
    }

    /// <summary>
    /// Draws a Picker as a text field, which it makes on first attachment: an EditText with the
    /// theme's background and padding, laid out with margins.
    /// </summary>
    public class PickerRenderer : ViewGroup, IVisualElementRenderer
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        public Picker Element { get; private set; }

        public EditText Control { get; private set; }

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (Picker)element;
            OnElementChanged(new ElementChangedEventArgs<Picker>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var layout = new MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
                layout.SetMargins(8, 4, 8, 4);
                Control = new EditText(Context) { LayoutParameters = layout };
            }
        }
    }
}
