/*
 * Shows the current event's visible sponsors as a grouped, filterable list that grows a page at a
 * time for infinite scrolling. GetData reads the sponsor list from SelectedEventHelper, sorts it
 * by sponsorship level order and then display order, and stores it in _unfilteredSponsorList.
 * LoadSponsorListItems filters that copy by name and passes it to RebuildGroupedSponsorList, which
 * appends the next page to GroupedSponsorList. Refresh reloads the helper's list before calling
 * GetData, LoadMore adds one page, and a change to FilterText restarts paging from the top.
 * _numListItemsLoaded and _isListLoading hold the paging state these calls share.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Sponsors;

public partial class SponsorListViewModel : BaseViewModel
{
    /// <summary>
    /// Blocks re-entry into LoadSponsorListItems and is cleared in its finally block.
    /// </summary>
    private bool _isListLoading;
    /// <summary>
    /// Number of filtered sponsors already appended, used as the offset for the next page; reloads
    /// set it back to 0.
    /// </summary>
    private int _numListItemsLoaded;

    private List<EventSponsorSummaryViewModel> _unfilteredSponsorList = new List<EventSponsorSummaryViewModel>();

    [ObservableProperty]
    private string _filterText = "";

    [ObservableProperty]
    private ObservableCollection<EventSponsorSummaryViewModelGroup> _groupedSponsorList = new ObservableCollection<EventSponsorSummaryViewModelGroup>();
    
    [ObservableProperty] 
    private bool _showSearchBar;

    [ObservableProperty]
    private bool _isRefreshing;
    
    public SponsorListViewModel()
    {
        // With no event loaded, the page navigates back to the root instead of showing sponsors.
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
            // Skips the refresh while GetData is running, so two loads don't overlap.
            if (IsBusy) return;

            IsRefreshing = true;

            SelectedEventHelper.Instance.ReloadSponsorList();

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
        LoadSponsorListItems();
    }

    partial void OnFilterTextChanged(string value)
    {
        LoadSponsorListItems(true);
    }
    
    partial void OnShowSearchBarChanged(bool value)
    {
        // Hiding the search bar clears the filter, and OnFilterTextChanged then reloads the
        // unfiltered list from the first page.
        if (!ShowSearchBar) FilterText = null;
    }

    public async Task GetData()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // Filtering and sorting run off the main thread, and the result is assigned before
                // the rest of the code continues on the main thread.
                await Task.Run(() =>
                {
                    _unfilteredSponsorList = SelectedEventHelper.Instance.SponsorList
                        .Where(x => x.IsVisible)
                        .OrderBy(s => s.SponsorshipLevelDisplayOrder)
                        .ThenBy(s => s.DisplayOrder)
                        .ToList();
                });

                if (_unfilteredSponsorList == null)
                {
                    _unfilteredSponsorList ??= new List<EventSponsorSummaryViewModel>();
                    GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode, "");
                }

                // Passing true resets paging, so the list shows the first page of the new data.
                LoadSponsorListItems(true);

                IsLoaded = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                
                _unfilteredSponsorList = new List<EventSponsorSummaryViewModel>();
            }
            finally
            {
                IsBusy = false;
            }
        });
    }

    private void RebuildGroupedSponsorList(IEnumerable<EventSponsorSummaryViewModel> filteredSponsorList)
    {
        try
        {
            if (filteredSponsorList == null) return;
            
            // Skips the sponsors already shown and takes the next page. For example, with 40
            // loaded and 45 matching, Skip(40) leaves 5, so at most 5 are added and the count
            // becomes 45.
            var sponsorsToLoad = filteredSponsorList.Skip(_numListItemsLoaded).Take(CommonHelper.InfiniteScrollingRowsPerPage).ToList();
            _numListItemsLoaded += sponsorsToLoad.Count;

            var sponsorsByGroup = sponsorsToLoad
                                  .OrderBy(s => s.SponsorshipLevelDisplayOrder)
                                  .ThenBy(s => s.DisplayOrder)
                                  .GroupBy(sponsor => sponsor.GroupLabel)
                                  .Select(sponsorGroup => new EventSponsorSummaryViewModelGroup(sponsorGroup.Key, sponsorGroup))
                                  .ToList();

            foreach (var groupToLoad in sponsorsByGroup)
            {
                // Sponsors with the same GroupLabel can arrive on different pages, so an existing
                // group with that key is extended rather than added twice.
                var existingGroup = GroupedSponsorList.FirstOrDefault(eg => eg.Key == groupToLoad.Key);

                if (existingGroup == null)
                {
                    GroupedSponsorList.Add(groupToLoad);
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

    private void LoadSponsorListItems(bool reloadList = false)
    {
        try
        {
            if (_isListLoading) return;

            _isListLoading = true;

            if (reloadList)
            {
                _numListItemsLoaded = 0;
                GroupedSponsorList?.Clear();
            }

            if (_unfilteredSponsorList == null)
            {
                _unfilteredSponsorList = new List<EventSponsorSummaryViewModel>();
                GroupedSponsorList = new ObservableCollection<EventSponsorSummaryViewModelGroup>();
                return;
            }

            // The filter is a case-insensitive substring match on Name using ToLower. Sponsors
            // with a null Name are left out only when a filter is set.
            var filteredList = string.IsNullOrEmpty(FilterText) 
                                    ? new List<EventSponsorSummaryViewModel>(_unfilteredSponsorList) 
                                    : new List<EventSponsorSummaryViewModel>(_unfilteredSponsorList.Where(x => x.Name != null && x.Name.ToLower().Contains(FilterText.ToLower())));
            
            // Returns early once every matching sponsor is shown, so LoadMore at the end of the
            // list adds nothing.
            if (_numListItemsLoaded >= filteredList.Count) return;

            RebuildGroupedSponsorList(filteredList);
        }
        catch (Exception ex)
        {
            ex.LogException();

            // On failure the view gets an empty collection in place of a partly built one.
            GroupedSponsorList = new ObservableCollection<EventSponsorSummaryViewModelGroup>();
        }
        finally
        {
            _isListLoading = false;
        }
    }
}
