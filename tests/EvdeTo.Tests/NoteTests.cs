/*
 * Exercises the notes feature through its pages. Each test opens the event as a given user and
 * reaches a note list, either from the summary page or through OpenNotes from a session, speaker
 * or exhibitor page. It then adds, edits, deletes or exports notes, and checks both the screen and
 * the server, read through Held. N turns visible text into the bracketed number that Phone.Tap and
 * Phone.Type take. Shows waits for forms that pause before they close.
 */
using System.Text.RegularExpressions;
using EvdeTo.Helpers;
using EvdeTo.ViewModel.Event.Exhibitors;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.Views.Event.Notes;

namespace EvdeTo.Tests;

/// <summary>The notes: the summary by kind, the notes of a session, speaker or exhibitor, adding, editing, deleting and exporting them.</summary>
[Collection("server")]
public class NoteTests(ServerFixture app)
{
    Host.Phone Phone => app.Phone;

    /// <summary>The innermost number on the first line of the screen holding the text (after <paramref name="after"/> when given).</summary>
    int N(string text, string after = "")
    {
        var screen = Phone.Screen();
        var m = new Regex(@"\[(\d+)\] (?!\[)[^\n\[]*" + Regex.Escape(text)).Match(screen, Math.Max(screen.IndexOf(after), 0));
        Assert.True(m.Success && screen.Contains(after), $"{text} after {after} in\n{screen}");
        return int.Parse(m.Groups[1].Value);
    }

    void Tap(string text, string after = "") => Phone.Tap(N(text, after));

    /// <summary>Waits (up to 5 s) until the page in front is the expected one: a form shows its success for 2 s before it closes.</summary>
    void Shows(Func<Page, bool> expected)
    {
        // Polls up to 100 times, 50 ms apart, giving about 5 s. Settle then lets the page finish
        // before the check, and the failure message names the page type in front.
        for (var wait = 0; wait < 100 && !expected(Phone.Page); wait++) Thread.Sleep(50);
        Phone.Settle();
        Assert.True(expected(Phone.Page), Phone.Page.GetType().Name);
    }

    /// <summary>Opens the notes of the session, speaker or exhibitor from its page, as its Notes button does.</summary>
    void OpenNotes(string kind, int id)
    {
        // Any kind other than "Session" or "Speaker" opens the exhibitor page.
        Phone.Act(kind switch
        {
            "Session" => () => NavigationService.GoToEventSessionDetailPage(id),
            "Speaker" => () => NavigationService.GoToEventSpeakerDetailPage(id),
            _ => () => NavigationService.GoToEventExhibitorDetailPage(id),
        });
        // The notes command is taken from the view model bound to the opened page. Its property
        // name differs by type, so the switch picks it, and any other binding context throws with
        // its ToString to name the wrong page.
        Phone.Act(() => (Phone.Page.BindingContext switch
        {
            SessionViewModel s => s.NotesCommand,
            SpeakerViewModel s => s.NotesTappedCommand,
            ExhibitorViewModel e => e.NotesTappedCommand,
            var other => throw new InvalidOperationException($"{other}"),
        }).Execute(null));
    }

    /// <summary>The texts of the user's notes of the kind on the server.</summary>
    static List<string?> Held(string kind) => kind switch
    {
        "Session" => GuideApiClient.GetNotesForSession(0)!.Data!.Select(n => n.Notes).ToList(),
        "Speaker" => GuideApiClient.GetNotesForSpeaker(0)!.Data!.Select(n => n.Notes).ToList(),
        _ => GuideApiClient.GetNotesForExhibitor(0)!.Data!.Select(n => n.Notes).ToList(),
    };

    [Fact]
    public void TheSummaryCountsTheNotesByKindAndOpensTheListOfAKind()
    {
        app.OpenEvent("sam@example.com", "sam-pass");
        Phone.Act(NavigationService.GoToNotesSummaryPage);
        // The exact text fixes the order and counts of the kinds: 2 agenda notes, 1 speaker note
        // and 0 exhibitor notes.
        Assert.Contains("Agenda\n  2\n[3] Speakers\n  1\n[4] Exhibitors\n  0", Phone.Screen());
        Tap("Speakers");
        Assert.IsType<SpeakerNoteList>(Phone.Page);
        Assert.Contains("Lena joins the panel.", Phone.Screen());
        // The speaker list shows only speaker notes, not the session note.
        Assert.DoesNotContain("Check the clicker.", Phone.Screen());
    }

