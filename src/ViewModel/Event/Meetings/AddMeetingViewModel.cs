/*
 * Builds a new meeting request on the shared meeting view model. The constructor puts the current
 * user first as organizer and may invite one attendee by e-mail. AddAttendeeToMeeting and
 * RemoveAttendeeFromMeeting change the invitees while keeping the organizer first. Submit
 * validates, converts and sends the meeting, then leaves the page. ScrollToEndEvent and
 * ScrollToTopEvent let the page follow a new invitee or a failed validation.
 */
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Meetings;

/// <summary>
/// A new meeting request: the current user is its organizer and stays first among the
/// participants; an attendee whose e-mail is given is invited from the start.
/// </summary>
public partial class AddMeetingViewModel : MeetingViewModel
{
    public event EventHandler? ScrollToEndEvent;
    public event EventHandler? ScrollToTopEvent;

    public AddMeetingViewModel(string? attendeeEmail = null)
    {
        try
        {
            // Without a loaded event the participant list stays empty.
            if (!SelectedEventHelper.Instance.IsEventLoaded()) return;

            var user = SelectedEventHelper.Instance.UserProfile;
            // A missing user id is stored as 0.
            MeetingAttendees.Add(new AttendeeForMeetingViewModel
            {
                UserId = user.UserId ?? default,
                Email = user.Email,
                PhotoUri = user.PhotoUri,
                AttendeeFirstName = user.FirstName,
                AttendeeLastName = user.LastName,
                AttendeeOrganization = user.Organization,
                AttendeeTitle = user.Title,
                IsMeetingCreator = true
            });

            // The e-mail is looked up in the attendee list ignoring case. No match passes null,
            // which AddAttendeeToMeeting ignores.
            if (!string.IsNullOrEmpty(attendeeEmail))
                AddAttendeeToMeeting(SelectedEventHelper.Instance.AttendeeList
                    .FirstOrDefault(m => string.Equals(m.Email, attendeeEmail, StringComparison.InvariantCultureIgnoreCase)));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public void AddAttendeeToMeeting(AttendeeListItemViewModel? attendeeToAdd)
    {
        try
        {
            if (string.IsNullOrEmpty(attendeeToAdd?.Email)) return;
            // An attendee already listed, the organizer included, is not added twice.
            if (MeetingAttendees.Any(u => string.Equals(u.Email, attendeeToAdd.Email, StringComparison.OrdinalIgnoreCase))) return;

            // Invitees are the existing non-organizers plus the new one, sorted by the event's
            // name order, and organizers are put back in front. Example: with organizer Zoe and
            // invitee Bob, adding Amy in first-name order gives Zoe, Amy, Bob.
            var invitees = MeetingAttendees.Where(m => !m.IsMeetingCreator).Append(new AttendeeForMeetingViewModel
            {
                UserId = attendeeToAdd.UserId ?? default,
                Email = attendeeToAdd.Email,
                PhotoUri = attendeeToAdd.PhotoUri,
                AttendeeFirstName = attendeeToAdd.FirstName,
                AttendeeLastName = attendeeToAdd.LastName,
                AttendeeOrganization = attendeeToAdd.Organization,
                AttendeeTitle = attendeeToAdd.Title
            });
            invitees = SelectedEventHelper.Instance.EventInfo!.SortAttendeesByFirstNameLastName
                ? invitees.OrderBy(m => m.AttendeeFirstName).ThenBy(m => m.AttendeeLastName)
                : invitees.OrderBy(m => m.AttendeeLastName).ThenBy(m => m.AttendeeFirstName);
            // A new collection replaces the old one rather than being reordered in place.
            MeetingAttendees = new(MeetingAttendees.Where(m => m.IsMeetingCreator).Concat(invitees));

            ScrollToEndEvent?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public void RemoveAttendeeFromMeeting(string? attendeeEmail)
    {
        try
        {
            // The organizer can never be removed. The e-mail must match exactly, case included,
            // and an unknown e-mail changes nothing.
            var attendeeToRemove = MeetingAttendees.FirstOrDefault(u => !u.IsMeetingCreator && u.Email == attendeeEmail);
            if (attendeeToRemove != null) MeetingAttendees.Remove(attendeeToRemove);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private async Task Submit()
    {
        // A tap during a running submit is ignored.
        if (IsBusy) return;
        try
        {
            if (!IsDataValid())
            {
                ScrollToTopEvent?.Invoke(this, EventArgs.Empty);
                return;
            }

            IsBusy = true;

            // False: a new meeting is sent with its participants.
            var meeting = ConvertModelHelper.ConvertMeetingViewModelToApiModel(this, false);
            if (meeting == null)
            {
                ShowErrorMessage(Strings.GeneralErrorTitle, Strings.UnableToSaveMeetingMessage);
                return;
            }

            var addMeetingResult = await Task.Run(() => GuideApiClient.AddMeeting(meeting));
            if (addMeetingResult?.ResultCode != ResultCodes.Success)
            {
                // A null or failed result leaves the page open with the general error.
                ShowErrorMessage(Strings.GeneralErrorTitle, Strings.UnableToSaveMeetingMessage);
                return;
            }

            // Invitees without a user id get one on the server, so the attendee list is reloaded.
            if (meeting.MeetingUsers.Any(m => m.UserId < 1)) SelectedEventHelper.Instance.ReloadAttendeeList();

            // IsBusy stays set through the confirmation and the navigation, and the finally block
            // clears it on every path.
            ShowActionSuccessfulMessage = true;
            await Task.Delay(2000);
            ShowActionSuccessfulMessage = false;

            await NavigationService.PopNavigationStack();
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
