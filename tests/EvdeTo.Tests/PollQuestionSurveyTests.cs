/*
 * Drives polls, session Q&A and surveys through their pages as an attendee, moderator or speaker,
 * then checks the outcome with GuideApiClient read calls. Open dismisses dialogs and modal pages
 * that earlier tests left, reopens the event and taps a path of dashboard tiles. Tap and Type find
 * elements by their bracketed numbers in the screen text. Tap first goes through Until, because a
 * page may still be loading or closing. Some tests call SignIn directly to read or act as another
 * user between page steps.
 */
using System.Text.RegularExpressions;
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using static EvdeTo.Tests.ServerFixture;
using Status = Jolly.Eventleaf.Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus;

namespace EvdeTo.Tests;

/// <summary>Polls, session questions and surveys, through their pages as the app opens them.</summary>
[Collection("server")]
public class PollQuestionSurveyTests(ServerFixture app)
{
    /// <summary>The screen once it shows the text (a page may still be closing or loading after its pause), up to 10 s.</summary>
    string Until(string text)
    {
        var screen = app.Phone.Screen();
        // Reads the screen every 100 ms, up to 100 times (about 10 s). It returns the last screen
        // even if the text never appeared, so the caller's assert shows what was there.
        for (var i = 0; i < 100 && !screen.Contains(text); i++, Thread.Sleep(100)) screen = app.Phone.Screen();
        return screen;
    }

    /// <summary>Taps the innermost numbered thing on the first screen line (after the other text) that holds the text.</summary>
    void Tap(string text, string after = "")
    {
        var screen = Until(text);
        // The lookahead refuses only a following "[digit", and [^\n]* lets other brackets sit
        // between the number and the text. So the innermost number on the first matching line
        // after `after` is tapped.
        var m = new Regex(@"\[(\d+)\] (?!\[\d)[^\n]*" + Regex.Escape(text)).Match(screen, Math.Max(screen.IndexOf(after), 0));
        Assert.True(m.Success, $"No \"{text}\" on:\n{screen}");
        app.Phone.Tap(int.Parse(m.Groups[1].Value));
    }

    /// <summary>Types into (or picks in) the nth entry, editor or picker on the screen.</summary>
    void Type(string text, string kind = "entry", int nth = 0) =>
        app.Phone.Type(int.Parse(Regex.Matches(app.Phone.Screen(), $@"\[(\d+)\] {kind}")[nth].Groups[1].Value), text);

    /// <summary>Closes what an earlier test left open, opens the event afresh and taps the dashboard's tiles.</summary>
    string Open(string email, string password, params string[] taps)
    {
        while (app.Phone.Dialog != null) app.Phone.Back();
        while (app.Phone.Window.Navigation.ModalStack.Count > 0) app.Phone.Back();
        // OpenEvent runs only after the dialogs and modal pages above are closed, so the tile taps
        // act on the dashboard.
        app.OpenEvent(email, password);
        foreach (var tap in taps) Tap(tap);
        return app.Phone.Screen();
    }

    [Fact]
    public void PicksASessionAndAnswersAPollWithTheOtherOption()
    {
        var screen = Open("ann@example.com", "ann-pass", "Polls");
        // Only sessions with posted polls are offered.
        Assert.Matches(@"== Polls ==[\s\S]*Opening keynote[\s\S]*Panel: data at sea", screen);
        Assert.DoesNotContain("Sensor lab", screen);
        Tap("Opening keynote");
        Tap("Which topic next?");
        // Options are listed in order, each tappable, and end with an Other choice.
        Assert.Matches(@"Select one or more\n\[\d+\] Robots\n\[\d+\] Buoys\n\s+Floating sensors\n\[\d+\] Cranes\n\[\d+\] Other", app.Phone.Screen());
        Tap("Robots");
        Type("Drones", "editor");
        Tap("Submit");
        // A chosen option and the Other text are sent together, joined by "*!*".
        Assert.Equal("Robots*!*Drones", GuideApiClient.GetPollDetailForRegistrant(91)!.Data.Response);
        Tap("Answered");
        Assert.Contains("Which topic next?", app.Phone.Screen());
    }

