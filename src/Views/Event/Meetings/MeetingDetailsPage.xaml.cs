/*
 * Code-behind for a meeting details page. The constructor creates the view model, subscribes to
 * its error event, starts loading data and binds the page to it. Taps on attendee items pass the
 * tapped attendee to the view model. Both paths log exceptions instead of throwing them.
 */
using System;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace EvdeTo.Views.Event.Meetings;

[XamlFilePath("Views\\Event\\Meetings\\MeetingDetailsPage.xaml")]
public partial class MeetingDetailsPage : BaseContentPage
{
    readonly MeetingDetailsViewModel _viewModel;

    public MeetingDetailsPage() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new MeetingDetailsViewModel();
            // The subscription comes before GetData, so errors that loading reports through this
            // event reach OnShowErrorMessage.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            _viewModel.GetData();
            BindingContext = _viewModel;
        }
        catch (Exception et1)
        {
            et1.LogException();
        }
    }

    /// <summary>
    /// A tap whose parameter is not an AttendeeForMeetingViewModel is ignored. If construction
    /// failed before the view model was assigned, the call below throws and is logged.
    /// </summary>
    void AttendeeListItem_OnTapped(object sender, EventArgs e)
    {
        try
        {
            if (e is not TappedEventArgs args)
                return;

            var attendeeListItemData = args.Parameter as AttendeeForMeetingViewModel;

            if (attendeeListItemData == null)
                return;

            _viewModel.GoToSelectedAttendee(attendeeListItemData);
        }
        catch (Exception et1)
        {
            et1.LogException();
        }
    }
}
