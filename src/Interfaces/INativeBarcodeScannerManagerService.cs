namespace EvdeTo.Interfaces;

/// <summary>
/// Gives the platform's manager of barcode scanner devices (scanners and webcams).
/// </summary>
public interface INativeBarcodeScannerManagerService
{
    INativeBarcodeScannerManager GetInstance();
}

/// <summary>
/// Finds and connects a barcode scanner device.
/// </summary>
public interface INativeBarcodeScannerManager
{
    Task<BarcodeScannerDeviceInfo?> GetDefaultBarcodeScanner();

    Task<bool> ConnectBarcodeScanner(BarcodeScannerDeviceInfo? deviceInfo);
}

/// <summary>
/// A barcode scanner device as the settings store it.
/// </summary>
public class BarcodeScannerDeviceInfo
{
    public string? DeviceId { get; set; }
    public string? DeviceDisplayName { get; set; }
    public bool IsVideoCaptureDevice { get; set; }
}
