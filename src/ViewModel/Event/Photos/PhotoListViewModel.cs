/*
 * Pages the visible photos of the selected event into a bound collection for incremental loading.
 * GetData takes the visible photos from the SelectedEventHelper cache, empties the display
 * collection and adds the first page. LoadMore adds the next page. Refresh first asks the helper
 * to reload photos and then calls GetData. IsBusy stops GetData and Refresh from starting while a
 * load is running.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Microsoft.Maui.ApplicationModel;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Photos;

public partial class PhotoListViewModel : BaseViewModel
{
    /// <summary>
    /// The full filtered list that paging reads from. The display collection holds its first N
    /// items.
    /// </summary>
    private List<EventPhotoModel> _eventPhotos = [];
    
    [ObservableProperty] private ObservableCollection<EventPhotoModel> _eventPhotosForDisplay = [];
    [ObservableProperty] private bool _isRefreshing;

    /// <summary>
    /// Uses the localized Photos text when the event gives no name or an empty one.
    /// </summary>
    public string PhotosDisplayName
    {
        get
        {
            var name = SelectedEventHelper.Instance.EventInfo?.PhotosDisplayName;
            return string.IsNullOrEmpty(name) ? Strings.Photos : name;
        }
    }

    [RelayCommand]
    private void LoadMore()
    {
        LoadPhotosForDisplay();
    }

    [RelayCommand]
    private async Task Refresh()
    {
        try
        {
            // While a load is running the refresh is skipped, but the finally block still resets
            // IsRefreshing.
            if (IsBusy)
            {
                return;
            }
            
            IsRefreshing = true;
            
            //Get Latest Event Photo Data
            SelectedEventHelper.Instance.ReloadEventPhotos();
            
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
    
    public async Task GetData()
    {
        // Runs on the main thread because it replaces and fills the bound collection.
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
            
                IsBusy = true;
                // Only photos with IsVisible set are kept. A missing photo list becomes an empty
                // list, so paging always has a non-null source.
                _eventPhotos = SelectedEventHelper.Instance.EventPhotos?.Where(x => x.IsVisible).ToList() ?? [];
                EventPhotosForDisplay = [];
                LoadPhotosForDisplay();
            }
            catch (Exception ex)
            {
                ex.LogException();
                EventPhotosForDisplay = [];
            }
            finally
            {
                IsBusy = false;
            }
        });
    }

    private void LoadPhotosForDisplay()
    {
        try
        {
            // Stops once everything is shown, and also when there are no photos at all.
            if (EventPhotosForDisplay.Count >= _eventPhotos.Count)
            {
                return;
            }

            // Skips what is already shown and takes one page. For example, with 45 photos, 40
            // shown and a page size of 20, this adds the last 5.
            List<EventPhotoModel> sublist = _eventPhotos.Skip(EventPhotosForDisplay.Count).Take(CommonHelper.InfiniteScrollingRowsPerPage).ToList();
            EventPhotosForDisplay.AddRange(sublist);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
