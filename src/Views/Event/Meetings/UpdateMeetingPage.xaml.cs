/*
 * Code-behind for a meeting edit page. The constructor creates the view model, subscribes to its
 * error and scroll events and binds it to the page, and OnAppearing reloads the data. Tap and
 * click handlers confirm with dialogs before passing saves, attendee removals, meeting
 * cancellation and attendee additions to the view model. Date and start-time changes ask it to
 * move the end time. Every handler, and the constructor, catches and logs its exceptions instead
 * of letting them escape.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Event.Shared;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Meetings;

public partial class UpdateMeetingPage : BaseContentPage
{
    /// <summary>
    /// Assigned only in the constructor. If InitializeComponent throws, the exception is logged and
    /// construction finishes with this still null, which the date and time handlers check for.
    /// </summary>
    private readonly UpdateMeetingViewModel _viewModel;

    public UpdateMeetingPage() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new UpdateMeetingViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            _viewModel.ScrollToTopEvent += OnScrollToTopEvent;
            _viewModel.ScrollToEndEvent += OnScrollToEndEvent;

            BindingContext = _viewModel;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // Runs on every appearance, not only the first, so the view model is asked to load its
            // data each time the page is shown.
            _viewModel.GetData();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private void OnScrollToTopEvent(object sender, EventArgs e)
    {
        try
        {
            UpdateMeetingPageScrollView.ScrollToAsync(0, 0, animated: true);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private void OnScrollToEndEvent(object sender, EventArgs e)
    {
        try
        {
            // A ScrollView has a single Content view, so scrolling to that view's End position
            // brings the bottom of the page into sight.
            var lastChild = UpdateMeetingPageScrollView
                .Content; //get last child
            if (lastChild is not null) //Make sure we have a last child
                UpdateMeetingPageScrollView.ScrollToAsync(lastChild, ScrollToPosition.End, true);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private async void OnAddParticipantIconTapped(object? sender, EventArgs e)
    {
        try
        {
            // The popup calls back into the view model for each attendee it selects. The push
            // below returns once the popup is shown, not when a selection is made.
            var attendeeSelectionPopupPage = new AttendeeSelectionPopupPage
            {
                OnAttendeeSelected = attendeeListItemViewModel =>
                {
                    _viewModel.AddAttendeeToMeeting(attendeeListItemViewModel);
                }
            };

            await NavigationService.PopupNavigation.PushAsync(attendeeSelectionPopupPage);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private async void OnSaveButtonClicked(object? sender, EventArgs e)
    {
        try
        {
            // Invalid input stops the save; the page only scrolls back to the top.
            if(_viewModel.IsDataValid() == false)
            {
                await UpdateMeetingPageScrollView.ScrollToAsync(0, 0, animated: true);
                return;
            }

            // DisplayAlert returns true for Yes and false for No. The meeting is saved either way,
            // and only the notification flag differs.
            var sendNotifications = await DisplayAlert(Strings.SendNotificationsTitle,
                Strings.SendMeetingUpdateNotificationsMessage, Strings.Yes, Strings.No);

            _viewModel.SaveMeeting(sendNotifications);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private async void OnDeleteButtonTapped(object? sender, EventArgs eventArgs)
    {
        try
        {
            // The tap's Parameter is taken as the participant's email. Arguments that are not
            // TappedEventArgs, or an empty email, end the handler without a prompt.
            if (eventArgs is not TappedEventArgs deleteParticipantIconTappedEventArgs) return;

            var userEmail = deleteParticipantIconTappedEventArgs.Parameter.ToString();

            if (string.IsNullOrEmpty(userEmail)) return;

            var result = await DisplayAlert(Strings.RemoveParticipantTitle,
                Strings.RemoveParticipantMessage,
                Strings.RemoveButtonText,
                Strings.Cancel);

            if (!result) return;

            _viewModel.RemoveAttendeeFromMeeting(userEmail);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private void OnDateChanged(object? sender, DateChangedEventArgs e)
    {
        try
        {
            if (_viewModel == null) return;

            _viewModel.AdjustEndTimeForNewStartDateTime();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// Raised for every property change on the start-time picker; only a change of Time moves
    /// the end time.
    /// </summary>
    private void OnStartTimeChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        try
        {
            if (_viewModel == null || args.PropertyName != TimePicker.TimeProperty.PropertyName) return;

            _viewModel.AdjustEndTimeForNewStartDateTime();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private async void OnCancelMeetingTapped(object? sender, EventArgs e)
    {
        try
        {
            // The accept button is the cancel-meeting text, so true means the user chose to cancel
            // and the view model deletes the meeting.
            var result = await DisplayAlert(Strings.Confirm,
                Strings.CancelMeetingMessage,
                Strings.CancelMeeting, Strings.DoNotCancel);

            if (!result)
                return;

            _viewModel.DeleteMeeting();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private void AttendeeListItem_OnTapped(object? sender, EventArgs eventArgs)
    {
        try
        {
            // A tap whose parameter is not an AttendeeForMeetingViewModel is ignored.
            var attendee = (eventArgs as TappedEventArgs)?.Parameter as AttendeeForMeetingViewModel;
            if (attendee == null) return;

            _viewModel.GoToSelectedAttendee(attendee);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
