/*
 * Drives the contact screens end to end on Phone. Every test first calls OpenContacts, which signs
 * the first user in and sets on the server whether the second user is among her contacts. It then
 * reopens the event and goes to the contact list. From there the test taps, types and scans as a
 * user would, and checks both the screen text and, through ContactsOnServer, what the server
 * holds. All tests share one server and phone through the "server" collection, so each resets the
 * contact state it depends on instead of relying on test order.
 */
using Android;
using EvdeTo.Helpers;
using EvdeTo.Views.Event.Contacts;
using EvdeTo.Views.Event.Meetings;
using EvdeTo.Views.Event.Messages;
using EvdeTo.Views.Event.Profile;
using EvdeTo.Views.Event.Shared;
using ZXing.Net.Maui.Controls;

namespace EvdeTo.Tests;

/// <summary>Contacts and barcode scanning.</summary>
[Collection("server")]
public class ContactTests(ServerFixture app)
{
    Host.Phone Phone => app.Phone;

    /// <summary>
    /// PeopleTests.N turns the visible text into the element's bracketed number, searching from the
    /// `after` text when one is given; that number is what Phone.Tap takes.
    /// </summary>
    void Tap(string text, string? after = null) => Phone.Tap(PeopleTests.N(Phone, text, after));

    /// <summary>Ann opens her contacts with Mo among them or not.</summary>
    void OpenContacts(bool withMo)
    {
        // Signing in and loading event 1 come before the contact change because GuideApiClient
        // builds requests from the stored credentials and the selected event; with nobody signed
        // in, AddContact sends nothing.
        ServerFixture.SignIn("ann@example.com", "ann-pass");
        SelectedEventHelper.Instance.Load(1);
        (withMo ? GuideApiClient.AddContact(2, "mo@example.com") : GuideApiClient.DeleteContact("mo@example.com")).Wait();
        app.OpenEvent("ann@example.com", "ann-pass");
        // The list page is opened only after OpenEvent has reloaded the dashboard, so it fetches
        // contacts under the signed-in user.
        Phone.Act(() => NavigationService.GoToContactListPage());
    }

    /// <summary>
    /// Reads the list straight from the server, so assertions see what was saved rather than what
    /// the page shows.
    /// </summary>
    static List<string?> ContactsOnServer() => GuideApiClient.GetContactList().Result!.Data.Select(c => c.Email).ToList();

    [Fact]
    public void ListIsGroupedSearchedAndRefreshed()
    {
        OpenContacts(false);
        var screen = Phone.Screen();
        // Contacts sit under single-letter headers, each header on its own line; with the second
        // user absent, no entry of his appears.
        Assert.Contains("A\n", screen);
        Assert.Contains("O\n", screen);
        Assert.DoesNotContain("Mo Reyes", screen);

        GuideApiClient.AddContact(2, "mo@example.com").Wait();
        // He is added after the page has loaded, and the RefreshView's command is run directly, as
        // a pull-to-refresh would be. The page must fetch again to show him, now under an "R"
        // header.
        Phone.Act(() => Phone.Page.GetVisualTreeDescendants().OfType<RefreshView>().Single().Command.Execute(null));
        Assert.Matches(@"R\n.*Mo Reyes", Phone.Screen());

        Tap("(search)");
        // "rey" matches a capitalised part of a name, so the search matches a substring without
        // regard to case, and it hides the contacts that don't match.
        Phone.Type(PeopleTests.N(Phone, "search:"), "rey");
        Assert.Contains("Mo Reyes", Phone.Screen());
        Assert.DoesNotContain("Sam Okafor", Phone.Screen());
    }

    [Fact]
    public void ExchangeShowsMyCodeAndSavesAScannedContact()
    {
        OpenContacts(false);
        Tap("(Border)");
        Assert.IsType<ContactExchangePage>(Phone.Page);
        // The first "(Border)" opens the exchange page, whose generator view must carry the
        // signed-in user's own address as its code value.
        Assert.Equal("ann@example.com", Phone.Page.GetVisualTreeDescendants().OfType<BarcodeGeneratorView>().Single().Value);

        Tap("(Scan QR code)");
        Assert.IsType<BarcodeScannerPage>(Phone.Page);
        // Phone.Scan hands the text over as if the camera had read it. A known account's address
        // opens its contact page, with details from the server.
        Phone.Scan("mo@example.com");
        Assert.IsType<ContactPage>(Phone.Page);
        Assert.Contains("Programme lead", Phone.Screen());
        // Done saves the scanned contact and returns to the exchange page; the server check below
        // confirms the save.
        Tap("(Done)");
        Assert.IsType<ContactExchangePage>(Phone.Page);
        Assert.Contains("mo@example.com", ContactsOnServer());
    }

