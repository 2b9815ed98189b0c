// Stand-in for Mono.Android's Android.Graphics (Color, Point, Bitmap, BitmapFactory) and Android.Graphics.Drawables:
// bitmaps are decoded, scaled and compressed by SkiaSharp.
using System;
using System.Globalization;
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb) { this.argb = argb; }

        public static Color Transparent => new Color(0);
        public static Color Green => new Color(unchecked((int)0xff00ff00));

        public byte A => (byte)(argb >> 24);

        /// <summary>"#RRGGBB" or "#AARRGGBB", as Android parses it.</summary>
        public static Color ParseColor(string colorString)
        {
            // A string without '#' is still read as hex here, and a colour name such as "red"
            // fails. Android's parseColor rejects a missing '#' and accepts a set of colour names.
            var hex = colorString.TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8) throw new ArgumentException("Unknown color");
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(unchecked((int)(hex.Length == 6 ? value | 0xff000000 : value)));
        }

        public int ToArgb() => argb;

        public static explicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + ((uint)argb).ToString("X8");
    }

    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        Bitmap(SKBitmap native) { Native = native; }

        internal SKBitmap Native { get; }
        public int Width => Native.Width;
        public int Height => Native.Height;

        internal static Bitmap From(SKBitmap native) => native == null ? null : new Bitmap(native);

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0) throw new ArgumentException("width and height must be > 0");
            var sampling = new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest);
            return new Bitmap(src.Native.Resize(new SKSizeI(dstWidth, dstHeight), sampling));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream) => Native.Encode(stream, format.Format, quality);

        public void Recycle() => Native.Dispose();

        public sealed class CompressFormat
        {
            CompressFormat(SKEncodedImageFormat format) { Format = format; }

            internal SKEncodedImageFormat Format { get; }

            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
            public static readonly CompressFormat Webp = new CompressFormat(SKEncodedImageFormat.Webp);
        }
    }

    /// <summary>Decoding answers null for data that is no image, as on Android.</summary>
    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
            => Decode(SKData.CreateCopy(new ReadOnlySpan<byte>(data, offset, length)));

        public static Bitmap DecodeResource(Resources res, int id) => Decode(SKData.Create(res.GetFile(id)));

        static Bitmap Decode(SKData data)
        {
            using (data)
            using (var codec = data == null ? null : SKCodec.Create(data))
                return codec == null ? null : Bitmap.From(SKBitmap.Decode(codec));
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class GradientDrawable : Drawable
    {
        public int Color { get; private set; }
        public int StrokeWidth { get; private set; }
        public Android.Graphics.Color StrokeColor { get; private set; }

        public void SetColor(int argb) => Color = argb;

        public void SetStroke(int width, Android.Graphics.Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }
}
