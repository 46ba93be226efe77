// Stand-in for the event API server: the commands of sessions, speakers, exhibitors and sponsors, with the
// user's favourites, ratings, check-ins and notes.
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using Newtonsoft.Json.Linq;
using static GuideService.Store;

namespace GuideService;

static class ContentHandlers
{
    public static EventSessionSummaryModel Sum(Ctx c, Session s)
    {
        var m = As<EventSessionSummaryModel>(s);
        m.IsFavorite = c.Fav("Session", s.EventSessionId);
        return m;
    }

    static EventSpeakerSummaryModel Sum(Ctx c, Speaker p)
    {
        var m = As<EventSpeakerSummaryModel>(p);
        (m.Id, m.EventId, m.IsFavorite, m.Rating) = (p.EventSpeakerId, c.Ev.EventId, c.Fav("Speaker", p.EventSpeakerId), c.Rating("Speaker", p.EventSpeakerId));
        return m;
    }

    static EventSponsorSummaryModel Sum(Ctx c, Sponsor p)
    {
        var m = As<EventSponsorSummaryModel>(p);
        m.EventId = c.Ev.EventId;
        return m;
    }

    static T Flags<T>(Ctx c, T m, string kind, int id) where T : class
    {
        dynamic d = m;
        d.IsFavorite = c.Fav(kind, id);
        d.Rating = c.Rating(kind, id);
        return m;
    }

    /// <summary>Checks the registrant in or out of a session, with the session's code when it has one.</summary>
    static bool CheckInOut(Ctx c, string key, Func<Session, string?> code, bool checkIn)
    {
        var (me, s) = (c.Me, c.Ses((int)c.B["SessionId"]!));
        if (c.Reg is not { } r || s.TicketNamesForSession.Count > 0 && !r.SessionIds.Contains(s.EventSessionId))
            throw new Fail(ResultCodes.SessionRegistrationRequiredForSelfCheckIn, "Register for this session first.");
        if (!string.IsNullOrEmpty(code(s)) && !Eq(code(s), ((string?)c.B[key])?.Trim())) throw new Fail(ResultCodes.InvalidCheckInOutCode, "Wrong code.");
        me.CheckedIn.Remove(s.EventSessionId);
        if (checkIn) me.CheckedIn.Add(s.EventSessionId);
        return true;
    }

    static IEnumerable<Note> Notes(Ctx c, string kind) => c.Ev.Notes.Where(n => n.Kind == kind && Eq(n.Email, c.Me.Email));

    static JObject View(string kind, Note n) => new() { [kind + "NoteId"] = n.Id, [kind + "Id"] = n.TargetId, ["Notes"] = n.Text, ["AddedOn"] = n.AddedOn };

    static string About(Ctx c, Note n) => n.Kind switch
    {
        "Session" => c.Ev.Sessions.FirstOrDefault(s => s.EventSessionId == n.TargetId)?.Title,
        "Speaker" => c.Ev.Speakers.FirstOrDefault(s => s.EventSpeakerId == n.TargetId)?.Name,
        _ => c.Ev.Exhibitors.FirstOrDefault(s => s.ExhibitorId == n.TargetId)?.ExhibitorName,
    } ?? "";

