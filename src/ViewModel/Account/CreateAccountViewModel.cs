/*
 * Backs account creation for an e-mail chosen on the log-in page. The user types a password twice,
 * and Register checks it locally before asking the server to create the account. Success records
 * the activation-e-mail send time and opens the page confirming it was sent. Any failure leaves
 * RegisterFailedMessage set for the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Account;

public partial class CreateAccountViewModel : BaseViewModel
{
    private readonly string? _email;

    public CreateAccountViewModel() { }

    public CreateAccountViewModel(string email) => _email = email;

    [ObservableProperty] private string? _password;
    [ObservableProperty] private string? _confirmPassword;
    [ObservableProperty] private string? _registerFailedMessage;

    /// <summary>
    /// Registers the e-mail given on the log-in page; the server then sends the activation e-mail.
    /// </summary>
    [RelayCommand]
    private async Task Register()
    {
        try
        {
            // Local checks come first. An empty password gives the required-field message, and a
            // mismatch with the confirmation gives the mismatch message; for example, "abc" and
            // "abd" fail with PasswordsDoNotMatch.
            RegisterFailedMessage = string.IsNullOrEmpty(Password) ? Strings.RequiredField
                : Password != ConfirmPassword ? Strings.PasswordsDoNotMatch : null;
            if (RegisterFailedMessage != null || IsBusy) return;

            IsBusy = true;
            var result = await Task.Run(() => GuideApiClient.RegisterNewUser(_email!, Password!));
            if (result?.ResultCode != ResultCodes.Success || !result.Data)
            {
                RegisterFailedMessage = string.IsNullOrEmpty(result?.ErrorMessage) ? Strings.GeneralErrorMessage : result.ErrorMessage;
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
