/*
 * Checks meetings, conversations, notifications and posts by driving the shared phone of the
 * server fixture. Results are read back from the server through GuideApiClient, from the fixture's
 * Received requests or from the files in its outbox folder. Controls are found by their text in
 * the phone's screen text, and N picks out the bracketed number to tap or type into. Forms that
 * show a success message before closing are waited for with Shows before the next step. Most
 * meeting tests open Ann's meetings on event 1 through OpenMeetings.
 */
using System.Text.RegularExpressions;
using Android;
using EvdeTo.Helpers;
using EvdeTo.ViewModel.Event.Posts;
using EvdeTo.Views.Event.Meetings;
using EvdeTo.Views.Event.Messages;
using EvdeTo.Views.Event.Notifications;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Tests;

/// <summary>Meetings, messages, notifications and posts.</summary>
[Collection("server")]
public class MeetingMessageTests(ServerFixture app)
{
    Host.Phone Phone => app.Phone;

    /// <summary>The innermost number on the first line of the screen holding the text (after <paramref name="after"/> when given).</summary>
    int N(string text, string after = "")
    {
        var screen = Phone.Screen();
        // The pattern takes a bracketed number and a space not followed by another bracket, then
        // any text on the same line up to the searched text. So on "[2] [5] entry" it matches 5,
        // not 2. The search starts at the first occurrence of after, or at 0 when after is empty
        // or not found.
        var m = new Regex(@"\[(\d+)\] (?!\[)[^\n\[]*" + Regex.Escape(text)).Match(screen, Math.Max(screen.IndexOf(after), 0));
        // A missing after would still search from 0, so its presence is checked too, and the
        // failure message prints the whole screen.
        Assert.True(m.Success && screen.Contains(after), $"{text} after {after} in\n{screen}");
        return int.Parse(m.Groups[1].Value);
    }

    void Tap(string text, string after = "") => Phone.Tap(N(text, after));

    /// <summary>Waits (up to 5 s) until the page in front is the expected one: a form shows its success for 2 s before it closes.</summary>
    void Shows(Func<Page, bool> expected)
    {
        // Polls up to 100 × 50 ms = 5 s and stops as soon as the expected page is in front.
        for (var wait = 0; wait < 100 && !expected(Phone.Page); wait++) Thread.Sleep(50);
        Phone.Settle();
        // The failure message is the type name of the page actually in front.
        Assert.True(expected(Phone.Page), Phone.Page.GetType().Name);
    }

    /// <summary>The user's meetings page of the event, as the dashboard's Meetings tile opens it.</summary>
    void OpenMeetings(string email = "ann@example.com", string password = "ann-pass", int eventId = 1)
    {
        app.OpenEvent(email, password, eventId);
        Phone.Act(NavigationService.GoToEventMeetingsListPage);
    }

    /// <summary>
    /// SingleOrDefault gives null once no meeting has the title, and throws if two meetings share
    /// it.
    /// </summary>
    static MeetingModel? Meeting(string title) => GuideApiClient.GetMyMeetingListForEvent(1)!.Data!.SingleOrDefault(m => m.Title == title);

    [Fact]
    public void ListsMyUpcomingAndPastMeetingsAndOpensOne()
    {
        OpenMeetings();
        Assert.Contains("Tide chart review", Phone.Screen());
        Assert.DoesNotContain("Quay coffee", Phone.Screen());
        // Tapping the Past tab shows past meetings and hides upcoming ones.
        Tap("Past (");
        Assert.Contains("Quay coffee", Phone.Screen());
        Assert.DoesNotContain("Tide chart review", Phone.Screen());
        Tap("Quay coffee");
        Assert.IsType<MeetingDetailsPage>(Phone.Page);
        Assert.Contains("Cafe", Phone.Screen());
        Assert.Contains("Sam Okafor", Phone.Screen());
        Phone.Back();
        // The organiser's own meeting opens for editing.
        Tap("Upcoming (");
        Tap("Buoy sync");
        Assert.IsType<UpdateMeetingPage>(Phone.Page);
    }

