using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Contacts;

/// <summary>
/// View model for one row of the contact list: a collected contact or the user's own card.
/// </summary>
public class ContactListItemViewModel
{
    public ContactListItemViewModel() { }

    public ContactListItemViewModel(ContactListItemApiModel apiContact)
    {
        UserId = apiContact.UserId;
        Email = apiContact.Email;
        FirstName = apiContact.FirstName;
        LastName = apiContact.LastName;
        Title = apiContact.Title;
        Organization = apiContact.Organization;
        PhotoUri = apiContact.PhotoUri;
    }

    public int UserId { get; set; }
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Title { get; set; }
    public string? Organization { get; set; }
    public string? PhotoUri { get; set; }

    public string FullNameString => FirstName + " " + LastName;

    /// <summary>
    /// Upper-cased first letter of the name the event sorts attendees by.
    /// </summary>
    public string GroupLabel =>
        (SelectedEventHelper.Instance.EventInfo?.SortAttendeesByFirstNameLastName == true ? FirstName : LastName) is { Length: > 0 } name
            ? name[..1].ToUpper()
            : string.Empty;
}

public class ContactListItemViewModelGroup(string key, IEnumerable<ContactListItemViewModel> items)
    : ListViewGroupingClass<string, ContactListItemViewModel>(key, items);
