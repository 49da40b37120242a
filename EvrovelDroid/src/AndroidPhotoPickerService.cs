/*
 * Lets shared code pick an image through Android's chooser and await it as a Stream.
 * GetImageStreamAsync launches the chooser and returns a pending task, which the activity-result
 * callback completes when request code 1440 comes back. A cancelled or empty pick completes the
 * task with null instead of faulting it.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Evrovel.Droid;
using Evrovel.Framework;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidPhotoPickerService))]
namespace Evrovel.Droid
{
    public class AndroidPhotoPickerService : IPhotoPickerService, IRequireActivityResults
    {
        public const int PickImageIdentifier = 1440;
        /// <summary>
        /// Replaced by every GetImageStreamAsync call, so only the latest request can be completed.
        /// </summary>
        private TaskCompletionSource<Stream> _pickImageTaskCompletionSource;

        public Task<Stream> GetImageStreamAsync()
        {
            // Create an intent to pick the image.
            var imageIntent = new Intent();
            imageIntent.SetType("image/*");
            imageIntent.SetAction(Intent.ActionGetContent);

            _pickImageTaskCompletionSource = new TaskCompletionSource<Stream>();

            MainActivity.Instance.StartActivityForResult(
                Intent.CreateChooser(imageIntent, "Select Picture"),
                PickImageIdentifier);

            return _pickImageTaskCompletionSource.Task;
        }

        void IRequireActivityResults.OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            // Results for other request codes are ignored and leave the task pending.
            if (requestCode == PickImageIdentifier)
            {
                if(resultCode == Result.Ok && intent != null)
                {
                    var uri = intent.Data;
                    var stream = MainActivity.Instance.ContentResolver.OpenInputStream(uri);
                    // TrySetResult avoids an exception if this source was already completed.
                    _pickImageTaskCompletionSource.TrySetResult(stream);
                    return;
                }
                _pickImageTaskCompletionSource.TrySetResult(null);
            }
        }
    }
}
