/*
 * Static bitmap helpers: one shrinks a bitmap proportionally to fit a bounding box, and one
 * decodes a byte array. Each logs its exceptions and falls back, returning the input bitmap or
 * null.
 */
using Android.Graphics;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Platforms.Android.Helpers;

public static class BitmapHelper
{
    public static Bitmap ScaleBitmap(Bitmap bitmap, int maxWidth, int maxHeight)
    {
        try
        {
            // Bitmaps that already fit are returned as the same instance, so images are never
            // scaled up.
            if (bitmap == null || (bitmap.Width <= maxWidth && bitmap.Height <= maxHeight)) return bitmap;
            var widthRatio = (double)maxWidth / bitmap.Width;
            var heightRatio = (double)maxHeight / bitmap.Height;
            // The smaller ratio makes both sides fit. For example, 4000x3000 into 1024x1024 gives
            // 0.256 and about 0.341, so 0.256 is used and the result is 1024x768.
            var ratio = System.Math.Min(widthRatio, heightRatio);
            // The cast truncates, so a fractional size is rounded down.
            var newWidth = (int)(bitmap.Width * ratio);
            var newHeight = (int)(bitmap.Height * ratio);
            var scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, newWidth, newHeight, true);
            return scaledBitmap;

        }
        catch (System.Exception exception)
        {
            exception.LogException();
            return bitmap;
        }
    }


    public static Bitmap? CreateBitmapFromByteArray(byte[] bitmapByteArray)
    {
        try
        {
            // Null or empty input returns null without decoding. DecodeByteArray itself returns
            // null for data it cannot decode.
            if (bitmapByteArray == null || bitmapByteArray.Length == 0) return null;
            return BitmapFactory.DecodeByteArray(bitmapByteArray, 0, bitmapByteArray.Length);
        }
        catch (System.Exception exception)
        {
            exception.LogException();
            return null;
        }
    }
}
