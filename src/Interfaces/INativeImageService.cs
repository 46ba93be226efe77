namespace EvdeTo.Interfaces;

/// <summary>
/// Takes or picks a photo and returns the path of a reduced JPEG copy, or null.
/// </summary>
public interface INativeImageService
{
    Task<string?> CapturePhotoAsync(int maxImageWidth, int maxImageHeight);

    Task<string?> PickPhotoAsync(int maxImageWidth, int maxImageHeight);
}
