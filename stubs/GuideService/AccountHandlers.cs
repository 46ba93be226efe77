// Stand-in for the event API server: the commands of accounts and profiles, events, contacts, messages,
// notifications, posts, photos, games and certificates.
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static GuideService.Store;

namespace GuideService;

static class AccountHandlers
{
    static Fail NoAccount => new(ResultCodes.NoData, "No account has this e-mail address.");

    static void Activation(Ctx c, User u) => c.S.Mail(u.Email!, "Activate your account", "Open this link to activate your account:\n"
        + c.S.Link(c, () => { u.EmailConfirmed = true; return "Your account is active: you can log in."; }));

    static bool HasRole(Ev e, string? email) => e.Registrations.Any(r => Eq(r.Email, email)) || e.Moderators.Any(m => Eq(m, email))
        || e.Speakers.Any(p => Eq(p.Email, email)) || e.Exhibitors.Any(p => Eq(p.ProfileEmail, email)) || e.Sponsors.Any(p => Eq(p.ProfileEmail, email));

    static string Other(Msg m, string me) => Eq(m.From, me) ? m.To : m.From;

    static MessageModel View(Msg m, string me) => new()
    {
        MessageId = m.MessageId, MessageText = m.Text, CreationDate = m.Date, IsOutgoingMessage = Eq(m.From, me), Read = m.Read, RecipientEmail = Other(m, me),
    };

    static int After(Ctx c, string key) => c.Qs(key) is { } id ? int.Parse(id) : 0;

    /// <summary>The notifications sent to the registrant's registration options (or to everyone).</summary>
    static IEnumerable<Notif> Notifications(Ctx c, Reg r) => c.Ev.Notifications.Where(n => n.OptionIds.Count == 0 || n.OptionIds.Intersect(r.OptionIds).Any());

    static List<User> Contacts(Ctx c) => c.Me.Contacts.Select(id => c.S.User(id)).OfType<User>().ToList();

