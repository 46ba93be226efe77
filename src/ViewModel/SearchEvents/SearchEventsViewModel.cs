/*
 * Searches events by a term and lists the matches; choosing one loads it through
 * SelectedEventHelper and opens the event dashboard. Both steps set IsBusy while they run and send
 * failures to the shared error handler.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.SearchEvents;

/// <summary>
/// Finds events by name; choosing one loads it and opens its dashboard.
/// </summary>
public partial class SearchEventsViewModel : BaseViewModel
{
    [ObservableProperty] private ObservableCollection<EventListItemModel>? _eventList;
    [ObservableProperty] private EventListItemModel? _selectedEvent;
    [ObservableProperty] private bool _eventFetchFailed;

    public bool ShowSignInLink => !SettingsHelper.Instance.IsUserSignedIn();

    public async Task GetData(string searchTerm)
    {
        try
        {
            IsBusy = true;
            var result = await Task.Run(() => GuideApiClient.GetEventListItems(searchTerm));
            // A null result also counts as a failure; the error handler shows the general alert
            // for it.
            EventFetchFailed = result?.ResultCode != ResultCodes.Success;
            if (EventFetchFailed)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            // A successful result with no Data gives an empty list.
            EventList = new(result!.Data ?? []);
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
    private async Task SelectedEventChanged()
    {
        // Does nothing when the selection is cleared, including the clearing done in finally
        // below. It also ignores a choice made while a load is running.
        if (SelectedEvent is not { } selectedEvent || IsBusy) return;
        try
        {
            IsBusy = true;
            // A failed load and an event whose guide app is disabled both go to the error handler
            // with LastFetchResultCode.
            if (!await Task.Run(() => SelectedEventHelper.Instance.Load(selectedEvent.EventId)) || !SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
            {
                GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode);
                return;
            }

            NavigationService.GoToEventDashboardPage();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
            // Cleared so that the same event can be chosen again.
            SelectedEvent = null;
        }
    }

    [RelayCommand]
    private void SignIn() => NavigationService.GoToLogInEmailPage();
}
