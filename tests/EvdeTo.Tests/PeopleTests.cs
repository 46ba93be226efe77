/*
 * UI tests drive the app on a simulated phone against the in-process event server started by the
 * shared "server" fixture. Each screen is read as text, and elements are tapped by the bracketed
 * number printed before them: N finds that number, Tap builds on it, Row picks a list row's heart
 * icon, and Count counts the requests the server has logged. Open signs in, clears the speaker and
 * exhibitor favourites these tests set, reloads event 1 and navigates. The tests then check each
 * outcome on screen, in the server's request log, or by asking the server through GuideApiClient.
 */
using System.Text.RegularExpressions;
using Android;
using EvdeTo.Helpers;
using EvdeTo.Views.Event.Attendee;
using EvdeTo.Views.Event.Meetings;
using EvdeTo.Views.Event.Messages;
using EvdeTo.Views.Event.Notes;
using EvdeTo.Views.Event.Profile;
using EvdeTo.Views.Event.Sessions;
using EvdeTo.Views.Event.Shared;
using EvdeTo.Views.Event.Sponsors;

namespace EvdeTo.Tests;

/// <summary>Speakers, exhibitors, sponsors, attendees and my profile.</summary>
[Collection("server")]
public class PeopleTests(ServerFixture app)
{
    /// <summary>
    /// One phone from the fixture serves every test in the collection, so whatever one test leaves
    /// open or changes is still there for the next.
    /// </summary>
    Host.Phone Phone => app.Phone;

    /// <summary>The number of the first line showing <paramref name="text"/> at or after the line showing <paramref name="after"/>.</summary>
    internal static int N(Host.Phone phone, string text, string? after = null)
    {
        // The screen dump has one element per line.
        var lines = phone.Screen().Split('\n');
        // With no `after`, the search starts at the top. If `after` is not found, FindIndex gives
        // -1, and Skip(-1) skips nothing, so the search also starts at the top. First throws when
        // no line holds `text`.
        var line = lines.Skip(after is null ? 0 : Array.FindIndex(lines, l => l.Contains(after))).First(l => l.Contains(text));
        // The greedy pattern takes the last bracketed number before `text`, so "  [7] button:
        // (search)" gives 7. A line with no such number gives an empty group, and int.Parse
        // throws.
        return int.Parse(Regex.Match(line[..line.IndexOf(text)], @".*\[(\d+)\]").Groups[1].Value);
    }

    /// <summary>
    /// The number is looked up on the current screen just before the tap, so it follows any change
    /// in layout.
    /// </summary>
    void Tap(string text, string? after = null) => Phone.Tap(N(Phone, text, after));

    /// <summary>
    /// Takes the first line holding "ic_favorite" below the named row, which matches either heart
    /// state, so callers can assert on the solid or border form.
    /// </summary>
    string Row(string name) => Phone.Screen().Split('\n').SkipWhile(l => !l.Contains(name)).Skip(1).First(l => l.Contains("ic_favorite"));

    /// <summary>
    /// Counts matching requests logged so far. Taking a count before an action and again after it
    /// shows how many requests that action sent.
    /// </summary>
    int Count(string command) => app.Received.Count(r => r.Contains(command));

    /// <summary>Ann opens the event with the speaker and exhibitor of the test not marked on the server.</summary>
    void Open(Action navigate)
    {
        // The credentials are stored before the direct GuideApiClient calls below, which run
        // outside the phone.
        ServerFixture.SignIn("ann@example.com", "ann-pass");
        // Speaker 32 and exhibitor 42 are the ones these tests mark. The server is shared, so they
        // are unmarked here to keep the tests independent of order.
        GuideApiClient.UpdateFavoriteSpeaker(32, false);
        GuideApiClient.UpdateFavoriteExhibitor(42, false);
        // OpenEvent first dismisses any alert a previous test left open.
        app.OpenEvent("ann@example.com", "ann-pass");
        Phone.Act(navigate);
    }

