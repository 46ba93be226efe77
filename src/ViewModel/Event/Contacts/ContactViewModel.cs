/*
 * Backs the contact card page. The constructor receives only the e-mail and whether the contact
 * was just scanned. GetData then loads the contact from the API and works out which buttons and
 * links appear. Done adds the contact and DeleteContact removes it, both through
 * ChangeContactList, which shares the busy, error and refresh handling. The add call needs UserId,
 * which GetData reads, so Done must follow a successful load.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace EvdeTo.ViewModel.Event.Contacts;

/// <summary>
/// One contact's card: a collected contact, a scanned one to save (isNewContact) or my own.
/// </summary>
public partial class ContactViewModel : BaseViewModel
{
    [ObservableProperty] private string? _photoUri;
    [ObservableProperty] private string? _fullName;
    [ObservableProperty] private string? _organization;
    [ObservableProperty] private string? _title;
    [ObservableProperty] private string? _phone;
    [ObservableProperty] private string? _email;
    [ObservableProperty] private string? _aboutMe;
    [ObservableProperty] private string? _website;
    [ObservableProperty] private string? _facebookHandle;
    [ObservableProperty] private string? _linkedInHandle;
    [ObservableProperty] private string? _twitterHandle;
    /// <summary>
    /// GetData sets these flags from the loaded contact, and they drive which buttons and links the
    /// page shows.
    /// </summary>
    [ObservableProperty] private bool _isCurrentUser;
    [ObservableProperty] private bool _showPhoneOrEmailLinks;
    [ObservableProperty] private bool _showMessagingLink;
    [ObservableProperty] private bool _showMeetingLink;
    [ObservableProperty] private bool _showMessagingOrMeetingLinks;
    [ObservableProperty] private bool _showDoneButton;
    [ObservableProperty] private bool _showDeleteButton;

    /// <summary>
    /// Chooses between offering Done, to save the contact, and Delete, to remove it; the user's own
    /// card offers neither.
    /// </summary>
    private readonly bool _isNewContact;

    /// <summary>
    /// Filled by GetData; the add call sends it along with the e-mail.
    /// </summary>
    private int UserId { get; set; }

    public ContactViewModel()
    {
    }

    public ContactViewModel(string contactEmail, bool isNewContact)
    {
        Email = contactEmail;
        _isNewContact = isNewContact;
    }

    public async void GetData()
    {
        try
        {
            IsBusy = true;
            var result = await GuideApiClient.GetContact(Email!);
            if (result?.ResultCode != ResultCodes.Success || result.Data is not { } contact)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            UserId = contact.UserId;
            // Email is replaced by the server's value, which later commands use.
            Email = contact.Email;
            PhotoUri = contact.PhotoUri;
            FullName = contact.FirstName + " " + contact.LastName;
            Organization = contact.Organization;
            Title = contact.Title;
            Phone = contact.Phone;
            AboutMe = contact.AboutMe;
            Website = contact.Website;
            FacebookHandle = contact.FacebookHandle;
            LinkedInHandle = contact.LinkedInHandle;
            TwitterHandle = contact.TwitterHandle;
            IsCurrentUser = string.Equals(Email, SettingsHelper.Instance.Email, StringComparison.OrdinalIgnoreCase);
            // Either a phone number or an e-mail is enough to show the contact links section.
            ShowPhoneOrEmailLinks = !string.IsNullOrEmpty(Phone) || !string.IsNullOrEmpty(Email);
            // Done and Delete never both appear. A new contact offers Done, a known one offers
            // Delete, and the user's own card offers neither.
            ShowDoneButton = _isNewContact && !IsCurrentUser;
            ShowDeleteButton = !_isNewContact && !IsCurrentUser;

            // Messaging and meetings need the feature on and the contact a visible attendee.
            var eventInfo = SelectedEventHelper.Instance.EventInfo;
            // The attendee list is searched off the UI thread. A match ignores case and needs
            // ShareProfile, and a missing list counts as not found.
            var isVisibleAttendee = !IsCurrentUser && await Task.Run(() => SelectedEventHelper.Instance.AttendeeList?.Any(a =>
                a.ShareProfile && string.Equals(a.Email, Email, StringComparison.OrdinalIgnoreCase)) == true);
            ShowMessagingLink = isVisibleAttendee && eventInfo.ShowEventMessagesInApp && eventInfo.ShowAttendeeList;
            ShowMeetingLink = isVisibleAttendee && eventInfo.ShowEventMeetingsInApp && eventInfo.ShowAttendeeList;
            ShowMessagingOrMeetingLinks = ShowMessagingLink || ShowMeetingLink;
        }
        catch (Exception ex)
        {
            ex.LogException();
            // An exception is reported to the user as ExceptionCaught, the same way as a failed
            // API result.
            GeneralErrorApiResultHandle(ResultCodes.ExceptionCaught);
        }
        finally
        {
            // IsLoaded is set on every path, so the page can tell loading finished even after a
            // failure.
            IsLoaded = true;
            IsBusy = false;
        }
    }

    /// <summary>
    /// Saves the scanned contact to my contacts.
    /// </summary>
    [RelayCommand]
    private Task DoneButton() => ChangeContactList(() => GuideApiClient.AddContact(UserId, Email!));

    /// <summary>
    /// Removes the contact by e-mail, with the same refresh and back navigation as Done.
    /// </summary>
    public Task DeleteContact() => ChangeContactList(() => GuideApiClient.DeleteContact(Email!));

    /// <summary>
    /// On success the cached contact list is dropped, so the list reloads, and the page goes back.
    /// </summary>
    private async Task ChangeContactList(Func<Task<ApiCommandResult<bool>?>> apiCall)
    {
        try
        {
            IsBusy = true;
            // Both calls return a bool result. A failed code or false Data counts as failure and
            // keeps the page open.
            var result = await apiCall();
            if (result?.ResultCode != ResultCodes.Success || !result.Data)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            SelectedEventHelper.Instance.ReloadContactsList();
            await NavigationService.PopNavigationStack();
        }
        catch (Exception ex)
        {
            ex.LogException();
            GeneralErrorApiResultHandle(ResultCodes.ExceptionCaught);
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task CopyToClipboard(string text)
    {
        try
        {
            // Copies the text the page passes as the command parameter; a platform failure is only
            // logged.
            await Clipboard.Default.SetTextAsync(text);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Each link command passes the value GetData loaded to ThirdPartyLinkHelper.
    /// </summary>
    [RelayCommand]
    private Task PhoneHyperlink() => ThirdPartyLinkHelper.OpenPhone(Phone!);

    [RelayCommand]
    private Task EmailHyperlink() => ThirdPartyLinkHelper.OpenEmail(Email!);

    [RelayCommand]
    private Task WebsiteHyperlink() => ThirdPartyLinkHelper.OpenWebsite(Website!);

    [RelayCommand]
    private Task FacebookHyperlink() => ThirdPartyLinkHelper.OpenFacebookLink(FacebookHandle!);

    [RelayCommand]
    private Task LinkedInHyperlink() => ThirdPartyLinkHelper.OpenLinkedIn(LinkedInHandle!);

    [RelayCommand]
    private Task TwitterHyperlink() => ThirdPartyLinkHelper.OpenTwitterLink(TwitterHandle!);

    [RelayCommand]
    private void SendMessageButton() => NavigationService.GoToConversationDetailPage(Email!);

    /// <summary>
    /// Meetings and messaging take the contact's e-mail, as on the attendee page.
    /// </summary>
    [RelayCommand]
    private void AddMeetingButton() => NavigationService.GoToAddMeeting(Email);

    [RelayCommand]
    private void EditMyProfile() => NavigationService.GoToProfile();
}
