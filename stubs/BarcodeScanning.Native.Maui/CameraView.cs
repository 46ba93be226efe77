// Stand-in for BarcodeScanning.Native.Maui's CameraView: there is no camera, so the device
// stand-in hands it a scanned code through CameraView.Current.Detect(text), which raises
// OnDetectionFinished as a real detection would.
namespace BarcodeScanning;

public class CameraView : View
{
    public static readonly BindableProperty CameraEnabledProperty = BindableProperty.Create(nameof(CameraEnabled),
        typeof(bool), typeof(CameraView), false, propertyChanged: (view, _, on) => Switch((CameraView)view, (bool)on));

    /// <summary>The camera view whose camera is on, if any.</summary>
    public static CameraView? Current { get; private set; }

    public bool CameraEnabled
    {
        get => (bool)GetValue(CameraEnabledProperty);
        set => SetValue(CameraEnabledProperty, value);
    }

    public CameraFacing CameraFacing { get; set; }

    public BarcodeFormats BarcodeSymbologies { get; set; }

    public event EventHandler<OnDetectionFinishedEventArg>? OnDetectionFinished;

    /// <summary>Delivers <paramref name="text"/> as a detected QR code.</summary>
    public void Detect(string text) => OnDetectionFinished?.Invoke(this, new OnDetectionFinishedEventArg([new BarcodeResult
    {
        RawValue = text,
        DisplayValue = text,
        BarcodeFormat = BarcodeFormats.QRCode,
        BarcodeType = BarcodeTypes.Unknown,
        RawBytes = System.Text.Encoding.UTF8.GetBytes(text),
    }]));

    static void Switch(CameraView view, bool on)
    {
        if (on)
            Current = view;
        else if (Current == view)
            Current = null;
    }
}

public class OnDetectionFinishedEventArg(IReadOnlyList<BarcodeResult> barcodeResults) : EventArgs
{
    public IReadOnlyList<BarcodeResult> BarcodeResults { get; } = barcodeResults;
}

public class BarcodeResult
{
    public string RawValue { get; set; } = "";
    public string DisplayValue { get; set; } = "";
    public BarcodeFormats BarcodeFormat { get; set; }
    public BarcodeTypes BarcodeType { get; set; }
    public byte[] RawBytes { get; set; } = [];
    public RectF PreviewBoundingBox { get; set; }
    public RectF ImageBoundingBox { get; set; }
}

public enum CameraFacing { Back, Front }

[Flags]
public enum BarcodeFormats { None = 0, QRCode = 1 }

public enum BarcodeTypes { Unknown }

public static class AppHostBuilderExtensions
{
    /// <summary>Nothing to register: CameraView needs no camera service here.</summary>
    public static MauiAppBuilder UseBarcodeScanning(this MauiAppBuilder builder) => builder;
}
