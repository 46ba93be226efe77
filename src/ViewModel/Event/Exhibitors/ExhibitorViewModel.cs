/*
 * Shows one exhibitor of the selected event. GetData fetches its detail on a background task and
 * fills the bindable fields, including whether the messaging and meeting links show. Favorite taps
 * and rating changes call the API in the background and copy the new value onto the matching row
 * of the exhibitor list cached in SelectedEventHelper; a rating is copied only after a successful
 * save. ExhibitorId is fixed at construction and keys every call.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Exhibitors;

public partial class ExhibitorViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _exhibitorName;

    [ObservableProperty]
    private string? _boothNumber;

    [ObservableProperty]
    private string? _logoUri;

    [ObservableProperty]
    private string? _descriptionForDisplay;

    [ObservableProperty]
    private string? _email;

    [ObservableProperty]
    private string? _exhibitorPhoneNumber;

    [ObservableProperty]
    private string? _website;

    [ObservableProperty]
    private string? _videoUri;

    [ObservableProperty]
    private string? _facebookHandle;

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
    private List<DocumentModel> _exhibitorDocuments = [];

    public ExhibitorViewModel()
    {
    }

    /// <summary>
    /// Only builds a usable model when an event is loaded; otherwise it navigates to the root page.
    /// </summary>
    public ExhibitorViewModel(int eventExhibitorId)
    {
        if (!SelectedEventHelper.Instance.IsEventLoaded())
        {
            NavigationService.GoToRootPage();
            return;
        }

        // Not reached when no event is loaded, so ExhibitorId then stays 0, which OnRatingChanged
        // treats as no exhibitor.
        ExhibitorId = eventExhibitorId;
    }

    private int ExhibitorId { get; }
    /// <summary>
    /// Written inside the background load and read after it, to report a failed fetch outside the
    /// background task.
    /// </summary>
    private ResultCodes DataFetchResultCode { get; set; }

    /// <summary>
    /// Rating needs both the event's permission to rate exhibitors and the user's registration.
    /// Notes need only registration.
    /// </summary>
    public bool IsExhibitorRatingAllowed => SelectedEventHelper.Instance.EventInfo?.AllowAttendeesToRateExhibitors == true
                                            && SelectedEventHelper.Instance.IsUserRegisteredForEvent();

    public bool ShowNotesLink => SelectedEventHelper.Instance.IsUserRegisteredForEvent();

    [RelayCommand]
    private void SendMessageButton() => NavigationService.GoToConversationDetailPage(Email);

    [RelayCommand]
    private void AddMeetingButton() => NavigationService.GoToAddMeeting(Email);

    /// <summary>
    /// A missing name is passed as an empty string.
    /// </summary>
    [RelayCommand]
    private void NotesTapped() => NavigationService.GoToExhibitorNoteListPage(ExhibitorId, ExhibitorName ?? "");

    [RelayCommand]
    private async Task EmailLink() => await ThirdPartyLinkHelper.OpenEmail(Email);

    [RelayCommand]
    private async Task PhoneHyperlink() => await ThirdPartyLinkHelper.OpenPhone(ExhibitorPhoneNumber);

    [RelayCommand]
    private async Task WebsiteHyperlink() => await ThirdPartyLinkHelper.OpenWebsite(Website);

    [RelayCommand]
    private async Task YouTubeHyperlink() => await ThirdPartyLinkHelper.OpenWebsite(VideoUri);

    [RelayCommand]
    private async Task FacebookHyperlink() => await ThirdPartyLinkHelper.OpenFacebookLink(FacebookHandle);

    [RelayCommand]
    private async Task TwitterHyperlink() => await ThirdPartyLinkHelper.OpenTwitterLink(TwitterHandle);

    /// <summary>
    /// Same rules as the exhibitor list: the star flips at once, the shared list row follows, and
    /// the server call runs in the background.
    /// </summary>
    [RelayCommand]
    private void FavoriteTapped()
    {
        try
        {
            // Sign-in is checked before registration, so a signed-out user sees only the log-in
            // message.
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

            // The new value is copied into a local, so the background task sends the state of this
            // tap even if the star flips again before it runs.
            var isFavorite = IsFavorite = !IsFavorite;
            _ = Task.Run(() =>
            {
                // The cached row changes only when the list is loaded and holds this exhibitor.
                if (SelectedEventHelper.Instance.ExhibitorList?.FirstOrDefault(x => x.ExhibitorId == ExhibitorId) is { } exhibitor)
                {
                    exhibitor.IsFavorite = isFavorite;
                }

                GuideApiClient.UpdateFavoriteExhibitor(ExhibitorId, isFavorite);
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
        // An ExhibitorId below 1 means the constructor found no loaded event.
        if (IsBusy || ExhibitorId < 1)
        {
            return;
        }

        _ = Task.Run(() =>
        {
            var result = GuideApiClient.SaveExhibitorRating(ExhibitorId, value);
            // After a failed save the cached row keeps its old rating. The handler gets a null
            // code when the call returns nothing.
            if (result?.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            if (SelectedEventHelper.Instance.ExhibitorList?.FirstOrDefault(x => x.ExhibitorId == ExhibitorId) is { } exhibitor)
            {
                exhibitor.Rating = value;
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
            IsBusy = true;
            await Task.Run(() =>
            {
                var result = GuideApiClient.GetEventExhibitorDetail(ExhibitorId);
                // A null result is recorded as EventNotFound, so the error handler below still has
                // a code.
                DataFetchResultCode = result?.ResultCode ?? ResultCodes.EventNotFound;
                if (DataFetchResultCode != ResultCodes.Success || result!.Data is not { } exhibitor)
                {
                    return;
                }

                ExhibitorName = exhibitor.ExhibitorName;
                // An empty booth number is kept as it is, while a non-empty one goes into the
                // localized booth format.
                BoothNumber = string.IsNullOrEmpty(exhibitor.BoothNumber)
                    ? exhibitor.BoothNumber
                    : string.Format(Strings.BoothDisplayString, exhibitor.BoothNumber);
                LogoUri = exhibitor.LogoUri;
                // The long description wins when non-empty, then the short one, then an empty
                // string.
                DescriptionForDisplay = !string.IsNullOrEmpty(exhibitor.LongDescription) ? exhibitor.LongDescription : exhibitor.Description ?? "";
                Email = exhibitor.ProfileEmail;
                ShowEmailLink = !string.IsNullOrEmpty(exhibitor.ProfileEmail);
                ExhibitorPhoneNumber = exhibitor.ExhibitorPhoneNumber;
                Website = exhibitor.Website;
                VideoUri = exhibitor.VideoUri;
                FacebookHandle = exhibitor.FacebookHandle;
                TwitterHandle = exhibitor.TwitterHandle;
                IsFavorite = exhibitor.IsFavorite;
                Rating = exhibitor.Rating;
                ExhibitorDocuments = exhibitor.ExhibitorDocuments ?? [];

                // Messaging and meetings need the feature on and the exhibitor's contact listed as
                // an attendee who shares the profile, as on the sponsor page.
                var eventInfo = SelectedEventHelper.Instance.EventInfo;
                // E-mails match ignoring case. A missing attendee list or an empty profile e-mail
                // counts as not found.
                var attendeeExists = !string.IsNullOrEmpty(exhibitor.ProfileEmail) &&
                                     SelectedEventHelper.Instance.AttendeeList?.Any(u =>
                                         string.Equals(u.Email, exhibitor.ProfileEmail, StringComparison.OrdinalIgnoreCase) && u.ShareProfile) == true;
                // Every flag must be true. For example, messages enabled and the attendee list
                // shown, but no sharing attendee with that e-mail, gives false. The
                // non-short-circuit & gives the same result as && here.
                ShowMessagingLink = eventInfo.ShowEventMessagesInApp & eventInfo.ShowAttendeeList & attendeeExists;
                ShowMeetingLink = eventInfo.ShowEventMeetingsInApp & eventInfo.ShowAttendeeList & attendeeExists;
            });

            // Checked after the await, outside the background task, so the handler runs where
            // GetData was called.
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
