/*
 * Sends a password reset e-mail to the address passed in by the log-in flow. On success it stores
 * the send time in settings and opens the page confirming the e-mail was sent. Otherwise
 * ErrorMessage takes the server's message, or the generic send-failed text when the server gave
 * none.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Account;

public partial class ForgotPasswordViewModel : BaseViewModel
{
    private readonly string? _email;

    public ForgotPasswordViewModel() { }

    public ForgotPasswordViewModel(string email) => _email = email;

    [ObservableProperty] private string? _errorMessage;

    [RelayCommand]
    private async Task SendResetPasswordEmail()
    {
        try
        {
            // Blocks a second send while one is running, and clears ErrorMessage so an old failure
            // does not linger.
            if (IsBusy) return;
            IsBusy = true;
            ErrorMessage = null;
            var result = await Task.Run(() => GuideApiClient.SendResetPasswordEmail(_email!));
            if (result?.ResultCode != ResultCodes.Success || !result.Data)
            {
                ErrorMessage = string.IsNullOrEmpty(result?.ErrorMessage) ? Strings.SendFailed : result.ErrorMessage;
                return;
            }

            SettingsHelper.Instance.LastPasswordResetEmailSendDateTime = DateTime.Now;
            NavigationService.GoToPasswordResetEmailSentPage(_email!);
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
