// Stand-in for the event API's model package (not served here): messages, notifications, posts, meetings, notes.
namespace Jolly.Eventleaf.Api.Models.Guide;

public class MessageModel
{
    public int MessageId { get; set; }
    public string? MessageText { get; set; }
    public DateTime CreationDate { get; set; }
    public bool IsOutgoingMessage { get; set; }
    public bool Read { get; set; }
    public string? RecipientEmail { get; set; }
}

public class UserConversationSummaryModel
{
    public int RecipientUserId { get; set; }
    public string? RecipientEmail { get; set; }
    public MessageModel LastMessage { get; set; } = new();
    public int UnreadMessageCount { get; set; }
}

public class EventMessagesForConversationModel
{
    public List<MessageModel> MessagesHistory { get; set; } = [];
}

public class NotificationModel
{
    public int NotificationId { get; set; }
    public string? MessageText { get; set; }
    public bool IsRead { get; set; }
    public bool IsProcessed { get; set; }
    public bool IsScheduled { get; set; }
    public DateTime? SendOnTimeInUtc { get; set; }
    public DateTime? ProcessedOnTimeInUtc { get; set; }
}

public class EventPostApiModel
{
    public int PostId { get; set; }
    public int EventId { get; set; }
    public string? PostText { get; set; }
    public string? PostImageUri { get; set; }
    public DateTime AddedOn { get; set; }
    public string? PostedByName { get; set; }
    public string? PostedByEmail { get; set; }
    public bool PostedByCurrentAppUser { get; set; }
    public bool CurrentUserCanDeletePost { get; set; }
}

public enum MeetingUserStatuses
{
    Invited,
    Accepted,
    Declined,
}

public class MeetingModel
{
    public int MeetingId { get; set; }
    public int EventId { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? Location { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public List<MeetingUserModel> MeetingUsers { get; set; } = [];
    public MeetingUserStatuses MeetingUserStatus { get; set; }
    public bool IsMeetingCreatedByCurrentUser { get; set; }
}

public class MeetingUserModel
{
    public int UserId { get; set; }
    public string? Email { get; set; }
    public bool IsMeetingCreator { get; set; }
    public MeetingUserStatuses MeetingUserStatus { get; set; }
}

public class NotesSummaryModel
{
    public int SessionNotesCount { get; set; }
    public int SpeakerNotesCount { get; set; }
    public int ExhibitorNotesCount { get; set; }
}

public class SessionNote
{
    public int SessionNoteId { get; set; }
    public int SessionId { get; set; }
    public string? Notes { get; set; }
    public DateTime AddedOn { get; set; }
}

public class SpeakerNote
{
    public int SpeakerNoteId { get; set; }
    public int SpeakerId { get; set; }
    public string? Notes { get; set; }
    public DateTime AddedOn { get; set; }
}

public class ExhibitorNote
{
    public int ExhibitorNoteId { get; set; }
    public int ExhibitorId { get; set; }
    public string? Notes { get; set; }
    public DateTime AddedOn { get; set; }
}
