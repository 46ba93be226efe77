/*
 * Code-behind for a page that adds a meeting. The constructor builds an AddMeetingViewModel from
 * an optional attendee email, subscribes to its scroll and error events, and makes it the binding
 * context. Tap handlers open a popup that adds a participant, remove a participant after the user
 * confirms, and open a tapped attendee. Date and start-time changes ask the view model to move the
 * end time. Every handler catches and logs its exceptions instead of letting them propagate.
 */
using Mopups.Pages;
using System.Linq;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Event.Shared;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Meetings;

public partial class AddMeetingPage : BaseContentPage
{
    private readonly AddMeetingViewModel _viewModel;

    public AddMeetingPage(string attendeeEmail = null) : base(true)
    {
        try
        {
            // The XAML handlers can fire inside this call while _viewModel is still null, which is
            // why the date and time handlers check it first.
            InitializeComponent();

            // A null attendeeEmail is passed on unchanged, so the view model decides what an empty
            // start means.
            _viewModel = new AddMeetingViewModel(attendeeEmail);

            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            _viewModel.ScrollToTopEvent += OnScrollToTopEvent;
            _viewModel.ScrollToEndEvent += OnScrollToEndEvent;

            BindingContext = _viewModel;
        }
        catch (System.Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnScrollToTopEvent(object sender, System.EventArgs e)
    {
        try
        {
            // The scroll task is not awaited, so this catch only sees exceptions thrown before
            // ScrollToAsync returns.
            AddMeetingPageScrollView.ScrollToAsync(0, 0, true);
        }
        catch (System.Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnScrollToEndEvent(object sender, System.EventArgs e)
    {
        try
        {
            // The scroll view's single Content element spans the whole scrollable area, so
            // bringing its End into view shows the bottom of the page.
            var lastElement = AddMeetingPageScrollView.Content;
            if (lastElement != null)
            {
                AddMeetingPageScrollView.ScrollToAsync(lastElement, ScrollToPosition.End, true);
            }
        }
        catch (System.Exception ex)
        {
            ex.LogException();
        }
    }
    
    private async void OnAddParticipantIconTapped(object sender, System.EventArgs e)
    {
        try
        {
            // The popup reports the chosen attendee through this callback, and the view model adds
            // that attendee to the meeting.
            var attendeeSelectionPopupPage = new AttendeeSelectionPopupPage
            {
                OnAttendeeSelected = attendeeListItemViewModel =>
                {
                    _viewModel.AddAttendeeToMeeting(attendeeListItemViewModel);
                }
            };

            await NavigationService.PopupNavigation.PushAsync(attendeeSelectionPopupPage, true);
        }
        catch (System.Exception ex)
        {
            ex.LogException();
        }
    }
    
    private async void OnDeleteButtonTapped(object sender, System.EventArgs e)
    {
        try
        {
            if (e is not TappedEventArgs imageButtonTappedEventArgs)
                return;

            // The tap parameter holds the participant's email. A null parameter throws here, and
            // the catch below logs it.
            string userEmail = imageButtonTappedEventArgs.Parameter.ToString();

            if (string.IsNullOrEmpty(userEmail))
            {
                return;
            }

            var response = await DisplayAlert(Strings.RemoveParticipantTitle,
                Strings.RemoveParticipantMessage, Strings.RemoveButtonText, Strings.Cancel);

            // DisplayAlert returns false when the user picks Cancel, so the participant is kept.
            if (response == false)
                return;

            _viewModel.RemoveAttendeeFromMeeting(userEmail);
        }
        catch (System.Exception ex)
        {
            ex.LogException();
        }
    }
    
    private void OnDateChanged(object sender, DateChangedEventArgs e)
    {
        try
        {
            if (_viewModel == null)
            {
                return;
            }
            
            _viewModel.AdjustEndTimeForNewStartDateTime();
        }
        catch (System.Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnStartTimeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        try
        {
            // Same guard as the date handler: the start-time control can report a property change
            // during InitializeComponent, before the view model is set. Only a change of Time
            // moves the end time.
            if (_viewModel == null || args.PropertyName != TimePicker.TimeProperty.PropertyName)
            {
                return;
            }
        
            _viewModel.AdjustEndTimeForNewStartDateTime();
        }
        catch (System.Exception ex)
        {
            ex.LogException();
        }
    }

    private void AttendeeListItem_OnTapped(object sender, System.EventArgs eventArgs)
    {
        try
        {
            // Taps whose parameter is not an AttendeeForMeetingViewModel are ignored.
            if ((eventArgs as TappedEventArgs)?.Parameter is not AttendeeForMeetingViewModel attendeeListItemViewModel)
                return;

            _viewModel.GoToSelectedAttendee(attendeeListItemViewModel);
        }
        catch (System.Exception ex)
        {
            ex.LogException();
        }
    }
}