    [Fact]
    public void ContactPageCopiesFollowsLinksMessagesAndMeets()
    {
        OpenContacts(false);
        Tap("Sam Okafor");
        Assert.IsType<ContactPage>(Phone.Page);
        // The label just before the address copies it, and the address itself opens a mailto link.
        // AndroidDevice.Shown records what the platform was asked to do.
        Tap("(Label)", "sam@example.com");
        Assert.Contains("clipboard: sam@example.com", AndroidDevice.Shown);
        Tap("sam@example.com");
        Assert.Contains("launcher: mailto:sam@example.com", AndroidDevice.Shown);
        Tap("(ibt_home)");
        Assert.Contains("launcher: https://tidewise.example/", AndroidDevice.Shown);
        Tap("(ibt_chat)");
        Assert.IsType<ConversationDetailPage>(Phone.Page);
        // Back returns from the conversation so the meeting button on the contact page can be
        // tapped.
        Phone.Back();
        Tap("(ibt_meeting)");
        Assert.IsType<AddMeetingPage>(Phone.Page);
    }

    [Fact]
    public void DeletesAContactOnlyAfterConfirming()
    {
        OpenContacts(true);
        Tap("Mo Reyes");
        Tap("Delete");
        // Answering "no" leaves both the page and the server list unchanged.
        Phone.Answer("no");
        Assert.IsType<ContactPage>(Phone.Page);
        Assert.Contains("mo@example.com", ContactsOnServer());

        Tap("Delete");
        Phone.Answer("yes");
        Assert.IsType<ContactListPage>(Phone.Page);
        Assert.DoesNotContain("Mo Reyes", Phone.Screen());
        Assert.DoesNotContain("mo@example.com", ContactsOnServer());
    }

    [Fact]
    public void ExportsTheContactsByEmailInTheChosenFileType()
    {
        OpenContacts(false);
        // Searching for "(Border)" from "(search)" onwards skips the first border, which opens the
        // exchange page, and reaches the one that opens the export page.
        Tap("(Border)", "(search)");
        Assert.IsType<ExportContactListPage>(Phone.Page);
        // Reads the SEND line again on each call, because its enabled state changes as the fields
        // change; a leading "[-]" marks it disabled.
        var send = () => Phone.Screen().Split('\n').Single(l => l.Contains("(SEND)"));
        Phone.Type(PeopleTests.N(Phone, "entry:"), "not an address");
        Assert.StartsWith("[-]", send());

        // A fresh GUID in the recipient picks out this test's mail among others the shared Outbox
        // may hold.
        var to = $"export-{Guid.NewGuid():N}@example.com";
        Phone.Type(PeopleTests.N(Phone, "entry:"), to);
        Phone.Type(PeopleTests.N(Phone, "picker"), "Excel");
        Tap("(SEND)");
        var mail = Directory.GetFiles(app.Outbox, "*.txt").Select(File.ReadAllText).Single(m => m.Contains("To: " + to));
        // The attachment's file name follows "Attachment: " up to the line's end, and the file
        // lies in the same Outbox folder. Choosing "Excel" must give a .csv file.
        var file = Path.Combine(app.Outbox, mail.Split("Attachment: ")[1].Split('\n')[0]);
        Assert.EndsWith(".csv", file);
        Assert.Contains("sam@example.com", File.ReadAllText(file));
        Assert.IsType<ContactListPage>(Phone.Page);
    }

    [Fact]
    public void MyOwnCardAndAnUnknownCodeAreNotSavedAndExportNeedsContacts()
    {
        // My own card opens my profile and can be neither saved nor deleted.
        OpenContacts(false);
        Tap("Ann Archer");
        // The user's own card offers neither Delete nor Done.
        Assert.DoesNotContain("Delete", Phone.Screen());
        Assert.DoesNotContain("(Done)", Phone.Screen());
        Tap("(Label)", "Ann Archer");
        Assert.IsType<Profile>(Phone.Page);

        // The scanner's back button returns; a code of no account shows an error and saves nothing.
        Phone.Act(NavigationService.GoToContactExchangePage);
        Tap("(Scan QR code)");
        // Back from the scanner returns to the exchange page, without a scan.
        Phone.Back();
        Assert.IsType<ContactExchangePage>(Phone.Page);
        Tap("(Scan QR code)");
        Phone.Scan("HTS-0061");
        Assert.Contains("-- Error --", Phone.Dialog);
        Phone.Answer("ok");
        // After the error is dismissed no Done button is offered, so nothing can be saved.
        Assert.DoesNotContain("(Done)", Phone.Screen());

        // Mo has collected no one: only his own card is listed, so there is nothing to export.
        app.OpenEvent("mo@example.com", "mo-pass");
        Phone.Act(() => NavigationService.GoToContactListPage());
        Tap("(Border)", "(search)");
        // The second user's list holds only his own card, which doesn't count as a contact to
        // export, so export shows a dialog instead of a form.
        Assert.Contains("no contacts to export", Phone.Dialog);
        Phone.Answer("ok");
        Assert.IsType<ContactListPage>(Phone.Page);
    }
}
