/*
 * Routes every screen change in the app. A change either replaces the window's page with a new
 * RootPage flyout built from a RootPageName, or pushes a page onto the current flyout's Detail
 * navigation stack. The state these routes depend on lives in helper singletons. SettingsHelper
 * holds sign-in and the last event id, SelectedEventHelper holds the loaded event, and
 * SelectedMeetingHelper holds the chosen meeting; most GoTo methods check these first and fall
 * back to GoToRootPage when no event is loaded. Before a push, IsPageAlreadyShown stops a second
 * copy of the page that is already on top. Any move to the login root goes through ChangeRootPage,
 * which signs the user out, and apart from GoToLogInEmailPage and the property accessors each
 * method logs and swallows the exceptions it catches.
 */
using BarcodeScanning;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.ViewModel.Shared;
using EvdeTo.Views.Account;
using EvdeTo.Views.Event.AttendanceCertificates;
using EvdeTo.Views.Event.Attendee;
using EvdeTo.Views.Event.AttendeeList;
using EvdeTo.Views.Event.Contacts;
using EvdeTo.Views.Event.Dashboard;
using EvdeTo.Views.Event.EventInfo;
using EvdeTo.Views.Event.Exhibitors;
using EvdeTo.Views.Event.Feedback;
using EvdeTo.Views.Event.GamesAndPrizes;
using EvdeTo.Views.Event.Meetings;
using EvdeTo.Views.Event.MoreInfo;
using EvdeTo.Views.Event.MyRegistration;
using EvdeTo.Views.Event.Notes;
using EvdeTo.Views.Event.Notifications;
using EvdeTo.Views.Event.Photos;
using EvdeTo.Views.Event.Polls;
using EvdeTo.Views.Event.Posts;
using EvdeTo.Views.Event.Profile;
using EvdeTo.Views.Event.Questions;
using EvdeTo.Views.Event.Sessions;
using EvdeTo.Views.Event.Shared;
using EvdeTo.Views.Event.Speakers;
using EvdeTo.Views.Event.Sponsors;
using EvdeTo.Views.Event.Surveys;
using EvdeTo.Views.Event.Messages;
using EvdeTo.Views.MyEvents;
using EvdeTo.Views.SearchEvents;
using EvdeTo.Views.Settings;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;
using MainThread = Microsoft.Maui.ApplicationModel.MainThread;
using Mopups.Interfaces;
using Mopups.Services;
using Microsoft.Maui.Devices;

namespace EvdeTo;

/// <summary>
/// Static, so window and helper state is read at the moment of each call; nothing is cached here
/// except PopupNavigation.
/// </summary>
public static class NavigationService
{
    /// <summary>
    /// Chooses the page a new RootPage opens on. LogInEmailPage has a second effect: ChangeRootPage
    /// signs the user out whenever this value is passed, whichever method asked for it.
    /// </summary>
    public enum RootPageName
    {
        MyEventsPage,
        EventDashboardPage,
        SearchEventsPage,
        LogInEmailPage
    }

    /// <summary>
    /// The getter reads the first window's page and yields null when there is no
    /// Application.Current or when that page is not a FlyoutPage. The setter replaces the window
    /// content as a whole and does nothing when there is no application.
    /// </summary>
    public static FlyoutPage CurrentFlyoutPage
    {
        get => Application.Current?.Windows[0].Page as FlyoutPage;
        set
        {
            if (Application.Current != null)
            {
                Application.Current.Windows[0].Page = value;
            }
        }
    }

    /// <summary>
    /// Every push lands on the Detail page's stack, so the flyout menu stays in place above it.
    /// With CurrentFlyoutPage null this throws; IsPageAlreadyShown catches that and returns true,
    /// so most GoTo methods then return without pushing anything.
    /// </summary>
    private static INavigation Navigation => CurrentFlyoutPage.Detail.Navigation;

    /// <summary>
    /// Handed unchanged to the PollSessionSelectionPage constructor by
    /// GoToPollSessionSelectionPage.
    /// </summary>
    public enum PollSessionSelectionNextPage
    {
        PostPollPage,
        PollsPage
    }

