/*
 * Shows the attendee list for the selected event, with its view model created here and set as the
 * binding context. Each time the page appears, it refreshes the profile status and fetches data if
 * either the view model or the shared selected-event helper says the list is not loaded. Taps are
 * handed to the view model for navigation. Every handler catches and logs exceptions rather than
 * letting them escape.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.AttendeeList;

public partial class AttendeeListPage : BaseContentPage
{
    private readonly AttendeeListViewModel _viewModel;

    public AttendeeListPage()
        : base(true)
    {
        // If construction fails, the exception is only logged and the page is still created.
        try
        {
            InitializeComponent();

            _viewModel = new AttendeeListViewModel();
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

            _viewModel.UpdateProfileStatus();

            // Reloads when either flag is false. For example, after GoToProfile clears IsLoaded,
            // coming back to this page calls GetData again.
            if (!_viewModel.IsLoaded || !SelectedEventHelper.Instance.IsAttendeeListLoaded())
                _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnItemTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // Taps whose parameter is not an attendee item view model are ignored.
            if (eventArgs is not TappedEventArgs { Parameter: AttendeeListItemViewModel viewModel } )
                return;

            _viewModel.GoToSelectedItem(viewModel);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void ProfileStatusLinkTapped(object sender, EventArgs e)
    {
        try
        {
            GoToProfile();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void GoToProfile()
    {
        try
        {
            // Clearing IsLoaded before leaving makes OnAppearing reload the list once the user
            // returns from the profile.
            _viewModel.IsLoaded = false;
            NavigationService.GoToProfile();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
