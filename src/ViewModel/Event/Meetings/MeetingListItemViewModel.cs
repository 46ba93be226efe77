/*
 * Turns an API meeting model into a read-only list item. The constructor copies the meeting's
 * fields. When someone other than the current user created the meeting, it looks up the creator's
 * name in the selected event's attendee list. It also builds a local-date label from the start
 * time. Any exception is logged and swallowed, so fields not yet set keep their defaults. The
 * message and status properties are recomputed on every read.
 */
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.ViewModel.Event.Meetings;

public class MeetingListItemViewModel
{
    public MeetingListItemViewModel(Jolly.Eventleaf.Api.Models.Guide.MeetingModel apiMeetingDetails)
    {
        try
        {
            // A null model returns early, leaving every property at its default (0, null or
            // default DateTime).
            if (apiMeetingDetails == null)
            {
                return;
            }

            EventId = apiMeetingDetails.EventId;
            MeetingId = apiMeetingDetails.MeetingId;
            MeetingTitle = apiMeetingDetails.Title;
            Description = apiMeetingDetails.Description;
            Location = apiMeetingDetails.Location;
            IsMeetingCreatedByCurrentUser = apiMeetingDetails.IsMeetingCreatedByCurrentUser;
            // The creator is the first meeting user flagged as creator, matched to an attendee by
            // UserId. The name stays null if either lookup finds nothing.
            if (!IsMeetingCreatedByCurrentUser)
            {
                Jolly.Eventleaf.Api.Models.Guide.MeetingUserModel? meetingCreator =
                    apiMeetingDetails.MeetingUsers?.FirstOrDefault(m => m.IsMeetingCreator);
                if (meetingCreator != null)
                {
                    MeetingCreatorFullName = Helpers.SelectedEventHelper.Instance.AttendeeList
                        .FirstOrDefault(m => m.UserId == meetingCreator.UserId)?.FullNameString;
                }
            }

            StartDate = apiMeetingDetails.StartDate;
            EndDate = apiMeetingDetails.EndDate;
            MeetingUserStatus = apiMeetingDetails.MeetingUserStatus;
            // A null user list counts as zero participants.
            ParticipantCount = apiMeetingDetails.MeetingUsers?.Count ?? 0;

            // The start time is converted to local time before the long-date ("D") formatting, so
            // meetings on the same local day share a label.
            DateTime localTime = StartDate.ToLocalTime();
            GroupLabel = localTime.ToString("D", LocalizedResources.Strings.Culture);
        }
        catch (Exception ex)
        {
            // Not rethrown: properties assigned before the failure keep their values.
            ex.LogException();
        }
    }

    #region Properties

    public int EventId { get; }
    public int MeetingId { get; }

    public string MeetingTitle { get; }
    public string Description { get; }
    public string Location { get; }

    public DateTime StartDate { get; }
    public DateTime EndDate { get; }
    public string FormattedMeetingDate => Helpers.StringHelper.GetMeetingTimeString(StartDate, EndDate);

    public Jolly.Eventleaf.Api.Models.Guide.MeetingUserStatuses MeetingUserStatus { get; }

    public bool IsMeetingCreatedByCurrentUser { get; }
    public string? MeetingCreatorFullName { get; }

    public int ParticipantCount { get; }

    public string GroupLabel { get; }

    /// <summary>
    /// Uses "created by" wording when declining is disabled for the event, otherwise "invited by".
    /// A null creator name formats as empty text.
    /// </summary>
    public string InvitedByMessage => Helpers.SelectedEventHelper.Instance.EventInfo.IsDeclineMeetingDisabled
        ? string.Format(LocalizedResources.Strings.CreatedBy, MeetingCreatorFullName)
        : string.Format(LocalizedResources.Strings.InvitedBy, MeetingCreatorFullName);

    public bool IsInvited => MeetingUserStatus == Jolly.Eventleaf.Api.Models.Guide.MeetingUserStatuses.Invited;
    public bool IsAccepted => MeetingUserStatus == Jolly.Eventleaf.Api.Models.Guide.MeetingUserStatuses.Accepted;
    public bool IsDeclined => MeetingUserStatus == Jolly.Eventleaf.Api.Models.Guide.MeetingUserStatuses.Declined;

    #endregion
}
