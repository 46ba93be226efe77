/*
 * Holds one meeting participant for display. The server fields are copied from a meeting user,
 * then name, photo, organization and title are filled from the selected event's attendee list,
 * matched by e-mail ignoring case.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Meetings;

/// <summary>
/// One participant of a meeting; name, photo and organization come from the event's attendee list.
/// </summary>
public class AttendeeForMeetingViewModel
{
    public AttendeeForMeetingViewModel() { }

    public AttendeeForMeetingViewModel(MeetingUserModel meetingUser)
    {
        try
        {
            UserId = meetingUser.UserId;
            Email = meetingUser.Email;
            IsMeetingCreator = meetingUser.IsMeetingCreator;
            MeetingUserStatus = meetingUser.MeetingUserStatus;

            var attendee = SelectedEventHelper.Instance.AttendeeList?
                .FirstOrDefault(m => string.Equals(m.Email, Email, StringComparison.InvariantCultureIgnoreCase));
            // With no matching attendee or no attendee list, the display fields stay null and
            // AttendeeFullName shows the e-mail.
            if (attendee == null) return;

            PhotoUri = attendee.PhotoUri;
            AttendeeFirstName = attendee.FirstName;
            AttendeeLastName = attendee.LastName;
            AttendeeOrganization = attendee.Organization;
            AttendeeTitle = attendee.Title;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Neither constructor sets MeetingId.
    /// </summary>
    public int MeetingId { get; set; }
    public int UserId { get; set; }
    public string? Email { get; set; }
    public string? PhotoUri { get; set; }
    public string? AttendeeFirstName { get; set; }
    public string? AttendeeLastName { get; set; }
    public string? AttendeeOrganization { get; set; }
    public string? AttendeeTitle { get; set; }
    /// <summary>
    /// True for the organizer entry, which AddMeetingViewModel keeps first and never removes.
    /// </summary>
    public bool IsMeetingCreator { get; set; }
    public MeetingUserStatuses MeetingUserStatus { get; set; }

    /// <summary>
    /// Falls back to the e-mail when the attendee list has no name for the participant.
    /// </summary>
    public string? AttendeeFullName => string.IsNullOrWhiteSpace(AttendeeFirstName + AttendeeLastName) ? Email : $"{AttendeeFirstName} {AttendeeLastName}".Trim();
}
