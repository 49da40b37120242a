/*
 * Lets an object receive an activity result: request code, outcome and returned intent.
 */
using Android.App;
using Android.Content;

namespace Evrovel.Droid
{
    public interface IRequireActivityResults
    {
        void OnActivityResult(int requestCode, Result resultCode, Intent intent);
    }
}
