/*
 * Shows a full-screen back-camera QR scanner with a pulsing scan line and hands one detected code
 * to the caller. Detection events are moved onto the UI dispatcher, where a one-shot flag lets
 * only the first non-empty result through. The page pops itself before running the result
 * callback. The hardware and on-screen back buttons both pop the page and then run the optional
 * back callback, and the camera is turned off whenever the page disappears.
 */
using BarcodeScanning;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Shared;

public partial class BarcodeScannerPage : BaseContentPage
{
    private readonly Action _backCallback;
    private readonly Action<BarcodeResult> _barcodesDetectedCallback;
    /// <summary>
    /// Set once and never reset, so a page instance delivers at most one result, even if detections
    /// were already queued before the camera stopped; it is read and written only inside dispatcher
    /// work.
    /// </summary>
    private bool _barcodeScanned;

    public BarcodeScannerPage(Action<BarcodeResult> barcodesDetectedCallback, Action backCallback = null) : base(false)
    {
        try
        {
            _barcodesDetectedCallback = barcodesDetectedCallback;
            _backCallback = backCallback;
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            StartHeartbeatAnimation();

            CameraBarcodeScanner.CameraFacing = CameraFacing.Back;
            CameraBarcodeScanner.BarcodeSymbologies = BarcodeFormats.QRCode;
            CameraBarcodeScanner.OnDetectionFinished += CameraBarcodeScannerOnBarcodeDetected;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void CameraBarcodeScannerOnBarcodeDetected(object sender, OnDetectionFinishedEventArg e)
    {
        Dispatcher.DispatchAsync(async () =>
        {
            try
            {
                // Frames with no codes return before the flag is set, so scanning carries on.
                if (e.BarcodeResults.Count == 0)
                {
                    return;
                }

                if (_barcodeScanned)
                {
                    return;
                }

                _barcodeScanned = true;
                // The camera is stopped before the pop and callback so no further frames are
                // scanned while the page closes.
                CameraBarcodeScanner.CameraEnabled = false;

                // When several codes are seen in one frame, only the first is passed on. The page
                // is popped first, so the caller acts once this page is off the stack.
                var result = e.BarcodeResults.FirstOrDefault();
                await NavigationService.PopNavigationStack();
                _barcodesDetectedCallback.Invoke(result);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        });
    }

    private void StartHeartbeatAnimation()
    {
        try
        {
            // One 5000 ms cycle fades opacity from 1.0 to 0.3 over the first 2.5 s and back to 1.0
            // over the next 2.5 s; the repeat callback returning true loops it for as long as the
            // page runs it.
            var animation = new Animation(v => ScanningLine.Opacity = v, 1.0, 0.3, Easing.Linear);
            var animation2 = new Animation(v => ScanningLine.Opacity = v, 0.3, 1.0, Easing.Linear);
            var fullAnimation = new Animation();
            fullAnimation.Add(0.0, 0.5, animation);
            fullAnimation.Add(0.5, 1.0, animation2);
            fullAnimation.Commit(this, "Heartbeat", length: 5000, repeat: () => true);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override bool OnBackButtonPressed()
    {
        try
        {
            Dispatcher.DispatchAsync(async () =>
            {
                await NavigationService.PopNavigationStack();
                _backCallback?.Invoke();
            });
            // True marks the back press as handled at once, while the pop itself finishes later on
            // the dispatcher.
            return true;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return false;
        }
    }

    protected override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing();
            CameraBarcodeScanner.CameraEnabled = false;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void Button_OnClicked(object sender, EventArgs e)
    {
        try
        {
            // Reuses the back-press path so the on-screen button pops the page and runs the back
            // callback the same way.
            OnBackButtonPressed();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