    /// <summary>
    /// With no flyout page this returns an already completed task and shows nothing. An awaiting
    /// caller then carries on as if the alert had been dismissed; GoToContactListPage, for example,
    /// goes straight to the profile.
    /// </summary>
    public static Task DisplayAlert(string title, string message, string buttonCaption)
    {
        try
        {
            return CurrentFlyoutPage != null ? CurrentFlyoutPage.DisplayAlert(title, message, buttonCaption) : Task.CompletedTask;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Chooses the first root page at startup. The stored last event id is loaded only when it is
    /// positive and no event is in memory yet, so an event loaded earlier in the process is kept as
    /// it is.
    /// </summary>
    public static async Task LaunchApp()
    {
        try
        {
            if (SettingsHelper.Instance.LastEventId > 0 && !SelectedEventHelper.Instance.IsEventLoaded())
            {
                SelectedEventHelper.Instance.Load(SettingsHelper.Instance.LastEventId);
            }

            if (SettingsHelper.Instance.IsUserSignedIn())
            {
                // A signed-in state stored on the device is not trusted on its own; the login is
                // repeated against the API. A null result, or Data null (a refused login) or below 1,
                // sends the user to the login root, which signs them out.
                var apiCommandResult = await GuideApiClient.LogIn();
                if (apiCommandResult == null || (apiCommandResult.Data ?? 0) < 1)
                {
                    LogOutAndGoToLogInEmailPage();
                    return;
                }

                // The user's event lists are reloaded only after the repeated login has succeeded.
                EventListHelper.Instance.ReloadMyEventLists();
                // The dashboard is chosen only when an event is loaded and has its guide app
                // enabled. A loaded event with IsGuideAppEnabled false still lands on My Events.
                var rootPageName = SelectedEventHelper.Instance.IsEventLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled
                    ? RootPageName.EventDashboardPage
                    : RootPageName.MyEventsPage;
                ChangeRootPage(rootPageName);
            }
            else
            {
                // A signed-out user can still reach the dashboard of a loaded, guide-enabled
                // event. Otherwise the login root is chosen, and ChangeRootPage clears the sign-in
                // state again.
                var rootPageName = SelectedEventHelper.Instance.IsEventLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled
                    ? RootPageName.EventDashboardPage
                    : RootPageName.LogInEmailPage;
                ChangeRootPage(rootPageName);
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Loads the last event whenever its id is positive, even when an event is already loaded, so
    /// the event data is read again. Sign-in is not checked here, so without a loaded guide-enabled
    /// event the user lands on My Events and not on the login page.
    /// </summary>
    public static void ReloadEvent()
    {
        try
        {
            if (SettingsHelper.Instance.LastEventId > 0)
            {
                SelectedEventHelper.Instance.Load(SettingsHelper.Instance.LastEventId);
            }

            var rootPageName = SelectedEventHelper.Instance.IsEventLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled
                ? RootPageName.EventDashboardPage
                : RootPageName.MyEventsPage;
            ChangeRootPage(rootPageName);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Fallback used by nearly every event page when no event is loaded. It looks only at sign-in
    /// and whether an event is loaded, not at IsGuideAppEnabled. Example: signed out with no event
    /// gives LogInEmailPage and a sign-out; signed in with no event gives MyEventsPage.
    /// </summary>
    public static void GoToRootPage()
    {
        try
        {
            if (SettingsHelper.Instance.IsUserSignedIn())
            {
                ChangeRootPage(SelectedEventHelper.Instance.IsEventLoaded() ? RootPageName.EventDashboardPage : RootPageName.MyEventsPage);
            }
            else
            {
                ChangeRootPage(SelectedEventHelper.Instance.IsEventLoaded() ? RootPageName.EventDashboardPage : RootPageName.LogInEmailPage);
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Replaces the root instead of pushing, so the current back stack is discarded. No sign-in is
    /// required.
    /// </summary>
    public static void GoToSearchEventsPage()
    {
        try
        {
            if (IsPageAlreadyShown(typeof(SearchEventsPage)))
            {
                return;
            }

            ChangeRootPage(RootPageName.SearchEventsPage);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }

    }

    /// <summary>
    /// Pushes onto the current stack instead of resetting the root, so the user stays signed in and
    /// can go back. There is no catch here, but a missing flyout is already caught in
    /// IsPageAlreadyShown, which returns true and stops the push.
    /// </summary>
    public static void GoToLogInEmailPage(string email = null)
    {

        if (IsPageAlreadyShown(typeof(LogInEmailPage)))
        {
            return;
        }

        Navigation.PushAsync(new LogInEmailPage(email));
    }

    /// <summary>
    /// The email and both flags are passed to the page as given; nothing here checks them.
    /// </summary>
    public static void GoToLogInPasswordPage(string email, bool canUserAccessAnyEvents, bool isCloudUser)
    {
        try
        {
            if (IsPageAlreadyShown(typeof(LogInPasswordPage)))
            {
                return;
            }
            Navigation.PushAsync(new LogInPasswordPage(email, canUserAccessAnyEvents, isCloudUser));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The sign-out happens inside ChangeRootPage, triggered by choosing LogInEmailPage.
    /// </summary>
    public static void LogOutAndGoToLogInEmailPage()
    {
        try
        {
            ChangeRootPage(RootPageName.LogInEmailPage);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Needs a signed-in user but no loaded event. A signed-out user is sent to the login root
    /// instead, with sign-out.
    /// </summary>
    public static void GoToProfile()
    {
        try
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                LogOutAndGoToLogInEmailPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(Profile)))
            {
                return;
            }

            Navigation.PushAsync(new Profile());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Same sign-in gate as GoToProfile, with no event check.
    /// </summary>
    public static void GoToExportNotesPage()
    {
        try
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                LogOutAndGoToLogInEmailPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ExportNotesPage)))
            {
                return;
            }

            Navigation.PushAsync(new ExportNotesPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Same sign-in gate as GoToProfile; the page is pushed, not set as root.
    /// </summary>
    public static void GoToSendNotificationPage()
    {
        try
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                LogOutAndGoToLogInEmailPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SendNotificationPage)))
            {
                return;
            }

            Navigation.PushAsync(new SendNotificationPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Sign-in is tested before the on-top check, so a signed-out user is logged out even while My
    /// Events is showing. When it passes, the whole root is replaced.
    /// </summary>
    public static void GoToMyEventsPage()
    {
        try
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                LogOutAndGoToLogInEmailPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(MyEventsPage)))
            {
                return;
            }

            ChangeRootPage(RootPageName.MyEventsPage);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Without an event, GoToRootPage can only choose My Events or the login page, because it never
    /// picks the dashboard when no event is loaded.
    /// </summary>
    public static void GoToEventDashboardPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(DashboardPage)))
            {
                return;
            }

            ChangeRootPage(RootPageName.EventDashboardPage);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Reuses ViewPdfPage with a DocumentModel built from the event's floor-plan URI. A null or
    /// empty URI returns with no message to the user.
    /// </summary>
    public static void GoToEventFloorPlanPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (string.IsNullOrEmpty(SelectedEventHelper.Instance.EventInfo.ExhibitorsFloorPlanUri))
            {
                return;
            }

            // The title comes from the localized Strings resource, so it follows the app's
            // language.
            var documentModel = new DocumentModel
            {
                DocumentName = Strings.FloorPlan,
                DocumentUri = SelectedEventHelper.Instance.EventInfo.ExhibitorsFloorPlanUri
            };
            Navigation.PushAsync(new ViewPdfPage(documentModel));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Common event-page flow, repeated by the methods below unless noted. With no event loaded, go
    /// to GoToRootPage; with the same page type on top, do nothing; otherwise push a new instance.
    /// </summary>
    public static void GoToAttendanceCertificateListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(AttendanceCertificateListPage)))
            {
                return;
            }

            // PushAsync is not awaited here or in the other synchronous GoTo methods. The method
            // returns before the page appears, and the catch sees only exceptions thrown before
            // PushAsync hands back its task.
            Navigation.PushAsync(new AttendanceCertificateListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// sessionId may be null and is passed to the page as it is. This method has no on-top test, so
    /// each call pushes a page.
    /// </summary>
    public static void GoToViewAttendanceCertificatePage(int? sessionId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            Navigation.PushAsync(new ViewAttendeeCertificatePage(sessionId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public static void GoToGamesAndPrizesPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            // When games are off for the event the call returns silently, without an alert.
            if (!SelectedEventHelper.Instance.EventInfo.AreGamesEnabled)
            {
                return;
            }

            if (IsPageAlreadyShown(typeof(GamesAndPrizesPage)))
            {
                return;
            }

            Navigation.PushAsync(new GamesAndPrizesPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public static void GoToEventInfoPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(EventInfoPage)))
            {
                return;
            }

            Navigation.PushAsync(new EventInfoPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Async, so the awaited alert and push keep their failures inside this try.
    /// </summary>
    public static async Task GoToContactListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ContactListPage)))
            {
                return;
            }

            // Comparing with false means a null UserProfile, which gives null, does not count as
            // incomplete. Example: UserProfile null gives null == false, which is false, so the
            // list opens. IsUserProfileComplete false shows the alert and then opens the profile.
            if (SelectedEventHelper.Instance.UserProfile?.IsUserProfileComplete == false)
            {
                // Awaited so the profile page is pushed only after the alert has closed.
                await DisplayAlert(Strings.ReviewProfile, Strings.ReviewProfileMessage, Strings.Ok);
                GoToProfile();
                return;
            }

            // Reached only when the profile is complete or unknown.
            await Navigation.PushAsync(new ContactListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public static void GoToContactExchangePage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ContactExchangePage)))
            {
                return;
            }

            Navigation.PushAsync(new ContactExchangePage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The push is awaited, so failures raised while it runs reach the catch as well.
    /// </summary>
    public static async Task GoToContactPage(string contactEmail, bool isNewContact)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ContactPage)))
            {
                return;
            }

            await Navigation.PushAsync(new ContactPage(contactEmail, isNewContact));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Plain event-page flow with no arguments.
    /// </summary>
    public static void GoToExportContactListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ExportContactListPage)))
            {
                return;
            }

