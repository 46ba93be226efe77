/*
 * Runs the events list page: it creates and binds a view model, requests data each time the page
 * appears, and passes tapped list items to the view model, logging exceptions instead of
 * rethrowing them.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.MyEvents;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.MyEvents;

public partial class MyEventsPage : BaseContentPage
{
    readonly MyEventsViewModel _viewModel;

    public MyEventsPage()
        : base(false)
    {
        try
        {
            InitializeComponent();

            _viewModel = new();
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

            // Runs on every appearance, not just the first, so data is requested again each time
            // the page is shown.
            _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private async void OnItemTapped(object sender, ItemTappedEventArgs e)
    {
        try
        {
            var tappedEvent = e.Item as MyEventListItemViewModel;
            // Null or non-MyEventListItemViewModel items are ignored, but the finally block still
            // clears the selection so the row can be tapped again.
            if (tappedEvent is null)
                return;

            await _viewModel.GoToSelectedItem(tappedEvent);
        }
        catch (Exception ex)
        {
            // An exception escaping an async void handler could not be caught by its caller, so it
            // is logged here.
            ex.LogException();
        }
        finally
        {
            ((ListView)sender).SelectedItem = null;
        }
    }

}
