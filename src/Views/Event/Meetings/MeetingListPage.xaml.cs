/*
 * Displays a list of meetings bound to a MeetingListViewModel that the page creates itself and
 * reloads each time the page appears. A tapped list item is handed to the view model to open, and
 * the add icon opens the add-meeting page. A disabled variant of that icon shows an event-ended
 * alert instead. Every handler catches and logs its own exceptions.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Meetings;

public partial class MeetingListPage : BaseContentPage
{
    /// <summary>
    /// Assigned only inside the constructor's try block, so it stays null if InitializeComponent
    /// throws first.
    /// </summary>
    private readonly MeetingListViewModel _viewModel;

    public MeetingListPage()
        : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new MeetingListViewModel();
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

            // Runs on every appearance, so the list is fetched again after returning from another
            // page.
            _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnItemTapped(object? sender, TappedEventArgs tappedEventArgs)
    {
        try
        {
            // Taps whose parameter is null or not a meeting item are ignored.
            if (tappedEventArgs?.Parameter is not MeetingListItemViewModel meeting)
            {
                return;
            }

            _viewModel.GoToSelectedItem(meeting);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnAddMeetingIconTapped(object? sender, EventArgs args)
    {
        try
        {
            NavigationService.GoToAddMeeting();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnDisabledAddMeetingIconTapped(object? sender, EventArgs e)
    {
        try
        {
            // The returned task is not awaited, so the handler returns as soon as the alert is
            // shown.
            DisplayAlert(Strings.EventEndedTitle, Strings.EventEndedMeetingsDescription, Strings.Ok);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
