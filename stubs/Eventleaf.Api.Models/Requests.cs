// Stand-in for the event API's model package (not served here): the request bodies the app posts.
using System.Collections.ObjectModel;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using Jolly.Eventleaf.Api.Models.Guide;

namespace Jolly.Eventleaf.Api.Models;

public class GuideCredentialsModel(string email, string password)
{
    public string Email { get; set; } = email;
    public string Password { get; set; } = password;
}

public class RegisterNewUserApiModel(string email, string password) : GuideCredentialsModel(email, password);

public class GetContactListApiModel(string email, string password) : GuideCredentialsModel(email, password);

public class GetContactApiModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public string? ContactEmail { get; set; }
}

public class AddContactApiModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public int ContactUserId { get; set; }
    public string? ContactEmail { get; set; }
}

public class DeleteContactApiModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; }
    public string? ContactEmail { get; set; }
}

public class ExportContactListApiModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; }
    public ExportFileType FileType { get; set; }
    public string? SendToEmailAddress { get; set; }
}

public class SendExportedEventNotesEmailCredentials(string email, string password) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; }
    public int RegistrationId { get; set; }
    public string? ToAddress { get; set; }
    public ExportFileType FileType { get; set; }
}

public class SendMessageModel(string email, string password, int eventId, MessageModel message) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; } = eventId;
    public MessageModel Message { get; set; } = message;
}

public class SendNotificationModel(string email, string password, int eventId, string notificationName, string notificationText, List<int> registrationOptionIds)
    : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; } = eventId;
    public string NotificationName { get; set; } = notificationName;
    public string NotificationText { get; set; } = notificationText;
    public List<int> RegistrationOptionIds { get; set; } = registrationOptionIds;
}

public class SessionSelfCheckInModel(string email, string password, int eventId, int sessionId, string? checkInCode) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; } = eventId;
    public int SessionId { get; set; } = sessionId;
    public string? CheckInCode { get; set; } = checkInCode;
}

public class SessionSelfCheckOutModel(string email, string password, int eventId, int sessionId, string? checkOutCode) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; } = eventId;
    public int SessionId { get; set; } = sessionId;
    public string? CheckOutCode { get; set; } = checkOutCode;
}

public class SaveSessionNoteModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; }
    public int SessionId { get; set; }
    public string? Note { get; set; }
}

public class UpdateSessionNoteModel(string email, string password) : SaveSessionNoteModel(email, password)
{
    public int SessionNoteId { get; set; }
}

public class SaveSpeakerNoteModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; }
    public int SpeakerId { get; set; }
    public string? Note { get; set; }
}

public class UpdateSpeakerNoteModel(string email, string password) : SaveSpeakerNoteModel(email, password)
{
    public int SpeakerNoteId { get; set; }
}

public class SaveExhibitorNoteModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; }
    public int ExhibitorId { get; set; }
    public string? Note { get; set; }
}

public class UpdateExhibitorNoteModel(string email, string password) : SaveExhibitorNoteModel(email, password)
{
    public int ExhibitorNoteId { get; set; }
}

public class DeletePollModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; }
    public int SessionId { get; set; }
    public int PollId { get; set; }
}

public class AddPollModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; }
    public int SessionId { get; set; }
    public string? Question { get; set; }
    public QuestionType QuestionType { get; set; }
    public List<string> AnswerOptions { get; set; } = [];
    public bool IncludeOtherOption { get; set; }
    public string? DefaultAnswer { get; set; }
}

public class UpdatePollModel(string email, string password) : AddPollModel(email, password)
{
    public int PollId { get; set; }
}

public class EventSurveyResponseModel(string email, string password, int eventId, int surveyId, ObservableCollection<MobileFormElements> surveyForm)
    : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; } = eventId;
    public int SurveyId { get; set; } = surveyId;
    public ObservableCollection<MobileFormElements> SurveyForm { get; set; } = surveyForm;
}

public class FeedbackResponseModel(string email, string password, int eventId, int sessionId, ObservableCollection<MobileFormElements> feedbackForm)
    : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; } = eventId;
    public int SessionId { get; set; } = sessionId;
    public ObservableCollection<MobileFormElements> FeedbackForm { get; set; } = feedbackForm;
}

public class ProfileImageModel(string email, string password, byte[]? profileImage) : GuideCredentialsModel(email, password)
{
    public byte[]? ProfileImage { get; set; } = profileImage;
}

public class UpdateAttendeeModel(string email, string password, AttendeeModel attendee) : GuideCredentialsModel(email, password)
{
    public AttendeeModel Attendee { get; set; } = attendee;
}

public class MeetingInfoWithCredentialsModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public MeetingModel? MeetingInfo { get; set; }
}

public class AddPostApiModel(string email, string password) : GuideCredentialsModel(email, password)
{
    public int EventId { get; set; }
    public string? PostText { get; set; }
    public byte[]? PostImageBytes { get; set; }
}
