/*
 * Tests start-up routing, push-token registration, log-in, account creation, password recovery,
 * the side menu, My events and event search. Most steps drive view models on the phone's current
 * page, such as setting a property and then executing a command inside Act, and the resulting page
 * type is checked. Server effects are checked through the fixture: the request paths in
 * app.Received, the text mails in app.Outbox, or the settings the app stored. Many tests begin by
 * logging out, so they start on the log-in page whatever an earlier test left behind.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using EvdeTo.Helpers;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Account;
using EvdeTo.ViewModel.MyEvents;
using EvdeTo.ViewModel.SearchEvents;
using EvdeTo.Views.Account;
using EvdeTo.Views.Event.Dashboard;
using EvdeTo.Views.MyEvents;
using EvdeTo.Views.SearchEvents;
using EvdeTo.Views.Settings;
using Host;
using static EvdeTo.Tests.ServerFixture;

namespace EvdeTo.Tests;

/// <summary>Start-up routing, push registration and the account pages, reached from the log-in page as a user reaches them.</summary>
[Collection("server")]
public class StartAndAccountTests(ServerFixture app)
{
    Phone P => app.Phone;

    /// <summary>
    /// The cast throws if the current page is bound to a different view model, so a wrong route
    /// fails at the next Vm call.
    /// </summary>
    T Vm<T>() => (T)P.Page.BindingContext;

    /// <summary>Taps what the screen shows numbered on the line holding the text.</summary>
    void Tap(string text) => P.Tap(int.Parse(Regex.Match(P.Screen().Split('\n').First(line => line.Contains(text) && line.Contains('[')), @"\[(\d+)\]").Groups[1].Value));

    /// <summary>
    /// A mail counts as sent only if its header has the exact "To:" line directly followed by the
    /// "Subject:" line.
    /// </summary>
    bool Mailed(string to, string subject) => Directory.GetFiles(app.Outbox, "*.txt").Select(File.ReadAllText).Any(mail => mail.Contains($"To: {to}\nSubject: {subject}\n"));

    /// <summary>Logs out as the menu does, then gives the e-mail on the log-in page.</summary>
    void EnterEmail(string email)
    {
        P.Act(NavigationService.LogOutAndGoToLogInEmailPage);
        // Both steps run in one Act, and the email page's view model is read fresh each time.
        P.Act(() => { Vm<LogInEmailViewModel>().Email = email; Vm<LogInEmailViewModel>().NextCommand.Execute(null); });
    }

    /// <summary>
    /// Only usable while the current page is bound to LogInPasswordViewModel, as it is after
    /// EnterEmail succeeds.
    /// </summary>
    void EnterPassword(string password) => P.Act(() => { Vm<LogInPasswordViewModel>().Password = password; Vm<LogInPasswordViewModel>().LogInCommand.Execute(null); });

    [Fact]
    public void StartRoutesByTheStoredLogIn()
    {
        // The app restarts: nothing in memory, the stored settings kept, then App.OnStart.
        void Start(string email, string password, int eventId) => P.Act(() =>
        {
            // Unloading the event and setting the stored values before OnStart is what a cold
            // start from saved settings looks like. OnStart is not public, so it is invoked
            // through reflection.
            SelectedEventHelper.Instance.UnloadEvent();
            SignIn(email, password);
            SettingsHelper.Instance.LastEventId = eventId;
            typeof(Application).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(Application.Current, null);
        });
        // Empty credentials and no event stand for a fresh install.
        Start("", "", 0);
        Assert.IsType<LogInEmailPage>(P.Page);
        Start("ann@example.com", "ann-pass", 1);
        // With a stored event, Ann lands on that event's dashboard, and the My events menu item
        // stays visible.
        Assert.Equal((typeof(DashboardPage), 1, false), (P.Page.GetType(), SelectedEventHelper.Instance.EventInfo.EventId, SettingsHelper.Instance.HideMyEventsMenuItem));
        Start("cleo@example.com", "cleo-pass", 0);
        // Cleo has no stored event, so she lands on My events, and the My events menu item is
        // flagged hidden.
        Assert.Equal((typeof(MyEventsPage), true), (P.Page.GetType(), SettingsHelper.Instance.HideMyEventsMenuItem));
        // Received is cleared so that only the requests made by the refused start are checked.
        app.Received.Clear();
        Start("ann@example.com", "wrong", 1);
        Assert.Equal((typeof(LogInEmailPage), false, false), (P.Page.GetType(), SettingsHelper.Instance.IsUserSignedIn(), SelectedEventHelper.Instance.IsEventLoaded()));
        Assert.Equal("/guide/v1/LogIn", app.Received.Last()); // nothing is asked after a refused log-in
    }

    [Fact]
    public void ANewPushTokenIsRegisteredOnlyForASignedInUser()
    {
        // Logging out first makes the token arrive for a guest.
        P.Act(NavigationService.LogOutAndGoToLogInEmailPage);
        app.Received.Clear();
        P.Act(() => new AndroidFirebaseMessagingService().OnNewToken("token-guest"));
        Assert.NotEqual("token-guest", SettingsHelper.Instance.PlatformNativePushNotificationToken);
        // A guest's token is neither stored nor sent.
        Assert.Empty(app.Received);

        SignIn("ann@example.com", "ann-pass");
        P.Act(() => new AndroidFirebaseMessagingService().OnNewToken("token-ann"));
        Assert.Equal("token-ann", SettingsHelper.Instance.PlatformNativePushNotificationToken);
        // For a signed-in user, exactly one request is made, the tag update.
        Assert.Equal(["/guide/v1/UpdateAzureNotificationsTags"], app.Received);
    }

    [Fact]
    public void TheEmailPageRoutesByTheAccountStatus()
    {
        EnterEmail("not an e-mail");
        // Text that is not an e-mail address stays on the page with an error and no navigation.
        Assert.Equal(Strings.EmailMissingMessage, Vm<LogInEmailViewModel>().ErrorMessage);
        EnterEmail("nobody@example.com");
        Assert.IsType<EmailNotRegisteredPage>(P.Page);
        EnterEmail("una@example.com");
        Assert.IsType<ActivationRequiredPage>(P.Page);
        EnterEmail("ann@example.com");
        // The password page carries the e-mail that was entered, through its own view model.
        Assert.Equal("ann@example.com", Assert.IsType<LogInPasswordPage>(P.Page).BindingContext is LogInPasswordViewModel vm ? vm.Email : null);
    }

    [Fact]
    public void LogInRegistersForPushReloadsMyEventsAndOpensThem()
    {
        EnterEmail("ann@example.com");
        // Cleared after the email step so that only the requests made by logging in are checked.
        app.Received.Clear();
        EnterPassword("ann-pass");
        Assert.IsType<MyEventsPage>(P.Page);
        Assert.Equal(("ann@example.com", 1), (SettingsHelper.Instance.Email, SettingsHelper.Instance.UserId));
        Assert.Contains("/guide/v1/UpdateAzureNotificationsTags", app.Received);
        Assert.Contains("/guide/v1/GetMyEventListItems", app.Received);
    }

    [Fact]
    public void LogInRefusesAnEmptyOrWrongPasswordWithTheAppsAlert()
    {
        EnterEmail("ann@example.com");
        EnterPassword("");
        Assert.Contains(Strings.RequiredField, P.Dialog);
        P.Answer("ok");
        EnterPassword("wrong");
        Assert.Contains(Strings.InvalidCredentialsMessage, P.Dialog);
        P.Answer("ok");
        Assert.IsType<LogInPasswordPage>(P.Page);
        Assert.False(SettingsHelper.Instance.IsUserSignedIn());
    }

    [Fact]
    public void LogInOpensSearchForAUserWithoutEventsAndReloadsAnEventOpenedAsGuest()
    {
        EnterEmail("cleo@example.com");
        EnterPassword("cleo-pass");
        // A user with no events lands on search, and the menu leaves out My events.
        Assert.IsType<SearchEventsPage>(P.Page);
        P.Menu();
        Assert.DoesNotContain(Strings.MyEvents, P.Screen());
        P.Back();

        P.Act(NavigationService.LogOutAndGoToLogInEmailPage);
        // Event 3 is loaded while signed out, as a guest would open it.
        P.Act(() => { SelectedEventHelper.Instance.Load(3); NavigationService.ReloadEvent(); });
        Assert.False(SelectedEventHelper.Instance.IsUserRegisteredForEvent());
        P.Menu();
        Tap(Strings.LogIn);
        P.Act(() => { Vm<LogInEmailViewModel>().Email = "eve@example.com"; Vm<LogInEmailViewModel>().NextCommand.Execute(null); });
        // Logging in from inside the guest's event reloads that event and lands on its dashboard,
        // now with Eve registered.
        EnterPassword("eve-pass");
        Assert.IsType<DashboardPage>(P.Page);
        Assert.Equal((3, true), (SelectedEventHelper.Instance.EventInfo.EventId, SelectedEventHelper.Instance.IsUserRegisteredForEvent()));
    }

    [Fact]
    public void CreateAccountChecksThePasswordsAndSendsTheActivationEmail()
    {
        P.Act(NavigationService.LogOutAndGoToLogInEmailPage);
        P.Act(() => { Vm<LogInEmailViewModel>().Email = "fay@example.com"; Vm<LogInEmailViewModel>().CreateAccountCommand.Execute(null); });
        var vm = Assert.IsType<CreateAccountViewModel>(Assert.IsType<CreateAccountPage>(P.Page).BindingContext);
        // The confirmation is one character short, so registration is refused with the mismatch
        // message and the page stays.
        P.Act(() => { (vm.Password, vm.ConfirmPassword) = ("fay-pass", "fay-pas"); vm.RegisterCommand.Execute(null); });
        Assert.Equal(Strings.PasswordsDoNotMatch, vm.RegisterFailedMessage);
        P.Act(() => { vm.ConfirmPassword = "fay-pass"; vm.RegisterCommand.Execute(null); });
        Assert.IsType<ActivationEmailSent>(P.Page);
        Assert.True(Mailed("fay@example.com", "Activate your account"));
    }

    [Fact]
    public void ActivationRequiredResendsTheActivationEmail()
    {
        EnterEmail("una@example.com");
        // Una's account is not yet activated, which is why her e-mail leads to this page.
        P.Act(() => Vm<ActivationRequiredViewModel>().SendActivationEmailCommand.Execute(null));
        Assert.IsType<ActivationEmailSent>(P.Page);
        Assert.True(Mailed("una@example.com", "Activate your account"));
    }

    [Fact]
    public void ForgotPasswordSendsTheResetEmailAndLeadsBackToLogIn()
    {
        EnterEmail("bea@example.com");
        P.Act(() => Vm<LogInPasswordViewModel>().ForgotPasswordCommand.Execute(null));
        P.Act(() => Assert.IsType<ForgotPasswordViewModel>(Assert.IsType<ForgotPasswordPage>(P.Page).BindingContext).SendResetPasswordEmailCommand.Execute(null));
        var sent = Assert.IsType<PasswordResetEmailSent>(P.Page);
        Assert.True(Mailed("bea@example.com", "Reset your password"));
        P.Act(() => sent.GoToLogInPageCommand.Execute(null));
        // Returning to log-in keeps the address the reset was sent to.
        Assert.Equal("bea@example.com", Vm<LogInEmailViewModel>().Email);
    }

    [Fact]
    public void AnUnregisteredEmailCanContinueAsGuest()
    {
        EnterEmail("nobody@example.com");
        Tap(Strings.ContinueAsGuest);
        // A guest's search page offers a sign-in link.
        Assert.True(Assert.IsType<SearchEventsPage>(P.Page).BindingContext is SearchEventsViewModel { ShowSignInLink: true });
    }

    [Fact]
    public void TheMenuLogsOut()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        P.Menu();
        Tap(Strings.LogOut);
        Assert.Equal((typeof(LogInEmailPage), false, false), (P.Page.GetType(), SettingsHelper.Instance.IsUserSignedIn(), SelectedEventHelper.Instance.IsEventLoaded()));
    }

    [Fact]
    public void TheMenuOffersTheItemsOfASignedInUserOrAGuest()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        P.Menu();
        // Skip(1) drops the menu's heading line, and the regex strips each item's "[n] " so that
        // only the labels are compared. The first item is the signed-in user's name.
        var items = string.Join("|", P.Screen().Split('\n').Skip(1).Select(line => Regex.Replace(line, @"^\[\d+\] ", "")));
        Assert.Equal($"Ann Archer|{Strings.MyEvents}|{Strings.SearchEvents}|{Strings.ReloadEvent}|{Strings.Settings}|{Strings.LogOut}", items);
        Tap(Strings.Settings);
        Assert.IsType<SettingsPage>(P.Page);

        P.Act(NavigationService.LogOutAndGoToLogInEmailPage);
        P.Act(NavigationService.GoToSearchEventsPage);
        P.Menu();
        // A guest's menu has three items, and the whole screen is compared, heading included.
        Assert.Equal($"== {Strings.Options} ==\n[1] {Strings.SearchEvents}\n[2] {Strings.Settings}\n[3] {Strings.LogIn}", P.Screen());
        Tap(Strings.LogIn);
        Assert.IsType<LogInEmailPage>(P.Page);
    }

    [Fact]
    public void MyEventsListsUpcomingAndPastEventsAndOpensOne()
    {
        EnterEmail("ann@example.com");
        EnterPassword("ann-pass");
        var vm = Vm<MyEventsViewModel>();
        // Only event 1 is upcoming for Ann. Showing past events switches the list to event 2,
        // which is then opened by tapping its name.
        Assert.Equal([1], vm.SelectedEventList.Select(e => e.EventId));
        P.Act(() => vm.ShowPastEventsCommand.Execute(null));
        Assert.Equal([2], vm.SelectedEventList.Select(e => e.EventId));
        Tap("Northern Food Fair 2026");
        Assert.IsType<DashboardPage>(P.Page);
        Assert.Equal(2, SelectedEventHelper.Instance.EventInfo.EventId);
    }

    [Fact]
    public void SearchFindsEventsByNameAndOpensOne()
    {
        P.Act(NavigationService.LogOutAndGoToLogInEmailPage);
        P.Act(NavigationService.GoToSearchEventsPage);
        P.Type(int.Parse(Regex.Match(P.Screen(), @"\[(\d+)\] search").Groups[1].Value), "coastal");
        // Searching for "coastal" finds only event 3.
        Assert.Equal([3], Vm<SearchEventsViewModel>().EventList!.Select(e => e.EventId));
        Tap("Coastal Design Week 2027");
        Assert.IsType<DashboardPage>(P.Page);
        Assert.Equal(3, SelectedEventHelper.Instance.EventInfo.EventId);
    }

    [Fact]
    public void TheSearchPageOffersAGuestToLogIn()
    {
        P.Act(NavigationService.LogOutAndGoToLogInEmailPage);
        P.Act(NavigationService.GoToSearchEventsPage);
        Tap(Strings.LogIn);
        Assert.IsType<LogInEmailPage>(P.Page);
    }
}
