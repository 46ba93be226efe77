/*
 * Base page for views that sets a resource-defined background and can add a home toolbar button.
 * It also turns API result codes into alerts or navigation. Errors flow from
 * GeneralErrorApiResultHandle to ShowErrorMessage and then OnShowErrorMessage, which dispatches
 * DisplayAlert through App.AppDispatcher so callers need not be on the UI thread. Every member
 * catches and logs its own exceptions, so a failure never reaches the caller.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.Views.Shared;

public class BaseContentPage : ContentPage
{
    protected BaseContentPage(bool showHomeToolbarItem = false)
    {
        try
        {

            // The resource key is the literal "BackgroundColor", taken from nameof.
            BackgroundColor = ResourceHelper.Get<Color>(nameof(BackgroundColor));

            if (showHomeToolbarItem)
            {
                AddHomeToolbarItem();
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The sender and event-args signature lets pages subscribe this directly as an event handler.
    /// ShowErrorMessage also calls it with the page as sender.
    /// </summary>
    protected void OnShowErrorMessage(object sender, AlertEventArgs e)
    {
        App.AppDispatcher.Dispatch(() =>
        {
            try
            {
                DisplayAlert(e.Title, e.Message, LocalizedResources.Strings.Ok);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        });
    }

    /// <summary>
    /// A null code and any code without a case below both show the general error alert.
    /// </summary>
    protected void GeneralErrorApiResultHandle(ResultCodes? dataFetchResult, string email = "")
    {
        try
        {
            if (dataFetchResult != null)
            {
                switch (dataFetchResult.Value)
                {
                    case ResultCodes.NetworkConnectionTimeout:
                        ShowErrorMessage(LocalizedResources.Strings.ConnectionErrorTitle, LocalizedResources.Strings.ConnectionErrorMessage);
                        break;
                    case ResultCodes.InvalidParameters:
                        ShowErrorMessage(LocalizedResources.Strings.InvalidParameterErrorTitle, LocalizedResources.Strings.InvalidParameterErrorMessage);
                        break;
                    // An expired client and unauthorized access both end the session and return to
                    // email login.
                    case ResultCodes.UserClientExpired:
                        NavigationService.LogOutAndGoToLogInEmailPage();
                        break;
                    case ResultCodes.UserEmailUnconfirmed:
                        // With no email given, an unconfirmed account gets neither navigation nor
                        // an alert.
                        if (!string.IsNullOrEmpty(email))
                        {
                            NavigationService.GoToActivationRequiredPage(email);
                        }
                        break;
                    case ResultCodes.UnauthorizedAccess:
                        NavigationService.LogOutAndGoToLogInEmailPage();
                        break;
                    case ResultCodes.DataFetchError:
                        ShowErrorMessage(LocalizedResources.Strings.DataFetchErrorTitle, LocalizedResources.Strings.DataFetchErrorMessage);
                        break;
                    default:
                        ShowErrorMessage(LocalizedResources.Strings.GeneralErrorTitle, LocalizedResources.Strings.GeneralErrorMessage);
                        break;
                }
            }
            else
            {
                ShowErrorMessage(LocalizedResources.Strings.GeneralErrorTitle, LocalizedResources.Strings.GeneralErrorMessage);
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
            OnShowErrorMessage(this, new AlertEventArgs { Title = title, Message = message });
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void AddHomeToolbarItem()
    {
        try
        {
            // Priority 10 orders this item among the page's toolbar items. Its command opens the
            // event dashboard.
            ToolbarItem toolbarItem = new()
            {
                Command = new Command(NavigationService.GoToEventDashboardPage),
                IconImageSource = ToolbarHelper.GetFontImageSourceForToolBarItem("\uF015"),
                Priority = 10
            };

            ToolbarItems.Add(toolbarItem);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
