/*
 * Drives the agenda and a session's detail page through the text screen the fixture's phone
 * renders, where tappable items appear as "[n] label". Each test first resets the phone with Open,
 * which closes leftover alerts and modal pages and then opens the event for the given user, so
 * tests don't depend on one another's order. Actions go through the screen, and their effects are
 * checked either on the re-rendered screen or directly on the server through GuideApiClient. Tests
 * that change server state read it first, so they still hold after an earlier test has toggled the
 * same favourite.
 */
using System.Text.RegularExpressions;
using Android;
using EvdeTo.Helpers;
using static EvdeTo.Tests.ServerFixture;

namespace EvdeTo.Tests;

/// <summary>The agenda and a session's page, through their pages as the app opens them.</summary>
[Collection("server")]
public class SessionTests(ServerFixture app)
{
    /// <summary>Taps the first thing on the screen whose line holds the text.</summary>
    void Tap(string text)
    {
        var screen = app.Phone.Screen();
        // The lookahead skips a number that is directly followed by another "[digit", so on a line
        // like "[1] [2] Next" the tap goes to 2. Because "[^\n]*" cannot cross a newline, the text
        // must be on the same line as the number.
        var m = Regex.Match(screen, @"\[(\d+)\] (?!\[\d)[^\n]*" + Regex.Escape(text));
        Assert.True(m.Success, $"No \"{text}\" on:\n{screen}");
        app.Phone.Tap(int.Parse(m.Groups[1].Value));
    }

    /// <summary>Closes what an earlier test left open (alerts, popups), then opens the event afresh.</summary>
    void Open(string email, string password, int eventId = 1)
    {
        while (app.Phone.Dialog != null) app.Phone.Back();
        while (app.Phone.Window.Navigation.ModalStack.Count > 0) app.Phone.Back();
        // Dialogs are closed before modal pages, so that Back does not pop a page out from under
        // an open alert.
        app.OpenEvent(email, password, eventId);
    }

    /// <summary>
    /// The default user is Ann. Other tests pass in their own users to see what each user's
    /// registration or role changes.
    /// </summary>
    string Agenda(string email = "ann@example.com", string password = "ann-pass")
    {
        Open(email, password);
        app.Phone.Act(NavigationService.GoToEventAgendaPage);
        return app.Phone.Screen();
    }

    [Fact]
    public void AgendaShowsOneDayAtATimeStepsBetweenDaysAndListsAllByDay()
    {
        // The agenda opens on the first day, so Thursday's panel is not yet listed.
        var screen = Agenda();
        Assert.Contains("WED, MAR 10", screen);
        Assert.Contains("Opening keynote", screen);
        Assert.DoesNotContain("Panel: data at sea", screen);
        Tap("Next");
        screen = app.Phone.Screen();
        Assert.Contains("THU, MAR 11", screen);
        Assert.Contains("Panel: data at sea", screen);
        Assert.DoesNotContain("Opening keynote", screen);
        // On the last day, Next shows "[-]" instead of a number and cannot be tapped.
        Assert.Contains("[-] (Next)", screen);
        Tap("Back");
        Assert.Contains("Opening keynote", app.Phone.Screen());
        Tap("All sessions");
        screen = app.Phone.Screen();
        // "All sessions" lists both days on one screen, and the pattern checks that each session
        // appears under its own day heading, in order.
        Assert.Matches(@"WED, MAR 10[\s\S]*Opening keynote[\s\S]*Sensor lab[\s\S]*THU, MAR 11[\s\S]*Panel: data at sea", screen);
    }

