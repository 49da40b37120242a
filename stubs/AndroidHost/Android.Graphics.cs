// Stand-in for Android.Graphics (the Android OS's Java bindings): bitmaps decoded, scaled and compressed by
// SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        private readonly SKBitmap _bitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            _bitmap = bitmap;
        }

        public enum CompressFormat
        {
            Jpeg,
        }

        public int Width => _bitmap.Width;
        public int Height => _bitmap.Height;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(src._bitmap.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? new SKSamplingOptions(SKFilterMode.Linear) : SKSamplingOptions.Default));

        public bool Compress(CompressFormat format, int quality, Stream stream) => _bitmap.Encode(stream, SKEncodedImageFormat.Jpeg, quality);

        /// <summary>
        /// Frees the pixels; the bitmap cannot be drawn or compressed after it.
        /// </summary>
        public void Recycle() => _bitmap.Dispose();
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Null when the bytes are not an image.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bitmap = SKBitmap.Decode(new System.ReadOnlySpan<byte>(data, offset, length));
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }
}
