/*
 * Plain data for one menu entry: its title, the three icon sources, colors, an alert count, and
 * the destination it leads to.
 */
namespace EvdeTo.Models;

public class MenuItem
{
    /// <summary>
    /// Names the target of a menu entry. The MenuItems factories set one of these on each item they
    /// create.
    /// </summary>
    public enum Destinations
    {
        Agenda,
        Speakers,
        Exhibitors,
        Sponsors,
        Polls,
        AttendanceCertificate,
        Attendees,
        Surveys,
        EventInfo,
        Contacts,
        EventFloorPlan,
        GamesAndPrizes,
        MyRegistration,
        EventMessages,
        EventNotifications,
        SearchEvents,
        Profile,
        MyEvents,
        ReloadEvent,
        SignIn,
        SignOut,
        Settings,
        EventMeetings,
        AllNotes,
        SessionNotes,
        SpeakerNotes,
        ExhibitorNotes,
        Photos,
        MoreInfo,
        Posts
    }

    public string Title { get; set; }
    public string IconSource { get; set; }
    public string SvgIconSource { get; set; }
    public string IconGlyph { get; set; }    
    public Color IconGlyphColor { get; set; }
    public Color BackgroundColor { get; set; }
    public Destinations Destination { get; set; }
    /// <summary>
    /// A count attached to the entry. Nothing shown here sets it, so it keeps its default of zero.
    /// </summary>
    public int AlertCount { get; set; }
}
