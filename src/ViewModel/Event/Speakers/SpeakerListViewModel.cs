/*
 * Presents the selected event's visible speakers as a paged list filtered by name text and
 * favorite status. GetData copies the visible speakers from the shared SelectedEventHelper list on
 * a worker thread, subscribes to each speaker's error event, then rebuilds from the first page.
 * LoadSpeakerListItems filters that copy on every call and appends the next page through
 * RebuildSpeakerList, with _numListItemsLoaded marking where the next page starts. A change to the
 * filter text or the favorite flag restarts from the first page, while LoadMore appends. Toggling
 * a favorite changes the shared speaker object at once and sends the update to the API without
 * awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Microsoft.Maui.ApplicationModel;

namespace EvdeTo.ViewModel.Event.Speakers;

public partial class SpeakerListViewModel : BaseViewModel
{
    #region Fields

    /// <summary>
    /// Copy of the visible speakers from the last GetData. Filters are applied to this copy, not to
    /// the shared list.
    /// </summary>
    private List<EventSpeakerSummaryViewModel> _unfilteredSpeakerList = new();
    /// <summary>
    /// True while LoadSpeakerListItems runs; a nested call during that time returns without doing
    /// anything.
    /// </summary>
    private bool _isListLoading;
    /// <summary>
    /// Number of items already appended for the current filter. The next page starts at this index.
    /// </summary>
    private int _numListItemsLoaded;

    [ObservableProperty] private string filterText;
    [ObservableProperty] private ObservableCollection<EventSpeakerSummaryViewModel> filteredSpeakerList = new();
    [ObservableProperty] private bool isFavoriteFilterApplied;
    [ObservableProperty] private bool showSearchBar;
    [ObservableProperty] private bool isRefreshing;

    #endregion

    #region Properties

    public bool IsUserRegisteredForEvent
    {
        get
        {
            return SelectedEventHelper.Instance.IsUserRegisteredForEvent();
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Does nothing while GetData is running. IsRefreshing is cleared in finally, so the refresh
    /// indicator stops even when loading fails.
    /// </summary>
    [RelayCommand]
    private async Task Refresh()
    {
        try
        {
            if (IsBusy)
            {
                return;
            }

            IsRefreshing = true;
            // Reloads the shared speaker list before GetData copies from it.
            SelectedEventHelper.Instance.ReloadSpeakerList();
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
        LoadSpeakerListItems(false);
    }

    #endregion

    #region Constructor

    /// <summary>
    /// If no event is loaded, this navigates to the root page, but construction still completes.
    /// </summary>
    public SpeakerListViewModel()
    {
        try
        {            
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToRootPage();
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #endregion

    #region Methods

    public async Task GetData()
    {
        // The IsBusy check and all collection updates run on the main thread. Only the copy of the
        // speaker list runs on a worker.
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
                    var tempList = SelectedEventHelper.Instance.SpeakerList.Where(e => e.IsVisible);
                    _unfilteredSpeakerList = new List<EventSpeakerSummaryViewModel>(tempList);
                });

                if (_unfilteredSpeakerList is null)
                {
                    _unfilteredSpeakerList = new List<EventSpeakerSummaryViewModel>();
                    GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode, "");
                }

                foreach (var speakerListItemViewModel in _unfilteredSpeakerList)
                {
                    // Removing the handler before adding it keeps one subscription per speaker
                    // when GetData runs again on the same speaker objects.
                    speakerListItemViewModel.ShowErrorMessageEvent -= OnChildShowErrorMessage;
                    speakerListItemViewModel.ShowErrorMessageEvent += OnChildShowErrorMessage;
                }

                LoadSpeakerListItems(true);

                if (_unfilteredSpeakerList != null)
                {
                    // When no speaker is a favorite, the favorite filter is switched off. Changing
                    // it from true to false fires OnIsFavoriteFilterAppliedChanged, which rebuilds
                    // again from the first page.
                    if (_unfilteredSpeakerList.Any(m => m.IsFavorite) == false)
                    {
                        IsFavoriteFilterApplied = false;
                    }
                }

                IsLoaded = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                _unfilteredSpeakerList = new List<EventSpeakerSummaryViewModel>();
            }
            finally
            {
                IsBusy = false;
            }
        });
    }

    partial void OnFilterTextChanged(string value)
    {
        LoadSpeakerListItems(true);
    }

    partial void OnIsFavoriteFilterAppliedChanged(bool value)
    {
        LoadSpeakerListItems(true);
    }

    partial void OnShowSearchBarChanged(bool value)
    {
        // Hiding the search bar clears the text, and OnFilterTextChanged then reloads the list
        // without a name filter.
        if (!ShowSearchBar)
        {
            FilterText = null;
        }
    }

    /// <summary>
    /// Checks sign-in first and registration second, showing a message and stopping at the first
    /// failure. An unknown speakerId is ignored.
    /// </summary>
    public void ToggleSpeakerIsFavorite(int speakerId, bool isFavorite)
    {
        try
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                ShowErrorMessage(Strings.LogInRequired, Strings.LogInRequiredForFeatureMessage);
                return;
            }

            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                ShowErrorMessage(Strings.RegistrationRequiredTitle,
                    Strings.RegistrationRequiredForAddToMyList + Environment.NewLine + Environment.NewLine +
                    Strings.LogInAsDifferentUserMessage);
                return;
            }

            var speaker = SelectedEventHelper.Instance.SpeakerList.FirstOrDefault(x => x.EventSpeakerId == speakerId);

            if (speaker == null)
            {
                return;
            }

            speaker.IsFavorite = isFavorite;

            // The API call is not awaited, so the local favorite flag stays set even if the
            // request fails.
            _ = Task.Run(() => 
            {
                GuideApiClient.UpdateFavoriteSpeaker(speakerId, isFavorite);
            });
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void RebuildSpeakerList(List<EventSpeakerSummaryViewModel> filteredSpeakerList)
    {
        try
        {
            if (filteredSpeakerList == null)
            {
                return;
            }

            // Takes the page after the items already shown. For example, with 45 matches, 40
            // loaded and a page size of 20, Skip(40).Take(20) yields 5 items and the count becomes
            // 45.
            var listItemsToAdd = filteredSpeakerList.Skip(_numListItemsLoaded).Take(CommonHelper.InfiniteScrollingRowsPerPage).ToList();
            _numListItemsLoaded += listItemsToAdd.Count;
            FilteredSpeakerList.AddRange(listItemsToAdd);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void LoadSpeakerListItems(bool reloadList)
    {
        try
        {
            if (_isListLoading)
            {
                return;
            }

            _isListLoading = true;

            if (reloadList)
            {
                // A reload resets paging and empties the bound collection before the first page is
                // added.
                _numListItemsLoaded = 0;
                FilteredSpeakerList?.Clear();
            }

            if (_unfilteredSpeakerList is null)
            {
                _unfilteredSpeakerList = new List<EventSpeakerSummaryViewModel>();
                FilteredSpeakerList = new ObservableCollection<EventSpeakerSummaryViewModel>();
                return;
            }

            // The match is a case-insensitive substring test on Name. A null or empty filter keeps
            // every speaker, and a speaker with a null Name is dropped whenever a filter is set.
            var expandedFilteredSpeakerList = string.IsNullOrEmpty(FilterText)
                ? new List<EventSpeakerSummaryViewModel>(_unfilteredSpeakerList)
                : new List<EventSpeakerSummaryViewModel>(_unfilteredSpeakerList.Where(x =>
                    x.Name != null && x.Name.ToLower().Contains(FilterText.ToLower())));

            if (IsFavoriteFilterApplied)
            {
                expandedFilteredSpeakerList = expandedFilteredSpeakerList.Where(e => e.IsFavorite).ToList();
            }

            // When every match is already shown, for example on LoadMore at the end of the list,
            // nothing is appended.
            if (_numListItemsLoaded >= expandedFilteredSpeakerList.Count)
            {
                return;
            }

            RebuildSpeakerList(expandedFilteredSpeakerList);
        }
        catch (Exception ex)
        {
            ex.LogException();
            // After a failure, the bound list is replaced with an empty collection.
            FilteredSpeakerList = new ObservableCollection<EventSpeakerSummaryViewModel>();
        }
        finally
        {
            _isListLoading = false;
        }
    }

    /// <summary>
    /// Shows a speaker's alert through this view model's error display. Null event arguments are
    /// ignored.
    /// </summary>
    private void OnChildShowErrorMessage(object sender, AlertEventArgs e)
    {
        try
        {
            if (e == null)
            {
                return;
            }

            ShowErrorMessage(e.Title, e.Message);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #endregion
}
