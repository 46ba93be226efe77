// Stand-in for the event API's model package (not served here): events, the user's account and tickets.
namespace Jolly.Eventleaf.Api.Models.Guide;

public class EventListItemModel
{
    public int EventId { get; set; }
    public string? EventName { get; set; }
}

public class MyEventListItemModel
{
    public int EventId { get; set; }
    public string? EventName { get; set; }
    public DateTime? EventStartDateInUtc { get; set; }
    public DateTime? EventEndDateInUtc { get; set; }
    public string? EventTimeZone { get; set; }
}

public class EventInfoModel
{
    public int EventId { get; set; }
    public string? EventName { get; set; }
    public DateTime? EventStartDateInUtc { get; set; }
    public DateTime? EventEndDateInUtc { get; set; }
    public string? EventTimeZone { get; set; }
    public string? Summary { get; set; }
    public string? LocationSummary { get; set; }
    public string? ContactName { get; set; }
    public string? ContactEmail { get; set; }
    public string? Phone { get; set; }
    public string? EventWebsite { get; set; }
    public string? HeaderLogoUri { get; set; }
    public bool HeaderShowLogo { get; set; }
    public string? DashboardHeaderImageUrl { get; set; }
    public string? DashboardHeaderBackgroundColor { get; set; }
    public string? DashboardHeaderTextColor { get; set; }
    public string? DashboardHeaderTextLine1 { get; set; }
    public string? DashboardHeaderTextLine2 { get; set; }
    public string? AgendaDisplayName { get; set; }
    public string? SpeakersDisplayName { get; set; }
    public string? ExhibitorsDisplayName { get; set; }
    public string? SponsorsDisplayName { get; set; }
    public string? PhotosDisplayName { get; set; }
    public string? ExhibitorsFloorPlanUri { get; set; }
    public string? MoreInfo { get; set; }
    public bool IsGuideAppEnabled { get; set; }
    public bool GuideAppShowWelcomeImage { get; set; }
    public string? GuideAppWelcomeImageUri { get; set; }
    public bool AreGamesEnabled { get; set; }
    public bool AllowAttendeesToRateSpeakers { get; set; }
    public bool AllowAttendeesToRateExhibitors { get; set; }
    public bool AllowAttendeesToRateSessions { get; set; }
    public bool HideRestrictedSessions { get; set; }
    public bool IsDeclineMeetingDisabled { get; set; }
    public bool IsUserModeratorForEvent { get; set; }
    public bool ShowAttendeeList { get; set; }
    public bool ShowEventMeetingsInApp { get; set; }
    public bool ShowEventMessagesInApp { get; set; }
    public bool SortAttendeesByFirstNameLastName { get; set; }
    public int Rating { get; set; }
}

public class EventUnreadCountsModel
{
    public int UnreadMessagesCount { get; set; }
    public int UnreadNotificationsCount { get; set; }
    public int PendingMeetingsCount { get; set; }
}

public class MyTicketModel
{
    public string? EventName { get; set; }
    public string? RegistrantName { get; set; }
    public string? ConfirmationCode { get; set; }
    public byte[]? ConfirmationCodeBarcodeImageByteArray { get; set; }
    public Dictionary<string, List<string>> Tickets { get; set; } = [];
}

public class UserAccountStatusModel
{
    public bool IsCloudUser { get; set; }
    public bool IsCustomerUser { get; set; }
    public bool IsRegisteredForAnyEvent { get; set; }
    public bool IsSpeakerForAnyEvent { get; set; }
    public bool IsExhibitorForAnyEvent { get; set; }
    public bool IsSponsorForAnyEvent { get; set; }
    public bool IsModeratorForAnyEvent { get; set; }
}

public class RegistrationOptionModel
{
    public int RegistrationOptionId { get; set; }
    public string? RegistrationOptionName { get; set; }
    public int RegistrationOptionGroupId { get; set; }
    public string? RegistrationOptionGroupName { get; set; }
}

public class EventPhotoModel
{
    public string? PhotoUrl { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsVisible { get; set; }
}

public class DocumentModel
{
    public string? DocumentName { get; set; }
    public string? DocumentUri { get; set; }
    public string? FileName { get; set; }
    public bool NotAvailableToUnregistered { get; set; }
    public bool NotAvailableUntilCheckedIn { get; set; }
    public bool NotAvailableUntilSessionStarts { get; set; }
}

public class AttendanceCertificateApiModel
{
    public string? CertificateName { get; set; }
    public byte[]? FileByteArray { get; set; }
    public bool IsCheckedIn { get; set; }
}

public class AttendanceCertificateListApiModel
{
    public AttendanceCertificateListItemApiModel? EventCertificate { get; set; }
    public List<AttendanceCertificateListItemApiModel> SessionCertificates { get; set; } = [];
}

public class AttendanceCertificateListItemApiModel
{
    public string? Title { get; set; }
    public int EventId { get; set; }
    public int? SessionId { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public bool IsCheckedIn { get; set; }
}

public class GamesAndPrizesListModel
{
    public int CurrentUserPlace { get; set; }
    public int CurrentUserScore { get; set; }
    public string? FirstPrizeName { get; set; }
    public string? FirstPrizeDesc { get; set; }
    public string? SecondPrizeName { get; set; }
    public string? SecondPrizeDesc { get; set; }
    public string? ThirdPrizeName { get; set; }
    public string? ThirdPrizeDesc { get; set; }
    public string? Instructions { get; set; }
    public PointsTableModel? PointsTable { get; set; }
    public List<GameScoresListItemModel> GameScores { get; set; } = [];
}

public class PointsTableModel
{
    public bool ShowPointsTable { get; set; }
    public int PointsPerUniqueExhibitorView { get; set; }
    public int PointsPerUniqueSessionView { get; set; }
    public int PointsPerUniqueSpeakerView { get; set; }
    public int PointsPerUniqueSponsorView { get; set; }
    public int PointsPerPollAnswered { get; set; }
    public int PointsPerQuestionAsked { get; set; }
    public int PointsPerSurveyCompletion { get; set; }
}

public class GameScoresListItemModel
{
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public int Score { get; set; }
}

public enum ExportFileType
{
    Pdf,
    Excel,
}
