/*
 * Android renderer registered for CustomPicker that removes the native control's background and
 * zeroes its margins and padding, so the picker draws with no border or inset around it.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Evrovel.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PickerRenderer = Xamarin.Forms.Platform.Android.PickerRenderer;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(BorderlessPickerRenderer))]
namespace Evrovel.Droid.Renderers
{
    public class BorderlessPickerRenderer : PickerRenderer
    {
        public BorderlessPickerRenderer(Context context) : base(context)
        {
        }

        public static void Init()
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // Applied once, when the renderer first gets an element and the native control exists.
            if (e.OldElement == null && Control != null)
            {
                Control.Background = null;

                // Copies the control's current layout parameters so its size settings survive
                // while the margins become zero; the same object goes to both renderer and
                // control.
                var layoutparams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                layoutparams.SetMargins(0, 0, 0, 0);
                LayoutParameters = layoutparams;
                Control.LayoutParameters = layoutparams;
                Control.SetPadding(0, 0, 0, 0);
                SetPadding(0, 0, 0, 0);
            }
        }
    }
}
