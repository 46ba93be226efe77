/*
 * Drives a searchable attendee list, grouped by letter, that pages in rows as the user scrolls.
 * GetData keeps the selected event's attendees who share their profile and whose registration type
 * is listed, sorts them by group letter then name, and stores them as the unfiltered list.
 * LoadAttendeeListItems filters that list by name and passes it to RebuildGroupedAttendeeList,
 * which merges the next page into the letter groups bound to the view. _numListItemsLoaded counts
 * the rows already shown and is reset whenever the list is rebuilt from the start, as after a
 * refresh or a filter change.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvdeTo.ViewModel.Shared;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Microsoft.Maui.ApplicationModel;

namespace EvdeTo.ViewModel.Event.AttendeeList
{
    public partial class AttendeeListViewModel : BaseViewModel
    {
        /// <summary>
        /// Set while a load runs on the dispatcher, so an overlapping load call returns at once
        /// instead of running alongside; the skipped call is not queued for later.
        /// </summary>
        private bool _isListLoading;
        /// <summary>
        /// Number of filtered rows already placed in GroupedAttendeeList; it is the offset for the
        /// next page.
        /// </summary>
        private int _numListItemsLoaded;

        [ObservableProperty]
        private string _filterText;

        [ObservableProperty]
        private ObservableCollection<AttendeeListItemViewModelGroup> _groupedAttendeeList = new ObservableCollection<AttendeeListItemViewModelGroup>();

        [ObservableProperty]
        private string _profileStatusString;

        [ObservableProperty]
        private ObservableCollection<AttendeeListItemViewModel> _unfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>();

        [ObservableProperty]
        private bool _isRefreshing;

        public AttendeeListViewModel()
        {
            // With no event loaded the view model sends the app to the root page, though
            // construction still completes.
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToRootPage();
            }
        }

        [RelayCommand]
        private async Task Refresh()
        {
            try
            {
                // A refresh requested while GetData is still running is ignored, and the finally
                // block still clears IsRefreshing.
                if (IsBusy)
                {
                    return;
                }

                IsRefreshing = true;
                // Called before GetData, which reads SelectedEventHelper.Instance.AttendeeList.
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
        private void LoadMore()
        {
            LoadAttendeeListItems(false);
        }

        public async Task GetData()
        {
            // The IsBusy check and set run on the main thread, while the filtering and sorting are
            // moved to a background task.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (IsBusy)
                {
                    return;
                }
                try
                {
                    IsBusy = true;

                    await Task.Run(() =>
                    {
                        _numListItemsLoaded = 0;
                        var list = SelectedEventHelper.Instance.AttendeeList
                            .Where(m => m.ShareProfile && m.RegistrationTypeIncludedInAttendeeList);
                        // Matches the sort that RebuildGroupedAttendeeList applies to each page,
                        // so pages taken in order arrive in group order.
                        list = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ?
                            list.OrderBy(a => a.GroupLabel).ThenBy(a => a.FirstName).ThenBy(a => a.LastName) :
                            list.OrderBy(a => a.GroupLabel).ThenBy(a => a.LastName).ThenBy(a => a.FirstName);
                        UnfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>(list);
                    });

                    if (UnfilteredSortedAttendeeList == null)
                    {
                        UnfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>();
                        GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode, string.Empty);
                    }

                    // Clears the groups and shows the first page of the new list.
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

        public void UpdateProfileStatus()
        {
            try
            {
                // The null-coalescing applies before the conditional, so a missing user profile
                // counts as hidden.
                ProfileStatusString = SelectedEventHelper.Instance.UserProfile?.ShareProfile ?? false ? LocalizedResources.Strings.ProfileStatusVisible : LocalizedResources.Strings.ProfileStatusHidden;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void GoToSelectedItem(AttendeeListItemViewModel item)
        {
            try
            {
                if (item == null)
                {
                    return;
                }

                NavigationService.GoToEventAttendeeDetailPage(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RebuildGroupedAttendeeList(List<AttendeeListItemViewModel> filteredAttendeeList)
        {
            try
            {
                if (filteredAttendeeList == null)
                {
                    return;
                }

                // With a page size of 20, for illustration, a second call skips the 20 rows
                // already loaded and takes the next 20, or fewer at the end of the list.
                var itemsToLoad = filteredAttendeeList.Skip(_numListItemsLoaded).Take(CommonHelper.InfiniteScrollingRowsPerPage).ToList();
                _numListItemsLoaded += itemsToLoad.Count;

                // Each page is sorted again and grouped by GroupLabel; rows of one letter that
                // span two pages arrive in two calls and are joined by the merge below.
                foreach (var groupToLoad in SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ?
                    itemsToLoad.OrderBy(attendee => attendee.GroupLabel).ThenBy(attendee => attendee.FirstName).ThenBy(attendee => attendee.LastName).GroupBy(attendee => attendee.GroupLabel).Select(attendeeGroup => new AttendeeListItemViewModelGroup(attendeeGroup.Key, attendeeGroup)).ToList() :
                    itemsToLoad.OrderBy(attendee => attendee.GroupLabel).ThenBy(attendee => attendee.LastName).ThenBy(attendee => attendee.FirstName).GroupBy(attendee => attendee.GroupLabel).Select(attendeeGroup => new AttendeeListItemViewModelGroup(attendeeGroup.Key, attendeeGroup)).ToList())
                {
                    // A group already shown for that letter gets the new rows appended, so one
                    // letter is never listed twice; otherwise the new group is added at the end.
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

        /// <summary>
        /// Generated hook called on each FilterText change; every change restarts paging from the
        /// first page of the newly filtered list.
        /// </summary>
        partial void OnFilterTextChanged(string value)
        {
            LoadAttendeeListItems(true);
        }

        private void LoadAttendeeListItems(bool reloadList)
        {
            App.AppDispatcher.Dispatch(() =>
            {
                try
                {
                    if (_isListLoading)
                    {
                        return;
                    }
                    _isListLoading = true;

                    // True for first loads and filter changes; LoadMore passes false, so its rows
                    // are appended to the groups already shown.
                    if (reloadList)
                    {
                        _numListItemsLoaded = 0;

                        if (GroupedAttendeeList != null)
                        {
                            GroupedAttendeeList.Clear();
                        }
                    }

                    if (UnfilteredSortedAttendeeList == null)
                    {
                        UnfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>();
                        GroupedAttendeeList = new ObservableCollection<AttendeeListItemViewModelGroup>();
                        return;
                    }

                    // An empty filter keeps every row; otherwise the filter is a case-insensitive
                    // substring match on "FirstName LastName", so "ann s" matches Ann Smith.
                    var filteredList = string.IsNullOrEmpty(FilterText) ? new List<AttendeeListItemViewModel>(UnfilteredSortedAttendeeList) : new List<AttendeeListItemViewModel>(UnfilteredSortedAttendeeList.Where(x => x.FullNameString.Contains(FilterText, System.StringComparison.CurrentCultureIgnoreCase)));

                    if (filteredList.Count < 1)
                    {
                        // No matches replace the bound collection with a new empty one.
                        GroupedAttendeeList = new ObservableCollection<AttendeeListItemViewModelGroup>();
                        return;
                    }

                    // Once every filtered row is shown, further LoadMore calls do nothing.
                    if (_numListItemsLoaded >= filteredList.Count)
                    {
                        return;
                    }

                    RebuildGroupedAttendeeList(filteredList);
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
    }
}
