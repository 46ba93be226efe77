// Stand-in for the event API server: its data, held in memory and loaded at start from a JSON data file,
// the request context the command handlers work on, and the outbox where the e-mails it would send are written.
using System.Text;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using Jolly.Eventleaf.Api.Models.Guide;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GuideService;

/// <summary>A user account: the profile the app shows, its password and flags, and what the user keeps.</summary>
public class User : AttendeeModel
{
    public string Password = "";
    public bool EmailConfirmed;
    public List<string> Favorites = [], Viewed = [], Tags = [];
    public Dictionary<string, int> Ratings = [];
    public List<int> CheckedIn = [], Contacts = [];
    public string Name => $"{FirstName} {LastName}".Trim();
}

/// <summary>A registration of one user for one event.</summary>
public class Reg
{
    public int RegistrationId, Score;
    public string Email = "";
    public string? ConfirmationCode;
    public bool CheckedIn, InAttendeeList = true;
    public List<int> OptionIds = [], SessionIds = [];
    public Dictionary<string, List<string>> Tickets = [];
}

public class Ev : EventInfoModel
{
    public bool HasCertificate;
    public List<string> Moderators = [];
    public List<RegistrationOptionModel> RegistrationOptions = [];
    public List<Reg> Registrations = [];
    public List<Session> Sessions = [];
    public List<Speaker> Speakers = [];
    public List<Exhibitor> Exhibitors = [];
    public List<Sponsor> Sponsors = [];
    public List<EventPhotoModel> Photos = [];
    public List<Survey> Surveys = [];
    public List<Poll> Polls = [];
    public List<Question> Questions = [];
    public List<Note> Notes = [];
    public List<MeetingModel> Meetings = [];
    public List<Msg> Messages = [];
    public List<EventPostApiModel> Posts = [];
    public List<Notif> Notifications = [];
    public List<Answer> Answers = [];
    public GamesAndPrizesListModel Games = new();
}

public class Session : EventSessionDetailModel
{
    public List<int> SpeakerIds = [], SponsorIds = [];
    public string? CheckInCode, CheckOutCode;
    public bool QAndAOpen, HasCertificate;
    public int MaxQuestions = 3;
    public SessionFeedbackDetailsModel? Feedback;
}

public class Speaker : EventSpeakerDetailModel { public bool IsVisible = true; }

public class Exhibitor : EventExhibitorDetailModel { public bool IsVisible = true; }

public class Sponsor : EventSponsorSummaryModel
{
    public string? Description, LongDescription, Website, VideoUri, ProfileEmail, FacebookHandle, TwitterHandle;
}

public class Survey : EventSurveyDetailModel
{
    public int SurveyId;
    public DateTime? CloseDate;
}

public class Poll : PollSummaryModel
{
    public List<string> Items = [];
    public bool IncludeOtherOption;
    public string? DefaultValue;
}

public class Question : QuestionForSessionDetailModel { public int SessionId, RegistrationId; }

/// <summary>A note of a user on a session, speaker or exhibitor (Kind).</summary>
public class Note
{
    public int Id, TargetId;
    public string Kind = "", Email = "", Text = "";
    public DateTime AddedOn;
}

public class Msg
{
    public int MessageId;
    public string From = "", To = "", Text = "";
    public DateTime Date;
    public bool Read;
}

public class Notif : NotificationModel
{
    public string? Name;
    public List<int> OptionIds = [];
    public List<string> ReadBy = [];
}

/// <summary>A user's response to a poll, survey or session feedback form (Key "Poll:3", "Survey:1", "Feedback:5").</summary>
public class Answer
{
    public string Key = "", Email = "";
    public DateTime Date;
    public JToken? Value;
}

public class Data
{
    public List<User> Users = [];
    public List<Ev> Events = [];
}

/// <summary>A command's refusal: the result code (and message, data) it answers with.</summary>
public class Fail(ResultCodes code, string? message = null, object? data = null) : Exception(message)
{
    public ResultCodes Code = code;
    public object? Value = data;
}

public class Store
{
    public readonly Data D;
    public readonly string Outbox;
    public readonly Dictionary<string, byte[]> Files = [];
    public readonly Dictionary<string, Func<string>> Tokens = [];
    int lastId = 1000, mails;

