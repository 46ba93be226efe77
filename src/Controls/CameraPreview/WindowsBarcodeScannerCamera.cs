/*
 * Adds three bindable settings to CameraPreview: the scanner device id, a flag for driver-licence
 * codes and the command that receives scanned data. The class only holds these values.
 */
using System.Windows.Input;

namespace EvdeTo.Controls.CameraPreview;

/// <summary>
/// Camera preview that reads barcodes through the scanner device BarcodeScannerDeviceId; the
/// platform side runs BarcodeScannedCommand with the data of each code read.
/// </summary>
public class WindowsBarcodeScannerCamera : CameraPreview
{
    public static readonly BindableProperty BarcodeScannerDeviceIdProperty = BindableProperty.Create(nameof(BarcodeScannerDeviceId), typeof(string), typeof(WindowsBarcodeScannerCamera));

    /// <summary>
    /// Defaults to false, so a page has to set it for driver-licence barcodes.
    /// </summary>
    public static readonly BindableProperty IsForDriverLicenseBarcodeProperty = BindableProperty.Create(nameof(IsForDriverLicenseBarcode), typeof(bool), typeof(WindowsBarcodeScannerCamera), false);

    /// <summary>
    /// Has no default, so this property stays null until a page binds a command.
    /// </summary>
    public static readonly BindableProperty BarcodeScannedCommandProperty = BindableProperty.Create(nameof(BarcodeScannedCommand), typeof(ICommand), typeof(WindowsBarcodeScannerCamera));

    public string BarcodeScannerDeviceId
    {
        get => (string)GetValue(BarcodeScannerDeviceIdProperty);
        set => SetValue(BarcodeScannerDeviceIdProperty, value);
    }

    public bool IsForDriverLicenseBarcode
    {
        get => (bool)GetValue(IsForDriverLicenseBarcodeProperty);
        set => SetValue(IsForDriverLicenseBarcodeProperty, value);
    }

    public ICommand BarcodeScannedCommand
    {
        get => (ICommand)GetValue(BarcodeScannedCommandProperty);
        set => SetValue(BarcodeScannedCommandProperty, value);
    }
}