    public static void Add(Dictionary<string, Func<Ctx, object?>> h)
    {
        h["GetUserAccountStatus"] = c =>
        {
            var u = c.S.User(c.Qs("email")) ?? throw NoAccount;
            if (!u.EmailConfirmed) throw new Fail(ResultCodes.UserEmailUnconfirmed, "The e-mail address is not confirmed yet.");
            var e = c.S.D.Events;
            return new UserAccountStatusModel
            {
                IsCloudUser = u.IsCloudUser, IsCustomerUser = u.IsCustomerUser,
                IsRegisteredForAnyEvent = e.Any(v => v.Registrations.Any(r => Eq(r.Email, u.Email))),
                IsModeratorForAnyEvent = e.Any(v => v.Moderators.Any(m => Eq(m, u.Email))),
                IsSpeakerForAnyEvent = e.Any(v => v.Speakers.Any(p => Eq(p.Email, u.Email))),
                IsExhibitorForAnyEvent = e.Any(v => v.Exhibitors.Any(p => Eq(p.ProfileEmail, u.Email))),
                IsSponsorForAnyEvent = e.Any(v => v.Sponsors.Any(p => Eq(p.ProfileEmail, u.Email))),
            };
        };
        h["LogIn"] = c => c.Me.UserId;
        h["RegisterNewUser"] = c =>
        {
            var (email, password) = ((string?)c.B["Email"], (string?)c.B["Password"]);
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password)) throw new Fail(ResultCodes.InvalidParameters, "E-mail and password are needed.");
            if (c.S.User(email) != null) throw new Fail(ResultCodes.InvalidParameters, "An account with this e-mail address exists already.");
            var u = new User { UserId = c.S.NextId(), Email = email, Password = password, IsCloudUser = true };
            c.S.D.Users.Add(u);
            Activation(c, u);
            return true;
        };
        h["SendActivationEmail"] = c => { Activation(c, c.S.User(c.Qs("email")) ?? throw NoAccount); return true; };
        h["SendResetPasswordEmail"] = c =>
        {
            var u = c.S.User(c.Qs("email")) ?? throw NoAccount;
            c.S.Mail(u.Email!, "Reset your password", "Open this link to get a new password:\n" + c.S.Link(c, () =>
            {
                u.Password = Guid.NewGuid().ToString("N")[..10];
                return $"Your new password is: {u.Password}";
            }));
            return true;
        };
        h["UpdateAttendee"] = c =>
        {
            var a = c.B["Attendee"] as JObject ?? throw new FormatException("No attendee.");
            foreach (var key in new[] { "UserId", "RegistrationId", "Email", "PhotoUri", "IsCloudUser", "IsCustomerUser", "IsUserProfileComplete" }) a.Remove(key);
            JsonSerializer.CreateDefault().Populate(a.CreateReader(), c.Me);
            return true;
        };
        h["UpdateProfileImage"] = c =>
        {
            var (me, image) = (c.Me, c.B["ProfileImage"]?.ToObject<byte[]>());
            if (image == null) return me.PhotoUri = null;
            var name = $"profile-{me.UserId}-{c.S.NextId()}.jpg";
            c.S.Files[name] = image;
            return me.PhotoUri = "{files}" + name;
        };
        h["UpdateAzureNotificationsTags"] = c =>
        {
            var me = c.Me;
            me.Tags = [$"u-{me.UserId}", .. c.S.D.Events.Where(e => e.Registrations.Any(r => Eq(r.Email, me.Email))).Select(e => $"e-{e.EventId}")];
            return true;
        };

        h["GetEventListItems"] = c => c.S.D.Events.Where(e => e.EventName?.Contains(c.Qs("searchTerm") ?? "", StringComparison.OrdinalIgnoreCase) == true)
            .Select(As<EventListItemModel>).ToList();
        h["GetMyEventListItems"] = c => c.S.D.Events.Where(e => HasRole(e, c.Me.Email)).Select(As<MyEventListItemModel>).ToList();
        h["GetEventInfo"] = c =>
        {
            var info = As<EventInfoModel>(c.Ev);
            info.IsUserModeratorForEvent = c.Mod;
            info.Rating = c.Rating("Event", c.Ev.EventId);
            return info;
        };
        h["SaveEventRating"] = c => { c.Me.Ratings[$"Event:{c.Ev.EventId}"] = c.Qi("Rating"); return true; };
        h["GetMyTicket"] = c =>
        {
            var r = c.Reg ?? throw new Fail(ResultCodes.NoData, "Not registered for this event.");
            return new MyTicketModel { EventName = c.Ev.EventName, RegistrantName = c.Me.Name, ConfirmationCode = r.ConfirmationCode, Tickets = r.Tickets, ConfirmationCodeBarcodeImageByteArray = Barcode(r.ConfirmationCode ?? "") };
        };
        h["GetAttendee"] = c =>
        {
            var u = c.S.User(c.Qs("email")) ?? throw NoAccount;
            var a = As<AttendeeModel>(u);
            a.RegistrationId = c.Ev.Registrations.FirstOrDefault(r => Eq(r.Email, u.Email))?.RegistrationId ?? 0;
            a.IsUserProfileComplete = !string.IsNullOrEmpty(u.FirstName) && !string.IsNullOrEmpty(u.LastName);
            return a;
        };
        h["GetEventAttendeeList"] = c => c.Ev.Registrations.Select(r => (r, u: c.S.User(r.Email))).Where(x => x.u != null).Select(x =>
        {
            var a = As<EventAttendeeListItemModel>(x.u!);
            (a.RegistrationId, a.RegistrationTypeIncludedInAttendeeList) = (x.r.RegistrationId, x.r.InAttendeeList);
            return a;
        }).ToList();
        h["GetEventRegistrationOptions"] = c => c.Ev.RegistrationOptions;
        h["GetEventPhotos"] = c => c.Ev.Photos;
        h["GetEventUnreadCounts"] = c => new EventUnreadCountsModel
        {
            UnreadMessagesCount = c.Ev.Messages.Count(m => Eq(m.To, c.Me.Email) && !m.Read),
            UnreadNotificationsCount = c.Reg is { } r ? Notifications(c, r).Count(n => !n.ReadBy.Any(e => Eq(e, c.Me.Email))) : 0,
            PendingMeetingsCount = c.Ev.Meetings.Count(m => m.MeetingUsers.Any(u => Eq(u.Email, c.Me.Email) && u.MeetingUserStatus == MeetingUserStatuses.Invited)),
        };

        h["GetContactList"] = c => Contacts(c).Select(As<ContactListItemApiModel>).ToList();
        h["GetContact"] = c => { _ = c.Me; return As<ContactApiModel>(c.S.User((string?)c.B["ContactEmail"]) ?? throw NoAccount); };
        h["AddContact"] = c =>
        {
            var u = c.S.User((string?)c.B["ContactEmail"]) ?? c.S.User((int?)c.B["ContactUserId"] ?? 0) ?? throw NoAccount;
            if (!c.Me.Contacts.Contains(u.UserId!.Value)) c.Me.Contacts.Add(u.UserId.Value);
            return true;
        };
        h["DeleteContact"] = c => c.Me.Contacts.Remove(c.S.User((string?)c.B["ContactEmail"])?.UserId ?? 0);
        h["ExportContactList"] = c =>
        {
            var to = (string?)c.B["SendToEmailAddress"];
            if (string.IsNullOrWhiteSpace(to)) throw new Fail(ResultCodes.InvalidParameters, "No address to send to.");
            var (ext, bytes) = Export((ExportFileType)(int)c.B["FileType"]!, $"Stand-in for the event API server: contacts of {c.Me.Email}",
                Contacts(c).Select(u => new[] { u.FirstName, u.LastName, u.Email, u.Title, u.Organization, u.Phone }.Select(v => v ?? "").ToArray())
                    .Prepend(["First name", "Last name", "E-mail", "Title", "Organization", "Phone"]));
            c.S.Mail(to, "Your contacts", $"Your contacts from {c.Ev.EventName} are attached.", "contacts." + ext, bytes);
            return true;
        };

        h["SendMessage"] = c =>
        {
            var m = c.B["Message"]?.ToObject<MessageModel>() ?? throw new FormatException("No message.");
            var to = c.S.User(m.RecipientEmail) ?? throw NoAccount;
            c.Ev.Messages.Add(new Msg { MessageId = c.S.NextId(), From = c.Me.Email!, To = to.Email!, Text = m.MessageText ?? "", Date = DateTime.UtcNow });
            return true;
        };
        h["GetConversationsForUser"] = c =>
        {
            var me = c.Me.Email!;
            var list = c.Ev.Messages.Where(m => Eq(m.From, me) || Eq(m.To, me)).GroupBy(m => Other(m, me).ToLowerInvariant())
                .Select(g => (g, last: g.MaxBy(m => m.MessageId)!)).Where(x => x.last.MessageId > After(c, "lastMessageId")).OrderByDescending(x => x.last.MessageId)
                .Select(x => new UserConversationSummaryModel
                {
                    RecipientEmail = Other(x.last, me), RecipientUserId = c.S.User(x.g.Key)?.UserId ?? 0, LastMessage = View(x.last, me),
                    UnreadMessageCount = x.g.Count(m => Eq(m.To, me) && !m.Read),
                }).ToList();
            return list.Count == 0 && c.Qs("lastMessageId") != null ? throw new Fail(ResultCodes.NoData, "No new messages.") : list;
        };
        h["GetMessagesForConversation"] = c =>
        {
            var (me, other) = (c.Me.Email!, c.Qs("recipientEmail"));
            var list = c.Ev.Messages.Where(m => m.MessageId > After(c, "lastMessageId") && (Eq(m.From, me) && Eq(m.To, other) || Eq(m.From, other) && Eq(m.To, me)))
                .OrderBy(m => m.MessageId).ToList();
            var result = new EventMessagesForConversationModel { MessagesHistory = list.Select(m => View(m, me)).ToList() };
            list.Where(m => Eq(m.To, me)).ToList().ForEach(m => m.Read = true);
            return result;
        };

        h["GetNotificationListForRegistrant"] = c => Notifications(c, c.MyReg).OrderByDescending(n => n.NotificationId).Select(n =>
        {
            var m = As<NotificationModel>(n);
            m.IsRead = n.ReadBy.Any(e => Eq(e, c.Me.Email));
            return m;
        }).ToList();
        h["MarkSelectedNotificationAsReadForUser"] = c =>
        {
            var n = Ctx.Find(Notifications(c, c.MyReg), n => n.NotificationId == c.Qi("NotificationId"));
            if (!n.ReadBy.Any(e => Eq(e, c.Me.Email))) n.ReadBy.Add(c.Me.Email!);
            return true;
        };
        h["SendNotification"] = c =>
        {
            if (!c.Mod) throw new Fail(ResultCodes.AccessForbidden, "Only a moderator may send notifications.");
            c.Ev.Notifications.Add(new Notif
            {
                NotificationId = c.S.NextId(), Name = (string?)c.B["NotificationName"], MessageText = (string?)c.B["NotificationText"],
                OptionIds = c.B["RegistrationOptionIds"]?.ToObject<List<int>>() ?? [], IsProcessed = true, ProcessedOnTimeInUtc = DateTime.UtcNow,
            });
            return true;
        };

        h["GetPosts"] = c =>
        {
            _ = c.MyReg;
            return c.Ev.Posts.Where(p => p.PostId > After(c, "lastPostId")).Select(p =>
            {
                var v = As<EventPostApiModel>(p);
                v.PostedByCurrentAppUser = Eq(p.PostedByEmail, c.Me.Email);
                v.CurrentUserCanDeletePost = v.PostedByCurrentAppUser || c.Mod;
                return v;
            }).ToList();
        };
        h["AddPost"] = c =>
        {
            _ = c.MyReg;
            var (text, image, id) = ((string?)c.B["PostText"], c.B["PostImageBytes"]?.ToObject<byte[]>(), c.S.NextId());
            if (string.IsNullOrWhiteSpace(text) && image == null) throw new Fail(ResultCodes.InvalidParameters, "The post is empty.");
            if (image != null) c.S.Files[$"post-{id}.jpg"] = image;
            c.Ev.Posts.Add(new EventPostApiModel
            {
                PostId = id, EventId = c.Ev.EventId, PostText = text, PostImageUri = image == null ? null : $"{{files}}post-{id}.jpg",
                AddedOn = DateTime.UtcNow, PostedByName = c.Me.Name, PostedByEmail = c.Me.Email,
            });
            return true;
        };
        h["DeletePost"] = c =>
        {
            var id = c.Qi("postId");
            var e = Ctx.Find(c.S.D.Events, e => e.Posts.Any(p => p.PostId == id));
            var post = e.Posts.First(p => p.PostId == id);
            if (!Eq(post.PostedByEmail, c.Me.Email) && !e.Moderators.Any(m => Eq(m, c.Me.Email)) && !c.Me.IsCloudUser && !c.Me.IsCustomerUser)
                throw new Fail(ResultCodes.AccessForbidden, "Only its author, a moderator, a cloud or a customer user may delete a post.");
            return e.Posts.Remove(post);
        };

        h["GetGameScores"] = c =>
        {
            var g = As<GamesAndPrizesListModel>(c.Ev.Games);
            var ranked = c.Ev.Registrations.OrderByDescending(r => r.Score).ToList();
            g.GameScores = ranked.Select(r => (r, u: c.S.User(r.Email)))
                .Select(x => new GameScoresListItemModel { FirstName = x.u?.FirstName, LastName = x.u?.LastName, Score = x.r.Score }).ToList();
            if (c.Reg is { } mine) (g.CurrentUserScore, g.CurrentUserPlace) = (mine.Score, ranked.IndexOf(mine) + 1);
            return g;
        };
        h["GetAttendanceCertificatesForRegistrant"] = c =>
        {
            var (e, r) = (c.Ev, c.MyReg);
            return new AttendanceCertificateListApiModel
            {
                EventCertificate = e.HasCertificate
                    ? new() { Title = e.EventName, EventId = e.EventId, StartDate = e.EventStartDateInUtc, EndDate = e.EventEndDateInUtc, IsCheckedIn = r.CheckedIn }
                    : null,
                SessionCertificates = e.Sessions.Where(s => s.HasCertificate).Select(s => new AttendanceCertificateListItemApiModel
                {
                    Title = s.Title, EventId = e.EventId, SessionId = s.EventSessionId, StartDate = s.StartDateInEventTimeZone, EndDate = s.EndDateInEventTimeZone,
                    IsCheckedIn = c.Me.CheckedIn.Contains(s.EventSessionId),
                }).ToList(),
            };
        };
        h["GetAttendanceCertificate"] = c =>
        {
            var r = c.MyReg;
            var s = c.Qs("sessionId") is { } id ? c.Ses(int.Parse(id)) : null;
            if (!(s?.HasCertificate ?? c.Ev.HasCertificate)) throw new Fail(ResultCodes.NoData, "No certificate.");
            var (title, isIn) = (s?.Title ?? c.Ev.EventName, s == null ? r.CheckedIn : c.Me.CheckedIn.Contains(s.EventSessionId));
            return new AttendanceCertificateApiModel
            {
                CertificateName = $"{title} - Certificate of attendance", IsCheckedIn = isIn,
                FileByteArray = isIn ? Pdf(["Stand-in for the event API server: certificate of attendance", "", $"{c.Me.Name} attended {title}", $"{c.Ev.EventName}"]) : null,
            };
        };
    }
}
