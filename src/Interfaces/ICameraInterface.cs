namespace EvdeTo.Interfaces;

/// <summary>
/// Opens the device camera or photo gallery.
/// </summary>
public interface ICameraInterface
{
    void BringUpCamera();

    void BringUpPhotoGallery();
}
