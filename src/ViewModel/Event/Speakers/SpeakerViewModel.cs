/*
 * Shows one event speaker's detail page. GetData fetches the speaker from GuideApiClient on a
 * background thread, fills the observable properties, and works out which contact links to show
 * from the event settings and the cached attendee list. Favourite and rating changes show in the
 * view at once; background tasks then send them to the server and copy them into
 * SelectedEventHelper's cached SpeakerList. IsBusy is also a guard: while GetData runs, rating
 * changes count as loaded values and are not saved. The other commands pass Email, the social
 * handles or SpeakerId on to NavigationService or ThirdPartyLinkHelper.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Speakers;

public partial class SpeakerViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _name;

    [ObservableProperty]
    private string? _title;

    [ObservableProperty]
    private string? _organization;

    [ObservableProperty]
    private string? _photoUri;

    [ObservableProperty]
    private string? _email;

    [ObservableProperty]
    private string? _longDescription;

    [ObservableProperty]
    private string? _website;

    [ObservableProperty]
    private string? _videoUri;

    [ObservableProperty]
    private string? _facebookHandle;

    [ObservableProperty]
    private string? _linkedInHandle;

    [ObservableProperty]
    private string? _twitterHandle;

    [ObservableProperty]
    private bool _isFavorite;

    [ObservableProperty]
    private int _rating;

    [ObservableProperty]
    private bool _showEmailLink;

    [ObservableProperty]
    private bool _showMessagingLink;

    [ObservableProperty]
    private bool _showMeetingLink;

    [ObservableProperty]
    private ObservableCollection<SessionListItemViewModel> _sessionList = [];

    public SpeakerViewModel()
    {
    }

    /// <summary>
    /// Only builds a usable model when an event is loaded; otherwise it navigates to the root page.
    /// </summary>
    public SpeakerViewModel(int eventSpeakerId)
    {
        // When no event is loaded this returns before SpeakerId is set, so it stays 0, and
        // OnRatingChanged ignores ids below 1.
        if (!SelectedEventHelper.Instance.IsEventLoaded())
        {
            NavigationService.GoToRootPage();
            return;
        }

        SpeakerId = eventSpeakerId;
    }

    private int SpeakerId { get; }
    private ResultCodes DataFetchResultCode { get; set; }

    public bool IsSpeakerRatingAllowed => SelectedEventHelper.Instance.EventInfo?.AllowAttendeesToRateSpeakers == true
                                          && SelectedEventHelper.Instance.IsUserRegisteredForEvent();

    public bool ShowNotesLink => SelectedEventHelper.Instance.IsUserRegisteredForEvent();

    public string AgendaDisplayName => SelectedEventHelper.Instance.EventInfo.GetAgendaDisplayNameOrDefault();

    [RelayCommand]
    private void SendMessageButton() => NavigationService.GoToConversationDetailPage(Email);

    [RelayCommand]
    private void AddMeetingButton() => NavigationService.GoToAddMeeting(Email);

    [RelayCommand]
    private void NotesTapped() => NavigationService.GoToSpeakerNoteListPage(SpeakerId, Name ?? "");

    [RelayCommand]
    private async Task EmailLink() => await ThirdPartyLinkHelper.OpenEmail(Email);

    [RelayCommand]
    private async Task WebsiteHyperlink() => await ThirdPartyLinkHelper.OpenWebsite(Website);

    [RelayCommand]
    private async Task YouTubeHyperlink() => await ThirdPartyLinkHelper.OpenWebsite(VideoUri);

    [RelayCommand]
    private async Task FacebookHyperlink() => await ThirdPartyLinkHelper.OpenFacebookLink(FacebookHandle);

    [RelayCommand]
    private async Task LinkedInHyperlink() => await ThirdPartyLinkHelper.OpenLinkedIn(LinkedInHandle);

    [RelayCommand]
    private async Task TwitterHyperlink() => await ThirdPartyLinkHelper.OpenTwitterLink(TwitterHandle);

    /// <summary>
    /// Same rules as the speaker list: the star flips at once, the shared list row follows, and the
    /// server call runs in the background.
    /// </summary>
    [RelayCommand]
    private void FavoriteTapped()
    {
        try
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                ShowErrorMessage(Strings.LogInRequired, Strings.LogInRequiredForFeatureMessage);
                return;
            }

            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                ShowErrorMessage(Strings.RegistrationRequiredTitle,
                    Strings.RegistrationRequiredForAddToMyList + Environment.NewLine + Environment.NewLine +
                    Strings.LogInAsDifferentUserMessage);
                return;
            }

            // The new value is copied into a local, so the background task sends the state from
            // this tap even if the star is tapped again before the task runs.
            var isFavorite = IsFavorite = !IsFavorite;
            _ = Task.Run(() =>
            {
                // The pattern only matches a row that exists, so a missing list or an unknown id
                // skips the cache update but still sends the change to the server.
                if (SelectedEventHelper.Instance.SpeakerList?.FirstOrDefault(x => x.EventSpeakerId == SpeakerId) is { } speaker)
                {
                    speaker.IsFavorite = isFavorite;
                }

                GuideApiClient.UpdateFavoriteSpeaker(SpeakerId, isFavorite);
            });
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// A rating set by GetData while busy is the stored one and is not sent back.
    /// </summary>
    partial void OnRatingChanged(int value)
    {
        if (IsBusy || SpeakerId < 1)
        {
            return;
        }

        _ = Task.Run(() =>
        {
            // The cached list row is updated only after the server accepts the rating. On failure
            // the row keeps its old rating and the result code goes to the shared error handler.
            var result = GuideApiClient.SaveSpeakerRating(SpeakerId, value);
            if (result?.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            if (SelectedEventHelper.Instance.SpeakerList?.FirstOrDefault(x => x.EventSpeakerId == SpeakerId) is { } speaker)
            {
                speaker.Rating = value;
            }
        });
    }

    /// <summary>
    /// async void like the sponsor page's load: failures are logged here, and IsLoaded is set even
    /// when the fetch fails.
    /// </summary>
    public async void GetData()
    {
        try
        {
            // IsBusy is set before the fetch starts, so the Rating assignment inside it reaches
            // OnRatingChanged while IsBusy is still true.
            IsBusy = true;
            await Task.Run(() =>
            {
                var result = GuideApiClient.GetEventSpeakerDetail(SpeakerId);
                // A null result is mapped to EventNotFound. No case in GeneralErrorApiResultHandle
                // matches that code, so the user gets the general error alert.
                DataFetchResultCode = result?.ResultCode ?? ResultCodes.EventNotFound;
                // The null-forgiving operator holds because a Success code can only come from a
                // non-null result. Success with no Data returns without changing any property.
                if (DataFetchResultCode != ResultCodes.Success || result!.Data is not { } speaker)
                {
                    return;
                }

                Name = speaker.Name;
                Title = speaker.Title;
                Organization = speaker.Organization;
                PhotoUri = speaker.PhotoUri;
                Email = speaker.Email;
                // The email link appears only for a non-empty address; both null and "" hide it.
                ShowEmailLink = !string.IsNullOrEmpty(speaker.Email);
                LongDescription = speaker.LongDescription;
                Website = speaker.Website;
                VideoUri = speaker.VideoUri;
                FacebookHandle = speaker.FacebookHandle;
                LinkedInHandle = speaker.LinkedInHandle;
                TwitterHandle = speaker.TwitterHandle;
                IsFavorite = speaker.IsFavorite;
                Rating = speaker.Rating;
                SessionList = ConvertModelHelper.ConvertApiEventSessionSummaryToViewModels(speaker.SessionList);

                // Messaging and meetings need the feature on and the speaker listed as an attendee
                // who shares the profile, as on the sponsor page.
                var eventInfo = SelectedEventHelper.Instance.EventInfo;
                // Matches the speaker's email to an attendee, ignoring case, and requires that
                // attendee to share the profile. The comparison with true turns a null
                // AttendeeList into false.
                var attendeeExists = !string.IsNullOrEmpty(speaker.Email) &&
                                     SelectedEventHelper.Instance.AttendeeList?.Any(u =>
                                         string.Equals(u.Email, speaker.Email, StringComparison.OrdinalIgnoreCase) && u.ShareProfile) == true;
                // All three flags must be true. For example, messaging enabled with the attendee
                // list hidden gives false, even when the attendee exists.
                ShowMessagingLink = eventInfo.ShowEventMessagesInApp & eventInfo.ShowAttendeeList & attendeeExists;
                ShowMeetingLink = eventInfo.ShowEventMeetingsInApp & eventInfo.ShowAttendeeList & attendeeExists;
            });

            // Checked after the await, outside the background task, so the alert request is raised
            // from the caller's context.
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
            // Set in finally, so the page stops waiting on a failed fetch and on an exception as
            // well as on success.
            IsLoaded = true;
            IsBusy = false;
        }
    }
}