    [Fact]
    public void SpeakerListSearchesMarksFavouritesFiltersAndRefreshes()
    {
        // The search field has to be opened with "(search)" before "search:" appears. Tapping
        // "(search)" again closes it.
        Open(NavigationService.GoToEventSpeakerListPage);
        Tap("(search)");
        Phone.Type(N(Phone, "search:"), "fjo");
        Assert.Contains("Lena Fjord", Phone.Screen());
        Assert.DoesNotContain("Sam Okafor", Phone.Screen());
        Tap("(search)");
        // The row's name as `after` picks that row's heart rather than the first heart on the
        // screen.
        Tap("favorite_border", "Lena Fjord");
        Assert.Contains("/guide/v1/UpdateFavoriteSpeaker?SpeakerId=32&IsFavorite=True", app.Received);
        // "(favorite)" filters the list to marked entries, so no border heart may remain.
        Tap("(favorite)");
        Assert.Contains("ic_favorite_solid", Row("Lena Fjord"));
        Assert.DoesNotContain("favorite_border", Phone.Screen());

        // Refresh shows what the server now holds.
        GuideApiClient.UpdateFavoriteSpeaker(32, false);
        // Equality with lists + 1 shows that one refresh sends exactly one list request.
        var lists = Count("GetEventSpeakerList");
        Tap("(refresh)");
        Assert.Equal(lists + 1, Count("GetEventSpeakerList"));
        // The reloaded list must drop the mark that was cleared on the server, not keep the one
        // set in the app.
        Assert.DoesNotContain(SelectedEventHelper.Instance.SpeakerList, s => s.EventSpeakerId == 32 && s.IsFavorite);
    }

    [Fact]
    public void ExhibitorListSearchesMarksFavouritesFiltersAndRefreshes()
    {
        Open(NavigationService.GoToEventExhibitorListPage);
        Tap("(search)");
        Phone.Type(N(Phone, "search:"), "buoy");
        Assert.DoesNotContain("Pier Robotics", Phone.Screen());
        // Unlike the speaker test, the heart is tapped while the search is still open.
        Tap("favorite_border", "Buoyant Data");
        Assert.Contains("/guide/v1/UpdateFavoriteExhibitor?ExhibitorId=42&IsFavorite=True", app.Received);
        Tap("(search)");
        Tap("(favorite)");
        Assert.Contains("ic_favorite_solid", Row("Buoyant Data"));
        Assert.DoesNotContain("favorite_border", Phone.Screen());

        GuideApiClient.UpdateFavoriteExhibitor(42, false);
        Tap("(refresh)");
        Assert.DoesNotContain(SelectedEventHelper.Instance.ExhibitorList, x => x.ExhibitorId == 42 && x.IsFavorite);
    }

    [Fact]
    public void SponsorListSearchesRefreshesAndOpensASponsorToMessageMeetOrMail()
    {
        Open(NavigationService.GoToEventSponsorListPage);
        Tap("(search)");
        Phone.Type(N(Phone, "search:"), "tide");
        Assert.DoesNotContain("Quay Labs", Phone.Screen());
        Tap("(search)");
        // The search is closed first so that "(refresh)" is on the screen.
        var lists = Count("GetEventSponsorList");
        Tap("(refresh)");
        Assert.Equal(lists + 1, Count("GetEventSponsorList"));

        // The sponsor page is opened from the list that was just refreshed.
        Tap("Tidewise");
        Assert.IsType<SponsorPage>(Phone.Page);
        Assert.Contains("Gold sponsor.", Phone.Screen());
        Tap("sam@example.com");
        Assert.Contains("launcher: mailto:sam@example.com", AndroidDevice.Shown);
        Tap("(Send Message)");
        Assert.IsType<ConversationDetailPage>(Phone.Page);
        // Back returns to the sponsor page so its "(Add Meeting)" button can be found.
        Phone.Back();
        Tap("(Add Meeting)");
        Assert.IsType<AddMeetingPage>(Phone.Page);
    }

    [Fact]
    public void SpeakerPageMarksFavouriteAndRates()
    {
        Open(NavigationService.GoToEventSpeakerListPage);
        Tap("Lena Fjord");
        Assert.Contains("Lena studies sensor drift.", Phone.Screen());
        Tap("favorite_border");
        // The stars are taken to carry consecutive numbers, so +3 taps the fourth star. The server
        // must then report a rating of 4.
        Phone.Tap(N(Phone, "(star)") + 3);
        // The detail is read straight from the server, so the check does not rest on what the page
        // shows.
        var lena = GuideApiClient.GetEventSpeakerDetail(32)!.Data;
        Assert.Equal((true, 4), (lena.IsFavorite, (int)lena.Rating));

        // The list shows the speaker marked on the page.
        Phone.Back();
        Assert.Contains("ic_favorite_solid", Row("Lena Fjord"));
    }

