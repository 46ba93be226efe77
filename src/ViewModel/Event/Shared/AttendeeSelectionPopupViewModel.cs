/*
 * Builds a searchable, grouped and paged attendee list for a selection popup. GetData takes the
 * attendees in SelectedEventHelper.Instance that share their profile and whose registration type
 * is included, sorts them by group label and then by name, and caches the result.
 * LoadAttendeeListItems then filters that cache by FilterText and appends up to 100 items per call
 * to GroupedAttendeeList, merging them into groups already shown. Refresh reloads the source list
 * and reruns GetData, LoadMore appends the next page, and any change to FilterText restarts from
 * the first page. Choosing an attendee closes the popup and opens a conversation for that
 * attendee's email.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Shared;

public partial class AttendeeSelectionPopupViewModel : BaseViewModel
{
    #region Observable Properties
#pragma warning disable CS8618
    /// <summary>
    /// Sorted source that every filter and page reads from; GetData replaces it as a whole rather
    /// than editing it.
    /// </summary>
    private ObservableCollection<AttendeeListItemViewModel> _unfilteredSortedAttendeeList = new();

    [ObservableProperty]
    int _attendeesWithPublicProfilesCount = 0;

    [ObservableProperty]
    string _filterText;

    [ObservableProperty]
    ObservableCollection<AttendeeListItemViewModelGroup> _groupedAttendeeList = new();

    [ObservableProperty]
    bool _isRefreshing = false;
#pragma warning restore CS8618
    #endregion

    #region Commands

    [RelayCommand]
    async Task Refresh()
    {
        try
        {
            // Returns while a load is running; the finally block still clears IsRefreshing.
            if (IsBusy) { return; }

            IsRefreshing = true;

            // The source list is reloaded before GetData reads and re-sorts it.
            SelectedEventHelper.Instance.ReloadAttendeeList();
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
    void LoadMore()
    {
        // Appends the next page without clearing; once every filtered item is shown, the call
        // returns without changes.
        LoadAttendeeListItems(false);
    }
    #endregion

    public AttendeeSelectionPopupViewModel()
    {
        // The list depends on the selected event, so with no event loaded the user is sent back to
        // the root page.
        if (!SelectedEventHelper.Instance.IsEventLoaded())
        {
            NavigationService.GoToRootPage();
        }
    }

    public async Task GetData()
    {
        // IsBusy is checked and set on the main thread, so a call made while another is in
        // progress returns without work.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (IsBusy) { return; }
            try
            {
                IsBusy = true;

                // Filtering and sorting run on a background thread; the list is only built
                // afterwards, from the main thread.
                await Task.Run(() =>
                {
                    _numListItemsLoaded = 0;

                    IEnumerable<AttendeeListItemViewModel> attendeeList = SelectedEventHelper.Instance.AttendeeList
                        .Where(m => m.ShareProfile && m.RegistrationTypeIncludedInAttendeeList);

                    attendeeList = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ?
                        attendeeList
                        .OrderBy(a => a.GroupLabel)
                        .ThenBy(a => a.FirstName)
                        .ThenBy(a => a.LastName)
                        : attendeeList
                        .OrderBy(a => a.GroupLabel)
                        .ThenBy(a => a.LastName)
                        .ThenBy(a => a.FirstName);

                    // Sorting by first name puts Ann Zed before Bob Ash in the same group; sorting
                    // by last name reverses them.
                    _unfilteredSortedAttendeeList = new(attendeeList);
                    AttendeesWithPublicProfilesCount = _unfilteredSortedAttendeeList.Count;
                });

                if (_unfilteredSortedAttendeeList == null)
                {
                    _unfilteredSortedAttendeeList = new();
                    GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode);
                }

                //Load data instantly
                LoadAttendeeListItems(true);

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
        });
    }

    public static async Task GoToSelectedItem(AttendeeListItemViewModel attendeeListItemViewModel)
    {
        try
        {
            // A null selection is ignored.
            if (attendeeListItemViewModel == null) { return; }

            // The popup is closed before the conversation page for the attendee's email is opened.
            await NavigationService.PopNavigationStack();

            NavigationService.GoToConversationDetailPage(attendeeListItemViewModel.Email);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #region Load AttendeeListItems
    /// <summary>
    /// Stops a second load from starting while one is still running; always cleared in the finally
    /// block.
    /// </summary>
    bool _isListLoading = false;
    /// <summary>
    /// Number of filtered items already shown, used as the offset of the next page.
    /// </summary>
    int _numListItemsLoaded = 0;

    void LoadAttendeeListItems(bool reloadList)
    {
        // Queued on the app dispatcher because it changes the collection the view binds to.
        App.AppDispatcher.Dispatch(() =>
        {
            try
            {
                if (_isListLoading) { return; }
                _isListLoading = true;

                // A reload clears the shown groups and starts again at the first page.
                if (reloadList)
                {
                    _numListItemsLoaded = 0;
                    GroupedAttendeeList?.Clear();
                }

                if (_unfilteredSortedAttendeeList == null)
                {
                    _unfilteredSortedAttendeeList = new();
                    GroupedAttendeeList = new();
                    return;
                }

                // Case-insensitive substring match on FullNameString in the current culture, so
                // the filter "an" matches both Ann Lee and Dana Ray. The filter runs over the
                // whole cache on every call, so the page offset always refers to the filtered
                // list.
                List<AttendeeListItemViewModel> filteredAttendeeList = string.IsNullOrEmpty(FilterText) ?
                           _unfilteredSortedAttendeeList.ToList() : //This means there was no filter text
                            new(_unfilteredSortedAttendeeList.Where(x => x.FullNameString.Contains(FilterText, StringComparison.CurrentCultureIgnoreCase)));

                // When no attendee matches, the collection is replaced by an empty one.
                if (filteredAttendeeList.Count < 1)
                {
                    GroupedAttendeeList = new();
                    return;
                }

                //Check if already at max and return
                //This is always checked after the list is refreshed, thus
                //Will return only if already everything is loaded after refresh
                //Filter
                if (_numListItemsLoaded >= filteredAttendeeList.Count)
                {
                    return;
                }

                RebuildGroupedAttendeeList(filteredAttendeeList);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                _isListLoading = false;
            }
        });
    }

    /// <summary>
    /// Page size for each load.
    /// </summary>
    const int maxItemsPerLoad = 100; //Load 100 items at a time
    void RebuildGroupedAttendeeList(List<AttendeeListItemViewModel> filteredAttendeeList)
    {
        try
        {
            if (filteredAttendeeList == null) { return; }

            //Paginate
            List<AttendeeListItemViewModel> attendeeBatchToLoad = filteredAttendeeList
                       .Skip(_numListItemsLoaded)
                       .Take(maxItemsPerLoad)
                       .ToList();

            // With 250 filtered items, successive loads take items 0 to 99, 100 to 199 and 200 to
            // 249; after that the count equals 250 and further calls return early.
            _numListItemsLoaded += attendeeBatchToLoad.Count; //This is required to track infinite scroll

            // The batch is already in the cache's sort order, so the same ordering here keeps it.
            // Grouping puts each label's items for this page into a single group.
            List<AttendeeListItemViewModelGroup> attendeeGroupsToLoad = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ?
                                attendeeBatchToLoad
                               .OrderBy(attendee => attendee.GroupLabel)
                               .ThenBy(attendee => attendee.FirstName)
                               .ThenBy(attendee => attendee.LastName)
                               .GroupBy(attendee => attendee.GroupLabel)
                               .Select(attendeeGroup => new AttendeeListItemViewModelGroup(attendeeGroup.Key, attendeeGroup))
                               .ToList()
                               : attendeeBatchToLoad
                               .OrderBy(attendee => attendee.GroupLabel)
                               .ThenBy(attendee => attendee.LastName)
                               .ThenBy(attendee => attendee.FirstName)
                               .GroupBy(attendee => attendee.GroupLabel)
                               .Select(attendeeGroup => new AttendeeListItemViewModelGroup(attendeeGroup.Key, attendeeGroup))
                               .ToList();

            foreach (AttendeeListItemViewModelGroup groupToLoad in attendeeGroupsToLoad)
            {
                // A label that spans a page boundary is merged: if its first 10 items end page
                // one, the next page adds its remaining items to that same group instead of
                // creating a second one.
                AttendeeListItemViewModelGroup existingGroup = GroupedAttendeeList.FirstOrDefault(eg => eg.Key == groupToLoad.Key);
                if (existingGroup == null)
                {
                    GroupedAttendeeList.Add(groupToLoad);
                }
                else
                {
                    existingGroup.AddRange(groupToLoad);
                }
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    #endregion

    /// <summary>
    /// Every change to FilterText, including clearing it, rebuilds the list from the first page.
    /// </summary>
    partial void OnFilterTextChanged(string value)
    {
        LoadAttendeeListItems(true);
    }

}