    [Fact]
    public void AgendaSearchFindsByTitleAndRefreshShowsTheServersState()
    {
        Agenda();
        Tap("search");
        // The search box is typed into by the number on its line, and the upper-case "PANEL" still
        // finds the title.
        app.Phone.Type(int.Parse(Regex.Match(app.Phone.Screen(), @"\[(\d+)\] search").Groups[1].Value), "PANEL");
        var screen = app.Phone.Screen();
        Assert.Contains("Panel: data at sea", screen);
        Assert.DoesNotContain("Opening keynote", screen);

        // A favourite set elsewhere shows after a refresh.
        var before = GuideApiClient.GetEventSessionDetail(12)!.Data.IsFavorite;
        // The favourite is flipped on the server outside the app. The app's screen keeps showing
        // the old icon until the refresh.
        GuideApiClient.UpdateFavoriteSession(12, !before);
        // Tapping search again comes before refresh in this flow, so that the refresh item can be
        // found on the screen.
        Tap("search");
        Tap("refresh");
        screen = app.Phone.Screen();
        // "[^\[]*" forces the icon to be the first numbered item after the title, so the check
        // reads this session's own icon. If the favourite was on before the flip, the empty border
        // icon is expected.
        Assert.Matches(@"Sensor lab workshop[^\[]*\[\d+\] \(" + (before ? "ic_favorite_border" : "ic_favorite_solid"), screen);
    }

    [Fact]
    public void FilterPopupNarrowsTheAgendaByTagFavouritesAndAllowedSessionsAndClearsBack()
    {
        // Bea is used because of her registration; her pass does not include the workshop.
        Agenda("bea@example.com", "bea-pass");
        // Session 13 is made a favourite up front, so the Favorites filter below has something to
        // show.
        GuideApiClient.UpdateFavoriteSession(13, true);
        Tap("All sessions");
        // Each call opens the popup and taps the given items in order, then returns the screen.
        // Selections persist from one call to the next, so each call changes the filter left by
        // the one before.
        string Filter(params string[] taps)
        {
            Tap("Filter options");
            foreach (var tap in taps) Tap(tap);
            return app.Phone.Screen();
        }

        var screen = Filter("Workshop", "APPLY");
        // The applied filter's label appears as a line of its own, which is why the newlines are
        // part of the expected text.
        Assert.Contains("\nWorkshop\n", screen);
        Assert.Contains("Sensor lab workshop", screen);
        Assert.DoesNotContain("Opening keynote", screen);

        // Bea's pass doesn't admit to the workshop: "My agenda" keeps only what she may attend.
        screen = Filter("Workshop", "My agenda", "APPLY");
        // Tapping Workshop again turns that tag off, so the label names only Allowed.
        Assert.Contains("\nAllowed\n", screen);
        Assert.Contains("Opening keynote", screen);
        Assert.DoesNotContain("Sensor lab workshop", screen);

        screen = Filter("Favorites", "APPLY");
        // Allowed is still selected from the previous call, so Favorites is added to it.
        Assert.Contains("\nFavorites + Allowed\n", screen);
        Assert.Contains("Panel: data at sea", screen);
        Assert.DoesNotContain("Opening keynote", screen);

        screen = Filter("CLEAR");
        Assert.Contains("Sensor lab workshop", screen);
        Assert.Contains("Opening keynote", screen);
        // CLEAR drops every selection, so no filter label remains.
        Assert.DoesNotContain("Allowed", screen);

        // Cleo isn't registered for the event: "My agenda" tells her why it is empty.
        Agenda("cleo@example.com", "cleo-pass");
        Tap("All sessions");
        // The registration message only appears once "My agenda" is applied; the unfiltered list
        // does not show it.
        Assert.DoesNotContain("You must be registered for this event to access your agenda.", app.Phone.Screen());
        Assert.Contains("You must be registered for this event to access your agenda.", Filter("My agenda", "APPLY"));
    }

    [Fact]
    public void OpensASessionFromTheAgendaAndMarksItFavouriteThereAndOnItsPage()
    {
        Agenda("sam@example.com", "sam-pass");
        var before = GuideApiClient.GetEventSessionDetail(11)!.Data.IsFavorite;
        // The first line holding "ic_favorite" is the keynote's row, which is session 11.
        Tap("ic_favorite");
        Assert.Equal(!before, GuideApiClient.GetEventSessionDetail(11)!.Data.IsFavorite);

        Tap("Opening keynote");
        var screen = app.Phone.Screen();
        // The page shows the title, the time range and day, the room, and then the favourite icon,
        // which must reflect the toggle just made from the agenda.
        Assert.Matches(@"Opening keynote: ports that think\n9:00 AM - 10:00 AM  Wed\nMain stage\n\[\d+\] \(" + (!before ? "ic_favorite_solid" : "ic_favorite_border"), screen);
        Tap("ic_favorite");
        Assert.Equal(before, GuideApiClient.GetEventSessionDetail(11)!.Data.IsFavorite);
    }