    [Fact]
    public void AcceptsThenDeclinesAMeeting()
    {
        OpenMeetings();
        Tap("Tide chart review");
        Tap("ACCEPT");
        // The status is read from the server, so this checks that the answer was sent, not only
        // shown.
        Assert.Equal(MeetingUserStatuses.Accepted, Meeting("Tide chart review")!.MeetingUserStatus);
        // Once the meeting is accepted the ACCEPT button leaves the screen, and DECLINE is still
        // there to tap.
        Assert.DoesNotContain("ACCEPT", Phone.Screen());
        Tap("DECLINE");
        Assert.Equal(MeetingUserStatuses.Declined, Meeting("Tide chart review")!.MeetingUserStatus);
        Phone.Back();
        // The list line under the meeting's title shows its new status.
        Assert.Contains("Tide chart review\n    Declined", Phone.Screen());
    }

    [Fact]
    public void RequestsAMeetingWithAnAttendeePickedInThePopup()
    {
        OpenMeetings();
        // The plus on the meetings list opens the add form; the same icon on the form opens the
        // attendee popup.
        Tap("(ic_circle_plus)");
        var form = Assert.IsType<AddMeetingPage>(Phone.Page);
        Phone.Type(N("entry"), "Dock visit");
        // after picks the entry below the Location label, since the first entry on the form is the
        // title.
        Phone.Type(N("entry", "Location"), "Gate 4");
        Phone.Type(N("editor"), "Walk the quay.");
        Phone.Type(N("date"), "2027-03-11");
        Phone.Type(N("time"), "16:00");
        // Setting the start to 16:00 moves the end time to 17:00, one hour later.
        Assert.Contains("time: 17:00", Phone.Screen());
        Tap("(ic_circle_plus)");
        Tap("Okafor, Sam");
        // Picking an attendee closes the popup and returns to the same form instance, so what was
        // typed is kept.
        Assert.Same(form, Phone.Page);
        Assert.Contains("Sam Okafor", Phone.Screen());
        Tap("ADD MEETING");
        Shows(p => p is MeetingListPage);
        Assert.Contains("Dock visit", Phone.Screen());
        var meeting = Meeting("Dock visit")!;
        Assert.Equal(("Gate 4", "Walk the quay.", new DateTime(2027, 3, 11, 16, 0, 0), new DateTime(2027, 3, 11, 17, 0, 0), true),
            (meeting.Location, meeting.Description, meeting.StartDate, meeting.EndDate, meeting.IsMeetingCreatedByCurrentUser));
        // The organiser comes first, then the attendee picked in the popup.
        Assert.Equal(["ann@example.com", "sam@example.com"], meeting.MeetingUsers.Select(u => u.Email));
    }

    [Fact]
    public void AnEndedEventGivesItsAlertInsteadOfTheMeetingForm()
    {
        // Event 2 has ended, so the plus gives an alert instead of the form.
        OpenMeetings(eventId: 2);
        Tap("(ic_circle_plus)");
        Assert.Contains("Event ended", Phone.Dialog);
        Phone.Answer("OK");
        Assert.IsType<MeetingListPage>(Phone.Page);
    }

    [Fact]
    public void EditsAMeetingAndNotifiesTheParticipantsOnlyWhenAsked()
    {
        // Each notice mail is a file in the outbox whose name ends in Meeting-changed.txt; other
        // tests share the folder, so the count before this test is the baseline.
        int Mails() => Directory.GetFiles(app.Outbox, "*Meeting-changed.txt").Length;
        var before = Mails();
        OpenMeetings();
        Tap("Buoy sync");
        Phone.Type(N("entry", "Location"), "Room D2");
        // Picking the same start time again keeps the end time.
        Phone.Type(N("time: 10:00"), "10:00");
        Tap("SAVE MEETING");
        // Answering No to the notify question must still save the change, but write no mail.
        Phone.Answer("No");
        Shows(p => p is MeetingListPage);
        // The end time stays 10:30 after the start is set again to the same 10:00.
        Assert.Equal(("Room D2", new TimeSpan(10, 30, 0)), (Meeting("Buoy sync")!.Location, Meeting("Buoy sync")!.EndDate.TimeOfDay));
        Assert.Equal(before, Mails());

        Tap("Buoy sync");
        Tap("(ic_circle_plus)");
        Tap("Reyes, Mo");
        Assert.Contains("Mo Reyes", Phone.Screen());
        Tap("SAVE MEETING");
        // Answering Yes must write exactly two mails, one to Sam and one to the newly added Mo.
        Phone.Answer("Yes");
        Shows(p => p is MeetingListPage);
        Assert.Equal(["ann@example.com", "sam@example.com", "mo@example.com"], Meeting("Buoy sync")!.MeetingUsers.Select(u => u.Email));
        // Only mails about Buoy sync are read for the content checks; the count check covers all
        // of them.
        var mails = Directory.GetFiles(app.Outbox, "*Meeting-changed.txt").Select(File.ReadAllText).Where(m => m.Contains("Buoy sync")).ToList();
        Assert.Equal(before + 2, Mails());
        Assert.Contains(mails, m => m.Contains("To: sam@example.com") && m.Contains("Room D2"));
        Assert.Contains(mails, m => m.Contains("To: mo@example.com"));
    }

