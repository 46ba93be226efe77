using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Shared;

/// <summary>
/// Shared base for view models: busy and loaded state, and errors handed to the page through
/// ShowErrorMessageEvent, which the page shows as an alert.
/// </summary>
public partial class BaseViewModel : ObservableObject
{
    public event EventHandler<AlertEventArgs>? ShowErrorMessageEvent;

    [ObservableProperty]
    public partial bool IsBusy { get; set; }

    [ObservableProperty]
    public partial bool IsLoaded { get; set; }

    [RelayCommand]
    private void LogOutAndGoToLogInEmailPage()
    {
        NavigationService.LogOutAndGoToLogInEmailPage();
    }

    /// <summary>
    /// Turns a failed server result into an alert, a sign-out or the activation page, as
    /// BaseContentPage does. A null result counts as a general error.
    /// </summary>
    protected void GeneralErrorApiResultHandle(ResultCodes? dataFetchResult, string email = "")
    {
        try
        {
            switch (dataFetchResult)
            {
                case ResultCodes.NetworkConnectionTimeout:
                    ShowErrorMessage(LocalizedResources.Strings.ConnectionErrorTitle, LocalizedResources.Strings.ConnectionErrorMessage);
                    break;
                case ResultCodes.InvalidParameters:
                    ShowErrorMessage(LocalizedResources.Strings.InvalidParameterErrorTitle, LocalizedResources.Strings.InvalidParameterErrorMessage);
                    break;
                // An expired client and unauthorized access both sign the user out.
                case ResultCodes.UserClientExpired:
                case ResultCodes.UnauthorizedAccess:
                    NavigationService.LogOutAndGoToLogInEmailPage();
                    break;
                case ResultCodes.UserEmailUnconfirmed:
                    // With no email nothing happens: no alert and no navigation.
                    if (!string.IsNullOrEmpty(email))
                    {
                        NavigationService.GoToActivationRequiredPage(email);
                    }
                    break;
                case ResultCodes.DataFetchError:
                    ShowErrorMessage(LocalizedResources.Strings.DataFetchErrorTitle, LocalizedResources.Strings.DataFetchErrorMessage);
                    break;
                default:
                    ShowErrorMessage(LocalizedResources.Strings.GeneralErrorTitle, LocalizedResources.Strings.GeneralErrorMessage);
                    break;
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected void ShowErrorMessage(string title, string message)
    {
        try
        {
            ShowErrorMessageEvent?.Invoke(this, new AlertEventArgs { Title = title, Message = message });
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
