// Stand-in for Android.Views, Android.Widget and Android.Graphics.Drawables (the Android OS's Java bindings):
// views with a background, padding and layout parameters, and the window's flags.
using System;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        AllowLockWhileScreenOn = 0x00000001,
        KeepScreenOn = 0x00000080,
    }

    public class WindowManagerLayoutParams
    {
        public WindowManagerFlags Flags { get; internal set; }
    }

    /// <summary>
    /// The activity's window, which keeps the flags it is given.
    /// </summary>
    public class Window
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        /// <summary>
        /// Sets the flags under the mask to their value in flags; the others stay.
        /// </summary>
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        }

        public void ClearFlags(WindowManagerFlags flags) => SetFlags(0, flags);
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            (PaddingLeft, PaddingTop, PaddingRight, PaddingBottom) = (left, top, right, bottom);
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// Copies the width and height; the margins start at zero.
            /// </summary>
            public MarginLayoutParams(LayoutParams source) : base(source.Width, source.Height)
            {
            }

            public int LeftMargin { get; private set; }
            public int TopMargin { get; private set; }
            public int RightMargin { get; private set; }
            public int BottomMargin { get; private set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                (LeftMargin, TopMargin, RightMargin, BottomMargin) = (left, top, right, bottom);
            }
        }
    }
}

namespace Android.Widget
{
    /// <summary>
    /// A text field. As with the platform theme, it starts with an underline background and padding.
    /// </summary>
    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context)
        {
            Background = new Drawable();
            SetPadding(12, 16, 12, 16);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }
}
