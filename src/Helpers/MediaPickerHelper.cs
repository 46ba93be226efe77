/*
 * Gets photos from the camera or gallery through the registered native image service, and shrinks
 * images to fit a bounding box. NormalizeImageAsync opens a picked file and downsizes it with
 * GetDownsizedImage. It then writes the image as JPEG at the default quality to a new, uniquely
 * named file in the cache directory and returns that path. Every method logs any exception and
 * returns null instead of throwing, so callers must check for null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using IImage = Microsoft.Maui.Graphics.IImage;
using Microsoft.Maui.Storage;

namespace EvdeTo.Helpers
{
    public static class MediaPickerHelper
    {
        public const int MaxProfilePhotoWidthHeight = 480;
        public const int MaxPostPhotoWidthHeight = 1200;
        public const int DefaultJpegCompressionPercent = 80;
        /// <summary>
        /// Turns 80 percent into the 0.8 quality value that the JPEG encoder takes.
        /// </summary>
        public const float DefaultJpegCompressionFloat = DefaultJpegCompressionPercent / 100.0f;

        public static async Task<string> CapturePhotoAsync(int maxImageWidth, int maxImageHeight)
        {
            try
            {
                var nativeImageService = AppService.GetService<INativeImageService>();
                var result = await nativeImageService.CapturePhotoAsync(maxImageWidth, maxImageHeight);
                return result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return default;
            }
        }

        public static async Task<string> PickPhotoAsync(int maxImageWidth, int maxImageHeight)
        {
            try
            {
                var nativeImageService = AppService.GetService<INativeImageService>();
                var result = await nativeImageService.PickPhotoAsync(maxImageWidth, maxImageHeight);
                return result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return default;
            }
        }

        public static async Task<string> NormalizeImageAsync(FileResult file, int maxWidth, int maxHeight)
        {
            try
            {
                await using var sourceStream = await file.OpenReadAsync();
                using var image = PlatformImage.FromStream(sourceStream);
                
                using var downsizedImage = GetDownsizedImage(image, maxWidth, maxHeight);
                // A fresh GUID name on each call keeps outputs from colliding, and the files are
                // left in the cache directory.
                var normalizedImageFileUri = Path.Combine(FileSystem.CacheDirectory, $"{Guid.NewGuid()}.jpg");
                await using var localFileStream = File.OpenWrite(normalizedImageFileUri);
                await downsizedImage.AsStream(ImageFormat.Jpeg, DefaultJpegCompressionFloat).CopyToAsync(localFileStream);

                return normalizedImageFileUri;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return default;
            }
        }

        /// <summary>
        /// When the image already fits, the same instance that was passed in is returned unchanged
        /// rather than a copy.
        /// </summary>
        public static IImage GetDownsizedImage(IImage originalImage, int maxWidth, int maxHeight)
        {
            try
            {
                // Validate parameters
                if (originalImage == null)
                    return null;

                if (originalImage.Width <= maxWidth && originalImage.Height <= maxHeight)
                    return originalImage;

                // Derive a scale factor
                float width = originalImage.Width;
                float height = originalImage.Height;
                // Scaling by the smaller ratio keeps the aspect ratio and makes both sides fit: a
                // 2400x1600 image in a 1200x1200 box gives ratios 0.5 and 0.75, so the scale is
                // 0.5 and the result is 1200x800.
                double widthRatio = (double)maxWidth / width;
                double heightRatio = (double)maxHeight / height;
                var scale = Math.Min(widthRatio, heightRatio);

                // Resize
                var newWidth = (int)(width * scale);
                var newHeight = (int)(height * scale);
                return originalImage.Downsize(newWidth, newHeight, true);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return default;
            }
        }
    }
}
