/*
 * Backs the page for an account that still needs activation. It can resend the activation e-mail
 * for the address it was given, or return to the e-mail log-in page with that address. A
 * successful send records the send time in settings and opens the page confirming the e-mail was
 * sent. A failure shows the server's message or a generic one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Account;

public partial class ActivationRequiredViewModel : BaseViewModel
{
    private readonly string? _email;

    public ActivationRequiredViewModel() { }

    public ActivationRequiredViewModel(string email) => _email = email;

    [ObservableProperty] private string? _errorMessage;

    [RelayCommand]
    private void LogIn() => NavigationService.GoToLogInEmailPage(_email);

    [RelayCommand]
    private async Task SendActivationEmail()
    {
        try
        {
            // Ignores repeated taps while a send is still running.
            if (IsBusy) return;
            IsBusy = true;
            ErrorMessage = null;
            var result = await Task.Run(() => GuideApiClient.SendActivationEmail(_email!));
            if (result?.ResultCode != ResultCodes.Success || !result.Data)
            {
                ErrorMessage = string.IsNullOrEmpty(result?.ErrorMessage) ? Strings.SendFailed : result.ErrorMessage;
                return;
            }

            SettingsHelper.Instance.LastAccountActivationEmailSendDateTime = DateTime.Now;
            NavigationService.GoToActivationEmailSentPage(_email!);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
