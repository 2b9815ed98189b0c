/*
 * Shrinks images on Android by decoding the bytes into a bitmap, scaling it and re-encoding it as
 * JPEG. The size-limited overload rescales the original data with ever smaller factors until the
 * output fits or the factor runs out. The static overload scales to an explicit width and height
 * at full JPEG quality.
 */
using System;
using Android.Graphics;
using SyvoLio.Interfaces;
using System.IO;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Widget;
using Java.Lang;
using Xamarin.Forms;
using Math = System.Math;
using Point = Android.Graphics.Point;

namespace SyvoLio.Droid.PlatformServices
{
    public class ImageResizer : IResizer
    {
        /// <summary>
        /// Resizes image to max size
        /// </summary>
        /// <param name="imageData">original image </param>
        /// <param name="maxSize">maximum size of target image</param>
        public byte[] ResizeImage(byte[] imageData, int maxSize)
        {
            byte[] resizedImageData;
            // The factor steps through 0.95, 0.90 and so on, and each try starts again from the
            // original bytes. The loop stops once the result is under maxSize or the factor falls
            // to about 0.1, so the last attempt is returned even if it is still too large.
            float resizeFactor = 1f;
            do
            {
                resizeFactor -= 0.05f;
                resizedImageData = this.ResizeImage(imageData, resizeFactor);
            }
            while (resizedImageData.Length >= maxSize && resizeFactor > 0.1f);
            return resizedImageData;
        }

        public byte[] ResizeImage(byte[] imageData, float resizeFactor)
        {
            return this.ResizeImageAndroid(imageData, resizeFactor);
        }

        public byte[] ResizeImageAndroid(byte[] imageData, float resizeFactor)
        {
            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);

            // The factor scales the area, so each side is multiplied by its square root. For
            // example, a factor of 0.25 turns 2000x1000 into 1000x500.
            double targetWidth = originalImage.Width * Math.Sqrt(resizeFactor);
            double targetHeight = originalImage.Height * Math.Sqrt(resizeFactor);
            // Any side of 4096 or more is multiplied by the factor again until both sides fall
            // below that limit.
            while (targetHeight >= 4096 || targetWidth >= 4096)
            {
                targetHeight *= resizeFactor;
                targetWidth *= resizeFactor;
            }

            Bitmap resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)targetWidth, (int)targetHeight, false);
            if (resizedImage != originalImage)
                originalImage.Recycle();
            using (MemoryStream ms = new MemoryStream())
            {
                resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 80, ms);
                resizedImage.Recycle();
                return ms.ToArray();
            }
        }

        public static byte[] ResizeImageAndroid(byte[] imageData, float width,
            float height)
        {
            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            Bitmap resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)width, (int)height, false);
            if (resizedImage != originalImage)
                originalImage.Recycle();

            using (MemoryStream ms = new MemoryStream())
            {
                resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                resizedImage.Recycle();

                // Return a byte array of memory stream data
                return ms.ToArray();
            }
        }
    }
}
