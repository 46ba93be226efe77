/*
 * Code-behind for a page that lists exhibitors. The constructor builds the view model, subscribes
 * to its error event and binds it, then sets the title from the selected event's exhibitor label
 * or a localized fallback. Tap handlers flip the view model's search-bar visibility and favorites
 * filter, and a favorite button flips one exhibitor's flag. Data is requested on appearance only
 * while the view model reports not loaded. Each method logs exceptions rather than letting them
 * escape.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Exhibitors;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Exhibitors;

public partial class ExhibitorListPage : BaseContentPage
{
    private readonly ExhibitorListViewModel _viewModel;
    public ExhibitorListPage() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new ExhibitorListViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;

            // With no event info the null-conditional gives null, so both null and "" fall back to
            // Strings.Exhibitors.
            string exhibitorTerm = SelectedEventHelper.Instance.EventInfo?.ExhibitorsDisplayName;
            Title = !string.IsNullOrEmpty(exhibitorTerm) ? exhibitorTerm : Strings.Exhibitors;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnShowSearchBarIconTapped(object sender, EventArgs args)
    {
        try
        {
            _viewModel.ShowSearchBar = !_viewModel.ShowSearchBar;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnFavoriteFilterIconTapped(object sender, EventArgs args)
    {
        try
        {
            _viewModel.IsFavoriteFilterApplied = !_viewModel.IsFavoriteFilterApplied;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    private void OnFavoriteTappedCommand(object sender, EventArgs e)
    {
        try
        {
            // A sender of another type, or a parameter that is not an exhibitor summary, ends the
            // handler without any change.
            ImageButton button = sender as ImageButton;
            if (button == null)
            {
                return;
            }

            EventExhibitorSummaryViewModel exhibitor = button.CommandParameter as EventExhibitorSummaryViewModel;
            if (exhibitor == null)
            {
                return;
            }

            // The item's own flag is flipped before the view model is told, so a false flag
            // becomes true and that true is passed with the exhibitor's id.
            bool newFavorite = !exhibitor.IsFavorite;
            exhibitor.IsFavorite = newFavorite;

            _viewModel.ToggleExhibitorIsFavorite(exhibitor.ExhibitorId, newFavorite);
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

            // Without this guard, each return to the page would request the data again.
            if (!_viewModel.IsLoaded)
            {
                _viewModel.GetData();
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
