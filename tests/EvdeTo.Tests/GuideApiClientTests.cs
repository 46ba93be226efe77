/*
 * Checks GuideApiClient at the request level, with no pages involved. Sent clears the fixture's
 * Received queue, runs a block of client calls and returns the paths and raw query strings the
 * server got meanwhile. Tests can then assert exactly what went over the wire, or that nothing
 * did. Credentials are set through ServerFixture.SignIn and the event through
 * SelectedEventHelper.Load, and the client reads both when it builds requests.
 */
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using static EvdeTo.Tests.ServerFixture;

namespace EvdeTo.Tests;

/// <summary>GuideApiClient's own rules, against the event API stand-in.</summary>
[Collection("server")]
public class GuideApiClientTests(ServerFixture server)
{
    /// <summary>Runs the call and returns what the server received meanwhile.</summary>
    private List<string> Sent(Action call)
    {
        // Clearing first drops requests left by earlier tests in the shared collection.
        server.Received.Clear();
        call();
        // The spread copies the queue into a list, so traffic after this point doesn't change the
        // result.
        return [.. server.Received];
    }

    [Fact]
    public void RefusesWithoutSendingWhenArgumentsAreEmptyOrNobodyIsSignedIn()
    {
        // Empty credentials stand for nobody signed in.
        SignIn("", "");
        var sent = Sent(() =>
        {
            Assert.Null(GuideApiClient.GetUserAccountStatus(""));
            Assert.Null(GuideApiClient.LogIn("ann@example.com").Result);
            Assert.Null(GuideApiClient.RegisterNewUser("", "secret"));
            Assert.Null(GuideApiClient.SendResetPasswordEmail(""));
            Assert.Null(GuideApiClient.GetMyEventListItems());
            Assert.Null(GuideApiClient.SendMessage(new MessageModel()).Result);
            Assert.Null(GuideApiClient.UpdateFavoriteSession(11, true));
            var contact = GuideApiClient.AddContact(2, "mo@example.com").Result;
            // Unlike the calls above, which return null, AddContact returns a result with Data
            // false, Success and no message, and it still sends nothing.
            Assert.Equal((false, ResultCodes.Success, null), (contact!.Data, contact.ResultCode, contact.ErrorMessage));
        });
        Assert.Empty(sent);
    }

    [Fact]
    public void SendsTheQueryKeysInOrderAndPercentEncoded()
    {
        SignIn("ann@example.com", "ann-pass");
        Assert.True(SelectedEventHelper.Instance.Load(1));
        var sent = Sent(() =>
        {
            // Query keys keep each endpoint's own order and casing, such as eventId or EventId.
            // Values are percent-encoded as UTF-8: "+" becomes %2B, "?" %3F, space %20, "&" %26,
            // and the cup character becomes three bytes.
            GuideApiClient.SubmitQuestion(11, 61, "Why 2+2? ☕ & more");
            GuideApiClient.SaveEventRating(4);
            // The bool is written as "True", .NET's bool.ToString form.
            GuideApiClient.UpdateFavoriteSession(11, true);
            GuideApiClient.GetMessagesForConversation("mo@example.com", 5).Wait();
            // A null argument leaves its key out, so only eventId is sent.
            GuideApiClient.GetConversationsForUser(null).Wait();
        });
        Assert.Equal([
            "/guide/v1/SubmitQuestion?eventId=1&sessionId=11&registrationId=61&question=Why%202%2B2%3F%20%E2%98%95%20%26%20more",
            "/guide/v1/SaveEventRating?EventId=1&Rating=4",
            "/guide/v1/UpdateFavoriteSession?SessionId=11&IsFavorite=True",
            "/guide/v1/GetMessagesForConversation?eventId=1&recipientEmail=mo%40example.com&lastMessageId=5",
            "/guide/v1/GetConversationsForUser?eventId=1"], sent);

        // The server decoded the question back to the text that was asked.
        SignIn("mo@example.com", "mo-pass");
        // Reading the list as another user shows the server decoded the question back to the text
        // that was asked.
        Assert.Contains(GuideApiClient.GetQuestionList(11)!.Data.QuestionsForSession, q => q.Question == "Why 2+2? ☕ & more");
    }

    [Fact]
    public void ReportsAFailingStatusAsServiceUnavailableWithTheDefaultData()
    {
        SignIn("ann@example.com", "ann-pass");
        Assert.True(SelectedEventHelper.Instance.Load(1));
        // The server refuses a status it doesn't know with HTTP 400.
        var result = GuideApiClient.SetMeetingUserStatus(121, (MeetingUserStatuses)9)!;
        // An HTTP error status comes back as ServiceUnavailable, with Data at its default (false)
        // and no message.
        Assert.Equal((ResultCodes.ServiceUnavailable, false, null), (result.ResultCode, result.Data, result.ErrorMessage));
    }

    [Fact]
    public void ReadsTheAnswerBackWhole()
    {
        SignIn("ann@example.com", "ann-pass");
        Assert.True(SelectedEventHelper.Instance.Load(1));
        var ticket = GuideApiClient.GetMyTicket(1)!;
        Assert.Equal((ResultCodes.Success, "Harbour Tech Summit 2027", "Ann Archer", "HTS-0061"),
            (ticket.ResultCode, ticket.Data.EventName, ticket.Data.RegistrantName, ticket.Data.ConfirmationCode));
        // The ticket's dictionary from pass name to days is read back in full, with the day list
        // in order.
        Assert.Equal(["Day 1", "Day 2"], ticket.Data.Tickets["Full pass"]);

        var session = GuideApiClient.GetEventSessionDetail(11)!.Data;
        // The document URI comes back absolute, under the server's own address, so it is compared
        // against server.Url.
        Assert.Equal(("Opening keynote: ports that think", "Sam Okafor", "Keynote", server.Url + "/guide/v1/files/keynote-slides.pdf"),
            (session.Title, session.Speakers.Single().Name, session.Tags.Single().TagName, session.Documents.Single().DocumentUri));

        // A refusal comes back with its code and message, and no data.
        var login = GuideApiClient.LogIn("ann@example.com", "wrong").Result!;
        // A refused login carries the server's code and message, with Data null.
        Assert.Equal((ResultCodes.UnauthorizedAccess, null, "Invalid e-mail or password."), (login.ResultCode, login.Data, login.ErrorMessage));
    }
}
