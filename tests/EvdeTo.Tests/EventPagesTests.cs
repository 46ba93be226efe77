/*
 * Drives the app's event pages through the phone of the shared server fixture, and checks what
 * each page shows, sends to the server and hands to the device. Most tests open Eve's event 3,
 * then reach a page by tapping its line in the screen text or by calling a NavigationService
 * method inside P.Act. Taps use the bracketed numbers that Screen prints on a line. Device
 * hand-offs are read from the entries that AndroidDevice.Shown gains, and server effects are read
 * back through GuideApiClient or counted in the fixture's Received requests.
 */
using System.Text;
using System.Text.RegularExpressions;
using Android;
using EvdeTo.Helpers;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.EventDashboard;
using EvdeTo.ViewModel.Event.EventInfo;
using EvdeTo.ViewModel.Event.GamesAndPrizes;
using EvdeTo.ViewModel.Event.MyRegistration;
using EvdeTo.ViewModel.Shared;
using EvdeTo.Views.Event.AttendanceCertificates;
using EvdeTo.Views.Event.Dashboard;
using EvdeTo.Views.Event.Shared;
using EvdeTo.Views.WelcomePage;
using Host;
using D = EvdeTo.Models.MenuItem.Destinations;

namespace EvdeTo.Tests;

/// <summary>The event dashboard and the event pages it opens; most run as Eve on her own event 3.</summary>
[Collection("server")]
public class EventPagesTests(ServerFixture app)
{
    Phone P => app.Phone;

    /// <summary>
    /// Casts the binding context of the page in front; if that page's view model is of another
    /// type, the cast throws InvalidCastException and the test fails.
    /// </summary>
    T Vm<T>() => (T)P.Page.BindingContext;

    /// <summary>Taps what the screen shows numbered on the (n-th) line holding the text.</summary>
    void Tap(string text, int nth = 0) => P.Tap(int.Parse(Regex.Match(P.Screen().Split('\n').Where(line => line.Contains(text) && line.Contains('[')).ElementAt(nth), @"\[(\d+)\]").Groups[1].Value));

    /// <summary>
    /// Counts the device's Shown entries before the action runs and returns only those added after
    /// it, so entries left by earlier tests on the shared fixture are not counted.
    /// </summary>
    List<string> Shown(Action action)
    {
        var before = AndroidDevice.Shown.Count;
        action();
        return [.. AndroidDevice.Shown.Skip(before)];
    }

