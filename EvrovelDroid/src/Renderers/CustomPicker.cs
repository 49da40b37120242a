using Xamarin.Forms;

namespace Evrovel.Droid.Renderers
{
    /// <summary>
    /// A Picker that BorderlessPickerRenderer draws without a border.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