    [Fact]
    public void ListsTheNotesOfASessionSpeakerOrExhibitor()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        foreach (var (kind, id, mine, other) in new[] { ("Session", 11, "Ask about tide APIs.", "Bring a laptop."),
            ("Speaker", 32, "Ask Lena about drift.", "Ask about slides."), ("Exhibitor", 42, "Buoy pricing sheet.", "Robot demo time.") })
        {
            OpenNotes(kind, id);
            var screen = Phone.Screen();
            Assert.Contains(mine, screen);
            Assert.DoesNotContain(other, screen);
            // Each item's list shows the user's own note for that item, but not another item's
            // note of the same kind or another user's note.
            Assert.DoesNotContain("Lena joins the panel.", screen);
        }
    }

    [Fact]
    public void AddsANoteOfEachKindFromItsList()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        foreach (var (kind, id) in new[] { ("Session", 13), ("Speaker", 31), ("Exhibitor", 41) })
        {
            OpenNotes(kind, id);
            // The list page is kept for a reference comparison: after SAVE the form shows its
            // success and closes, and Shows waits for this same list to return.
            var list = Phone.Page;
            Tap("(icon)");
            Phone.Type(N("editor"), $"New {kind} note");
            Tap("SAVE");
            Shows(p => p == list);
            Assert.Contains($"New {kind} note", Phone.Screen());
            Assert.Contains($"New {kind} note", Held(kind));
        }
    }

    [Fact]
    public void EditsANoteOfEachKind()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        foreach (var (kind, id, text) in new[] { ("Session", 12, "Bring a laptop."), ("Speaker", 31, "Ask about slides."), ("Exhibitor", 41, "Robot demo time.") })
        {
            OpenNotes(kind, id);
            var list = Phone.Page;
            Tap(text);
            // Tapping a note opens its editor filled with its text.
            Assert.Contains(text, Phone.Screen());
            Phone.Type(N("editor"), text + " Edited.");
            Tap("SAVE");
            Shows(p => p == list);
            Assert.Contains(text + " Edited.", Held(kind));
            // The server must hold the new text and no note with the old text, so the edit
            // replaced the note rather than adding one.
            Assert.DoesNotContain(text, Held(kind));
        }
    }

    [Fact]
    public void DeletesANoteOfEachKindOnceConfirmed()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        foreach (var (kind, id, text) in new[] { ("Session", 13, "Old seat plan."), ("Speaker", 31, "Old question."), ("Exhibitor", 41, "Old brochure.") })
        {
            OpenNotes(kind, id);
            // The "(times_black)" icon after the note's text deletes that note; Cancel must keep
            // it on the server.
            Tap("(times_black)", text);
            Phone.Answer("Cancel");
            Assert.Contains(text, Held(kind));
            Tap("(times_black)", text);
            Phone.Answer("Delete");
            Assert.DoesNotContain(text, Phone.Screen());
            Assert.DoesNotContain(text, Held(kind));
        }
    }

    [Fact]
    public void ExportsAllMyNotesByEmailInTheChosenFileType()
    {
        app.OpenEvent("sam@example.com", "sam-pass");
        Phone.Act(NavigationService.GoToNotesSummaryPage);
        var summary = Phone.Page;
        Tap("(icon)");
        Assert.IsType<ExportNotesPage>(Phone.Page);
        Phone.Type(N("entry"), "sam.notes@example.com");
        // Choosing "Excel" gives an attachment ending in notes.csv.
        Phone.Type(N("picker"), "Excel");
        Tap("SEND");
        Shows(p => p == summary);
        var mail = Directory.GetFiles(app.Outbox, "*.txt").Select(File.ReadAllText).Single(m => m.Contains("To: sam.notes@example.com"));
        var file = Path.Combine(app.Outbox, Regex.Match(mail, "Attachment: (.*)").Groups[1].Value);
        Assert.EndsWith("notes.csv", file);
        var rows = File.ReadAllText(file);
        // Each row is quoted CSV: kind, item name, note text.
        Assert.Contains("\"Session\",\"Opening keynote: ports that think\",\"Check the clicker.\"", rows);
        Assert.Contains("\"Speaker\",\"Lena Fjord\",\"Lena joins the panel.\"", rows);
        // Another user's note is absent, so only the signed-in user's notes are exported.
        Assert.DoesNotContain("Ask about tide APIs.", rows);
    }

    [Fact]
    public void RefusesAnExportWithoutAValidAddressAndANoteWithoutItsItemOrText()
    {
        app.OpenEvent("ann@example.com", "ann-pass");
        // Clearing lets the final check see only this test's requests.
        app.Received.Clear();
        Phone.Act(NavigationService.GoToExportNotesPage);
        Phone.Type(N("picker"), "Excel");
        // SEND stays disabled until there is both a file type and a well-formed address.
        Assert.Contains("[-] (SEND)", Phone.Screen());
        Phone.Type(N("entry"), "not-an-address");
        Assert.Contains("[-] (SEND)", Phone.Screen());
        Phone.Type(N("entry"), "ann@example.com");
        Assert.DoesNotContain("[-] (SEND)", Phone.Screen());
        Phone.Back();

        // From the summary's agenda list no session is chosen yet.
        Phone.Act(() => NavigationService.GoToSessionNoteListPage());
        // The agenda list opened without arguments has no session chosen, so saving is refused
        // with a dialog.
        Tap("(icon)");
        Phone.Type(N("editor"), "Orphan note");
        Tap("SAVE");
        Assert.Contains("Select an item from Agenda.", Phone.Dialog);
        Phone.Answer("OK");
        Phone.Back();
        OpenNotes("Speaker", 32);
        Tap("(icon)");
        // A note of spaces alone counts as empty.
        Phone.Type(N("editor"), "   ");
        Tap("SAVE");
        Assert.Contains("The note cannot be empty.", Phone.Dialog);
        Phone.Answer("OK");
        // None of the refused actions sent an export or save request.
        Assert.DoesNotContain(app.Received, r => r.Contains("SendExported") || r.Contains("SaveSessionNote") || r.Contains("SaveSpeakerNote"));
    }
}
