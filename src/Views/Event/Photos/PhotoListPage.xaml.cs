/*
 * Shows a list of event photos. The constructor creates a view model, subscribes to its error
 * event and binds it to the page. Each appearance asks the view model for data again, and tapping
 * a photo opens a page for that photo's URL and title. Exceptions are logged, not rethrown.
 */
using CommunityToolkit.Maui.Converters;
using Jolly.Eventleaf.Api.Models.Guide;

using EvdeTo.ViewModel.Event.Photos;

using Microsoft.Maui.Controls;

using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;

using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Photos;

public partial class PhotoListPage : BaseContentPage
{
    readonly PhotoListViewModel _viewModel;

    public PhotoListPage() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new PhotoListViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // This runs on every appearance, so returning to the page requests the data again.
            _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    async void OnPhotoTapped(object? sender, EventArgs eventArgs)
    {
        try
        {
            // Only taps whose parameter is an EventPhotoModel lead anywhere; a null or other
            // parameter returns without navigating.
            if ((eventArgs as TappedEventArgs)?.Parameter is not EventPhotoModel eventPhotoModel)
            {
                return;
            }

            await NavigationService.GoToPhotoPage(eventPhotoModel.PhotoUrl, eventPhotoModel.Title);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
}