    [Fact]
    public void CancelsAMeetingOnceConfirmed()
    {
        OpenMeetings();
        Tap("Crane talk");
        Tap("CANCEL MEETING");
        // The first answer keeps the meeting; only the confirming answer deletes it.
        Phone.Answer("Don't cancel");
        Assert.NotNull(Meeting("Crane talk"));
        Tap("CANCEL MEETING");
        Phone.Answer("Cancel meeting");
        Shows(p => p is MeetingListPage);
        // Meeting returns null once no meeting has the title, which shows the server removed it.
        Assert.Null(Meeting("Crane talk"));
        Assert.DoesNotContain("Crane talk", Phone.Screen());
    }

    /// <summary>Ann's conversations, as the dashboard's Messages tile opens them.</summary>
    void OpenConversations()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        Phone.Act(NavigationService.GoToEventConversationListPage);
    }

    /// <summary>
    /// Unlike N, this takes the first of two bracketed numbers on a line ending in "(image)" with
    /// Sam's name on the next line, so it taps the conversation's outer row.
    /// </summary>
    void OpenConversationWithSam() => Phone.Tap(int.Parse(Regex.Match(Phone.Screen(), @"\[(\d+)\] \[\d+\] \(image\)\n\s*Okafor, Sam").Groups[1].Value));

    [Fact]
    public void ListsConversationsAndOpensOne()
    {
        OpenConversations();
        Assert.Contains("Okafor, Sam", Phone.Screen());
        OpenConversationWithSam();
        Assert.IsType<ConversationDetailPage>(Phone.Page);
        Assert.Contains("== Sam Okafor ==", Phone.Screen());
        Assert.Contains("See you at the keynote!", Phone.Screen());
    }

    [Fact]
    public void SendsAMessage()
    {
        OpenConversations();
        OpenConversationWithSam();
        // The text is typed with spaces around it, to check that both the shown and the sent
        // message are trimmed.
        Phone.Type(N("entry"), "  Coffee at ten?  ");
        Assert.Contains("- Coffee at ten?", Phone.Screen());
        // The entry is emptied once the message is sent.
        Assert.Contains("entry: \"\"", Phone.Screen());
        // The server's history must hold the trimmed text, marked as outgoing.
        Assert.Contains(GuideApiClient.GetMessagesForConversation("sam@example.com", 0).Result!.Data!.MessagesHistory, m => m.MessageText == "Coffee at ten?" && m.IsOutgoingMessage);
    }

    [Fact]
    public void StartsAConversationWithAnAttendeePickedInThePopup()
    {
        OpenConversations();
        Tap("(ic_circle_plus)");
        // Picking Mo in the popup opens the new conversation straight away.
        Tap("Reyes, Mo");
        Assert.IsType<ConversationDetailPage>(Phone.Page);
        Assert.Contains("== Mo Reyes ==", Phone.Screen());
        Phone.Type(N("entry"), "Is the desk open?");
        // Back on the list, Mo's conversation shows with the message just sent.
        Phone.Back();
        Assert.Contains("Reyes, Mo", Phone.Screen());
        Assert.Contains("Is the desk open?", Phone.Screen());
    }

    [Fact]
    public void ListsNotificationsAndMarksOneRead()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        Phone.Act(NavigationService.GoToEventNotificationListPage);
        Assert.Contains("Welcome to the summit!", Phone.Screen());
        Tap("Room F");
        // Tapping the notification that mentions Room F marks it read on the server, where its id
        // is 181.
        Assert.True(GuideApiClient.GetNotificationListForRegistrant()!.Data!.Single(n => n.NotificationId == 181).IsRead);
    }

    [Fact]
    public void AModeratorSendsANotificationToTheChosenRegistrationOptions()
    {
        app.OpenEvent("mo@example.com", "mo-pass");
        Phone.Act(NavigationService.GoToEventNotificationListPage);
        Tap("Send notification");
        Phone.Type(N("entry"), "Workshop kit");
        Tap("(ic_circle_plus)");
        // Taps the first INCLUDE after the Workshop text, which selects that registration option.
        Tap("INCLUDE", "Workshop");
        Tap("APPLY");
        Assert.Contains("Workshop", Phone.Screen());
        Phone.Type(N("editor"), "Collect your kit at Room B.");
        Tap("SEND");
        Phone.Answer("Send");
        Shows(p => p is NotificationListPage);
        // The client signs in as Ann and then as Sam to read each one's notifications: Ann must
        // have the new one and Sam must not.
        ServerFixture.SignIn("ann@example.com", "ann-pass");
        Assert.Contains(GuideApiClient.GetNotificationListForRegistrant()!.Data!, n => n.MessageText == "Collect your kit at Room B.");
        ServerFixture.SignIn("sam@example.com", "sam-pass");
        Assert.DoesNotContain(GuideApiClient.GetNotificationListForRegistrant()!.Data!, n => n.MessageText == "Collect your kit at Room B.");
    }

    /// <summary>The texts of the event's posts on the server.</summary>
    static List<string?> Posts() => GuideApiClient.GetPosts(null).Result!.Data!.Select(p => p.PostText).ToList();

    [Fact]
    public void ReadsThePostFeed()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        Phone.Act(NavigationService.GoToEventPostListPage);
        var screen = Phone.Screen();
        Assert.Contains("Mo Reyes", screen);
        Assert.Contains("Badges are ready at the desk.", screen);
        // Comparing text positions checks the order: the "Badges are ready" post must come before
        // "Lost a blue scarf.".
        Assert.True(screen.IndexOf("Badges are ready") < screen.IndexOf("Lost a blue scarf."), "oldest first");
    }

    [Fact]
    public void WritesAPostOfAtMost225Characters()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        Phone.Act(NavigationService.GoToEventPostListPage);
        // 12 characters plus 300 tildes make 312, so both the server and the screen must hold only
        // the first 225.
        var text = "Tide tables " + new string('~', 300);
        Phone.Type(N("editor"), text);
        Tap("Post");
        Assert.Contains(text[..225], Posts());
        Assert.Contains(text[..225], Phone.Screen());
        // The editor is emptied once the post is sent.
        Assert.Contains("editor: \"\"", Phone.Screen());
    }

    [Fact]
    public void SendsAPhotoWithAPost()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        Phone.Act(NavigationService.GoToEventPostListPage);
        var photo = Path.Combine(Path.GetTempPath(), "evdeto-post.png");
        // Writes fixed image bytes to a temporary .png for the device's pickers to hand over.
        File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg=="));
        Phone.Photo(photo);

        // The gallery and the camera hand the photo over; reading it (FileResult.OpenReadAsync) throws on net10.0, so nothing is attached here.
        Tap("Select photo");
        Phone.Answer("Choose from library");
        Tap("Select photo");
        Phone.Answer("Take photo");
        // Each picker choice adds one device entry naming the photo: first the gallery, then the
        // camera.
        Assert.Equal(["gallery: " + photo, "camera: " + photo], AndroidDevice.Shown.TakeLast(2));
        // With nothing attached, the Post line shows [-] in place of a tap number.
        Assert.Contains("[-] (Post)", Phone.Screen());

        // The photo the picker would have handed over is attached as the handler does, then sent alone.
        Phone.Act(() => ((PostListViewModel)Phone.Page.BindingContext).UpdateNewPostPhotoUri(photo));
        Tap("Post");
        var sent = GuideApiClient.GetPosts(null).Result!.Data!.Last();
        Assert.Equal((null, "Ann Archer"), (sent.PostText, sent.PostedByName));
        // The image the server stored is downloaded from its URL and must match the file byte for
        // byte.
        Assert.Equal(File.ReadAllBytes(photo), new HttpClient().GetByteArrayAsync(sent.PostImageUri).Result);
        // Once the post is sent, the photo is detached, so its remove button is gone.
        Assert.DoesNotContain("Remove photo", Phone.Screen());
    }

    [Fact]
    public void DeletesMyPostOnceConfirmedAndOffersAnothersToACloudUser()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        Phone.Act(NavigationService.GoToEventPostListPage);
        // Taps the first Delete after Ann's name, which is the one on her own post.
        Tap("Delete", "Ann Archer");
        Phone.Answer("Cancel");
        Assert.Contains("Lost a blue scarf.", Posts());
        Tap("Delete", "Ann Archer");
        Phone.Answer("Delete");
        Assert.DoesNotContain("Lost a blue scarf.", Posts());
        Assert.DoesNotContain("Lost a blue scarf.", Phone.Screen());

        // Ann sees the button on Mo's post as a cloud user; she cancels, so the post stays for the other tests.
        Tap("Delete", "Mo Reyes");
        Phone.Answer("Cancel");
        Assert.Contains("Badges are ready at the desk.", Posts());
    }

    [Fact]
    public void TheMeetingFormShowsEachFaultAndSendsNothingUntilMended()
    {
        OpenMeetings();
        Tap("(ic_circle_plus)");
        Tap("(ic_circle_plus)");
        Tap("Okafor, Sam");
        // (times_black) removes the picked attendee: the first answer keeps Sam, and the second
        // removes him.
        Tap("(times_black)");
        Phone.Answer("Cancel");
        Tap("(times_black)");
        Phone.Answer("Remove");
        Assert.DoesNotContain("Sam Okafor", Phone.Screen());
        // Requests are cleared here, so the last check sees only what this form sent.
        app.Received.Clear();
        // 51 characters is one over the title limit. With Location left empty and a past date,
        // three faults show at once.
        Phone.Type(N("entry"), new string('x', 51));
        Phone.Type(N("date"), "2020-01-01");
        Tap("ADD MEETING");
        var screen = Phone.Screen();
        Assert.Contains("Cannot be longer than 50 characters.", screen);
        Assert.Contains("This field is required.", screen);
        Assert.Contains("The meeting date cannot be in the past.", screen);
        Phone.Type(N("entry"), "Late talk");
        Phone.Type(N("entry", "Location"), "Quay");
        Phone.Type(N("date"), "2027-03-11");
        // after picks the time picker below the End time label; 08:00 is earlier than the start.
        Phone.Type(N("time", "End time"), "08:00");
        Tap("ADD MEETING");
        screen = Phone.Screen();
        Assert.Contains("Must be after the start time.", screen);
        Assert.DoesNotContain("This field is required.", screen);
        Assert.IsType<AddMeetingPage>(Phone.Page);
        // Neither attempt may have sent an AddMeeting request.
        Assert.DoesNotContain(app.Received, r => r.Contains("AddMeeting"));
    }

    [Fact]
    public void SomeoneNotRegisteredIsKeptFromMeetingsMessagesPostsAndNotifications()
    {
        // Eve is not registered for event 1, the default event of OpenMeetings.
        OpenMeetings("eve@example.com", "eve-pass");
        Assert.DoesNotContain("(ic_circle_plus)", Phone.Screen());
        // Navigating straight to the add form, or to a conversation, leaves her on the list page
        // she was on.
        Phone.Act(() => NavigationService.GoToAddMeeting("sam@example.com"));
        Assert.IsType<MeetingListPage>(Phone.Page);
        Phone.Act(() => NavigationService.GoToConversationDetailPage("sam@example.com"));
        Assert.IsType<ConversationListPage>(Phone.Page);
        Phone.Act(NavigationService.GoToEventPostListPage);
        Assert.Contains("You must be registered for this event to access posts.", Phone.Screen());
        // Without registration the post editor shows [-] in place of a tap number.
        Assert.Contains("[-] editor", Phone.Screen());
        Phone.Act(NavigationService.GoToEventNotificationListPage);
        Assert.Contains("Registration required", Phone.Screen());
    }

    [Fact]
    public void ANotificationNeedsANameOfAtMost55CharactersAndAMessage()
    {
        app.OpenEvent("mo@example.com", "mo-pass");
        Phone.Act(NavigationService.GoToSendNotificationPage);
        app.Received.Clear();
        // Each case fills both fields; an empty name, a name of 56 characters (one over 55) and an
        // empty message each give their own dialog.
        foreach (var (name, message, fault) in new[] { ("", "Hi", "name cannot be empty"), (new string('n', 56), "Hi", "longer than 55"), ("Hello", "", "message cannot be empty") })
        {
            Phone.Type(N("entry"), name);
            Phone.Type(N("editor"), message);
            Tap("SEND");
            Assert.Contains(fault, Phone.Dialog);
            Phone.Answer("OK");
        }
        // After the requests were cleared above, no SendNotification call may appear, so none of
        // the three cases was sent.
        Assert.DoesNotContain(app.Received, r => r.Contains("SendNotification"));
    }
}
