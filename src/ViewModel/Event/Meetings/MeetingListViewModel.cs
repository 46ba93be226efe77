/*
 * Builds the user's meeting list for the selected event. GetData reloads the meetings through
 * MeetingListHelper and splits them at the current event-local time into upcoming and past.
 * ApplyFilter then fills SelectedMeetingList from the tab that MeetingListFilter names, filtered
 * by FilterText and grouped by GroupLabel. Changing the tab or the text re-runs ApplyFilter at
 * once, without a fetch. GoToSelectedItem loads the tapped meeting into SelectedMeetingHelper
 * before it navigates, so the details and update pages read the meeting from there. IsBusy keeps
 * loads and navigations from overlapping.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Meetings;

/// <summary>
/// My meetings for the selected event, split into upcoming (tab 0) and past (tab 1), grouped by day.
/// </summary>
public partial class MeetingListViewModel : BaseViewModel
{
    [ObservableProperty] private string? _filterText;
    [ObservableProperty] private string? _mustBeRegisteredUserMessage;
    [ObservableProperty] private bool _isRefreshing;
    [ObservableProperty] private bool _enableUi = true;
    /// <summary>
    /// 0 selects the upcoming list; any other value selects the past list.
    /// </summary>
    [ObservableProperty] private int _meetingListFilter;
    /// <summary>
    /// The count of the chosen tab before text filtering, so it can be larger than the number of
    /// items in SelectedMeetingList.
    /// </summary>
    [ObservableProperty] private int _unfilteredSelectedMeetingListCount;
    [ObservableProperty] private ObservableCollection<MeetingListItemViewModel> _upcomingMeetingList = [];
    [ObservableProperty] private ObservableCollection<MeetingListItemViewModel> _pastMeetingList = [];
    [ObservableProperty] private ObservableCollection<MeetingListItemViewModelGroup> _selectedMeetingList = [];

    /// <summary>
    /// Also false when no event is selected.
    /// </summary>
    public bool IsDeclineMeetingDisabled => SelectedEventHelper.Instance.EventInfo?.IsDeclineMeetingDisabled == true;

    /// <summary>
    /// Only registered users may request meetings; once the event ended long ago the greyed icon
    /// shows instead.
    /// </summary>
    public bool ShowAddMeetingButton => SelectedEventHelper.Instance.IsUserRegisteredForEvent() && !SelectedEventHelper.Instance.EventEndedLongAgo();
    /// <summary>
    /// Both flags require registration, so a registered user sees exactly one of the two and any
    /// other user sees neither.
    /// </summary>
    public bool ShowDisabledAddMeetingIcon => SelectedEventHelper.Instance.IsUserRegisteredForEvent() && SelectedEventHelper.Instance.EventEndedLongAgo();

    public async Task GetData()
    {
        // A refresh that arrives while a load runs returns at once.
        if (IsBusy) return;
        try
        {
            IsBusy = true;
            EnableUi = false;
            MustBeRegisteredUserMessage = null;

            // A signed-out user gets a message and empty lists; the finally block still runs
            // ApplyFilter, which empties the shown groups as well.
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                MustBeRegisteredUserMessage = Strings.LogInRequiredForFeatureMessage;
                UpcomingMeetingList = [];
                PastMeetingList = [];
                return;
            }

            // ReloadMeetingList reports failure as false; the failing code is read from the helper
            // afterwards.
            if (!await Task.Run(MeetingListHelper.Instance.ReloadMeetingList))
            {
                UpcomingMeetingList = [];
                PastMeetingList = [];
                GeneralErrorApiResultHandle(MeetingListHelper.Instance.LastFetchResultCode);
                return;
            }

            // Meeting times are the event's local times, so "now" is taken in the event's time zone.
            var now = DateTimeHelper.ConvertToRegionalDateTime(DateTime.UtcNow, SelectedEventHelper.Instance.EventInfo!.EventTimeZone) ?? DateTime.Now;
            var meetings = MeetingListHelper.Instance.MeetingList;
            // When the time-zone conversion gives null, device local time is used. A meeting that
            // ends exactly at now still counts as upcoming. For example, with now at 14:00, a
            // meeting ending at 14:00 is upcoming and one ending at 13:59 is past.
            UpcomingMeetingList = new(meetings.Where(m => m.EndDate >= now));
            PastMeetingList = new(meetings.Where(m => m.EndDate < now));
            // The add-button flags are computed properties, so their change notices are raised by
            // hand after each load.
            OnPropertyChanged(nameof(ShowAddMeetingButton));
            OnPropertyChanged(nameof(ShowDisabledAddMeetingIcon));
            IsLoaded = true;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            // Runs on every exit, failures included, so the shown groups always come from the
            // current tab lists.
            ApplyFilter();
            IsBusy = false;
            EnableUi = true;
        }
    }

    /// <summary>
    /// async void, so the caller cannot await it; every exception is caught here.
    /// </summary>
    public async void GoToSelectedItem(MeetingListItemViewModel meeting)
    {
        if (IsBusy) return;
        try
        {
            IsBusy = true;

            // The tapped meeting must be loaded into the shared helper first, because both
            // destination pages read it from there.
            if (!await Task.Run(() => SelectedMeetingHelper.Instance.Load(meeting.MeetingId)))
            {
                GeneralErrorApiResultHandle(SelectedMeetingHelper.Instance.LastFetchResultCode);
                return;
            }

            // The organizer edits the meeting; invitees see its details and answer the invitation.
            if (SelectedMeetingHelper.Instance.MeetingInfo!.IsMeetingCreatedByCurrentUser)
                NavigationService.GoToUpdateMeetingPage();
            else
                NavigationService.GoToMeetingDetailsPage();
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
    private async Task Refresh()
    {
        try
        {
            IsRefreshing = true;
            // If a load is already running, GetData returns at once and the spinner stops without
            // a new fetch.
            await GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    private void ShowUpcomingMeetings() => MeetingListFilter = 0;

    [RelayCommand]
    private void ShowPastMeetings() => MeetingListFilter = 1;

    /// <summary>
    /// Switching tabs rebuilds the shown groups from the tab's stored list, without refetching.
    /// </summary>
    partial void OnMeetingListFilterChanged(int value) => ApplyFilter();

    partial void OnFilterTextChanged(string? value) => ApplyFilter();

    /// <summary>
    /// Shows the list of the selected tab, filtered by title or location and grouped by day.
    /// </summary>
    private void ApplyFilter()
    {
        try
        {
            // Example: FilterText "room" matches the title "Board Room" or the location "ROOM 4",
            // because case is ignored. A meeting with a null title and a null location never
            // matches a non-empty filter. Groups keep the order in which each GroupLabel first
            // appears.
            var meetings = MeetingListFilter == 0 ? UpcomingMeetingList : PastMeetingList;
            UnfilteredSelectedMeetingListCount = meetings.Count;
            SelectedMeetingList = new(meetings
                .Where(m => string.IsNullOrEmpty(FilterText)
                            || (m.MeetingTitle?.Contains(FilterText, StringComparison.CurrentCultureIgnoreCase) ?? false)
                            || (m.Location?.Contains(FilterText, StringComparison.CurrentCultureIgnoreCase) ?? false))
                .GroupBy(m => m.GroupLabel)
                .Select(g => new MeetingListItemViewModelGroup(g.Key, g)));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}

/// <summary>
/// Ties a day label to its meetings for the grouped list view.
/// </summary>
public class MeetingListItemViewModelGroup(string key, IEnumerable<MeetingListItemViewModel> items)
    : ListViewGroupingClass<string, MeetingListItemViewModel>(key, items);
