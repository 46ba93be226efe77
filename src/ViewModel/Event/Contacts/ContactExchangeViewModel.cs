using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Contacts;

/// <summary>
/// Contact exchange: my QR code holds my account e-mail; scanning another attendee's code opens
/// their card as a new contact.
/// </summary>
public partial class ContactExchangeViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _qrData;

    public void GetData()
    {
        try
        {
            QrData = SettingsHelper.Instance.Email;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private async Task ScanBarcode()
    {
        try
        {
            await NavigationService.GoToBarcodeScannerPage(result => _ = NavigationService.GoToContactPage(result.RawValue, true));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