    public static void Add(Dictionary<string, Func<Ctx, object?>> h)
    {
        h["GetEventSessionList"] = c => c.Ev.Sessions.OrderBy(s => s.StartDateInEventTimeZone).Select(s => Sum(c, s)).ToList();
        h["GetRegisteredSessionsForAttendee"] = c => new RegisteredSessionsForAttendeeModel { RegisteredSessionIds = c.Reg?.SessionIds ?? [] };
        h["GetEventSessionDetail"] = c =>
        {
            var s = c.Ses(c.Qi("sessionId"));
            var d = Flags(c, As<EventSessionDetailModel>(s), "Session", s.EventSessionId);
            d.IsCheckedIn = c.U?.CheckedIn.Contains(s.EventSessionId) == true;
            (d.IsCheckInCodeRequired, d.IsCheckOutCodeRequired) = (!string.IsNullOrEmpty(s.CheckInCode), !string.IsNullOrEmpty(s.CheckOutCode));
            d.Speakers = c.Ev.Speakers.Where(p => s.SpeakerIds.Contains(p.EventSpeakerId)).Select(p => Sum(c, p)).ToList();
            d.Sponsors = c.Ev.Sponsors.Where(p => s.SponsorIds.Contains(p.SponsorId)).Select(p => Sum(c, p)).ToList();
            d.Attendees = ((List<EventAttendeeListItemModel>)h["GetEventAttendeeList"](c)!)
                .Where(a => c.Ev.Registrations.Any(r => r.RegistrationId == a.RegistrationId && r.SessionIds.Contains(s.EventSessionId))).ToList();
            d.HasFeedbackForm = s.Feedback != null;
            c.Points($"Session:{s.EventSessionId}", t => t.PointsPerUniqueSessionView);
            return d;
        };
        h["GetEventSpeakerList"] = c => c.Ev.Speakers.Select(p => Sum(c, p)).ToList();
        h["GetEventSpeakerDetail"] = c =>
        {
            var p = Ctx.Find(c.Ev.Speakers, p => p.EventSpeakerId == c.Qi("eventSpeakerId"));
            var d = Flags(c, As<EventSpeakerDetailModel>(p), "Speaker", p.EventSpeakerId);
            d.SessionList = c.Ev.Sessions.Where(s => s.SpeakerIds.Contains(p.EventSpeakerId)).Select(s => Sum(c, s)).ToList();
            c.Points($"Speaker:{p.EventSpeakerId}", t => t.PointsPerUniqueSpeakerView);
            return d;
        };
        h["GetEventExhibitorList"] = c => c.Ev.Exhibitors.Select(x => Flags(c, As<EventExhibitorSummaryModel>(x), "Exhibitor", x.ExhibitorId)).ToList();
        h["GetEventExhibitorDetail"] = c =>
        {
            var x = Ctx.Find(c.Ev.Exhibitors, x => x.ExhibitorId == c.Qi("eventExhibitorId"));
            c.Points($"Exhibitor:{x.ExhibitorId}", t => t.PointsPerUniqueExhibitorView);
            return Flags(c, As<EventExhibitorDetailModel>(x), "Exhibitor", x.ExhibitorId);
        };
        h["GetEventSponsorList"] = c => c.Ev.Sponsors.Select(p => Sum(c, p)).ToList();
        h["GetEventSponsorDetail"] = c =>
        {
            var p = Ctx.Find(c.Ev.Sponsors, p => p.SponsorId == c.Qi("eventSponsorId"));
            c.Points($"Sponsor:{p.SponsorId}", t => t.PointsPerUniqueSponsorView);
            return As<EventSponsorDetailModel>(p);
        };
        h["SelfCheckInForSession"] = c => CheckInOut(c, "CheckInCode", s => s.CheckInCode, true);
        h["SelfCheckOutForSession"] = c => CheckInOut(c, "CheckOutCode", s => s.CheckOutCode, false);

        h["GetNotesSummary"] = c => new NotesSummaryModel
        {
            SessionNotesCount = Notes(c, "Session").Count(), SpeakerNotesCount = Notes(c, "Speaker").Count(), ExhibitorNotesCount = Notes(c, "Exhibitor").Count(),
        };
        h["SendExportedEventNotesEmail"] = c =>
        {
            var to = (string?)c.B["ToAddress"];
            if (c.MyReg.RegistrationId != (int?)c.B["RegistrationId"]) throw new Fail(ResultCodes.AccessForbidden, "Not your registration.");
            if (string.IsNullOrWhiteSpace(to)) throw new Fail(ResultCodes.InvalidParameters, "No address to send to.");
            var rows = c.Ev.Notes.Where(n => Eq(n.Email, c.Me.Email)).OrderBy(n => n.Kind).ThenBy(n => n.AddedOn)
                .Select(n => new[] { n.Kind, About(c, n), n.Text, $"{n.AddedOn:yyyy-MM-dd HH:mm}" });
            var (ext, bytes) = Export((ExportFileType)(int)c.B["FileType"]!, $"Stand-in for the event API server: notes of {c.Me.Email} at {c.Ev.EventName}",
                rows.Prepend(["Kind", "About", "Note", "Added on"]));
            c.S.Mail(to, "Your event notes", $"Your notes from {c.Ev.EventName} are attached.", "notes." + ext, bytes);
            return true;
        };

        foreach (var kind in new[] { "Session", "Speaker", "Exhibitor" })
        {
            h[$"UpdateFavorite{kind}"] = c =>
            {
                var key = $"{kind}:{c.Qi(kind + "Id")}";
                c.Me.Favorites.Remove(key);
                if (c.Qb("IsFavorite")) c.Me.Favorites.Add(key);
                return true;
            };
            h[$"Save{kind}Rating"] = c => { c.Me.Ratings[$"{kind}:{c.Qi(kind + "Id")}"] = c.Qi("rating"); return true; };
            h[$"GetNotesFor{kind}"] = c => Notes(c, kind).Where(n => c.Qi(kind + "Id") == 0 || n.TargetId == c.Qi(kind + "Id")).Select(n => View(kind, n)).ToList();
            h[$"Get{kind}Note"] = c => View(kind, Ctx.Find(Notes(c, kind), n => n.Id == c.Qi(kind + "NoteId")));
            h[$"Save{kind}Note"] = c =>
            {
                c.Ev.Notes.Add(new Note { Id = c.S.NextId(), Kind = kind, Email = c.Me.Email!, TargetId = (int)c.B[kind + "Id"]!, Text = (string?)c.B["Note"] ?? "", AddedOn = DateTime.UtcNow });
                return true;
            };
            h[$"Update{kind}Note"] = c =>
            {
                var n = Ctx.Find(Notes(c, kind), n => n.Id == (int)c.B[kind + "NoteId"]!);
                (n.TargetId, n.Text) = ((int)c.B[kind + "Id"]!, (string?)c.B["Note"] ?? "");
                return true;
            };
            h[$"Delete{kind}Note"] = c => c.Ev.Notes.Remove(Ctx.Find(Notes(c, kind), n => n.Id == c.Qi(kind + "NoteId")));
        }
    }
}
