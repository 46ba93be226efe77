/*
 * Android implementation of INativeImageService. It takes a photo from the camera or the gallery
 * through MediaPicker and writes a normalized JPEG copy to the cache directory, returning that
 * file's path. Both entry points hand the picked file to NormalizeImageAsync. That method reads
 * the EXIF orientation, decodes the bitmap, applies the matching rotation or flip, scales it down
 * to fit the given bounds, and compresses it at quality 80. A cancelled pick, a failed decode or
 * any exception returns null, and exceptions are logged.
 */
using Android.Graphics;
using Microsoft.Maui.Storage;
using Orientation = Android.Media.Orientation;
using EvdeTo.Interfaces;
using AndroidX.ExifInterface.Media;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Platforms.Android.Helpers;

namespace EvdeTo.Platforms.Android.Dependencies;

public class NativeImageService : INativeImageService
{
    public async Task<string?> CapturePhotoAsync(int maxImageWidth, int maxImageHeight)
    {
        try
        {
            var capturedPhoto = await MediaPicker.Default.CapturePhotoAsync();
            // MediaPicker returns null when the user cancels, and that is passed on as null.
            if (capturedPhoto == null) return null;

            return await NormalizeImageAsync(capturedPhoto, maxImageWidth, maxImageHeight);
        }
        catch (System.Exception exception)
        {
            exception.LogException();
            return null;
        }
    }

    public async Task<string?> PickPhotoAsync(int maxImageWidth, int maxImageHeight)
    {
        try
        {
            var pickedPhoto = await MediaPicker.Default.PickPhotoAsync();
            if (pickedPhoto == null) return null;

            return await NormalizeImageAsync(pickedPhoto, maxImageWidth, maxImageHeight);
        }
        catch (System.Exception exception)
        {
            exception.LogException();
            return null;
        }
    }

    private static async Task<string?> NormalizeImageAsync(FileResult? file, int maxImageWidth, int maxImageHeight)
    {
        try
        {
            if (file == null) return null;

            await using var imageStream = await file.OpenReadAsync();
            imageStream.Position = 0;

            var orientation = GetOrientation(imageStream);
            // Reading the EXIF data moves the stream forward, so the position is reset before
            // decoding the image.
            imageStream.Position = 0;
            using var originalBitmap = await BitmapFactory.DecodeStreamAsync(imageStream);
            if (originalBitmap == null) return null;

            // The source bitmap, the rotated bitmap and the scaled bitmap are each released when
            // the method ends, through their using declarations.
            using var rotatedBitmap = RotateBitmap(originalBitmap, orientation);
            if (rotatedBitmap == null) return null;

            using var scaledBitmap = BitmapHelper.ScaleBitmap(rotatedBitmap, maxImageWidth, maxImageHeight);
            if (scaledBitmap == null) return null;

            // Each call writes a new GUID-named file, so earlier results are never overwritten.
            var jpegFilename = System.IO.Path.Combine(FileSystem.CacheDirectory, $"{Guid.NewGuid()}.jpg");
            await using var fileStream = new FileStream(jpegFilename, FileMode.Create);
            // JPEG quality is on a 0 to 100 scale, and 80 is used here.
            await scaledBitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 80, fileStream);

            return jpegFilename;
        }
        catch (System.Exception exception)
        {
            exception.LogException();
            return null;
        }
    }

    private static Bitmap? RotateBitmap(Bitmap originalBitmap, Orientation orientation)
    {
        try
        {
            if (originalBitmap == null) return null;
            var matrix = new Matrix();

            // Undefined, Normal and any other unlisted value leave the matrix as the identity, so
            // the image keeps its orientation.
            switch (orientation)
            {
                case Orientation.FlipHorizontal:
                    matrix.SetScale(-1, 1);
                    break;
                case Orientation.FlipVertical:
                    // Rotating by 180 degrees and then mirroring horizontally gives (x, y) to (x,
                    // -y), which is a vertical flip.
                    matrix.SetRotate(180);
                    matrix.PostScale(-1, 1);
                    break;
                case Orientation.Rotate180:
                    matrix.SetRotate(180);
                    break;
                case Orientation.Rotate270:
                    matrix.SetRotate(-90);
                    break;
                case Orientation.Rotate90:
                    matrix.SetRotate(90);
                    break;
                case Orientation.Transpose:
                    matrix.SetRotate(90);
                    matrix.PostScale(-1, 1);
                    break;
                case Orientation.Transverse:
                    matrix.SetRotate(-90);
                    matrix.PostScale(-1, 1);
                    break;
            }

            // When the matrix rotates by 90 degrees, the new bitmap's width and height are
            // swapped. The true argument turns on filtering during the transform.
            return Bitmap.CreateBitmap(originalBitmap, 0, 0, originalBitmap.Width, originalBitmap.Height, matrix, true);
        }
        catch (System.Exception exception)
        {
            exception.LogException();
            // On failure the input bitmap is returned unrotated, so normalization can still go on.
            return originalBitmap;
        }
    }

    private static Orientation GetOrientation(Stream? stream)
    {
        try
        {
            using var exif = new ExifInterface(stream);
            var orientation = exif.GetAttribute(ExifInterface.TagOrientation);
            // EXIF stores the orientation as numeric text, and Enum.Parse maps that number to the
            // enum member with the same value. A missing value gives Undefined. Text that does not
            // parse throws, which is logged and also gives Undefined.
            return string.IsNullOrEmpty(orientation) ? Orientation.Undefined : (Orientation)Enum.Parse(typeof(Orientation), orientation);

        }
        catch (System.Exception exception)
        {
            exception.LogException();
            return Orientation.Undefined;
        }
    }
}
