namespace SyvoLio.Interfaces
{
    /// <summary>
    /// Works on raw encoded image bytes, both in and out, not on image objects.
    /// </summary>
    public interface IResizer
    {
        /// <summary>
        /// Resizes image to max size
        /// </summary>
        /// <param name="imageData">original image </param>
        /// <param name="maxSize">maximum size of target image</param>
        byte[] ResizeImage(byte[] imageData, int maxSize);
    }
}
