/*
 * Presents an event's captured contacts as a grouped, filterable list that loads one page at a
 * time. GetData runs on the main thread, stops early when the user is not signed in, and fetches
 * the cached contacts on a background task. It keeps only contacts with both a first and a last
 * name and sorts them by group label and then by name. The result is stored in
 * UnfilteredSortedCapturedContactsList, and LoadCapturedContactListItems then builds
 * GroupedAllCapturedContactList from it page by page. A change to the filter text rebuilds the
 * list from the first page, while LoadMore appends the next page; _numListItemsLoaded holds how
 * far paging has reached.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Microsoft.Maui.ApplicationModel;

namespace EvdeTo.ViewModel.Event.Contacts;

public sealed partial class ContactListViewModel : BaseViewModel
{
    /// <summary>
    /// Matched against each contact's FullNameString, ignoring case under the current culture; an
    /// empty value shows every contact.
    /// </summary>
    [ObservableProperty] string _filterText = string.Empty;
    [ObservableProperty] ObservableCollection<ContactListItemViewModelGroup> _groupedAllCapturedContactList = [];
    [ObservableProperty] bool _showSearchBar;
    [ObservableProperty] bool _isRefreshing;
    [ObservableProperty] string _mustLogInMessage;
    /// <summary>
    /// The full sorted list, which every filter and page is taken from; the grouped list only ever
    /// holds a part of it.
    /// </summary>
    [ObservableProperty] ObservableCollection<ContactListItemViewModel> _unfilteredSortedCapturedContactsList = [];

    /// <summary>
    /// Stops a second dispatched load from starting while one is still running; it is reset in the
    /// finally block.
    /// </summary>
    private bool _isListLoading;
    /// <summary>
    /// Counts the filtered items already placed into groups and is used as the Skip offset for the
    /// next page.
    /// </summary>
    private int _numListItemsLoaded;

    public async Task GetData()
    {
        //must be in MainThread for event handlers
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // The busy check runs inside the main-thread callback, so the check and the set of
            // IsBusy happen on the same thread.
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                MustLogInMessage = string.Empty;
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    MustLogInMessage = Strings.LogInRequiredForContacts;
                    return;
                }

                await Task.Run(async () =>
                {
                    _numListItemsLoaded = 0;
                    var capturedContacts = (await SelectedEventHelper.Instance.GetCachedContactsList()) ?? new();

                    capturedContacts = capturedContacts
                        .Where(c => !string.IsNullOrEmpty(c.FirstName) && !string.IsNullOrEmpty(c.LastName)).ToList();
                    // When no contact has both names, the stored list is not replaced and keeps
                    // whatever it held before.
                    if (capturedContacts.Any())
                    {
                        // The event setting picks first-then-last or last-then-first ordering,
                        // always after GroupLabel.
                        var sortedOrderedCapturedContacts = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
                            ? capturedContacts.OrderBy(a => a.GroupLabel).ThenBy(a => a.FirstName).ThenBy(a => a.LastName).ToList()
                            : capturedContacts.OrderBy(a => a.GroupLabel).ThenBy(a => a.LastName).ThenBy(a => a.FirstName).ToList();
                        UnfilteredSortedCapturedContactsList = new ObservableCollection<ContactListItemViewModel>(sortedOrderedCapturedContacts);
                    }
                });

                if (UnfilteredSortedCapturedContactsList == null)
                {
                    UnfilteredSortedCapturedContactsList = new ObservableCollection<ContactListItemViewModel>();
                    GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode, string.Empty);
                }

                // Passing true resets the page count and clears the groups, so the list is rebuilt
                // starting from the first page.
                LoadCapturedContactListItems(true);

                IsLoaded = true;
            }
            catch (Exception e)
            {
                e.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        });
    }

    private void LoadCapturedContactListItems(bool reloadList)
    {
        App.AppDispatcher.Dispatch(() =>
        {
            try
            {
                if (_isListLoading) return;
                _isListLoading = true;

                if (reloadList)
                {
                    _numListItemsLoaded = 0;
                    GroupedAllCapturedContactList?.Clear();
                }

                // The filtered list keeps the sorted order because Where does not reorder.
                var filteredOrderedCapturedContactsList = string.IsNullOrEmpty(FilterText)
                    ? UnfilteredSortedCapturedContactsList.ToList()
                    : new(UnfilteredSortedCapturedContactsList.Where(x => x.FullNameString.Contains(FilterText, System.StringComparison.CurrentCultureIgnoreCase)));

                if (filteredOrderedCapturedContactsList.Count < 1)
                {
                    // Replaces the collection with a new empty one instead of clearing it.
                    GroupedAllCapturedContactList = [];
                    return;
                }

                // All filtered items are already shown, so a LoadMore near the end of the list
                // adds nothing.
                if (_numListItemsLoaded >= filteredOrderedCapturedContactsList.Count)
                {
                    // already up to date
                    // not clearing the list, or we would always reload the list every time we navigate off and on this page
                    return;
                }

                RebuildGroupedCapturedContactsResultList(filteredOrderedCapturedContactsList);
            }
            catch (Exception e)
            {
                e.LogException();
            }
            finally
            {
                _isListLoading = false;
            }
        });
    }

    private void RebuildGroupedCapturedContactsResultList(List<ContactListItemViewModel> capturedContactResultsList)
    {
        try
        {
            if (capturedContactResultsList == null)
            {
                return;
            }

            // With a page size P, the first call skips 0 and takes P items, and the next call
            // skips P and takes up to 2P items.
            var itemsToAdd = capturedContactResultsList.Skip(_numListItemsLoaded).Take(_numListItemsLoaded + CommonHelper.InfiniteScrollingRowsPerPage).ToList();
            _numListItemsLoaded += itemsToAdd.Count;

            // Each page is sorted again in the same order as GetData and grouped by GroupLabel, so
            // each group's items stay in order.
            var groupSortedCapturedContacts = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
               ? itemsToAdd.OrderBy(attendee => attendee.GroupLabel).ThenBy(attendee => attendee.FirstName).ThenBy(attendee => attendee.LastName).GroupBy(attendee => attendee.GroupLabel).Select(attendeeGroup => new ContactListItemViewModelGroup(attendeeGroup.Key, attendeeGroup)).ToList()
               : itemsToAdd.OrderBy(attendee => attendee.GroupLabel).ThenBy(attendee => attendee.LastName).ThenBy(attendee => attendee.FirstName).GroupBy(attendee => attendee.GroupLabel).Select(attendeeGroup => new ContactListItemViewModelGroup(attendeeGroup.Key, attendeeGroup)).ToList();

            // Append new letter-group items, but avoid rebuilding the entire list if we don't need to
            foreach (var groupToLoad in groupSortedCapturedContacts)
            {
                // A group whose items span two pages is found here by its key and extended, so it
                // never appears twice.
                var alreadyLoadedGroup = GroupedAllCapturedContactList.FirstOrDefault(eg => eg.Key == groupToLoad.Key);
                if (alreadyLoadedGroup == null)
                {
                    //new letter group to add to UI list. Plop the whole thing on
                    GroupedAllCapturedContactList.Add(groupToLoad);
                }
                else
                {
                    //we already have some attendees for this letter group. Just add the missing ones instead of rebuilding the entire list
                    alreadyLoadedGroup.AddRange(groupToLoad);
                }
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    async Task Refresh()
    {
        try
        {
            // Refresh does nothing while GetData is running, which keeps IsRefreshing from being
            // set over a load already in progress.
            if (IsBusy) return;

            IsRefreshing = true;

            // Runs before GetData, which reads the contacts through GetCachedContactsList.
            SelectedEventHelper.Instance.ReloadContactsList();

            await GetData();
        }
        catch (System.Exception e)
        {
            e.LogException();
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    partial void OnFilterTextChanged(string value)
    {
        // Any change to the filter, including clearing it, resets paging and regroups the list
        // from its start.
        LoadCapturedContactListItems(true);
    }

    [RelayCommand]
    async Task ContactSelected(ContactListItemViewModel contactListItemViewModel)
    {
        try
        {
            if (contactListItemViewModel is null) return;
            // A null item from the list is ignored; otherwise the contact page is opened for that
            // contact's Email.
            await NavigationService.GoToContactPage(contactListItemViewModel.Email, false);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    [RelayCommand]
    void LoadMore()
    {
        LoadCapturedContactListItems(false);
    }

    [RelayCommand]
    void ExportContactList()
    {
        try
        {
            // Export needs more than one contact: a null list, an empty one, or a list with a
            // single contact all show the no-records message.
            if (!(UnfilteredSortedCapturedContactsList?.Count > 1))
            {
                ShowErrorMessage(Strings.ExportContacts, Strings.ExportContactsNoRecords);
                return;
            }
            NavigationService.GoToExportContactListPage();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    [RelayCommand]
    void ExchangeContact()
    {
        try
        {
            NavigationService.GoToContactExchangePage();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
}
