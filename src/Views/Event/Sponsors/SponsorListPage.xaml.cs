/*
 * Code-behind for a sponsor list page that builds and binds its view model, titles itself from the
 * selected event's sponsor label, toggles a search bar on tap and loads data when it appears,
 * logging rather than throwing any exception.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Sponsors;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeTo.Views.Event.Sponsors;

public partial class SponsorListPage
{
    readonly SponsorListViewModel _viewModel;
    public SponsorListPage() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new SponsorListViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            BindingContext = _viewModel;

            // A missing event, or a null or empty label, falls back to the localized default
            // title.
            Title = SelectedEventHelper.Instance.EventInfo?.SponsorsDisplayName is { Length: > 0 } name
                ? name
                : LocalizedResources.Strings.Sponsors;

        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private void OnShowSearchBarIconTapped(object sender, EventArgs args)
    {
        try
        {
            _viewModel.ShowSearchBar = !_viewModel.ShowSearchBar;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // Data is fetched only while the view model reports not loaded, so reappearing
            // afterwards does not refetch.
            if (!_viewModel.IsLoaded)
            {
                _viewModel.GetData();
            }
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

}
