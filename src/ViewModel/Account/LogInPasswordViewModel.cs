/*
 * Takes the password for an e-mail whose account status was read on the previous page. That page's
 * two flags arrive through the constructor and decide both the Hide My Events setting and the
 * landing page. LogIn calls the API directly, stores the credentials and user id in settings, then
 * loads the user's event lists before navigating.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Account;

/// <summary>
/// Second log-in step: signs in with the password, registers for push notifications, reloads My
/// Events and opens the root page that fits the user.
/// </summary>
public partial class LogInPasswordViewModel : BaseViewModel
{
    private readonly bool _canUserAccessAnyEvents;
    private readonly bool _isCloudUser;

    public LogInPasswordViewModel() { }

    public LogInPasswordViewModel(string email, bool canUserAccessAnyEvents, bool isCloudUser)
    {
        Email = email;
        _canUserAccessAnyEvents = canUserAccessAnyEvents;
        _isCloudUser = isCloudUser;
    }

    [ObservableProperty] private string? _email;
    [ObservableProperty] private string? _password;

    [RelayCommand]
    private async Task LogIn()
    {
        try
        {
            // Both fields must be filled before any network call.
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                ShowErrorMessage(Strings.LogIn, Strings.RequiredField);
                return;
            }

            IsBusy = true;
            var result = await GuideApiClient.LogIn(Email, Password);
            // Wrong credentials get their own message. Other failures, including a success without
            // a positive user id, go to the shared error handling.
            if (result?.ResultCode == ResultCodes.UnauthorizedAccess)
            {
                ShowErrorMessage(Strings.LogIn, Strings.InvalidCredentialsMessage);
                return;
            }

            if (result?.ResultCode != ResultCodes.Success || result.Data is not > 0)
            {
                GeneralErrorApiResultHandle(result?.ResultCode, Email);
                return;
            }

            SettingsHelper.Instance.Email = Email;
            SettingsHelper.Instance.Password = Password;
            SettingsHelper.Instance.UserId = result.Data.Value;
            // The same rule as LoginHelper.RefreshSettingsTransientUserData, from the status read on the e-mail page.
            SettingsHelper.Instance.HideMyEventsMenuItem = !_canUserAccessAnyEvents && _isCloudUser;
            // Push registration is started without waiting, so it does not delay the log-in; if
            // the service is missing, registration is skipped.
            _ = DependencyService.Get<IPushNotifications>()?.RegisterForPushNotificationsAsync();
            // The event lists are reloaded before navigating, so the next page reads the freshly
            // loaded lists.
            await Task.Run(EventListHelper.Instance.ReloadMyEventLists);

            // An event opened as a guest is reloaded with the user's profile.
            if (SelectedEventHelper.Instance.IsEventLoaded())
                NavigationService.ReloadEvent();
            else if (_canUserAccessAnyEvents)
                NavigationService.GoToMyEventsPage();
            else
                NavigationService.GoToSearchEventsPage();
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

    /// <summary>
    /// Carries the entered e-mail to the reset page.
    /// </summary>
    [RelayCommand]
    private void ForgotPassword() => NavigationService.GoToForgotPasswordPage(Email!);
}