    /// <summary>The PDF file that the page's web view was handed.</summary>
    string Pdf(string webView)
    {
        // The web view's source must be a URL source; stripping the file-URI prefix from its URL
        // gives a local path that can be read.
        var file = CommonHelper.StripFileUriPrefix(Assert.IsType<UrlWebViewSource>(P.Page.FindByName<WebView>(webView).Source).Url);
        // A PDF file starts with the ASCII bytes "%PDF", so checking the first four bytes confirms
        // the file is a PDF without parsing it.
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(file)[..4]));
        return file;
    }

    void OpenEve() => app.OpenEvent("eve@example.com", "eve-pass", 3);

    [Fact]
    public void TheDashboardShowsTheTilesWithBadgesAndOpensEachTilesPage()
    {
        OpenEve();
        // Both casts fail the test unless the dashboard is in front with its own view model.
        var rows = Assert.IsType<EventDashboardViewModel>(Assert.IsType<DashboardPage>(P.Page).BindingContext).DashboardRows;
        // Only these three rows may carry an alert badge, each with a count of 1, in this order.
        Assert.Equal([(D.EventMeetings, 1), (D.EventMessages, 1), (D.EventNotifications, 1)], rows.Where(r => r.AlertCount > 0).Select(r => (r.Destination, r.AlertCount)));
        var pages = new Dictionary<D, string>
        {
            [D.Agenda] = "SessionListPage", [D.Speakers] = "SpeakerListPage", [D.Exhibitors] = "ExhibitorListPage", [D.EventFloorPlan] = "ViewPdfPage",
            [D.Sponsors] = "SponsorListPage", [D.Attendees] = "AttendeeListPage", [D.EventMeetings] = "MeetingListPage", [D.EventMessages] = "ConversationListPage",
            [D.EventNotifications] = "NotificationListPage", [D.Posts] = "PostListPage", [D.Polls] = "PollSessionSelectionPage", [D.Surveys] = "SurveyListPage",
            [D.Photos] = "PhotoListPage", [D.Contacts] = "ContactListPage", [D.AllNotes] = "NotesSummary", [D.MyRegistration] = "MyRegistrationDetailsPage",
            [D.AttendanceCertificate] = "AttendanceCertificateListPage", [D.GamesAndPrizes] = "GamesAndPrizesPage", [D.EventInfo] = "EventInfoPage", [D.MoreInfo] = "MoreInfoPage",
        };
        // The rows must be exactly the dictionary's destinations, compared in the order its keys
        // enumerate.
        Assert.Equal(pages.Keys, rows.Select(r => r.Destination));
        foreach (var row in rows)
        {
            Tap(row.Title);
            // One tuple assert checks both the page type's name and that no dialog opened on the
            // way.
            Assert.Equal((pages[row.Destination], null), (P.Page.GetType().Name, P.Dialog));
            // Going back must return to the dashboard; otherwise the next row's title would be
            // looked for on the wrong screen.
            P.Back();
            Assert.IsType<DashboardPage>(P.Page);
        }
    }

    [Fact]
    public void TheWelcomeImageIsShownOncePerEvent()
    {
        // Event 4, unlike event 3, puts the welcome image in front when it opens.
        app.OpenEvent("eve@example.com", "eve-pass", 4);
        Assert.IsType<WelcomeImagePage>(P.Page);
        // Waits up to 50 × 200 ms = 10 s for the welcome image to leave the modal stack, then
        // settles the phone before the page beneath is checked.
        for (var i = 0; i < 50 && P.Window.Navigation.ModalStack.Count > 0; i++) Thread.Sleep(200);
        P.Settle();
        Assert.IsType<DashboardPage>(P.Page);
        // Leaving for My Events and coming back to the dashboard must not push the welcome image a
        // second time.
        P.Act(NavigationService.GoToMyEventsPage);
        P.Act(NavigationService.GoToEventDashboardPage);
        Assert.IsType<DashboardPage>(P.Page);
        Assert.Empty(P.Window.Navigation.ModalStack);
    }

    [Fact]
    public void EventInfoOpensItsLinksAndSavesTheRating()
    {
        OpenEve();
        P.Act(NavigationService.GoToEventInfoPage);
        var vm = Vm<EventInfoViewModel>();
        // Each command hands exactly one launcher entry to the device; the comma in the map query
        // arrives escaped as %2C.
        Assert.Equal(["launcher: geo:0,0?q=Pier Hall%2C Brighton", "launcher: mailto:mo@example.com", "launcher: https://design.example/"], Shown(() =>
        {
            P.Act(() => vm.OpenMapsOnDeviceCommand.Execute(null));
            P.Act(() => vm.EmailLinkCommand.Execute(null));
            P.Act(() => vm.WebsiteHyperlinkCommand.Execute(null));
        }));
        // nth counts from zero, so this taps the fourth line holding "(star", which gives a rating
        // of 4.
        Tap("(star", 3);
        Assert.Equal(4, vm.Rating);
        // Reading event 3's info back from the server shows the rating was saved there, not only
        // set in the view model.
        Assert.Equal(4, GuideApiClient.GetEventInfo(3)!.Data.Rating);
    }

    [Fact]
    public void MoreInfoShowsTheEventsText()
    {
        OpenEve();
        P.Act(NavigationService.GoToMoreInfoPage);
        Assert.Contains("Bring a sketchbook.", P.Screen());
    }

    [Fact]
    public void MyRegistrationShowsTheCodeItsBarcodeAndTheTickets()
    {
        OpenEve();
        P.Act(NavigationService.MyRegistrationDetails);
        var vm = Vm<MyRegistrationViewModel>();
        Assert.Equal(("Eve Stone", "CDW-0066"), (vm.RegistrantName, vm.ConfirmationCode));
        Assert.NotEmpty(vm.ConfirmationCodeBarcodeImageByteArray!);
        Assert.Matches("(?is)studio pass.*Day 3", P.Screen());
    }

    [Fact]
    public void SettingsChangeTheAppLanguageAndTellWhenNoScannerIsThere()
    {
        OpenEve();
        P.Act(NavigationService.GoToSettingsPage);
        try
        {
            Tap(Strings.Language);
            // The language dialog is answered with the option text as it is shown.
            P.Answer("Dansk - Danmark");
            Assert.Equal("da-DK", SettingsHelper.Instance.LanguageId);
            Assert.Contains("Dansk - Danmark", P.Screen());
        }
        finally
        {
            // The default language is restored even when an assert above fails, because later
            // tests in the collection share this app.
            SettingsHelper.Instance.LanguageId = SettingsHelper.DefaultLanguageId;
        }
        Tap(Strings.BarcodeScanner);
        // With no scanner on the device, tapping the scanner setting opens a dialog with this
        // message instead of a scanner.
        Assert.Contains(Strings.BarcodeScannerNotAvailableMessage, P.Dialog);
        P.Answer("ok");
    }

    [Fact]
    public void PhotosListTheEventsPhotosAndOpenOne()
    {
        OpenEve();
        P.Act(NavigationService.GoToEventPhotosPage);
        Tap("Pier Hall");
        var photo = Assert.IsType<PhotoViewModel>(Assert.IsType<PhotoPage>(P.Page).BindingContext);
        // The photo's URL is built on the test server's address, so app.Url is put in front of the
        // expected path.
        Assert.Equal(("Pier Hall", app.Url + "/guide/v1/files/pier.png"), (photo.Title, photo.PhotoUrl));
    }

    [Fact]
    public void GamesAndPrizesShowMyScoreTheTopThreePrizesPointsAndHowToPlay()
    {
        OpenEve();
        P.Act(NavigationService.GoToGamesAndPrizesPage);
        // (?s) lets . cross line ends, so the pattern fixes the order on screen: Eve's own score
        // of 15, her leaderboard line, the Sketchbook prize, then the "Visit the studios." item
        // with 4 two lines after it.
        Assert.Matches(@"(?s)Eve Stone\n.*\n15\n.*Eve Stone\n15\n.*Sketchbook\n.*Visit the studios\.\n.*\n4\n", P.Screen());
        // Asked again twice while the scores load, the page still loads them once.
        int Loads() => app.Received.Count(r => r.Contains("GetGameScores"));
        var before = Loads();
        // The three GetData tasks are started in one Act and discarded, so the later calls come
        // while the first still loads; together they may add exactly one GetGameScores request.
        P.Act(() => { var vm = Vm<GamesAndPrizesViewModel>(); _ = vm.GetData(); _ = vm.GetData(); _ = vm.GetData(); });
        Assert.Equal(before + 1, Loads());
    }

    [Fact]
    public void PostsAndAConversationAskedToLoadAgainWhileTheyLoadLoadOnce()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        foreach (var (open, command) in new (Action, string)[] { (NavigationService.GoToEventPostListPage, "GetPosts"),
            (() => NavigationService.GoToConversationDetailPage("sam@example.com"), "GetMessagesForConversation") })
        {
            P.Act(open);
            var before = app.Received.Count(r => r.Contains(command));
            P.Act(() =>
            {
                // dynamic lets one loop call GetData on both pages' view models, which are of
                // different types.
                dynamic vm = P.Page.BindingContext;
                _ = vm.GetData();
                _ = vm.GetData();
                _ = vm.GetData();
            });
            // Each page is counted by its own request name, so three calls in a row may cause only
            // one new request.
            Assert.Equal(before + 1, app.Received.Count(r => r.Contains(command)));
        }
    }

    [Fact]
    public void AttendanceCertificatesAreListedViewedAndShared()
    {
        OpenEve();
        P.Act(NavigationService.GoToAttendanceCertificateListPage);
        Tap("Coastal Design Week 2027");
        // Opening a certificate must hand its web view a local PDF file.
        Pdf("CertificateWebView");
        P.Back();
        // Sharing must add exactly one device entry, naming a file called after the event's
        // certificate.
        var shown = Shown(() => Tap("(share"));
        Assert.Matches(@"^share: .* file .*/Coastal Design Week 2027 - Certificate of attendance$", Assert.Single(shown));
    }

    [Fact]
    public void ThePdfOfAFloorPlanIsViewedInTheApp()
    {
        OpenEve();
        P.Act(NavigationService.GoToEventFloorPlanPage);
        Assert.IsType<ViewPdfPage>(P.Page);
        Pdf("PdfWebView");
    }

    [Fact]
    public void EventPagesTellAGuestOrAnUnregisteredUserWhatIsNeeded()
    {
        // A guest, then a signed-in user not registered for event 3.
        foreach (var (email, password, message) in new[] { ("", "", Strings.LogInRequiredForFeatureMessage), ("cleo@example.com", "cleo-pass", Strings.RegistrationRequired) })
        {
            // An empty email and password open the event as a guest.
            app.OpenEvent(email, password, 3);
            P.Act(NavigationService.MyRegistrationDetails);
            // Neither user may get a confirmation code; only the message shown differs between the
            // two.
            Assert.Equal((message, null), (Vm<MyRegistrationViewModel>().DisplayMessage, Vm<MyRegistrationViewModel>().ConfirmationCode));
            P.Back();
            P.Act(NavigationService.GoToEventInfoPage);
            // Neither a guest nor an unregistered user may rate the event.
            Assert.False(Vm<EventInfoViewModel>().IsEventRatingAllowed);
        }
        // Ann has not checked in to the keynote: its certificate is refused.
        app.OpenEvent("ann@example.com", "ann-pass");
        P.Act(NavigationService.GoToAttendanceCertificateListPage);
        Tap("Opening keynote");
        Assert.Contains(Strings.CheckInRequiredToAccessSessionAttendanceCertificate, P.Dialog);
        P.Answer("ok");
        // After the refusal is dismissed, the certificate list stays in front.
        Assert.IsType<AttendanceCertificateListPage>(P.Page);
    }
}
