/*
 * Lets an object receive the outcome of a runtime permission request, matched by its request code.
 */
using Android.Content.PM;

namespace Evrovel.Droid
{
    public interface IRequirePermissions
    {
        void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults);
    }
}