    public Store(string dataPath, string outbox)
    {
        D = JsonConvert.DeserializeObject<Data>(File.ReadAllText(dataPath)) ?? new();
        Outbox = outbox;
        // New ids start past the highest id in the data, so that none repeats one of its own.
        lastId = Math.Max(lastId, JObject.FromObject(D).Descendants().OfType<JProperty>()
            .Where(p => p.Name.EndsWith("Id") && p.Value.Type == JTokenType.Integer).Select(p => (int)p.Value).DefaultIfEmpty().Max());
    }

    public int NextId() => ++lastId;

    public static bool Eq(string? a, string? b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    /// <summary>Copies a stored object into the model type the client reads, dropping what only the server keeps.</summary>
    public static T As<T>(object o) => JObject.FromObject(o).ToObject<T>()!;

    public User? User(string? email) => D.Users.FirstOrDefault(u => Eq(u.Email, email));

    public User? User(int id) => D.Users.FirstOrDefault(u => u.UserId == id);

    /// <summary>Writes an e-mail it would send, and its attachment, to the outbox folder.</summary>
    public void Mail(string to, string subject, string body, string? file = null, byte[]? content = null)
    {
        Directory.CreateDirectory(Outbox);
        var name = $"{DateTime.Now:yyyyMMdd-HHmmss}-{++mails:D3}-{subject.Replace(' ', '-')}";
        if (file != null) File.WriteAllBytes(Path.Combine(Outbox, $"{name}-{file}"), content!);
        File.WriteAllText(Path.Combine(Outbox, name + ".txt"),
            $"Stand-in for the event API server: an e-mail it would have sent.\nTo: {to}\nSubject: {subject}\n"
            + (file != null ? $"Attachment: {name}-{file}\n" : "") + $"\n{body}\n");
    }

    /// <summary>A link the recipient of an e-mail opens to confirm an action.</summary>
    public string Link(Ctx c, Func<string> action)
    {
        var token = Guid.NewGuid().ToString("N");
        Tokens[token] = action;
        return $"{c.Base}/guide/v1/confirm/{token}";
    }

    /// <summary>Rows as the export file type asks: a CSV for the spreadsheet kind, a one-page PDF of text lines for the document kind.</summary>
    public static (string Ext, byte[] Bytes) Export(ExportFileType type, string title, IEnumerable<string[]> rows) => type == ExportFileType.Excel
        ? ("csv", Encoding.UTF8.GetBytes(string.Join("\r\n", rows.Prepend([title]).Select(r => string.Join(",", r.Select(v => $"\"{v.Replace("\"", "\"\"")}\""))))))
        : ("pdf", Pdf(rows.Select(r => string.Join("  |  ", r)).Prepend("").Prepend(title)));

    /// <summary>The code as a QR barcode image (a black and white BMP).</summary>
    public static byte[] Barcode(string code)
    {
        var m = new ZXing.QrCode.QRCodeWriter().encode(code, ZXing.BarcodeFormat.QR_CODE, 200, 200);
        int w = m.Width, h = m.Height, row = (w * 3 + 3) & ~3;
        var bmp = new byte[54 + row * h];
        void Int(int at, int v) => BitConverter.GetBytes(v).CopyTo(bmp, at);
        bmp[0] = (byte)'B'; bmp[1] = (byte)'M';
        Int(2, bmp.Length); Int(10, 54); Int(14, 40); Int(18, w); Int(22, h); bmp[26] = 1; bmp[28] = 24;
        for (var y = 0; y < h; y++)
            for (var x = 0; x < w; x++)
                bmp.AsSpan(54 + (h - 1 - y) * row + x * 3, 3).Fill(m[x, y] ? (byte)0 : (byte)255);
        return bmp;
    }

    public static byte[] Pdf(IEnumerable<string> lines)
    {
        var text = string.Concat(lines.Take(55).Select((l, i) =>
            $"BT /F1 11 Tf 40 {800 - 14 * i} Td ({l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET\n"));
        string[] objs = ["<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
            "<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]/Resources<</Font<</F1 4 0 R>>>>/Contents 5 0 R>>",
            "<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>", $"<</Length {text.Length}>>stream\n{text}endstream"];
        var sb = new StringBuilder("%PDF-1.4\n");
        var offsets = objs.Select((o, i) => { var at = sb.Length; sb.Append($"{i + 1} 0 obj\n{o}\nendobj\n"); return at; }).ToList();
        var xref = sb.Length;
        sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => sb.Append($"{o:D10} 00000 n \n"));
        sb.Append($"trailer\n<</Size {objs.Length + 1}/Root 1 0 R>>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(sb.ToString());
    }
}

