/*
 * Checks that Xamarin.Forms creates a BorderlessPickerRenderer for a CustomPicker. The renderer
 * must strip the native control's background, padding and margins and make the control fill the
 * parent's width. It is created inside Host.Run with MainActivity as its context, so the app must
 * be launched first.
 */
using Android.Views;
using AndroidHost;
using Evrovel.Droid;
using Evrovel.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Evrovel.Tests
{
    public class PickerRendererTests
    {
        [Fact]
        public void ACustomPickerIsDrawnWithoutBorder()
        {
            Host.LaunchApp();

            IVisualElementRenderer created = null;
            Host.Run(() => created = Platform.CreateRendererWithContext(new CustomPicker(), MainActivity.Instance));

            var renderer = Assert.IsType<BorderlessPickerRenderer>(created);
            Assert.Null(renderer.Control.Background);
            Assert.Equal((0, 0, 0, 0), (renderer.Control.PaddingLeft, renderer.Control.PaddingTop, renderer.Control.PaddingRight, renderer.Control.PaddingBottom));
            var margins = Assert.IsType<ViewGroup.MarginLayoutParams>(renderer.Control.LayoutParameters);
            Assert.Equal((0, 0, 0, 0), (margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin));
            Assert.Equal(ViewGroup.LayoutParams.MatchParent, margins.Width);
            // The renderer shares the same margin layout object as its control and has no padding
            // of its own.
            Assert.Same(margins, renderer.LayoutParameters);
            Assert.Equal((0, 0, 0, 0), (renderer.PaddingLeft, renderer.PaddingTop, renderer.PaddingRight, renderer.PaddingBottom));
        }
    }
}