    [Fact]
    public void AnAnswerIsSentOnlyOnceChosenAndItsCountShowsLiveToTheModerator()
    {
        Open("bea@example.com", "bea-pass", "Polls", "Panel: data at sea", "Best panelist?");
        // Submit stays disabled until an option is picked.
        Assert.Contains("[-] (Submit)", app.Phone.Screen());
        Tap("Lena");
        Tap("Submit");
        Assert.Equal("Lena", GuideApiClient.GetPollDetailForRegistrant(93)!.Data.Response);

        Open("mo@example.com", "mo-pass", "Polls", "Panel: data at sea", "Posted", "Best panelist?");
        // The moderator sees the posted date and the response count above the question.
        Assert.Matches(@"Posted Dec 01, 2026\n1 responses[\s\S]*Best panelist\?", app.Phone.Screen());
        Tap("View responses");
        // One response of one gives the picked option 100%, and an option with no responses shows
        // a bare 0.
        Assert.Contains("Best panelist?\nSam\n0\nLena\n100%\n1", Until("Best panelist?\nSam\n0\nLena\n100%\n1"));

        // The counts follow the answers while the page is open.
        SignIn("ann@example.com", "ann-pass");
        GuideApiClient.SubmitPollResponse(93, "Sam");
        SignIn("mo@example.com", "mo-pass");
        // After a second answer, to the other option, each option has 1 of 2, or 50%. Until waits
        // for the open page to update without being reopened.
        Assert.Contains("Best panelist?\nSam\n50%\n1\nLena\n50%\n1", Until("Best panelist?\nSam\n50%\n1\nLena\n50%\n1"));
    }

    [Fact]
    public void ModeratorCreatesADraftThroughTheOptionPopupEditsAndDeletesIt()
    {
        Open("mo@example.com", "mo-pass", "Polls", "Panel: data at sea", "(icon)");
        Type("Which buoy colour?");
        // The popup adds the typed option and the samples picked; its checkbox opens it again.
        Tap("ADD OPTION");
        Type("Red");
        Tap("checkbox");
        Tap("Add option");
        Type("Blue");
        // "answer2" is a sample option picked in the popup; it is saved along with the typed one.
        Tap("answer2");
        Tap("Add option");
        Tap("switch");
        // The switch turns on the Other option, and the second picker sets the default value.
        Type("Blue", "picker", 1);
        Tap("Add poll");
        var poll = GuideApiClient.GetModeratorPollListForSession(13)!.Data.Single(p => p.Question == "Which buoy colour?");
        var detail = GuideApiClient.GetPollDetailForModerator(poll.PollId)!.Data;
        // A draft is single-selection and not yet posted, so PostedOn is null.
        Assert.Equal((QuestionType.SingleSelection, true, "Blue", null), (detail.QuestionType, detail.IncludeOtherOption, detail.DefaultValue, detail.PostedOn));
        // Options keep the order they were added in: the typed ones, then the sample.
        Assert.Equal(["Red", "Blue", "answer2"], detail.Items);

        Tap("Which buoy colour?");
        Type("Which buoy colours?");
        // Renaming an option changes that option alone, not another that holds its text.
        Tap("(Label)", "answer2");
        // Phone.Answer types the new name into the rename prompt.
        app.Phone.Answer("Blue sky");
        Tap("(Label)", "Blue");
        app.Phone.Answer("Navy");
        Tap("Save");
        detail = GuideApiClient.GetPollDetailForModerator(poll.PollId)!.Data;
        Assert.Equal("Which buoy colours?", detail.Question);
        // Each option keeps its place after renaming.
        Assert.Equal(["Red", "Navy", "Blue sky"], detail.Items);

        Tap("Which buoy colours?");
        Tap("DELETE");
        app.Phone.Answer("Delete");
        Assert.DoesNotContain(GuideApiClient.GetModeratorPollListForSession(13)!.Data, p => p.PollId == poll.PollId);
    }

    [Fact]
    public void ADraftNeedsAQuestionAndTwoOptionsBeforeItIsSent()
    {
        Open("mo@example.com", "mo-pass", "Polls", "Panel: data at sea", "(icon)");
        string Refusal()
        {
            // Tapping "Add poll" with the draft still invalid brings up a dialog instead of
            // sending it.
            Tap("Add poll");
            var dialog = app.Phone.Dialog;
            app.Phone.Answer("OK");
            // The dialog text is captured before OK closes it.
            return dialog!;
        }

        // Clearing lets the final check see only this test's requests.
        app.Received.Clear();
        Assert.Contains("The poll question cannot be empty.", Refusal());
        Type("Which crane?");
        Tap("ADD OPTION");
        Type("Tall");
        Tap("Add option");
        // A single option is refused as too few.
        Assert.Contains("Add more options.", Refusal());
        Assert.DoesNotContain(app.Received, r => r.Contains("AddPoll"));
    }

