/*
 * Backs an attendee profile page. The constructor fills what the list row already holds so the
 * page can show it at once. GetData then fetches the full profile, overwrites those fields and
 * adds the about-me text and social handles. Email, taken from the row, keys the fetch and the
 * message and meeting commands, and never changes after construction. Link commands hand the
 * stored website and handles to ThirdPartyLinkHelper.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Attendee;

public partial class AttendeeViewModel : BaseViewModel
{
    /// <summary>
    /// These fields can change when the profile fetch finishes after the page is shown, so they
    /// raise change notifications.
    /// </summary>
    [ObservableProperty]
    private string? _fullName;

    [ObservableProperty]
    private string? _photoUri;

    [ObservableProperty]
    private string? _organization;

    [ObservableProperty]
    private string? _title;

    [ObservableProperty]
    private string? _aboutMe;

    [ObservableProperty]
    private string? _website;

    [ObservableProperty]
    private string? _facebookHandle;

    [ObservableProperty]
    private string? _linkedInHandle;

    [ObservableProperty]
    private string? _twitterHandle;

    public AttendeeViewModel()
    {
    }

    /// <summary>
    /// Starts from the list row; GetData adds the rest of the attendee's profile. Messaging and
    /// meetings follow the event's settings, as on the sponsor page, and are never offered to the
    /// user on their own profile.
    /// </summary>
    public AttendeeViewModel(AttendeeListItemViewModel attendee)
    {
        try
        {
            Email = attendee.Email;
            FullName = attendee.FullNameString;
            PhotoUri = attendee.PhotoUri;
            Organization = attendee.Organization;
            Title = attendee.Title;
            Website = attendee.Website;
            // Case is ignored, so an e-mail that differs from the signed-in one only in letter
            // case still marks the current user.
            IsCurrentUser = string.Equals(Email, SettingsHelper.Instance.Email, StringComparison.OrdinalIgnoreCase);

            var eventInfo = SelectedEventHelper.Instance.EventInfo;
            // Each link needs both the event's attendee list and the matching feature; for
            // example, messages on but attendee list off hides messaging.
            ShowMessagingLink = !IsCurrentUser && eventInfo.ShowEventMessagesInApp & eventInfo.ShowAttendeeList;
            ShowMeetingLink = !IsCurrentUser && eventInfo.ShowEventMeetingsInApp & eventInfo.ShowAttendeeList;
        }
        catch (Exception ex)
        {
            // A failure here leaves the remaining flags false, so the links stay hidden.
            ex.LogException();
        }
    }

    /// <summary>
    /// These are get-only and set once in the constructor, so the link flags do not change when
    /// GetData runs.
    /// </summary>
    public string? Email { get; }
    public bool IsCurrentUser { get; }
    public bool ShowMessagingLink { get; }
    public bool ShowMeetingLink { get; }
    /// <summary>
    /// Lets the page hide the whole links section when neither link is offered.
    /// </summary>
    public bool ShowMessagingOrMeetingLinks => ShowMessagingLink || ShowMeetingLink;

    [RelayCommand]
    private void EditMyProfile() => NavigationService.GoToProfile();

    [RelayCommand]
    private void SendMessageButton() => NavigationService.GoToConversationDetailPage(Email);

    [RelayCommand]
    private void AddMeetingButton() => NavigationService.GoToAddMeeting(Email);

    [RelayCommand]
    private async Task WebsiteHyperlink() => await ThirdPartyLinkHelper.OpenWebsite(Website);

    [RelayCommand]
    private async Task FacebookHyperlink() => await ThirdPartyLinkHelper.OpenFacebookLink(FacebookHandle);

    [RelayCommand]
    private async Task LinkedInHyperlink() => await ThirdPartyLinkHelper.OpenLinkedIn(LinkedInHandle);

    [RelayCommand]
    private async Task TwitterHyperlink() => await ThirdPartyLinkHelper.OpenTwitterLink(TwitterHandle);

    /// <summary>
    /// Fetches the attendee's full profile; IsLoaded is set even when the fetch fails.
    /// </summary>
    public async void GetData()
    {
        try
        {
            IsBusy = true;
            // A null Email is sent as an empty string.
            var result = await Task.Run(() => GuideApiClient.GetAttendee(Email ?? ""));
            if (result?.Data is not { } attendee || result.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            // Built from both parts, so a missing part leaves an extra space; for example, only
            // the first name "Ann" gives "Ann ".
            FullName = attendee.FirstName + " " + attendee.LastName;
            PhotoUri = attendee.PhotoUri;
            Organization = attendee.Organization;
            Title = attendee.Title;
            AboutMe = attendee.AboutMe;
            Website = attendee.Website;
            FacebookHandle = attendee.FacebookHandle;
            LinkedInHandle = attendee.LinkedInHandle;
            TwitterHandle = attendee.TwitterHandle;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsLoaded = true;
            IsBusy = false;
        }
    }
}
