// Stand-in for the event API's model package (not served here): sessions, questions, surveys and feedback.
using System.Collections.ObjectModel;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace Jolly.Eventleaf.Api.Models.Guide;

public class EventSessionSummaryModel
{
    public int EventSessionId { get; set; }
    public string? Title { get; set; }
    public string? ShortDescription { get; set; }
    public DateTime StartDateInEventTimeZone { get; set; }
    public DateTime EndDateInEventTimeZone { get; set; }
    public bool IsFavorite { get; set; }
    public bool IsVisible { get; set; }
    public List<SessionTagModel> Tags { get; set; } = [];
    public List<string> TicketNamesForSession { get; set; } = [];
}

public class EventSessionDetailModel : EventSessionSummaryModel
{
    public string? Description { get; set; }
    public string? Location { get; set; }
    public bool IsCheckedIn { get; set; }
    public bool IsCheckInCodeRequired { get; set; }
    public bool IsCheckOutCodeRequired { get; set; }
    public int Rating { get; set; }
    public string? VirtualSessionUri { get; set; }
    public string? VirtualSessionJoinCaption { get; set; }
    public string? VirtualSessionJoinInstructions { get; set; }
    public List<EventSpeakerSummaryModel> Speakers { get; set; } = [];
    public List<EventSponsorSummaryModel> Sponsors { get; set; } = [];
    public List<DocumentModel> Documents { get; set; } = [];
    public List<EventAttendeeListItemModel> Attendees { get; set; } = [];
    public bool HasFeedbackForm { get; set; }
}

public class SessionTagModel
{
    public string? TagName { get; set; }
    public string? TagColor { get; set; }
    public string? TextColor { get; set; }
}

public class RegisteredSessionsForAttendeeModel
{
    public List<int> RegisteredSessionIds { get; set; } = [];
}

public class QuestionsForSessionModel
{
    public bool IsQAndAEnabled { get; set; }
    public List<QuestionForSessionDetailModel> QuestionsForSession { get; set; } = [];
}

public class QuestionForSessionDetailModel
{
    public int QuestionId { get; set; }
    public int SessionId { get; set; }
    public string? Question { get; set; }
    public string? AttendeeName { get; set; }
    public QuestionsForSessionsHelper.QuestionStatus Status { get; set; }
}

public static class QuestionsForSessionsHelper
{
    public enum QuestionStatus
    {
        PendingApproval,
        Accepted,
        Rejected,
        Answered,
        Skipped,
    }
}

public enum CanAttendeeAskQuestionResultCode
{
    Allowed,
    MaxQuestionForAttendeeReached,
    SessionQuestionsNotOpen,
    ErrorCommunicatingWithTheServer,
}

public class EventSurveyListItemModel
{
    public int SurveyId { get; set; }
    public string? SurveyName { get; set; }
    public string? SessionTitle { get; set; }
    public DateTime? CloseDate { get; set; }
    public bool HasResponded { get; set; }
    public DateTime? ResponseDate { get; set; }
}

public class EventSurveyDetailModel
{
    public string? SurveyName { get; set; }
    public string? SessionTitle { get; set; }
    public bool HasResponded { get; set; }
    public DateTime ResponseDate { get; set; }
    public ObservableCollection<MobileFormElements> SurveyForm { get; set; } = [];
}

public class SessionFeedbackDetailsModel
{
    public string? FeedbackTitle { get; set; }
    public string? FeedbackInstructions { get; set; }
    public bool HasResponded { get; set; }
    public DateTime ResponseDate { get; set; }
    public ObservableCollection<MobileFormElements> FeedbackForm { get; set; } = [];
}