    [Fact]
    public void SpeakerPageLeadsToMessageMeetingNoteSessionAndLinks()
    {
        Open(NavigationService.GoToEventSpeakerListPage);
        Tap("Sam Okafor");
        Tap("(ibt_email)");
        Tap("(ibt_linked_in)");
        Assert.Contains("launcher: mailto:sam@example.com", AndroidDevice.Shown);
        Assert.Contains("launcher: https://linkedin.com/samokafor", AndroidDevice.Shown);
        // Back after each button restores the speaker page, so the next button can be found on it.
        foreach (var (button, page) in new[] { ("(ibt_chat)", typeof(ConversationDetailPage)), ("(ibt_meeting)", typeof(AddMeetingPage)), ("(ibt_note)", typeof(SpeakerNoteList)) })
        {
            Tap(button);
            Assert.IsType(page, Phone.Page);
            Phone.Back();
        }
        Tap("Panel: data at sea");
        Assert.IsType<SessionPage>(Phone.Page);
        Assert.Contains("Panel: data at sea", Phone.Screen());
    }

    [Fact]
    public void ExhibitorPageMarksFavouriteRatesLinksAndNotes()
    {
        Open(NavigationService.GoToEventExhibitorListPage);
        Tap("Buoyant Data");
        Tap("favorite_border");
        // +2 taps the third star, which gives the rating of 3 checked below.
        Phone.Tap(N(Phone, "(star)") + 2);
        var buoy = GuideApiClient.GetEventExhibitorDetail(42)!.Data;
        Assert.Equal((true, 3), (buoy.IsFavorite, (int)buoy.Rating));
        Tap("(ibt_note)");
        Assert.IsType<ExhibitorNoteList>(Phone.Page);

        // Pier Robotics' contact hides her profile: no message or meeting, only links and notes.
        Phone.Back();
        Phone.Back();
        Tap("Pier Robotics");
        Assert.DoesNotContain("ibt_chat", Phone.Screen());
        Assert.DoesNotContain("ibt_meeting", Phone.Screen());
        Tap("(ibt_home)");
        Assert.Contains("launcher: https://pier.example/", AndroidDevice.Shown);
    }

    [Fact]
    public void ExhibitorDocumentOpensInTheViewerAndShares()
    {
        Open(() => NavigationService.GoToEventExhibitorDetailPage(41));
        // "Brochure" as `after` picks the share button on the brochure's line.
        Tap("(share)", "Brochure");
        // Sharing must be the last thing the device recorded, and it must name the brochure file.
        Assert.Matches("^share: .*file .*pier-brochure.pdf$", AndroidDevice.Shown.Last());
        Tap("Brochure");
        Assert.IsType<ViewPdfPage>(Phone.Page);
        // Another document under the same file name is downloaded, not taken for the cached brochure.
        var other = CommonHelper.FetchFileAsync(app.Url + "/guide/v1/files/pier-map.pdf", "pier-brochure.pdf", false).GetAwaiter().GetResult();
        Assert.Contains("pier-map.pdf", File.ReadAllText(other));
    }

    [Fact]
    public void AttendeeListSearchesAndOpensAnAttendeeToMessageOrMeet()
    {
        Open(NavigationService.GoToEventAttendeeListPage);
        // The attendee list shows its search field without a "(search)" tap.
        Phone.Type(N(Phone, "search:"), "rey");
        Assert.DoesNotContain("Okafor", Phone.Screen());
        Tap("Reyes, Mo");
        Assert.IsType<Attendee>(Phone.Page);
        Assert.Contains("Programme lead", Phone.Screen());
        // The email goes into the query URL-encoded, with "@" as "%40".
        Assert.Contains("/guide/v1/GetAttendee?eventId=1&email=mo%40example.com", app.Received);
        Tap("(ibt_chat)");
        Assert.IsType<ConversationDetailPage>(Phone.Page);
        Phone.Back();
        Tap("(ibt_meeting)");
        Assert.IsType<AddMeetingPage>(Phone.Page);
    }

