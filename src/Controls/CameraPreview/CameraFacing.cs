namespace EvdeTo.Controls.CameraPreview;

/// <summary>
/// Which camera of the device a CameraPreview uses.
/// </summary>
public enum CameraFacing
{
    Rear,
    Front
}
