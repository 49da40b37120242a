/*
 * Exercises the two image services the app registers: the photo picker and the resizer. The picker
 * starts an Android chooser and completes only when the host answers the pending request. The
 * resizer re-encodes images, checked here with SkiaSharp. Each test launches the app first so
 * DependencyService resolves the Android implementations.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidHost;
using Evrovel.Framework;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace Evrovel.Tests
{
    public class PhotoTests
    {
        [Fact]
        public async Task PickingGivesThePickedFileAndCancelGivesNull()
        {
            Host.LaunchApp();
            var picker = DependencyService.Get<IPhotoPickerService>();
            var path = Path.Combine(Path.GetTempPath(), $"photo-{Guid.NewGuid():N}.png");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4 });

            // The task stays pending until the host answers, and reading PendingRequest in between
            // shows the intent and request code the picker sent.
            var picking = picker.GetImageStreamAsync();
            var (_, intent, requestCode) = Host.PendingRequest.Value;
            Assert.Equal(1440, requestCode);
            Assert.Equal(Intent.ActionChooser, intent.Action);
            Assert.Equal("image/*", intent.Target.Type);
            // Answering Ok with a file URI makes the picker open that file, and the four bytes
            // written above must come back unchanged.
            Host.AnswerPendingRequest(Result.Ok, new Intent { Data = Android.Net.Uri.Parse("file://" + path) });
            using (var picked = await picking.Within())
            using (var copy = new MemoryStream())
            {
                picked.CopyTo(copy);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, copy.ToArray());
            }

            var cancelled = picker.GetImageStreamAsync();
            // A cancelled answer completes the task with null instead of a stream.
            Host.AnswerPendingRequest(Result.Canceled);
            Assert.Null(await cancelled.Within());
            File.Delete(path);
        }

        [Fact]
        public void ResizingKeepsTheAspectRatioAndLeavesOtherBytesAlone()
        {
            Host.LaunchApp();
            var resizer = DependencyService.Get<IImageResizer>();
            byte[] png;
            using (var bitmap = new SKBitmap(400, 200))
            using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100))
            {
                png = data.ToArray();
            }

            // A 400 by 200 PNG asked to fit 100 by 100 keeps its 2:1 shape and comes back as a 100
            // by 50 JPEG.
            var resized = resizer.ResizeImage(png, 100, 100);

            using (var codec = SKCodec.Create(new MemoryStream(resized)))
            {
                Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
                Assert.Equal(new SKSizeI(100, 50), codec.Info.Size);
            }
            var notAnImage = new byte[] { 1, 2, 3 };
            // Bytes that cannot be decoded come back as the very same array, checked by reference.
            Assert.Same(notAnImage, resizer.ResizeImage(notAnImage, 100, 100));
        }
    }
}
