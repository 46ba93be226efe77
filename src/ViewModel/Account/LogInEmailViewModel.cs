/*
 * Takes the e-mail address for the first log-in step, checks its format locally, asks the server
 * for the account status and then routes to the next page. Next and CreateAccount both rely on
 * IsEmailValid, which also sets or clears ErrorMessage for the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Account;

/// <summary>
/// First log-in step: the account status of the e-mail decides the next page.
/// </summary>
public partial class LogInEmailViewModel : BaseViewModel
{
    public LogInEmailViewModel() { }

    public LogInEmailViewModel(string? email) => Email = email;

    [ObservableProperty] private string? _email;
    [ObservableProperty] private string? _errorMessage;

    /// <summary>
    /// An unknown e-mail goes to EmailNotRegisteredPage, a known one to the password page; an
    /// unconfirmed one reaches ActivationRequiredPage through GeneralErrorApiResultHandle.
    /// </summary>
    [RelayCommand]
    private async Task Next()
    {
        try
        {
            if (!IsEmailValid()) return;
            IsBusy = true;
            var result = await Task.Run(() => GuideApiClient.GetUserAccountStatus(Email!));
            // NoData must be checked before the general failure branch below. That branch would
            // otherwise catch it and show an error instead of the not-registered page.
            if (result?.ResultCode == ResultCodes.NoData)
            {
                NavigationService.GoToEmailNotRegisteredPage();
                return;
            }

            if (result?.Data is not { } status || result.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode, Email!);
                return;
            }

            // Any one role in any event, or being a customer user, counts as having events. The
            // password page uses this flag, together with IsCloudUser, to pick the landing page.
            var canUserAccessAnyEvents = status.IsRegisteredForAnyEvent || status.IsModeratorForAnyEvent || status.IsExhibitorForAnyEvent ||
                                         status.IsSpeakerForAnyEvent || status.IsSponsorForAnyEvent || status.IsCustomerUser;
            NavigationService.GoToLogInPasswordPage(Email!, canUserAccessAnyEvents, status.IsCloudUser);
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

    [RelayCommand]
    private void CreateAccount()
    {
        if (IsEmailValid())
            NavigationService.GoToCreateAccountPage(Email!);
    }

    private bool IsEmailValid()
    {
        // A failed check leaves a message for the page and returns false.
        ErrorMessage = StringHelper.IsEmailAddressValid(Email) ? null : Strings.EmailMissingMessage;
        return ErrorMessage == null;
    }
}
