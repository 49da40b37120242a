/*
 * Decodes image bytes, scales the bitmap so one side matches the requested box while keeping the
 * aspect ratio, and re-encodes it as JPEG at quality 100. On any exception it logs and returns the
 * input bytes unchanged.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Evrovel.Framework;

namespace Evrovel.Droid.AndroidImpl
{
    public class ImageResizerAndroid : IImageResizer
    {
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            Logger.Breadcrumb();
            try
            {
                // Load the bitmap
                var originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);

                int originalWidth = originalImage.Width;
                int originalHeight = originalImage.Height;

                // Only one requested dimension is kept and the other is recomputed from the
                // original ratio. Example: 4000x3000 with 800x800 gives height 800*3000/4000 =
                // 600, so 800x600. A square image takes the else branch.
                if (originalWidth > originalHeight)
                {
                    height = width * originalHeight / originalWidth;
                }
                else
                {
                    width = height * originalWidth / originalHeight;
                }

                var resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)width, (int)height, false);
                using (var ms = new MemoryStream())
                {
                    resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                    // Both bitmaps are recycled only after Compress has written the bytes, which
                    // frees their pixel memory.
                    resizedImage.Recycle();
                    originalImage.Recycle();
                    return ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Exception while resizing image", logDeviceInfo: true);
            }
            return imageData;
        }
    }
}