    [Fact]
    public void ProfileSavesAFieldWhenItLosesFocusAndNeedsBothNames()
    {
        Open(NavigationService.GoToProfile);
        // A random suffix makes the value differ from anything saved on an earlier run, so the
        // assert proves this save.
        var website = "https://ann-" + Guid.NewGuid().ToString("N")[..6] + ".example";
        // This takes the first entry at or after the "Website" label.
        Phone.Type(N(Phone, "entry:", "Website"), website);
        Assert.Equal(website, GuideApiClient.GetAttendee("ann@example.com")!.Data.Website);

        // A field left empty is not sent.
        var updates = Count("UpdateAttendee");
        // A single space counts as empty here: no update request is sent and the stored last name
        // stays unchanged.
        Phone.Type(N(Phone, "entry:", "Last name"), " ");
        Assert.Equal(updates, Count("UpdateAttendee"));
        Assert.Equal("Archer", GuideApiClient.GetAttendee("ann@example.com")!.Data.LastName);
    }

    [Fact]
    public void ProfileSharingAsksBeforeHidingTheProfile()
    {
        Open(NavigationService.GoToProfile);
        // Turning sharing off asks for confirmation first, and "no" leaves both the switch and the
        // server value unchanged.
        Tap("switch: on");
        Phone.Answer("no");
        Assert.Contains("switch: on", Phone.Screen());
        Assert.True(GuideApiClient.GetAttendee("ann@example.com")!.Data.ShareProfile);

        Tap("switch: on");
        Phone.Answer("yes");
        Assert.False(GuideApiClient.GetAttendee("ann@example.com")!.Data.ShareProfile);
        // Turning sharing back on asks nothing, and the profile ends up shared again, as it was
        // when the test began.
        Tap("switch: off");
        Assert.Null(Phone.Dialog);
        Assert.True(GuideApiClient.GetAttendee("ann@example.com")!.Data.ShareProfile);
    }

    [Fact]
    public void ProfilePhotoIsChosenTakenOrRemoved()
    {
        ServerFixture.SignIn("ann@example.com", "ann-pass");
        // Event 1 is loaded and the profile is given an image, so that "Remove photo" has
        // something to clear.
        SelectedEventHelper.Instance.Load(1);
        GuideApiClient.UpdateProfileImage([1, 2, 3]);
        Open(NavigationService.GoToProfile);
        var photo = Path.Combine(Path.GetTempPath(), "evdeto-photo.png");
        File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg=="));
        // The written file is handed to the phone as the photo that both the gallery and the
        // camera return.
        Phone.Photo(photo);

        // The gallery and the camera hand the photo over; reading it (FileResult.OpenReadAsync) throws on net10.0, so it goes no further here.
        Tap("(Change profile picture)");
        Phone.Answer("Choose from library");
        Tap("(Change profile picture)");
        Phone.Answer("Take photo");
        // The last two device records must be the gallery pick and then the camera shot, in that
        // order.
        Assert.Equal(["gallery: " + photo, "camera: " + photo], AndroidDevice.Shown.TakeLast(2));

        Tap("(Change profile picture)");
        Phone.Answer("Remove photo");
        Assert.Null(GuideApiClient.GetAttendee("ann@example.com")!.Data.PhotoUri);
    }

    [Fact]
    public void FavouritesAndRatingNeedASignedInRegisteredUser()
    {
        // Mo moderates the second event but is not registered for it.
        app.OpenEvent("mo@example.com", "mo-pass", 2);
        Phone.Act(NavigationService.GoToEventSpeakerListPage);
        // Without registration, the favourites filter is not offered.
        Assert.DoesNotContain("(favorite)", Phone.Screen());
        Tap("favorite_border", "Ola Berg");
        Assert.Contains("Registration required", Phone.Dialog);
        Phone.Answer("ok");
        Tap("Ola Berg");
        // The speaker page shows no rating stars either.
        Assert.DoesNotContain("(star)", Phone.Screen());

        // Signed out, the event's pages still open, but marking asks to log in.
        app.OpenEvent("", "", 2);
        Phone.Act(() => NavigationService.GoToEventExhibitorDetailPage(43));
        Tap("favorite_border");
        Assert.Contains("Log in", Phone.Dialog);
        Phone.Answer("ok");
        // No favourite request may reach the server for either the signed-out or the unregistered
        // attempt.
        Assert.DoesNotContain(app.Received, r => r.Contains("UpdateFavoriteSpeaker?SpeakerId=33") || r.Contains("UpdateFavoriteExhibitor?ExhibitorId=43"));
    }
}
