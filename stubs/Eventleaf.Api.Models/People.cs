// Stand-in for the event API's model package (not served here): attendees, speakers, exhibitors, sponsors, contacts.
namespace Jolly.Eventleaf.Api.Models.Guide;

public class AttendeeModel
{
    public int? UserId { get; set; }
    public int RegistrationId { get; set; }
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Title { get; set; }
    public string? Organization { get; set; }
    public string? PhotoUri { get; set; }
    public string? Phone { get; set; }
    public string? Website { get; set; }
    public string? AboutMe { get; set; }
    public string? FacebookHandle { get; set; }
    public string? LinkedInHandle { get; set; }
    public string? TwitterHandle { get; set; }
    public bool ShareProfile { get; set; }
    public bool IsCloudUser { get; set; }
    public bool IsCustomerUser { get; set; }
    public bool IsUserProfileComplete { get; set; }
}

public class EventAttendeeListItemModel
{
    public int? UserId { get; set; }
    public int RegistrationId { get; set; }
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Title { get; set; }
    public string? Organization { get; set; }
    public string? PhotoUri { get; set; }
    public string? Website { get; set; }
    public bool ShareProfile { get; set; }
    public bool RegistrationTypeIncludedInAttendeeList { get; set; }
}

public class EventSpeakerSummaryModel
{
    public int Id { get; set; }
    public int EventSpeakerId { get; set; }
    public int EventId { get; set; }
    public string? Name { get; set; }
    public string? Title { get; set; }
    public string? Organization { get; set; }
    public string? Email { get; set; }
    public string? PhotoUri { get; set; }
    public bool IsFavorite { get; set; }
    public bool IsVisible { get; set; }
    public int Rating { get; set; }
}

public class EventSpeakerDetailModel
{
    public int EventSpeakerId { get; set; }
    public string? Name { get; set; }
    public string? Title { get; set; }
    public string? Organization { get; set; }
    public string? Email { get; set; }
    public string? PhotoUri { get; set; }
    public string? LongDescription { get; set; }
    public string? Website { get; set; }
    public string? VideoUri { get; set; }
    public string? FacebookHandle { get; set; }
    public string? LinkedInHandle { get; set; }
    public string? TwitterHandle { get; set; }
    public bool IsFavorite { get; set; }
    public int Rating { get; set; }
    public List<EventSessionSummaryModel> SessionList { get; set; } = [];
}

public class EventExhibitorSummaryModel
{
    public int ExhibitorId { get; set; }
    public string? ExhibitorName { get; set; }
    public string? BoothNumber { get; set; }
    public string? LogoUri { get; set; }
    public bool IsFavorite { get; set; }
    public bool IsVisible { get; set; }
    public int Rating { get; set; }
}

public class EventExhibitorDetailModel
{
    public int ExhibitorId { get; set; }
    public string? ExhibitorName { get; set; }
    public string? BoothNumber { get; set; }
    public string? Description { get; set; }
    public string? LongDescription { get; set; }
    public string? ProfileEmail { get; set; }
    public string? ExhibitorPhoneNumber { get; set; }
    public string? LogoUri { get; set; }
    public string? Website { get; set; }
    public string? VideoUri { get; set; }
    public string? FacebookHandle { get; set; }
    public string? TwitterHandle { get; set; }
    public bool IsFavorite { get; set; }
    public int Rating { get; set; }
    public List<DocumentModel> ExhibitorDocuments { get; set; } = [];
}

public class EventSponsorSummaryModel
{
    public int SponsorId { get; set; }
    public int EventId { get; set; }
    public string? Name { get; set; }
    public string? ShortDescription { get; set; }
    public string? LogoUri { get; set; }
    public bool IsVisible { get; set; }
    public int DisplayOrder { get; set; }
    public int SponsorshipLevelDisplayOrder { get; set; }
    public string? SponsorshipLevelCaption { get; set; }
}

public class EventSponsorDetailModel
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? LongDescription { get; set; }
    public string? LogoUri { get; set; }
    public string? Website { get; set; }
    public string? VideoUri { get; set; }
    public string? ProfileEmail { get; set; }
    public string? FacebookHandle { get; set; }
    public string? TwitterHandle { get; set; }
    public string? SponsorshipLevelCaption { get; set; }
}

public class ContactListItemApiModel
{
    public int UserId { get; set; }
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Title { get; set; }
    public string? Organization { get; set; }
    public string? PhotoUri { get; set; }
}

public class ContactApiModel : ContactListItemApiModel
{
    public string? Phone { get; set; }
    public string? Website { get; set; }
    public string? AboutMe { get; set; }
    public string? FacebookHandle { get; set; }
    public string? LinkedInHandle { get; set; }
    public string? TwitterHandle { get; set; }
}
