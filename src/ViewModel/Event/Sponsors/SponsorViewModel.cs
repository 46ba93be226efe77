/*
 * Holds the state of the detail screen for one event sponsor. The id constructor records which
 * sponsor to show, and GetData must run afterwards to fill the observable display fields and
 * decide which contact links to show. The commands then open links or navigate using those fields,
 * so before loading they pass nulls. DataFetchResultCode carries the outcome from the background
 * fetch to the error handling that runs after the await.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Sponsors;

public partial class SponsorViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _descriptionForDisplay;

    [ObservableProperty]
    private string? _email;

    [ObservableProperty]
    private string? _facebookHandle;

    [ObservableProperty]
    private string? _logoUri;

    [ObservableProperty]
    private string? _name;

    [ObservableProperty]
    private bool _showEmailLink;

    [ObservableProperty]
    private bool _showMeetingLink;

    [ObservableProperty]
    private bool _showMessagingLink;

    [ObservableProperty]
    private string? _sponsorshipLevelCaption;

    [ObservableProperty]
    private string? _twitterHandle;

    [ObservableProperty]
    private string? _videoUri;

    [ObservableProperty]
    private string? _website;

    public SponsorViewModel()
    {
    }

    public SponsorViewModel(int eventSponsorId)
    {
        // Without a loaded event, this navigates to the root page and returns early, leaving
        // SponsorId at 0.
        if (!SelectedEventHelper.Instance.IsEventLoaded())
        {
            NavigationService.GoToRootPage();
            return;
        }

        SponsorId = eventSponsorId;
    }

    /// <summary>
    /// Get-only, so it can be set only in the constructor and fixes which sponsor GetData requests.
    /// </summary>
    private int SponsorId { get; }
    private ResultCodes DataFetchResultCode { get; set; }
    private string? ShortDescription { get; set; }
    private string? LongDescription { get; set; }

    [RelayCommand]
    private void SendMessageButton()
    {
        // Navigation errors are logged rather than passed up to the command.
        try
        {
            NavigationService.GoToConversationDetailPage(Email);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private void AddMeetingButton()
    {
        try
        {
            NavigationService.GoToAddMeeting(Email);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private async Task EmailLink()
    {
        await ThirdPartyLinkHelper.OpenEmail(Email);
    }

    [RelayCommand]
    private async Task YouTubeHyperlink()
    {
        await ThirdPartyLinkHelper.OpenWebsite(VideoUri);
    }

    [RelayCommand]
    private async Task WebsiteHyperlink()
    {
        await ThirdPartyLinkHelper.OpenWebsite(Website);
    }

    [RelayCommand]
    private async Task FacebookHyperlink()
    {
        await ThirdPartyLinkHelper.OpenFacebookLink(FacebookHandle);
    }

    [RelayCommand]
    private async Task TwitterHyperlink()
    {
        await ThirdPartyLinkHelper.OpenTwitterLink(TwitterHandle);
    }

    /// <summary>
    /// Because this is async void, callers cannot await it or observe its failures. All exceptions
    /// are caught and logged here, and the finally block resets the busy and loaded flags whatever
    /// happens.
    /// </summary>
    public async void GetData()
    {
        try
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                var result = GuideApiClient.GetEventSponsorDetail(SponsorId);

                // A missing response is treated the same as an event-not-found code.
                if (result == null || result.ResultCode == ResultCodes.EventNotFound)
                {
                    DataFetchResultCode = ResultCodes.EventNotFound;
                    return;
                }

                var eventSponsorDetail = result.Data;
                DataFetchResultCode = result.ResultCode;

                // Any code other than Success leaves the display fields unchanged. The code is
                // handled after the background work finishes.
                if (DataFetchResultCode != ResultCodes.Success)
                {
                    return;
                }

                Name = eventSponsorDetail!.Name;
                SponsorshipLevelCaption = eventSponsorDetail.SponsorshipLevelCaption;
                ShortDescription = eventSponsorDetail.Description;
                LongDescription = eventSponsorDetail.LongDescription;

                // Prefers the long description, then the short one, then an empty string. For
                // example, an empty long text with a short text of "Gold partner" displays "Gold
                // partner".
                DescriptionForDisplay = !string.IsNullOrEmpty(LongDescription)
                    ? LongDescription
                    : !string.IsNullOrEmpty(ShortDescription)
                        ? ShortDescription
                        : "";

                Email = eventSponsorDetail!.ProfileEmail;

                ShowEmailLink = !string.IsNullOrEmpty(eventSponsorDetail!.ProfileEmail);

                LogoUri = eventSponsorDetail.LogoUri;
                Website = eventSponsorDetail.Website;
                VideoUri = eventSponsorDetail.VideoUri;
                FacebookHandle = eventSponsorDetail.FacebookHandle;
                TwitterHandle = eventSponsorDetail.TwitterHandle;

                var eventInfo = SelectedEventHelper.Instance.EventInfo;
                // Each feature needs both its own event flag and a visible attendee list. The
                // non-short-circuit & still yields true only when both sides are true.
                var eventMessagingIsEnabled = eventInfo.ShowEventMessagesInApp & eventInfo.ShowAttendeeList;
                var eventMeetingsAreEnabled = eventInfo.ShowEventMeetingsInApp & eventInfo.ShowAttendeeList;

                // The sponsor's profile email must match an attendee's email, ignoring letter
                // case, and that attendee must share their profile. A case-only difference still
                // matches, but a match with ShareProfile false hides both links.
                var attendeeExists = !string.IsNullOrEmpty(eventSponsorDetail.ProfileEmail) &&
                                     SelectedEventHelper.Instance.AttendeeList.Any(u =>
                                         string.Equals(u.Email, eventSponsorDetail.ProfileEmail,
                                             StringComparison.OrdinalIgnoreCase) && u.ShareProfile);

                ShowMessagingLink = eventMessagingIsEnabled & attendeeExists;
                ShowMeetingLink = eventMeetingsAreEnabled & attendeeExists;
            });

            // Runs on the awaiting context once the fetch is done and reports any failure code.
            if (DataFetchResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(DataFetchResultCode);
            }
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
