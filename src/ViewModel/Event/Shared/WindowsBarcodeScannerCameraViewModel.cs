/*
 * Drives a camera-based barcode scanning page. OnLoadAsync asks for camera permission, and only
 * when it is granted does it set the title and instructions and turn on IsScanning. The view
 * reports back through commands: preview started, barcode scanned, initialization failed. Scanned
 * text is passed on to whoever subscribes to BarcodeScannedEvent. A camera failure shows an alert
 * once and leaves the page, and Cancel also leaves the page.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Shared
{
    public partial class WindowsBarcodeScannerCameraViewModel : BaseViewModel
    {
        [ObservableProperty]
        public partial string ScanTitle { get; set; }

        [ObservableProperty]
        public partial string ScanInstructions { get; set; }

        [ObservableProperty]
        public partial bool IsForDriverLicenseBarcode { get; set; }

        [ObservableProperty]
        public partial bool IsScanning { get; set; }

        [ObservableProperty]
        public partial string BarcodeScannerDeviceId { get; set; }

        private bool _initializationFailed;
        private bool _initialized;

        /// <summary>
        /// A public delegate field, not an event, so callers can assign it directly as well as add
        /// handlers.
        /// </summary>
        public EventHandler<string> BarcodeScannedEvent;

        public async Task OnLoadAsync()
        {
            try
            {
                var result = await PermissionsHelper.RequestCameraPermission();

                // When permission is denied the alert is shown, but IsScanning stays false and the
                // page stays open.
                if (!result)
                {
                    await NavigationService.DisplayAlert(Strings.CameraPermissionDeniedTitle, Strings.CameraPermissionDeniedMessage, Strings.Ok.ToUpper()); 
                    return;
                }

                ScanTitle = Strings.ScanBarcode;
                ScanInstructions = Strings.ScanBarcodeInstructions;
                IsScanning = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        [RelayCommand]
        private async Task Cancel()
        {
            await NavigationService.PopNavigationStack();
        }

        [RelayCommand]
        private void CameraPreviewStarted()
        {
            try
            {
                // Only the first preview-start notification sets the flag. Later ones return
                // early.
                if (_initialized)
                {
                    return;
                }

                _initialized = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        [RelayCommand]
        private void BarcodeScanned(string barcodeData)
        {
            try
            {
                // Exceptions thrown by subscribers are caught and logged here, so they do not
                // escape the command.
                BarcodeScannedEvent?.Invoke(this, barcodeData);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        [RelayCommand]
        private async Task InitializationFailed()
        {
            // The view may report failure more than once. The flag makes the alert and the page
            // pop happen only on the first report.
            if (_initializationFailed)
            {
                return;
            }

            _initializationFailed = true;

            await NavigationService.DisplayAlert(
                Strings.CameraNotAvailableTitle, 
                Strings.CameraNotAvailableMessage, 
                Strings.Ok.ToUpper());

            // Runs only after the user dismisses the alert, because DisplayAlert is awaited first.
            await NavigationService.PopNavigationStack();
        }
    }
}
