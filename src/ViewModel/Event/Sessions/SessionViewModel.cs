/*
 * Loads one session's detail from the server and turns it into the properties and show or enable
 * flags the session page binds to, then sends the page's taps on to other pages by the user's
 * role. GetData fills everything after a background fetch while IsBusy is set, and OnRatingChanged
 * relies on that flag to tell a loaded rating from one the user picks. ToggleFavorite and rating
 * changes update the view model first and make their server calls from background tasks, so the
 * page does not wait on them. SessionId is fixed at construction, and the fetch and the session
 * commands all key on it.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Sessions;

/// <summary>
/// A session's page: its details, check-in state and rating, and the ways on to its polls,
/// questions, feedback, notes, people and documents.
/// </summary>
public partial class SessionViewModel : BaseViewModel
{
    [ObservableProperty] private string? _title;
    [ObservableProperty] private string? _description;
    [ObservableProperty] private string? _location;
    [ObservableProperty] private string? _sessionDateTimeSummaryString;
    [ObservableProperty] private ObservableCollection<SessionTagModel> _tags = [];
    [ObservableProperty] private bool _showAboutSection;
    [ObservableProperty] private bool _isFavorite;
    [ObservableProperty] private int _rating;
    [ObservableProperty] private bool _isSessionRatingAllowed;
    [ObservableProperty] private bool _isCheckedIn;
    [ObservableProperty] private bool _showCheckInButton;
    [ObservableProperty] private bool _showCheckOutButton;
    [ObservableProperty] private bool _showAttendeeNotAllowed;
    [ObservableProperty] private bool _showRegistrationRequired;
    [ObservableProperty] private bool _showPollsButton;
    [ObservableProperty] private bool _showQAndAButton;
    [ObservableProperty] private bool _showFeedbackButton;
    [ObservableProperty] private bool _showNotesButton;
    [ObservableProperty] private string? _sessionNotesCaption;
    [ObservableProperty] private bool _showVirtualSessionJoinButton;
    [ObservableProperty] private bool _enableJoinVirtualSessionButton;
    [ObservableProperty] private string? _virtualSessionJoinCaption;
    [ObservableProperty] private string? _virtualSessionJoinInstructions;
    [ObservableProperty] private ObservableCollection<EventSpeakerSummaryModel> _speakers = [];
    [ObservableProperty] private ObservableCollection<EventSponsorSummaryModel> _sponsors = [];
    [ObservableProperty] private ObservableCollection<AttendeeListItemViewModel> _attendees = [];
    [ObservableProperty] private ObservableCollection<DocumentModel> _documents = [];
    [ObservableProperty] private string? _profileStatusString;

    public SessionViewModel()
    {
    }

    /// <summary>
    /// Without a loaded event the page goes to the root, and SessionId stays 0.
    /// </summary>
    public SessionViewModel(int sessionId)
    {
        // The check runs before SessionId is assigned, so a view model built without a loaded
        // event has no session, and OnRatingChanged's SessionId guard then skips any save.
        if (!SelectedEventHelper.Instance.IsEventLoaded())
        {
            NavigationService.GoToRootPage();
            return;
        }

        SessionId = sessionId;
    }

    /// <summary>
    /// Raised with the session id when an attendee taps Q&amp;A; the page checks whether a question
    /// may be asked and opens the question popup.
    /// </summary>
    public event Action<int>? OpenAskQuestionPopup;

    /// <summary>
    /// Get-only and set only in the constructor, so one view model serves a single session for its
    /// whole life.
    /// </summary>
    public int SessionId { get; }
    /// <summary>
    /// These three are filled by GetData for the page to read; they stay false until a fetch
    /// succeeds.
    /// </summary>
    public bool CanAttendeeAttendSession { get; private set; }
    public bool IsCheckInCodeRequired { get; private set; }
    public bool IsCheckOutCodeRequired { get; private set; }

    /// <summary>
    /// The tickets that admit to the session, shown by the required options popup.
    /// </summary>
    public List<string> RequiredOptions { get; private set; } = [];

    /// <summary>
    /// Set in GetData by matching the signed-in e-mail against the session's speakers, ignoring
    /// case; QAndA uses it to send a speaker to the answer page.
    /// </summary>
    private bool IsUserSpeakerForSession { get; set; }
    /// <summary>
    /// Read only by JoinVirtualSession; the join button that reaches it shows only when the
    /// session's URI is non-empty.
    /// </summary>
    private string? VirtualSessionUri { get; set; }

    /// <summary>
    /// Same rules as the agenda: the star flips at once, the cached agenda row follows, and the
    /// server call runs in the background.
    /// </summary>
    [RelayCommand]
    private void ToggleFavorite()
    {
        try
        {
            // Sign-in is checked before registration, so a user who is not signed in gets the
            // log-in message rather than the registration one.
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

            // The new value is kept in a local so the background task applies the state the user
            // chose, even if IsFavorite changes again before the task runs.
            var isFavorite = IsFavorite = !IsFavorite;
            _ = Task.Run(() =>
            {
                // The cached agenda row gets the same value so the agenda's star matches this
                // page; a null list or a session missing from it skips this step.
                if (SelectedEventHelper.Instance.SessionList?.FirstOrDefault(s => s.EventSessionId == SessionId) is { } session)
                {
                    session.IsFavorite = isFavorite;
                }

                GuideApiClient.UpdateFavoriteSession(SessionId, isFavorite);
            });
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Moderators go to the session's poll list for moderators, everyone else to its posted polls.
    /// </summary>
    [RelayCommand]
    private void Polls()
    {
        if (SelectedEventHelper.Instance.IsModeratorForEvent)
        {
            // Title is null until GetData has filled it, so an empty title is passed in that case.
            NavigationService.GoToModeratorPollListPage(SessionId, Title ?? "");
            return;
        }

        NavigationService.GoToPollsPage(SessionId, Title ?? "");
    }

    /// <summary>
    /// Moderators moderate the questions, the session's speakers answer them, attendees ask one.
    /// </summary>
    [RelayCommand]
    private void QAndA()
    {
        // Moderator is checked first, so a moderator who is also a speaker of the session goes to
        // moderation, not to answering.
        if (SelectedEventHelper.Instance.IsModeratorForEvent)
        {
            NavigationService.GoToModerateQuestionsPage(SessionId);
        }
        else if (IsUserSpeakerForSession)
        {
            NavigationService.GoToAnswerQuestionsPage(SessionId);
        }
        else
        {
            OpenAskQuestionPopup?.Invoke(SessionId);
        }
    }

    [RelayCommand]
    private async Task Feedback() => await NavigationService.GoToFeedbackPage(SessionId, Title ?? "");

    [RelayCommand]
    private void Notes() => NavigationService.GoToSessionNoteListPage(SessionId, Title ?? "");

    /// <summary>
    /// The null-forgiving operator relies on the button being shown only when GetData found a
    /// non-empty URI.
    /// </summary>
    [RelayCommand]
    private async Task JoinVirtualSession() => await VirtualSessionHelper.JoinVirtualSessionInNativeApplication(VirtualSessionUri!);

    public void GoToSelectedSpeaker(int eventSpeakerId) => NavigationService.GoToEventSpeakerDetailPage(eventSpeakerId);

    public void GoToSelectedSponsor(int sponsorId) => NavigationService.GoToEventSponsorDetailPage(sponsorId);

    public void GoToSelectedAttendee(AttendeeListItemViewModel attendee) => NavigationService.GoToEventAttendeeDetailPage(attendee);

    /// <summary>
    /// A rating set by GetData while busy is the stored one and is not sent back.
    /// </summary>
    partial void OnRatingChanged(int value)
    {
        // SessionId below 1 covers view models made by the parameterless constructor or without a
        // loaded event; they have no session to rate.
        if (IsBusy || SessionId < 1)
        {
            return;
        }

        // The rating keeps the value the user set even when the save fails; only the alert or
        // sign-out from GeneralErrorApiResultHandle follows.
        _ = Task.Run(() =>
        {
            var result = GuideApiClient.SaveSessionRating(SessionId, value);
            if (result?.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
            }
        });
    }

    /// <summary>
    /// async void, so the page can call it on each appearance and as the check-in popup's reload;
    /// failures are logged here, and IsLoaded is set even when the fetch fails.
    /// </summary>
    public async void GetData()
    {
        try
        {
            // This must be set before Rating is assigned below, otherwise loading would send the
            // stored rating straight back to the server.
            IsBusy = true;
            var helper = SelectedEventHelper.Instance;
            // The agenda lists are read off the UI thread too, since a first read fetches them.
            var (result, agendaRow, canAttend) = await Task.Run(() => (GuideApiClient.GetEventSessionDetail(SessionId),
                helper.SessionList?.FirstOrDefault(s => s.EventSessionId == SessionId),
                helper.AllowedSessionList?.Any(s => s.EventSessionId == SessionId) == true));

            // On failure no property is assigned, so the page keeps its earlier values, while the
            // finally block still marks it loaded.
            if (result?.ResultCode != ResultCodes.Success || result.Data is not { } session)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            // Read once here so every flag below uses the same registration and moderator state.
            var isRegistered = helper.IsUserRegisteredForEvent();
            var isModerator = helper.IsModeratorForEvent;

            Title = session.Title;
            Description = session.Description;
            Location = session.Location;
            SessionDateTimeSummaryString = DateTimeHelper.FormatSessionDateTimeSummaryForDisplay(
                session.StartDateInEventTimeZone, session.EndDateInEventTimeZone, SettingsHelper.Instance.LanguageId);
            Tags = new ObservableCollection<SessionTagModel>(session.Tags);
            // Shown when there is a description or at least one tag; for example, an empty
            // description with two tags still shows the section.
            ShowAboutSection = !string.IsNullOrEmpty(Description) || Tags.Count > 0;
            IsFavorite = session.IsFavorite;
            Rating = session.Rating;
            // Both must hold: the event allows session ratings and the user is registered for the
            // event.
            IsSessionRatingAllowed = helper.EventInfo?.AllowAttendeesToRateSessions == true && isRegistered;

            IsCheckedIn = session.IsCheckedIn;
            // Exactly one of the check-in and check-out buttons shows, chosen by the current
            // check-in state.
            ShowCheckInButton = !IsCheckedIn;
            ShowCheckOutButton = IsCheckedIn;
            IsCheckInCodeRequired = session.IsCheckInCodeRequired;
            IsCheckOutCodeRequired = session.IsCheckOutCodeRequired;

            CanAttendeeAttendSession = canAttend;
            RequiredOptions = session.TicketNamesForSession;
            // Both flags come from the cached agenda row; a session that is not in the agenda list
            // shows neither notice.
            ShowAttendeeNotAllowed = agendaRow?.ShowAttendeeNotAllowed == true;
            ShowRegistrationRequired = agendaRow?.ShowRegistrationRequired == true;

            IsUserSpeakerForSession = session.Speakers.Any(s => string.Equals(s.Email, SettingsHelper.Instance.Email, StringComparison.OrdinalIgnoreCase));
            // && binds tighter than ||, so a moderator always sees polls, while anyone else needs
            // both event-level and session-level poll access.
            ShowPollsButton = isModerator || helper.CanUserAccessPollsForEvent() && helper.CanAttendeeAccessPollsForSession(SessionId);
            // For example, a registered attendee whose registration does not allow this session
            // sees Q&A only as a moderator or as one of its speakers.
            ShowQAndAButton = isModerator || IsUserSpeakerForSession || isRegistered && canAttend;
            ShowFeedbackButton = session.HasFeedbackForm && isRegistered;
            ShowNotesButton = isRegistered;
            SessionNotesCaption = Strings.Notes;

            VirtualSessionUri = session.VirtualSessionUri;
            ShowVirtualSessionJoinButton = !string.IsNullOrEmpty(session.VirtualSessionUri);
            // The join button shows whenever there is a URI, but is enabled only for registered
            // attendees allowed into the session.
            EnableJoinVirtualSessionButton = isRegistered && canAttend;
            // An event without its own caption falls back to the localized "Watch" text.
            VirtualSessionJoinCaption = string.IsNullOrEmpty(session.VirtualSessionJoinCaption) ? Strings.Watch : session.VirtualSessionJoinCaption;
            VirtualSessionJoinInstructions = session.VirtualSessionJoinInstructions;

            Speakers = new ObservableCollection<EventSpeakerSummaryModel>(session.Speakers);
            Sponsors = new ObservableCollection<EventSponsorSummaryModel>(session.Sponsors);
            // Attendees become row view models, the type GoToSelectedAttendee receives when a row
            // is tapped.
            Attendees = ConvertModelHelper.ConvertApiEventAttendeeListToViewModel(session.Attendees);
            Documents = new ObservableCollection<DocumentModel>(session.Documents);
            ProfileStatusString = helper.UserProfile?.ShareProfile == true ? Strings.ProfileStatusVisible : Strings.ProfileStatusHidden;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsLoaded = true;
            // IsBusy is cleared only after every property is set, so rating changes made by the
            // user after loading are saved.
            IsBusy = false;
        }
    }
}