            Navigation.PushAsync(new ExportContactListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Opens SessionListPage; the method's name and the page's name differ, but the flow is the
    /// common one.
    /// </summary>
    public static void GoToEventAgendaPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SessionListPage)))
            {
                return;
            }

            Navigation.PushAsync(new SessionListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Only the page type is compared, so while a SessionPage is on top, asking for a different
    /// session id does nothing.
    /// </summary>
    public static void GoToEventSessionDetailPage(int sessionId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SessionPage)))
            {
                return;
            }

            Navigation.PushAsync(new SessionPage(sessionId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public static void GoToEventSpeakerListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SpeakerListPage)))
            {
                return;
            }

            Navigation.PushAsync(new SpeakerListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Same type-only test: with a SpeakerPage on top, another speaker cannot be opened through
    /// here.
    /// </summary>
    public static void GoToEventSpeakerDetailPage(int eventPersonId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SpeakerPage)))
            {
                return;
            }

            Navigation.PushAsync(new SpeakerPage(eventPersonId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Plain event-page flow for the attendee list.
    /// </summary>
    public static void GoToEventAttendeeListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(AttendeeListPage)))
            {
                return;
            }

            Navigation.PushAsync(new AttendeeListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// AttendeeSelectionPopupPage is pushed as an ordinary page on the Detail stack, not through
    /// PopupNavigation.
    /// </summary>
    public static void GoToAttendeeSelectionPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(AttendeeSelectionPopupPage)))
            {
                return;
            }

            Navigation.PushAsync(new AttendeeSelectionPopupPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Receives the list item's view model instead of an id, and passes it straight to the Attendee
    /// page.
    /// </summary>
    public static void GoToEventAttendeeDetailPage(AttendeeListItemViewModel attendeeListItemViewModel)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(Attendee)))
            {
                return;
            }

            Navigation.PushAsync(new Attendee(attendeeListItemViewModel));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Plain event-page flow for the exhibitor list.
    /// </summary>
    public static void GoToEventExhibitorListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ExhibitorListPage)))
            {
                return;
            }

            Navigation.PushAsync(new ExhibitorListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Plain event-page flow for the notes summary.
    /// </summary>
    public static void GoToNotesSummaryPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(NotesSummary)))
            {
                return;
            }

            Navigation.PushAsync(new NotesSummary());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The defaults of 0 and an empty title are passed through to SessionNoteList unchanged.
    /// </summary>
    public static void GoToSessionNoteListPage(int selectedSessionId = 0, string selectedSessionTitle = "")
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SessionNoteList)))
            {
                return;
            }

            Navigation.PushAsync(new SessionNoteList(selectedSessionId, selectedSessionTitle));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// The default sessionId of 0 is passed through to AddSessionNote unchanged.
    /// </summary>
    public static void GoToAddSessionNotePage(int sessionId = 0)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(AddSessionNote)))
            {
                return;
            }

            Navigation.PushAsync(new AddSessionNote(sessionId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// The default speakerId of 0 is passed through to AddSpeakerNote unchanged.
    /// </summary>
    public static void GoToAddSpeakerNotePage(int speakerId = 0)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(AddSpeakerNote)))
            {
                return;
            }

            Navigation.PushAsync(new AddSpeakerNote(speakerId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// The default exhibitorId of 0 is passed through to AddExhibitorNote unchanged.
    /// </summary>
    public static void GoToAddExhibitorNotePage(int exhibitorId = 0)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(AddExhibitorNote)))
            {
                return;
            }

            Navigation.PushAsync(new AddExhibitorNote(exhibitorId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// The defaults of 0 and an empty name are passed through to SpeakerNoteList unchanged.
    /// </summary>
    public static void GoToSpeakerNoteListPage(int selectedSpeakerId = 0, string selectedSpeakerName = "")
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SpeakerNoteList)))
            {
                return;
            }

            Navigation.PushAsync(new SpeakerNoteList(selectedSpeakerId, selectedSpeakerName));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// The defaults of 0 and an empty name are passed through to ExhibitorNoteList unchanged.
    /// </summary>
    public static void GoToExhibitorNoteListPage(int selectedExhibitorId = 0, string selectedExhibitorName = "")
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ExhibitorNoteList)))
            {
                return;
            }

            Navigation.PushAsync(new ExhibitorNoteList(selectedExhibitorId, selectedExhibitorName));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Type-only on-top test: a second exhibitor cannot be opened while an ExhibitorPage is on top.
    /// </summary>
    public static void GoToEventExhibitorDetailPage(int eventExhibitorId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ExhibitorPage)))
            {
                return;
            }

            Navigation.PushAsync(new ExhibitorPage(eventExhibitorId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// async void, so callers cannot await it or see its outcome. The awaited push sits inside the
    /// try, so push failures are logged here instead of escaping.
    /// </summary>
    public static async void GoToViewPdfPage(DocumentModel documentModel)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ViewPdfPage)))
            {
                return;
            }

            await Navigation.PushAsync(new ViewPdfPage(documentModel));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Plain event-page flow for the sponsor list.
    /// </summary>
    public static void GoToEventSponsorListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SponsorListPage)))
            {
                return;
            }

            Navigation.PushAsync(new SponsorListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    public static void GoToEventPhotosPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(PhotoListPage)))
            {
                return;
            }

            Navigation.PushAsync(new PhotoListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    public static void GoToEventPostListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(PostListPage)))
            {
                return;
            }
            Navigation.PushAsync(new PostListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Type-only on-top test, as with the other detail pages.
    /// </summary>
    public static void GoToEventSponsorDetailPage(int eventSponsorId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SponsorPage)))
            {
                return;
            }

            Navigation.PushAsync(new SponsorPage(eventSponsorId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Needs both a loaded event and a meeting loaded in SelectedMeetingHelper. The page takes no
    /// arguments, so the meeting has to be chosen there before this call. A missing meeting sends
    /// the user to the root, not back a page.
    /// </summary>
    public static void GoToMeetingDetailsPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded() || !SelectedMeetingHelper.Instance.IsLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(MeetingDetailsPage)))
            {
                return;
            }

            Navigation.PushAsync(new MeetingDetailsPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The checks run in order: event, on-top page, then registration. A user not registered for
    /// the event is sent to the meetings list, which runs its own checks again. attendeeEmail may
    /// be null.
    /// </summary>
    public static void GoToAddMeeting(string attendeeEmail = null)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(AddMeetingPage)))
            {
                return;
            }

            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                GoToEventMeetingsListPage();
                return;
            }

            Navigation.PushAsync(new AddMeetingPage(attendeeEmail));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Same event-and-meeting requirement as GoToMeetingDetailsPage.
    /// </summary>
    public static void GoToUpdateMeetingPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded() || !SelectedMeetingHelper.Instance.IsLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(UpdateMeetingPage)))
            {
                return;
            }

            Navigation.PushAsync(new UpdateMeetingPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Follows the common event-page flow for the registration details page.
    /// </summary>
    public static void MyRegistrationDetails()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(MyRegistrationDetailsPage)))
            {
                return;
            }

            Navigation.PushAsync(new MyRegistrationDetailsPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Opens ModerateQuestionsPage with false, while GoToAnswerQuestionsPage opens it with true.
    /// Because the on-top test sees only the type, neither call does anything while a
    /// ModerateQuestionsPage of the other mode is on top.
    /// </summary>
    public static void GoToModerateQuestionsPage(int sessionId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ModerateQuestionsPage)))
            {
                return;
            }

            Navigation.PushAsync(new ModerateQuestionsPage(sessionId, false));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Same page type as GoToModerateQuestionsPage, with the second argument true.
    /// </summary>
    public static void GoToAnswerQuestionsPage(int sessionId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ModerateQuestionsPage)))
            {
                return;
            }

            Navigation.PushAsync(new ModerateQuestionsPage(sessionId, true));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// All four values are passed to AnswerQuestionPage as they are.
    /// </summary>
    public static void GoToAnswerQuestionPage(int sessionId, int questionId, string question, string attendeeName)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(AnswerQuestionPage)))
            {
                return;
            }

            Navigation.PushAsync(new AnswerQuestionPage(sessionId, questionId, question, attendeeName));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// nextPage is only carried through to the selection page.
    /// </summary>
    public static void GoToPollSessionSelectionPage(PollSessionSelectionNextPage nextPage)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(PollSessionSelectionPage)))
            {
                return;
            }

            Navigation.PushAsync(new PollSessionSelectionPage(nextPage));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Opens PollListPage for the given session id and title.
    /// </summary>
    public static void GoToPollsPage(int selectedSessionId, string selectedSessionTitle)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(PollListPage)))
            {
                return;
            }

            Navigation.PushAsync(
                new PollListPage(selectedSessionId, selectedSessionTitle));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Moderator counterpart of GoToPollsPage, using its own page type for the on-top test.
    /// </summary>
    public static void GoToModeratorPollListPage(int selectedSessionId, string selectedSessionTitle)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ModeratorPollListPage)))
            {
                return;
            }

            Navigation.PushAsync(new ModeratorPollListPage(selectedSessionId, selectedSessionTitle));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public static void GoToPollDetailPage(int eventId, int pollId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }


            if (IsPageAlreadyShown(typeof(PollDetailPage)))
            {
                return;
            }

            // The page is built from pollId alone.
            var page = new PollDetailPage(pollId);
            Navigation.PushAsync(page);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// pollId is nullable and is passed with the session id and title to ModeratorDraftPollPage.
    /// </summary>
    public static void GoToNewPollPage(int sessionId, string sessionTitle, int? pollId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ModeratorDraftPollPage)))
            {
                return;
            }

            var page = new ModeratorDraftPollPage(sessionId, sessionTitle, pollId);
            Navigation.PushAsync(page);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Opens a posted poll by id; the on-top test again uses only the type.
    /// </summary>
    public static void GoToModeratorPostedPollDetailPage(int pollId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ModeratorPostedPollDetailPage)))
            {
                return;
            }

            var page = new ModeratorPostedPollDetailPage(pollId);
            Navigation.PushAsync(page);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Takes the detail page's view model instead of an id and hands it to the responses page.
    /// </summary>
    public static void GoToModeratorPostedPollResponsesPage(ModeratorPostedPollDetailViewModel pollDetailViewModel)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ModeratorPostedPollResponsesPage)))
            {
                return;
            }

            Navigation.PushAsync(new ModeratorPostedPollResponsesPage(pollDetailViewModel));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The push is awaited, so callers can await the navigation and the catch sees push failures.
    /// </summary>
    public static async Task GoToFeedbackPage(int selectedSessionId, string selectedSessionTitle)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(FeedbackPage)))
            {
                return;
            }

            await Navigation.PushAsync(new FeedbackPage(selectedSessionId, selectedSessionTitle));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Account pages from here on skip the event check, so they work while signed out.
    /// </summary>
    public static void GoToCreateAccountPage(string email)
    {
        try
        {

            if (IsPageAlreadyShown(typeof(CreateAccountPage)))
            {
                return;
            }

            Navigation.PushAsync(new CreateAccountPage(email));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// No arguments and no sign-in or event check.
    /// </summary>
    public static void GoToEmailNotRegisteredPage()
    {
        try
        {
            if (IsPageAlreadyShown(typeof(EmailNotRegisteredPage)))
            {
                return;
            }

            Navigation.PushAsync(new EmailNotRegisteredPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The email is passed to the page as given.
    /// </summary>
    public static void GoToForgotPasswordPage(string email)
    {
        try
        {
            if (IsPageAlreadyShown(typeof(ForgotPasswordPage)))
            {
                return;
            }

            Navigation.PushAsync(new ForgotPasswordPage(email));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The root is first reset to the login page, which also signs the user out, and then the
    /// activation page is pushed through Navigation.
    /// </summary>
    public static void GoToActivationEmailSentPage(string email)
    {
        try
        {
            if (IsPageAlreadyShown(typeof(ActivationEmailSent)))
            {
                return;
            }

            ChangeRootPage(RootPageName.LogInEmailPage);
            Navigation.PushAsync(new ActivationEmailSent(email));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Pushed onto the current stack; the root and sign-in state are left alone.
    /// </summary>
    public static void GoToActivationRequiredPage(string email)
    {
        try
        {
            if (IsPageAlreadyShown(typeof(ActivationRequiredPage)))
            {
                return;
            }

            Navigation.PushAsync(new ActivationRequiredPage(email));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Pushed onto the current stack; the root and sign-in state are left alone.
    /// </summary>
    public static void GoToPasswordResetEmailSentPage(string email)
    {
        try
        {
            if (IsPageAlreadyShown(typeof(PasswordResetEmailSent)))
            {
                return;
            }

            Navigation.PushAsync(new PasswordResetEmailSent(email));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Also the target GoToAddMeeting uses for users who are not registered.
    /// </summary>
    public static void GoToEventMeetingsListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(MeetingListPage)))
            {
                return;
            }

            Navigation.PushAsync(new MeetingListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Also the target GoToConversationDetailPage uses for users who are not registered.
    /// </summary>
    public static void GoToEventConversationListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ConversationListPage)))
            {
                return;
            }

            Navigation.PushAsync(new ConversationListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The checks run in order: event, on-top page, then registration. A user not registered for
    /// the event gets the conversation list instead of the chat with recipientEmail.
    /// </summary>
    public static void GoToConversationDetailPage(string recipientEmail)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(ConversationDetailPage)))
            {
                return;
            }

            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                GoToEventConversationListPage();
                return;
            }

            Navigation.PushAsync(new ConversationDetailPage(recipientEmail));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Plain event-page flow for notifications.
    /// </summary>
    public static void GoToEventNotificationListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(NotificationListPage)))
            {
                return;
            }

            Navigation.PushAsync(new NotificationListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Needs neither sign-in nor a loaded event.
    /// </summary>
    public static void GoToSettingsPage()
    {
        try
        {
            if (IsPageAlreadyShown(typeof(SettingsPage)))
            {
                return;
            }

            Navigation.PushAsync(new SettingsPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Plain event-page flow for the survey list.
    /// </summary>
    public static void GoToSurveyListPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(SurveyListPage)))
            {
                return;
            }

            Navigation.PushAsync(new SurveyListPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    public static void GoToSurveyDetailPage(int eventId, int surveyId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }


            if (IsPageAlreadyShown(typeof(SurveyDetailPage)))
            {
                return;
            }

            // The page is built from surveyId alone.
            var page = new SurveyDetailPage(surveyId);
            Navigation.PushAsync(page);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Compares the exact runtime type of the top page only. Example: with the stack
    /// [DashboardPage, SessionListPage, SessionPage], asking about SessionListPage gives false, so
    /// a second list is pushed above the detail. An empty stack also gives false.
    /// </summary>
    private static bool IsPageAlreadyShown(Type type)
    {
        try
        {
            var navigationStack = Navigation.NavigationStack;
            return navigationStack.Count > 0 && navigationStack[^1].GetType() == type;
        }
        catch (Exception e)
        {
            e.LogException();
            // Returning true on failure makes every caller skip its push. A missing flyout or
            // Detail therefore ends in no navigation instead of a second exception.
            return true;
        }
    }

    /// <summary>
    /// A new RootPage replaces the old flyout together with its whole Detail stack, so nothing from
    /// before can be popped back to.
    /// </summary>
    private static void ChangeRootPage(RootPageName rootPageName)
    {
        try
        {
            // The window page is set inside BeginInvokeOnMainThread, so callers on any thread can
            // ask for a root change.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (Application.Current != null)
                {
                    CurrentFlyoutPage = new RootPage(rootPageName);
                }
            });

            // SignOut is called outside the main-thread block, so it runs even when
            // Application.Current is null and no new root is set.
            if (rootPageName == RootPageName.LogInEmailPage)
            {
                SettingsHelper.Instance.SignOut();
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Takes the id of the note to edit; the same pattern follows for speaker and exhibitor notes.
    /// </summary>
    public static void GoToUpdateSessionNote(int sessionNoteId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(UpdateSessionNote)))
            {
                return;
            }

            Navigation.PushAsync(new UpdateSessionNote(sessionNoteId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Passes the speaker note id to UpdateSpeakerNote after the common checks.
    /// </summary>
    public static void GoToUpdateSpeakerNote(int speakerNoteId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(UpdateSpeakerNote)))
            {
                return;
            }

            Navigation.PushAsync(new UpdateSpeakerNote(speakerNoteId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Passes the exhibitor note id to UpdateExhibitorNote after the common checks.
    /// </summary>
    public static void GoToUpdateExhibitorNote(int exhibitorNoteId)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(UpdateExhibitorNote)))
            {
                return;
            }

            Navigation.PushAsync(new UpdateExhibitorNote(exhibitorNoteId));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Plain event-page flow for the more-info page.
    /// </summary>
    public static void GoToMoreInfoPage()
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(MoreInfoPage)))
            {
                return;
            }

            Navigation.PushAsync(new MoreInfoPage());
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Pops only when at least two pages are on the stack, so the bottom page is never removed. A
    /// count of 0 or 1, or a null stack, returns without popping. The Navigation getter still
    /// throws when there is no flyout, and that lands in the catch.
    /// </summary>
    public static async Task PopNavigationStack()
    {
        try
        {
            if (Navigation?.NavigationStack is not { Count: > 1 })
            {
                return;
            }

            await Navigation.PopAsync();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Android and iOS always use BarcodeScannerPage. On any other platform the saved
    /// BarcodeScannerDeviceInfo decides: a video capture device goes to
    /// GoToWindowsBarcodeScannerCameraPage with that device's id, and any other device uses
    /// BarcodeScannerPage.
    /// </summary>
    public static async Task GoToBarcodeScannerPage(Action<BarcodeResult> barcodesDetectedCallback, Action backCallback = null)
    {
        try
        {
            bool isPhoneOrScannerEnabledWebcamAvailable;
            // Stays empty on Android and iOS, where no device id is read.
            var defaultCaptureDeviceId = string.Empty;

            if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
            {
                isPhoneOrScannerEnabledWebcamAvailable = true;
            }
            else
            {
                var deviceInfo = SettingsHelper.Instance.BarcodeScannerDeviceInfo;
                isPhoneOrScannerEnabledWebcamAvailable = !deviceInfo.IsVideoCaptureDevice;
                defaultCaptureDeviceId = deviceInfo.DeviceId;
            }

            // This branch runs before the event check below; GoToWindowsBarcodeScannerCameraPage
            // repeats that check itself.
            if (!isPhoneOrScannerEnabledWebcamAvailable)
            {
                await GoToWindowsBarcodeScannerCameraPage(defaultCaptureDeviceId, barcodesDetectedCallback, backCallback);
                return;
            }

            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(BarcodeScannerPage)))
            {
                return;
            }

            // Both callbacks go to the page as given; backCallback may be null.
            var page = new BarcodeScannerPage(barcodesDetectedCallback,backCallback);
            await CurrentFlyoutPage.Detail.Navigation.PushAsync(page);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Receives the capture device id along with the callbacks and passes them to the page after
    /// the event and on-top checks.
    /// </summary>
    public static async Task GoToWindowsBarcodeScannerCameraPage(string deviceId, Action<BarcodeResult> barcodesDetectedCallback, Action backCallback = null)
    {
        try
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                GoToRootPage();
                return;
            }

            if (IsPageAlreadyShown(typeof(WindowsBarcodeScannerCameraPage)))
            {
                return;
            }

            var page = new WindowsBarcodeScannerCameraPage(deviceId,barcodesDetectedCallback, backCallback);
            await CurrentFlyoutPage.Detail.Navigation.PushAsync(page);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }


    /// <summary>
    /// No event or sign-in check, so a photo can be shown from any screen. A null title becomes an
    /// empty string before it reaches PhotoViewModel.
    /// </summary>
    public static async Task GoToPhotoPage(string photoUrl, string title = null)
    {
        try
        {
            if (IsPageAlreadyShown(typeof(PhotoPage)))
            {
                return;
            }

            var photoPage = new PhotoPage(new PhotoViewModel
            {
                Title = title ?? string.Empty,
                PhotoUrl = photoUrl
            });
            await CurrentFlyoutPage.Detail.Navigation.PushAsync(photoPage);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Set once when the class is initialized to the Mopups singleton. It is for pages shown as
    /// popups instead of on the Detail stack.
    /// </summary>
    public static IPopupNavigation PopupNavigation { get; } = MopupService.Instance;
}