    /// <summary>
    /// The page is opened through NavigationService inside Act, in the same way the app opens it.
    /// </summary>
    string Session(int id, string email = "ann@example.com", string password = "ann-pass")
    {
        Open(email, password);
        app.Phone.Act(() => NavigationService.GoToEventSessionDetailPage(id));
        return app.Phone.Screen();
    }

    /// <summary>Types into the first entry or editor on the screen.</summary>
    void Type(string text, string kind = "entry") =>
        app.Phone.Type(int.Parse(Regex.Match(app.Phone.Screen(), $@"\[(\d+)\] {kind}").Groups[1].Value), text);

    /// <summary>
    /// Mo's check-in is refused with "SURF" and accepted with "wave". Check-out then asks for
    /// confirmation before the server clears the check-in.
    /// </summary>
    [Fact]
    public void ChecksInWithTheSessionsCodeAndOutWithout()
    {
        Session(11, "mo@example.com", "mo-pass");
        Tap("Check in");
        Assert.Contains("Enter the session check-in code.", app.Phone.Screen());
        Type("SURF");
        Assert.Contains("The check-in code is not valid.", app.Phone.Dialog);
        // The alert must be answered before the code can be typed again.
        app.Phone.Answer("OK");
        Type("wave");
        Assert.True(GuideApiClient.GetEventSessionDetail(11)!.Data.IsCheckedIn);

        Tap("Check out");
        Assert.Contains("Do you want to check out of this session?", app.Phone.Screen());
        Tap("SUBMIT");
        Assert.False(GuideApiClient.GetEventSessionDetail(11)!.Data.IsCheckedIn);
        Assert.Contains("(Check in)", app.Phone.Screen());
    }

    [Fact]
    public void RatesTheSessionAndSendsItsFeedbackForm()
    {
        Session(11, "bea@example.com", "bea-pass");
        var stars = Regex.Matches(app.Phone.Screen(), @"\[(\d+)\] \(star\)");
        // Matches are in screen order, so index 3 is the fourth star, which gives a rating of 4.
        app.Phone.Tap(int.Parse(stars[3].Groups[1].Value));
        Assert.Equal(4, GuideApiClient.GetEventSessionDetail(11)!.Data.Rating);

        Tap("Feedback");
        var screen = app.Phone.Screen();
        Assert.Contains("== Keynote feedback ==", screen);
        Assert.Contains("Tell us how it went.", screen);
        Type("Great start.", "editor");
        Tap("Submit");
        var feedback = GuideApiClient.GetSessionFeedbackDetails(11).Result!.Data;
        Assert.True(feedback.HasResponded);
        // The slider is never moved, so the 3 that is sent is the value the form started with. The
        // editor's text arrives in the form's second element.
        Assert.Equal(("3", "Great start."), (feedback.FeedbackForm[0].MobileSliderFormElement.Value, feedback.FeedbackForm[1].MobileLongTextFormElement.Value));
        // Once the feedback is sent, its form closes.
        Assert.DoesNotContain("Keynote feedback", app.Phone.Screen());
    }

    [Fact]
    public void AsksAQuestionOnceTheServerAllowsIt()
    {
        Session(11, "bea@example.com", "bea-pass");
        Tap("Q&A");
        Type("Is the stream recorded?", "editor");
        Tap("OK");
        Assert.DoesNotContain("== Ask a question ==", app.Phone.Screen());
        // The question list is read after signing in as Mo, who moderates this session's
        // questions.
        SignIn("mo@example.com", "mo-pass");
        Assert.Contains(GuideApiClient.GetQuestionList(11)!.Data.QuestionsForSession, q => q.Question == "Is the stream recorded?" && q.AttendeeName == "Bea Lind");
    }