    [Fact]
    public void ModeratorPostsADraftFromTheListAndFromItsPage()
    {
        int Draft(string question)
        {
            Tap("(icon)");
            Type(question);
            Type("Yes/No", "picker");
            Type("No", "picker", 1);
            Tap("Add poll");
            // Each draft is a Yes/No poll with "No" picked as default; its id is found on the
            // server by its question.
            return GuideApiClient.GetModeratorPollListForSession(13)!.Data.Single(p => p.Question == question).PollId;
        }

        Open("mo@example.com", "mo-pass", "Polls", "Panel: data at sea");
        var first = Draft("Are buoys green?");
        // "POST" after the question's text posts that draft from the list row; the second draft is
        // posted from its own page.
        Tap("POST", "Are buoys green?");
        app.Phone.Answer("Post");
        var second = Draft("Are buoys blue?");
        Tap("Are buoys blue?");
        Tap("POST");
        app.Phone.Answer("Post");
        Assert.All([first, second], id => Assert.NotNull(GuideApiClient.GetPollDetailForModerator(id)!.Data.PostedOn));
        // The default value chosen in the draft survives posting.
        Assert.Equal("No", GuideApiClient.GetPollDetailForModerator(first)!.Data.DefaultValue);
        Tap("Posted");
        // The Posted tab lists both polls, in either order.
        Assert.Matches(@"Are buoys (green|blue)\?[\s\S]*Are buoys (green|blue)\?", app.Phone.Screen());
    }

    [Fact]
    public void ModeratorClosesAndReopensQAndAAndAcceptsOrRejectsQuestions()
    {
        bool IsOpen() => GuideApiClient.GetQuestionList(11)!.Data.IsQAndAEnabled;
        Status StatusOf(int id) => GuideApiClient.GetQuestionList(11)!.Data.QuestionsForSession.Single(q => q.QuestionId == id).Status;

        Open("mo@example.com", "mo-pass");
        app.Phone.Act(() => NavigationService.GoToEventSessionDetailPage(11));
        Tap("Q&A");
        // "Accept questions" toggles Q&A: the first tap closes it and the second reopens it.
        Tap("Accept questions");
        Assert.False(IsOpen());
        Tap("Accept questions");
        Assert.True(IsOpen());
        // `after` picks the ACCEPT and REJECT buttons of particular question rows.
        Tap("ACCEPT", "Can we get a demo?");
        Tap("REJECT", "Any tide jokes?");
        Assert.Equal((Status.Accepted, Status.Rejected), (StatusOf(102), StatusOf(104)));
        // An accepted question leaves the moderation screen.
        Assert.DoesNotContain("Can we get a demo?", app.Phone.Screen());
    }

    [Fact]
    public void SpeakerMarksAnAcceptedQuestionAnswered()
    {
        Open("sam@example.com", "sam-pass");
        app.Phone.Act(() => NavigationService.GoToEventSessionDetailPage(11));
        Tap("Q&A");
        Tap("ANSWER", "How accurate are tide models?");
        // The answer page shows the question and its asker.
        Assert.Matches(@"QUESTION\nHow accurate are tide models\?\n-Ann Archer", app.Phone.Screen());
        Tap("MARK AS ANSWERED");
        Assert.Equal(Status.Answered, GuideApiClient.GetQuestionList(11)!.Data.QuestionsForSession.Single(q => q.QuestionId == 103).Status);
        // Marking it answered returns to the list of questions to answer.
        Assert.Contains("== Answer questions ==", app.Phone.Screen());
    }

    [Fact]
    public void SurveysAreListedFilledInAndSubmittedOnceValid()
    {
        var screen = Open("bea@example.com", "bea-pass", "Surveys");
        // An ended survey is marked Ended, and the tabs carry their counts.
        Assert.Matches(@"Early bird poll\n\s*Ended\n\[\d+\] Your summit\n\[\d+\] Open \(2\)\n\[\d+\] Completed \(0\)", screen);
        Tap("Your summit");
        Tap("Submit");
        // An empty required field is flagged next to its question, and nothing reaches the server.
        Assert.Contains("What brought you here? * This field is required.", app.Phone.Screen());
        Assert.False(GuideApiClient.GetEventSurveyDetail(81)!.Data.HasResponded);
        Type("The talks");
        Tap("Yes");
        Tap("Submit");
        var form = GuideApiClient.GetEventSurveyDetail(81)!.Data.SurveyForm;
        // Form elements are read back by position: the short text first, then the radio button.
        Assert.Equal(("The talks", "Yes"), (form[0].MobileShortTextFormElement.Value, form[1].MobileRadioButtonFormElement.Value));
        Tap("Completed (1)");
        // The counts move with the answer: Completed now holds 1.
        Assert.Matches(@"Your summit\n\s*Responded on", app.Phone.Screen());

        // The server refuses a survey that has closed.
        Tap("Open (1)");
        Tap("Early bird poll");
        Tap("checkbox");
        Tap("Submit");
        // The server's refusal appears as a dialog.
        Assert.Contains("You are not allowed to answer this survey.", app.Phone.Dialog);
        app.Phone.Answer("OK");
    }
}