/// <summary>One command's request: its query, its JSON body, the user its credentials name, the event it is about.</summary>
public class Ctx
{
    public readonly Store S;
    public readonly IQueryCollection Q;
    public readonly JObject B;
    public readonly User? U;
    public readonly string Base;
    Ev? ev;

    public Ctx(Store s, HttpRequest request, JObject body, bool checkCredentials)
    {
        (S, Q, B, Base) = (s, request.Query, body, $"{request.Scheme}://{request.Host}");
        var email = (string?)B["Email"];
        if (!checkCredentials || string.IsNullOrEmpty(email)) return;
        U = s.User(email);
        if (U == null || U.Password != (string?)B["Password"]) throw new Fail(ResultCodes.UnauthorizedAccess, "Invalid e-mail or password.");
        if (!U.EmailConfirmed) throw new Fail(ResultCodes.UserEmailUnconfirmed, "The e-mail address is not confirmed yet.");
    }

    public User Me => U ?? throw new Fail(ResultCodes.SignInRequired, "Sign in first.");

    public Ev Ev => ev ??= S.D.Events.FirstOrDefault(e => e.EventId == (Qs("eventId") is { } id ? int.Parse(id) : (int?)(B["EventId"] ?? B["MeetingInfo"]?["EventId"])))
        ?? throw new Fail(ResultCodes.EventNotFound, "No such event.");

    public Reg? Reg => U == null ? null : Ev.Registrations.FirstOrDefault(r => Store.Eq(r.Email, U.Email));

    public Reg MyReg => Reg ?? throw new Fail(U == null ? ResultCodes.SignInRequired : ResultCodes.AccessForbidden, "Not registered for this event.");

    public bool Mod => U != null && Ev.Moderators.Any(m => Store.Eq(m, U.Email));

    public string? Qs(string key) => Q.TryGetValue(key, out var v) ? v.ToString() : null;

    public int Qi(string key) => int.Parse(Qs(key) ?? throw new FormatException($"{key} is missing."));

    public bool Qb(string key) => bool.Parse(Qs(key) ?? throw new FormatException($"{key} is missing."));

    public T Qe<T>(string key) where T : struct, Enum =>
        Enum.TryParse<T>(Qs(key), out var v) && Enum.IsDefined(v) ? v : throw new FormatException($"{key} is not a {typeof(T).Name}.");

    public T Body<T>() => B.ToObject<T>() ?? throw new FormatException("No body.");

    public static T Find<T>(IEnumerable<T> items, Func<T, bool> match) => items.FirstOrDefault(match) ?? throw new Fail(ResultCodes.NoData, "Not found.");

    public Session Ses(int id) => Find(Ev.Sessions, s => s.EventSessionId == id);

    /// <summary>A moderator of the event, or a speaker of the session, may moderate it.</summary>
    public bool CanModerate(Session s) => U != null && (Mod || Ev.Speakers.Any(p => s.SpeakerIds.Contains(p.EventSpeakerId) && Store.Eq(p.Email, U.Email)));

    public void MustModerate(Session s, object? data = null)
    {
        if (!CanModerate(s)) throw new Fail(U == null ? ResultCodes.SignInRequired : ResultCodes.AccessForbidden, "Only a moderator may do this.", data);
    }

    public bool Fav(string kind, int id) => U?.Favorites.Contains($"{kind}:{id}") == true;

    public int Rating(string kind, int id) => U?.Ratings.GetValueOrDefault($"{kind}:{id}") ?? 0;

    /// <summary>Adds the games points of an action the first time the registrant does it.</summary>
    public void Points(string key, Func<PointsTableModel, int> points)
    {
        if (Ev.AreGamesEnabled && Reg is { } r && !Me.Viewed.Contains(key))
        {
            Me.Viewed.Add(key);
            r.Score += points(Ev.Games.PointsTable ?? new());
        }
    }

    public Answer? Ans(string key) => U == null ? null : Ev.Answers.FirstOrDefault(a => a.Key == key && Store.Eq(a.Email, U.Email));

    public void Answer(string key, JToken? value)
    {
        Ev.Answers.RemoveAll(a => a.Key == key && Store.Eq(a.Email, Me.Email));
        Ev.Answers.Add(new Answer { Key = key, Email = Me.Email!, Date = DateTime.UtcNow, Value = value });
    }
}
