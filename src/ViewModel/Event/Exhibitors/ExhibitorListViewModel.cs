/*
 * Shows the visible exhibitors of the selected event as a paged list with a text filter and a
 * favorites filter. GetData copies the visible exhibitors from SelectedEventHelper on a background
 * task into _unfilteredExhibitorList, attaches each child's error event and loads the first page.
 * LoadExhibitorListItems rebuilds the filtered list on every call and appends the next page after
 * _numListItemsLoaded through RebuildExhibitorList. Filter changes reset paging, and LoadMore
 * appends a page. Toggling a favorite changes the shared exhibitor object at once and sends the
 * change to the API in the background.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Exhibitors;
using EvdeTo.ViewModel.Shared;
using Microsoft.Maui.ApplicationModel;

namespace EvdeTo.ViewModel.Event.Exhibitors;

public partial class ExhibitorListViewModel : BaseViewModel
{
    #region Private fields

    /// <summary>
    /// Visible exhibitors from the last GetData. Filters and pages are always derived from this
    /// list.
    /// </summary>
    List<EventExhibitorSummaryViewModel> _unfilteredExhibitorList = [];
    /// <summary>
    /// Stops a second load from starting while one is running, for example when a property-changed
    /// hook fires during a load.
    /// </summary>
    bool _isListLoading;
    /// <summary>
    /// How many items of the current filtered list are already shown; it is the offset for the next
    /// page.
    /// </summary>
    int _numListItemsLoaded;
        
    #endregion
        
    #region Public-Observable Properties

    [ObservableProperty]
    string filterText;

    [ObservableProperty]
    ObservableCollection<EventExhibitorSummaryViewModel> filteredExhibitorList = [];

    [ObservableProperty]
    bool isFavoriteFilterApplied;

    [ObservableProperty]
    bool showSearchBar;

    [ObservableProperty]
    bool isRefreshing;

    #endregion

    #region Public Methods

    public async Task GetData()
    {
        // The whole method runs on the main thread, so the IsBusy check and the observable updates
        // happen there. Only the query runs in Task.Run.
        await MainThread.InvokeOnMainThreadAsync(
            async () =>
            {
                if (IsBusy)
                    return;
                try
                {
                    IsBusy = true;

                    await Task.Run(() =>
                    {
                        var visibleExhibitorList =
                            SelectedEventHelper.Instance.ExhibitorList.Where(e => e.IsVisible);
                        _unfilteredExhibitorList =
                            visibleExhibitorList.ToList();
                    });

                    if (_unfilteredExhibitorList == null)
                    {
                        _unfilteredExhibitorList = [];

                        GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode, "");
                    }

                    foreach (var e in _unfilteredExhibitorList)
                    {
                        // Removing the handler before adding it keeps one subscription per child
                        // when GetData runs again.
                        e.ShowErrorMessageEvent -= OnChildShowErrorMessage;
                        e.ShowErrorMessageEvent += OnChildShowErrorMessage;
                    }
                        
                    // true resets paging and shows the first page for the current filters.
                    LoadExhibitorListItems(true);

                    // The favorites filter starts on (see the constructor). If nothing is a
                    // favorite, it is turned off, and its change hook reloads the list without
                    // that filter.
                    if (_unfilteredExhibitorList != null &&
                        !_unfilteredExhibitorList.Any(m => m.IsFavorite))
                    {
                        IsFavoriteFilterApplied = false;
                    }

                    IsLoaded = true;
                }
                catch (Exception e)
                {
                    e.LogException();

                    _unfilteredExhibitorList = [];
                }
                finally
                {
                    IsBusy = false;
                }
            });
    }

    public void ToggleExhibitorIsFavorite(int exhibitorId, bool isFavorite)
    {
        try
        {
            // Sign-in is checked first and event registration second. Each failed check shows its
            // own message and stops.
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                ShowErrorMessage(LocalizedResources.Strings.LogInRequired, LocalizedResources.Strings.LogInRequiredForFeatureMessage);
                return;
            }

            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                ShowErrorMessage(LocalizedResources.Strings.RegistrationRequiredTitle, LocalizedResources.Strings.RegistrationRequiredForAddToMyList + Environment.NewLine + Environment.NewLine + LocalizedResources.Strings.LogInAsDifferentUserMessage);
                return;
            }

            var exhibitor = SelectedEventHelper.Instance.ExhibitorList.FirstOrDefault(x => x.ExhibitorId == exhibitorId);

            if (exhibitor == null)
                return;

            // This is the same object held in _unfilteredExhibitorList, because that list is
            // filtered from this one. The bound row updates without a reload.
            exhibitor.IsFavorite = isFavorite;

            // Fire-and-forget: the API call is not awaited, and the local change is not rolled
            // back if the call fails.
            Task.Run(() =>
            {
                GuideApiClient.UpdateFavoriteExhibitor(exhibitorId, isFavorite);
            });
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
        
    #endregion

    #region Command(s)

    [RelayCommand]
    async Task Refresh()
    {
        try
        {
            if (IsBusy)
                return;

            IsRefreshing = true;
                
            // The helper's list is reloaded first so that GetData reads the new data.
            SelectedEventHelper.Instance.ReloadExhibitorList();
            await GetData();
        }
        catch (Exception e)
        {
            e.LogException();
        }
        finally
        {
            IsRefreshing = false;
        }
    }
        
    [RelayCommand]
    void LoadMore()
    {
        LoadExhibitorListItems(false);
    }

    #endregion           
    #region Private Methods

    void RebuildExhibitorList(List<EventExhibitorSummaryViewModel> filteredExhibitorList)
    {
        try
        {
            if (filteredExhibitorList == null)
                return;

            // With a page size of 25 and 25 items shown, a 60-item list yields items 25 to 49, and
            // the count becomes 50.
            var listItems = filteredExhibitorList.Skip(_numListItemsLoaded).Take(CommonHelper.InfiniteScrollingRowsPerPage).ToList();
            _numListItemsLoaded += listItems.Count;

            FilteredExhibitorList.AddRange(listItems);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    void LoadExhibitorListItems(bool reloadList)
    {
        try
        {
            // The flag is set here and cleared in finally, even on an early return.
            if(_isListLoading)
                return;
               
            _isListLoading = true;
                
            if (reloadList)
            {
                _numListItemsLoaded = 0;
                FilteredExhibitorList?.Clear();
            }

            if (_unfilteredExhibitorList == null)
            {
                _unfilteredExhibitorList = [];
                FilteredExhibitorList = [];
                return;
            }

            // A set filter is a case-insensitive, current-culture substring match. Exhibitors with
            // a null name are left out. The list is rebuilt even for LoadMore, so offsets stay
            // valid while the filters are unchanged.
            var filteredExhibitorList = string.IsNullOrEmpty(FilterText)
                ? new List<EventExhibitorSummaryViewModel>(_unfilteredExhibitorList)
                : new List<EventExhibitorSummaryViewModel>(_unfilteredExhibitorList.Where(x => x.ExhibitorName?.Contains(FilterText, StringComparison.CurrentCultureIgnoreCase) == true));

            if (IsFavoriteFilterApplied)
            {
                filteredExhibitorList = filteredExhibitorList.Where(e => e.IsFavorite).ToList();
            }

            // Stops once every matching item is shown. After a reload with no matches, the cleared
            // collection stays empty.
            if (_numListItemsLoaded >= filteredExhibitorList.Count)
                return;

            RebuildExhibitorList(filteredExhibitorList);
        }
        catch (Exception e)
        {
            e.LogException();
            // On failure, the bound collection is replaced with a new empty one.
            FilteredExhibitorList = [];
        }
        finally
        {
            _isListLoading = false;
        }
    }

    void OnChildShowErrorMessage(object sender, AlertEventArgs e)
    {
        try
        {
            if (e == null)
                return;

            // Alerts raised by child rows are shown through this view model's error display.
            ShowErrorMessage(e.Title, e.Message);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }   
        
    #endregion
        
    #region Constructor(s)

    public ExhibitorListViewModel()
    {
        try
        {
            // If no event is loaded, the app goes to the root page and the favorites filter stays
            // off.
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }
                
            IsFavoriteFilterApplied = true;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    #endregion
        
    #region Other

    public bool IsUserRegisteredForEvent => SelectedEventHelper.Instance.IsUserRegisteredForEvent();
    
    #region Partial Methods
    
    partial void OnFilterTextChanged(string value)
    {
        // Each text change resets paging and reloads from the unfiltered list.
        LoadExhibitorListItems(true);
    }
        
    partial void OnIsFavoriteFilterAppliedChanged(bool value)
    {
        LoadExhibitorListItems(true);
    }

    partial void OnShowSearchBarChanged(bool value)
    {
        // Hiding the search bar clears the filter, which reloads the list through
        // OnFilterTextChanged. The list does not reload if the text was already null.
        if (!value)
            FilterText = null;
    }
       
    #endregion           
                        
    #endregion
}
