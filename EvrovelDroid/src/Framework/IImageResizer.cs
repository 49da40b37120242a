namespace Evrovel.Framework
{
    /// <summary>
    /// Shrinks an image to fit the given size, keeping its aspect ratio.
    /// </summary>
    public interface IImageResizer
    {
        byte[] ResizeImage(byte[] imageData, float width, float height);
    }
}
