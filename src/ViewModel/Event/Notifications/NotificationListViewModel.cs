/*
 * Loads the notifications for the signed-in user's registration in the selected event and lets the
 * user mark one as read. GetData first checks sign-in and then registration, and sets
 * MustBeRegisteredUserMessage instead of loading when either check fails. MarkAsRead reloads the
 * unread count and then calls GetData once the server accepts the change. Refresh wraps GetData so
 * the refresh indicator is cleared when it ends. A failed fetch leaves an empty list and passes
 * the result code to the shared error handler.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Notifications;

/// <summary>
/// The notifications sent to the user's registration for the selected event, newest first.
/// </summary>
public partial class NotificationListViewModel : BaseViewModel
{
    [ObservableProperty] private ObservableCollection<NotificationListItemViewModel> _notificationList = [];
    /// <summary>
    /// Null while the list can load. GetData clears it at the start so an old message doesn't stay
    /// after the user signs in or registers.
    /// </summary>
    [ObservableProperty] private string? _mustBeRegisteredUserMessage;
    [ObservableProperty] private bool _isRefreshing;

    /// <summary>
    /// Computed on each read and raises no change notification of its own.
    /// </summary>
    public bool IsModeratorForEvent => SelectedEventHelper.Instance.IsModeratorForEvent;

    public async Task GetData()
    {
        // A call made while a load is running returns at once. This includes the call from
        // MarkAsRead, which then reloads nothing.
        if (IsBusy) return;
        try
        {
            IsBusy = true;
            MustBeRegisteredUserMessage = null;

            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                MustBeRegisteredUserMessage = Strings.LogInRequiredForFeatureMessage;
                return;
            }
            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                MustBeRegisteredUserMessage = $"{Strings.RegistrationRequired}{Environment.NewLine}{Environment.NewLine}{Strings.LogInAsDifferentUserMessage}";
                return;
            }

            var result = await Task.Run(GuideApiClient.GetNotificationListForRegistrant);
            if (result?.ResultCode != ResultCodes.Success || result.Data == null)
            {
                // The list is cleared on failure so rows from an earlier load aren't shown
                // alongside the error.
                NotificationList = [];
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            NotificationList = new(ConvertModelHelper.ConvertApiNotificationListToViewModels(result.Data));
            // IsLoaded is set only on this success path.
            IsLoaded = true;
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
    /// Only a delivered, unread notification is marked; the list and the unread count are then
    /// reloaded.
    /// </summary>
    public async Task MarkAsRead(NotificationListItemViewModel notification)
    {
        try
        {
            if (!notification.IsProcessedAndNotRead) return;

            var result = await Task.Run(() => GuideApiClient.MarkSelectedNotificationAsReadForUser(notification.NotificationId));
            if (result?.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            // The count reload is awaited before GetData. If EventInfo is null here, the exception
            // is logged and the list is not reloaded.
            await Task.Run(() => SelectedEventHelper.Instance.ReloadUnreadMessageAndNotificationCount(SelectedEventHelper.Instance.EventInfo!.EventId));
            await GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private async Task Refresh()
    {
        try
        {
            IsRefreshing = true;
            await GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            // Cleared in finally so the indicator stops however the load ends.
            IsRefreshing = false;
        }
    }
}
