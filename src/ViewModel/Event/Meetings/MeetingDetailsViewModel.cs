/*
 * Fills an invitee's meeting screen and sends the user's accept or decline answer to the guide
 * API. GetData only copies the meeting already held by SelectedMeetingHelper and the event held by
 * SelectedEventHelper into bound properties; it makes no network call, so the meeting must be
 * loaded before this page opens. After the server accepts an answer, SetMeetingUserStatus reloads
 * that shared meeting and calls GetData again. The screen then shows the server's state rather
 * than the local choice.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Meetings;

/// <summary>
/// A meeting the user was invited to: its details, participants and the user's answer. While the
/// invitation is open the accept and decline buttons show; after an answer, a link offers the
/// other answer.
/// </summary>
public partial class MeetingDetailsViewModel : MeetingViewModel
{
    /// <summary>
    /// Changing the status raises change notices for both link flags, because they are computed
    /// from it and have no backing field of their own.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowAcceptLink))]
    [NotifyPropertyChangedFor(nameof(ShowDeclineLink))]
    private MeetingUserStatuses _meetingUserStatus;

    [ObservableProperty] private string? _formattedMeetingDate;
    [ObservableProperty] private bool _isDeclineMeetingDisabled;

    /// <summary>
    /// Neither link shows for any status other than Declined or Accepted, so the accept and decline
    /// buttons are the only choice then.
    /// </summary>
    public bool ShowAcceptLink => MeetingUserStatus == MeetingUserStatuses.Declined;
    public bool ShowDeclineLink => MeetingUserStatus == MeetingUserStatuses.Accepted;

    public void GetData()
    {
        try
        {
            var meetingInfo = SelectedMeetingHelper.Instance.MeetingInfo;
            if (meetingInfo == null)
            {
                // With no selected meeting there is nothing to show, so the user goes back to the
                // root page; the finally block still marks the page loaded.
                NavigationService.GoToRootPage();
                return;
            }

            MeetingId = meetingInfo.MeetingId;
            Title = meetingInfo.Title;
            Location = meetingInfo.Location;
            Description = meetingInfo.Description;
            FormattedMeetingDate = $"{meetingInfo.StartDate.ToString("D", Strings.Culture)} {StringHelper.GetMeetingTimeString(meetingInfo.StartDate, meetingInfo.EndDate)}";
            MeetingUserStatus = meetingInfo.MeetingUserStatus;
            // EventInfo is asserted non-null; if it is null, the catch logs the exception and the
            // attendee list keeps its previous value.
            IsDeclineMeetingDisabled = SelectedEventHelper.Instance.EventInfo!.IsDeclineMeetingDisabled;
            // A null attendee list becomes an empty one, so the view is always bound to a
            // collection.
            MeetingAttendees = SelectedMeetingHelper.Instance.AttendeesForMeeting ?? [];
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsLoaded = true;
        }
    }

    [RelayCommand]
    private Task Accept() => SetMeetingUserStatus(MeetingUserStatuses.Accepted);

    [RelayCommand]
    private Task Decline() => SetMeetingUserStatus(MeetingUserStatuses.Declined);

    private async Task SetMeetingUserStatus(MeetingUserStatuses status)
    {
        // A second tap while a request runs is ignored, and ids below 1 are never sent.
        if (IsBusy || MeetingId < 1) return;
        try
        {
            IsBusy = true;

            var result = await Task.Run(() => GuideApiClient.SetMeetingUserStatus(MeetingId, status));
            // A null result also fails this check, and its code reaches the handler as null.
            if (result?.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            // Reloaded so the participant list shows the new answer too.
            await Task.Run(() => SelectedMeetingHelper.Instance.Load(MeetingId));
            GetData();

            ShowActionSuccessfulMessage = true;
            // The confirmation stays for 2000 ms, and IsBusy stays true the whole time, so no
            // other answer can be sent until it hides.
            await Task.Delay(2000);
            ShowActionSuccessfulMessage = false;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
