/*
 * Turns the cached list of the user's events into an upcoming list and a past list, each sorted
 * and grouped by month, and switches between them with a tab index. GetData and GoToSelectedItem
 * share IsBusy as a guard, so a second call made while one runs returns at once. Refresh reloads
 * the helper's cache first and then rebuilds the lists through GetData. Opening an item loads that
 * event into SelectedEventHelper before going to its dashboard.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.MyEvents;

/// <summary>
/// The signed-in user's events, split into upcoming (tab 0) and past (tab 1), grouped by month.
/// </summary>
public partial class MyEventsViewModel : BaseViewModel
{
    [ObservableProperty] private bool _isRefreshing;

    /// <summary>
    /// 0 shows upcoming and 1 shows past; a change notifies both dependent properties so the view
    /// swaps lists.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowUpcomingEventList), nameof(SelectedEventList))]
    private int _myEventListFilter;

    /// <summary>
    /// Both lists are replaced whole in GetData, and the notification keeps SelectedEventList
    /// pointing at the new instance.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedEventList))]
    private ObservableCollection<MyEventListItemViewModel> _upcomingEventList = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedEventList))]
    private ObservableCollection<MyEventListItemViewModel> _pastEventList = [];

    [ObservableProperty] private ObservableCollection<MyEventListItemViewModelGroup> _groupedUpcomingEventList = [];
    [ObservableProperty] private ObservableCollection<MyEventListItemViewModelGroup> _groupedPastEventList = [];

    public bool ShowUpcomingEventList => MyEventListFilter == 0;

    public ObservableCollection<MyEventListItemViewModel> SelectedEventList => ShowUpcomingEventList ? UpcomingEventList : PastEventList;

    /// <summary>
    /// Reads the cached list of EventListHelper, which fetches it when it is not loaded yet.
    /// </summary>
    public async Task GetData()
    {
        // Returns without waiting when another load or navigation is in progress.
        if (IsBusy) return;
        try
        {
            IsBusy = true;

            var events = await Task.Run(() => EventListHelper.Instance.MyEventList);
            if (events == null)
            {
                GeneralErrorApiResultHandle(EventListHelper.Instance.LastFetchResultCode);
                // After the alert the lists are rebuilt empty, so events from an earlier load do
                // not stay on screen.
                events = [];
            }

            // Every status but Over counts as upcoming, Unknown included; upcoming sorts soonest
            // first and past sorts most recent first.
            UpcomingEventList = new(events.Where(e => e.Status != MyEventListItemViewModel.EventStatus.Over).OrderBy(e => e.EventStartDateInUtc));
            PastEventList = new(events.Where(e => e.Status == MyEventListItemViewModel.EventStatus.Over).OrderByDescending(e => e.EventStartDateInUtc));
            // GroupBy keeps keys in order of first appearance, so the month groups follow the
            // sorted order; events with no start date share the empty-label group.
            GroupedUpcomingEventList = new(UpcomingEventList.GroupBy(e => e.GroupLabel).Select(g => new MyEventListItemViewModelGroup(g.Key, g)));
            GroupedPastEventList = new(PastEventList.GroupBy(e => e.GroupLabel).Select(g => new MyEventListItemViewModelGroup(g.Key, g)));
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
    /// Loads the event and opens its dashboard; an event that fails to load or has no guide app
    /// gives an error.
    /// </summary>
    public async Task GoToSelectedItem(MyEventListItemViewModel item)
    {
        if (IsBusy) return;
        try
        {
            IsBusy = true;

            // || short-circuits, so EventInfo is read only after Load has succeeded.
            if (!await Task.Run(() => SelectedEventHelper.Instance.Load(item.EventId)) || !SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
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
        }
    }

    [RelayCommand]
    private async Task Refresh()
    {
        try
        {
            IsRefreshing = true;
            // GetData runs after the reload; if another call holds IsBusy it returns at once
            // without rebuilding the lists.
            await Task.Run(EventListHelper.Instance.ReloadMyEventLists);
            await GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            // Cleared in finally so the refresh indicator stops even when the reload throws.
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    private void ShowUpcomingEvents() => MyEventListFilter = 0;

    [RelayCommand]
    private void ShowPastEvents() => MyEventListFilter = 1;
}

public class MyEventListItemViewModelGroup(string key, IEnumerable<MyEventListItemViewModel> items)
    : ListViewGroupingClass<string, MyEventListItemViewModel>(key, items);