    [Fact]
    public void ViewsAndSharesItsDocumentAndJoinsTheVirtualSession()
    {
        Session(11, "mo@example.com", "mo-pass");
        Tap("Watch live");
        // Opening an external link is recorded in AndroidDevice.Shown rather than launching a
        // browser, so the last entry names the stream's address.
        Assert.Equal("browser: https://stream.example/keynote", AndroidDevice.Shown.Last());

        Tap("Slides");
        // The document is saved to a local file, and the screen shows that file's path, which the
        // group captures.
        var file = Regex.Match(app.Phone.Screen(), @"== Slides ==[\s\S]*\(web page (.*keynote-slides\.pdf)\)").Groups[1].Value;
        Assert.StartsWith("%PDF", File.ReadAllText(file));
        app.Phone.Back();
        Tap("share");
        // The share entry carries the same local file that was viewed.
        Assert.Equal($"share:  | file {file}", AndroidDevice.Shown.Last());
    }

    [Fact]
    public void ShowsTheOptionsASessionRequiresAndOpensItsSpeakerSponsorAndAttendee()
    {
        Session(12, "bea@example.com", "bea-pass");
        // Bea's pass does not include session 12, so the page shows "[ Not allowed ]", which opens
        // the list of registration options the session requires.
        Tap("[ Not allowed ]");
        Assert.Matches(@"Required options[\s\S]*requires one of the following registration options\.\nWorkshop", app.Phone.Screen());
        app.Phone.Back();
        Tap("Archer, Ann");
        Assert.Contains("Quay Labs", app.Phone.Screen());
        app.Phone.Back();
        Tap("Lena Fjord");
        Assert.Contains("Lena studies sensor drift.", app.Phone.Screen());

        Session(11, "bea@example.com", "bea-pass");
        Tap("Tidewise");
        Assert.Matches(@"== Sponsors ==[\s\S]*Gold sponsor\.", app.Phone.Screen());
    }

    [Fact]
    public void OpensItsPollsQAndAAndNotesAsItsUserMay()
    {
        // Ann's notes are opened as Ann. Sam and Mo then get different Polls and Q&A pages because
        // of their roles.
        Session(11);
        Tap("Notes");
        Assert.Matches(@"== Notes for Opening keynote: ports that think ==[\s\S]*Ask about tide APIs\.", app.Phone.Screen());

        // A speaker answers the questions, a moderator moderates them and the polls.
        Session(11, "sam@example.com", "sam-pass");
        Tap("Polls");
        Assert.Matches(@"== Opening keynote: ports that think ==[\s\S]*Which topic next\?[\s\S]*Open \(1\)", app.Phone.Screen());
        app.Phone.Back();
        Tap("Q&A");
        Assert.Contains("== Answer questions ==", app.Phone.Screen());
        Session(11, "mo@example.com", "mo-pass");
        Tap("Polls");
        Assert.Matches(@"Enjoying the keynote\?\n\s*Draft[\s\S]*Drafts \(1\)", app.Phone.Screen());
        app.Phone.Back();
        Tap("Q&A");
        Assert.Matches(@"== Moderate questions ==[\s\S]*Will the slides be shared\?", app.Phone.Screen());
    }

    [Fact]
    public void RefusesWhatTheRegistrationOrSessionDoesNotAllow()
    {
        // The alert is read before being answered with OK, so the next tap starts from a clear
        // screen.
        string Refusal(string tap)
        {
            Tap(tap);
            var dialog = app.Phone.Dialog;
            app.Phone.Answer("OK");
            return dialog!;
        }

        Session(12, "bea@example.com", "bea-pass");
        Assert.Contains("This session is not included in your registration.", Refusal("Check in"));
        Session(13);
        Assert.Contains("Questions are not open for this session.", Refusal("Q&A"));
        Assert.Contains("This document is available after you check in to the session.", Refusal("Panel notes"));

        // Mo moderates the food fair but isn't registered for it.
        Open("mo@example.com", "mo-pass", 2);
        app.Phone.Act(() => NavigationService.GoToEventSessionDetailPage(21));
        Assert.Contains("You must be registered for this event to add items to your list.", Refusal("ic_favorite"));
        // The refused favourite never reaches the server.
        Assert.False(GuideApiClient.GetEventSessionDetail(21)!.Data.IsFavorite);
    }
}
