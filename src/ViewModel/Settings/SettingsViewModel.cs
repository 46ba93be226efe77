/*
 * Builds the settings list: one language row and one barcode scanner row, each showing the current
 * choice. OnLoadAsync first asks the platform's scanner manager for a default device and then
 * calls GetData. SaveLanguage and SaveBarcodeScanner write the choices into SettingsHelper; the
 * rows change only when GetData runs again.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Settings;

/// <summary>
/// App settings: the app language and the barcode scanner device that the platform offers.
/// </summary>
public partial class SettingsViewModel : BaseViewModel
{
    [ObservableProperty]
    private ObservableCollection<SettingsListItemViewModel> _settingsList = [];

    [ObservableProperty]
    private string? _copyright;

    [ObservableProperty]
    private string? _version;

    public string[] LanguageNameList => SettingsHelper.LanguageList.Select(l => l.LanguageName!).ToArray();

    /// <summary>
    /// Empty until OnLoadAsync finds a device through the platform's scanner manager.
    /// </summary>
    public List<BarcodeScannerDeviceInfo> BarcodeScannerList { get; private set; } = [];

    public async Task OnLoadAsync()
    {
        try
        {
            // Both the service lookup and GetInstance can yield null. In that case scanners are
            // neither set up nor listed.
            var manager = AppService.GetService<INativeBarcodeScannerManagerService>()?.GetInstance();
            if (manager != null) await SettingsHelper.Instance.InitializeBarcodeScanners();
            var scanner = manager == null ? null : await manager.GetDefaultBarcodeScanner();
            // The list holds at most one device, the default scanner, or is empty when there is
            // none.
            BarcodeScannerList = scanner == null ? [] : [scanner];
            GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public void GetData()
    {
        try
        {
            var languageId = SettingsHelper.Instance.LanguageId;
            // The scanner row shows the saved device, not the device found on load. With no saved
            // device it shows the no-camera text.
            var scannerName = SettingsHelper.Instance.BarcodeScannerDeviceInfo?.DeviceDisplayName;
            SettingsList =
            [
                new SettingsListItemViewModel
                {
                    Type = SettingsListItemViewModel.SettingsListItemType.Language,
                    Title = Strings.Language,
                    Description = SettingsHelper.LanguageList.FirstOrDefault(l => l.LanguageId == languageId)?.LanguageName ?? string.Empty
                },
                new SettingsListItemViewModel
                {
                    Type = SettingsListItemViewModel.SettingsListItemType.QrCodeScanner,
                    Title = Strings.BarcodeScanner,
                    Description = string.IsNullOrEmpty(scannerName) ? Strings.NoCamera : CameraHelper.ConvertInternalCameraNameToLocalizedName(scannerName)
                }
            ];
            // Uses the current year from the device's local clock.
            Copyright = $"© {DateTime.Now.Year}";
            Version = AppInfo.Current.VersionString;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public void SaveLanguage(string languageName)
    {
        try
        {
            // Names are matched exactly. An unknown name leaves LanguageId unchanged and raises no
            // error.
            var language = SettingsHelper.LanguageList.FirstOrDefault(l => l.LanguageName == languageName);
            if (language != null)
            {
                SettingsHelper.Instance.LanguageId = language.LanguageId;
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public Task SaveBarcodeScanner(BarcodeScannerDeviceInfo? barcodeScanner)
    {
        // The value is stored as given, null included. The returned task has already completed.
        SettingsHelper.Instance.BarcodeScannerDeviceInfo = barcodeScanner;
        return Task.CompletedTask;
    }
}
