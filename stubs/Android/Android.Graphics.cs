// Stand-in for Android.Graphics (Color, Bitmap, BitmapFactory, Matrix, PaintDrawable) and AndroidX's
// ExifInterface. The pixel work is handed to SkiaSharp: images are really decoded, turned, scaled
// and written out.
using System.Globalization;
using SkiaSharp;

namespace Android.Graphics
{
    public readonly record struct Color(byte R, byte G, byte B, byte A = 255)
    {
        public static Color LightBlue => new(0xAD, 0xD8, 0xE6);
        public static Color LightGray => new(0xD3, 0xD3, 0xD3);
    }

    public sealed class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value { get; private set; } = SKMatrix.Identity;

        public void SetScale(float sx, float sy) => Value = SKMatrix.CreateScale(sx, sy);

        public void SetRotate(float degrees) => Value = SKMatrix.CreateRotationDegrees(degrees);

        /// <summary>Scales after what the matrix already does.</summary>
        public bool PostScale(float sx, float sy)
        {
            Value = Value.PostConcat(SKMatrix.CreateScale(sx, sy));
            return true;
        }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        private readonly SKBitmap _pixels;

        private Bitmap(SKBitmap pixels) => _pixels = pixels;

        public enum CompressFormat { Jpeg, Png, Webp }

        public int Width => _pixels.Width;
        public int Height => _pixels.Height;

        /// <summary>The part (x, y, width, height) of source turned by the matrix, placed at the origin.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix? m, bool filter)
        {
            // The filter argument is ignored and drawing always samples linearly, where Android
            // uses nearest-neighbour sampling when filter is false.
            var matrix = m?.Value ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(SKRect.Create(width, height));
            return Draw((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), canvas =>
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(in matrix);
                source.DrawInto(canvas, SKRect.Create(x, y, width, height), SKRect.Create(width, height));
            });
        }

        /// <summary>
        /// Here too filter is ignored and linear sampling is always used.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap source, int dstWidth, int dstHeight, bool filter) =>
            Draw(dstWidth, dstHeight, canvas => source.DrawInto(canvas, SKRect.Create(source.Width, source.Height), SKRect.Create(dstWidth, dstHeight)));

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) =>
            Task.FromResult(_pixels.Encode(stream, format switch
            {
                CompressFormat.Png => SKEncodedImageFormat.Png,
                CompressFormat.Webp => SKEncodedImageFormat.Webp,
                _ => SKEncodedImageFormat.Jpeg,
            }, quality));

        internal static Bitmap? Decode(ReadOnlySpan<byte> data) => SKBitmap.Decode(data) is { } pixels ? new Bitmap(pixels) : null;

        protected override void Dispose(bool disposing) => _pixels.Dispose();

        private void DrawInto(SKCanvas canvas, SKRect source, SKRect destination)
        {
            using var image = SKImage.FromBitmap(_pixels);
            canvas.DrawImage(image, source, destination, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
        }

        private static Bitmap Draw(int width, int height, Action<SKCanvas> draw)
        {
            var pixels = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(pixels))
            {
                canvas.Clear();
                draw(canvas);
            }
            return new Bitmap(pixels);
        }
    }

    public static class BitmapFactory
    {
        public static async Task<Bitmap?> DecodeStreamAsync(Stream stream)
        {
            using var memory = new MemoryStream();
            await stream.CopyToAsync(memory);
            return Bitmap.Decode(memory.GetBuffer().AsSpan(0, (int)memory.Length));
        }

        public static Bitmap? DecodeByteArray(byte[] data, int offset, int length) => Bitmap.Decode(data.AsSpan(offset, length));
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class PaintDrawable(Color color) : Drawable
    {
        public Color Color => color;
        public float CornerRadius { get; private set; }

        public void SetCornerRadius(float radius) => CornerRadius = radius;
    }
}

namespace AndroidX.ExifInterface.Media
{
    /// <summary>Reads the EXIF orientation of an image (1 when the image names none).</summary>
    public sealed class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        private readonly string? _orientation;

        public ExifInterface(Stream? stream)
        {
            ArgumentNullException.ThrowIfNull(stream);
            using var data = SKData.Create(stream);
            using var codec = data is null ? null : SKCodec.Create(data);
            // An image with no orientation tag reads as "1", Skia's default origin, where AndroidX
            // gives null for an absent tag; a stream that Skia cannot open as an image gives null.
            _orientation = codec is null ? null : ((int)codec.EncodedOrigin).ToString(CultureInfo.InvariantCulture);
        }

        public string? GetAttribute(string tag) => tag == TagOrientation ? _orientation : null;
    }
}
