// Stand-in for the event API server: the commands of polls, questions, surveys, session feedback and meetings.
using System.Collections.ObjectModel;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using Jolly.Eventleaf.Api.Models.Guide;
using static GuideService.Store;
using static Jolly.Eventleaf.Api.Models.Guide.CanAttendeeAskQuestionResultCode;

namespace GuideService;

static class InteractionHandlers
{
    static string? Title(Ctx c, int sessionId) => c.Ev.Sessions.FirstOrDefault(s => s.EventSessionId == sessionId)?.Title;

    static IEnumerable<Poll> Posted(Ctx c) => c.Ev.Polls.Where(p => p.PostedOn != null);

    static Poll Poll(Ctx c, IEnumerable<Poll> polls) => Ctx.Find(polls, p => p.PollId == c.Qi("pollId"));

    /// <summary>The answers in a response: a multiple selection sends them joined by "*!*"; an item's text is what precedes its "*!*".</summary>
    static string[] Parts(Poll p, string? response) => p.QuestionType == QuestionType.MultipleSelection ? (response ?? "").Split("*!*") : [response ?? ""];

    static string Item(string item) => item.Split("*!*")[0];

    static PollSummaryModel Sum(Ctx c, Poll p)
    {
        var m = As<PollSummaryModel>(p);
        (m.EventId, m.SessionTitle) = (c.Ev.EventId, Title(c, p.SessionId));
        if (c.Ans($"Poll:{p.PollId}") is { } a) (m.HasResponded, m.Response, m.ResponseDate) = (true, (string?)a.Value, a.Date);
        return m;
    }

    static void Fill(Poll p, AddPollModel m) => (p.SessionId, p.Question, p.QuestionType, p.Items, p.IncludeOtherOption, p.DefaultValue) =
        (m.SessionId, m.Question, m.QuestionType, m.AnswerOptions, m.IncludeOtherOption, m.DefaultAnswer);

    static CanAttendeeAskQuestionResultCode CanAsk(Ctx c, Session s)
    {
        var r = c.MyReg;
        if (r.RegistrationId != c.Qi("registrationId")) throw new Fail(ResultCodes.AccessForbidden, "Not your registration.", SessionQuestionsNotOpen);
        return !s.QAndAOpen ? SessionQuestionsNotOpen
            : c.Ev.Questions.Count(q => q.SessionId == s.EventSessionId && q.RegistrationId == r.RegistrationId) >= s.MaxQuestions ? MaxQuestionForAttendeeReached : Allowed;
    }

    static bool Member(MeetingModel m, string? email) => m.MeetingUsers.Any(u => Eq(u.Email, email));

    static MeetingModel Meeting(Ctx c) => Ctx.Find(c.Ev.Meetings, m => m.MeetingId == c.Qi("meetingId") && Member(m, c.Me.Email));

    static MeetingModel Own(Ctx c, MeetingModel m) => m.MeetingUsers.Any(u => u.IsMeetingCreator && Eq(u.Email, c.Me.Email)) ? m
        : throw new Fail(ResultCodes.AccessForbidden, "Only its organiser may change a meeting.");

    static MeetingModel View(Ctx c, MeetingModel m)
    {
        var v = As<MeetingModel>(m);
        var me = v.MeetingUsers.First(u => Eq(u.Email, c.Me.Email));
        (v.MeetingUserStatus, v.IsMeetingCreatedByCurrentUser) = (me.MeetingUserStatus, me.IsMeetingCreator);
        return v;
    }

    /// <summary>The organiser first, then each invitee found by user id or e-mail, keeping the status of those already in.</summary>
    static List<MeetingUserModel> Users(Ctx c, MeetingModel sent, MeetingModel? old)
    {
        var list = new List<MeetingUserModel> { old?.MeetingUsers.First(u => u.IsMeetingCreator)
            ?? new() { UserId = c.Me.UserId ?? 0, Email = c.Me.Email, IsMeetingCreator = true, MeetingUserStatus = MeetingUserStatuses.Accepted } };
        foreach (var u in sent.MeetingUsers)
        {
            var user = (u.UserId > 0 ? c.S.User(u.UserId) : null) ?? c.S.User(u.Email);
            var email = user?.Email ?? u.Email;
            if (string.IsNullOrEmpty(email) || list.Any(x => Eq(x.Email, email))) continue;
            list.Add(old?.MeetingUsers.FirstOrDefault(x => Eq(x.Email, email)) ?? new() { UserId = user?.UserId ?? 0, Email = email });
        }
        return list;
    }

    static MeetingModel Sent(Ctx c) => c.B["MeetingInfo"]?.ToObject<MeetingModel>() ?? throw new FormatException("No meeting.");

    public static void Add(Dictionary<string, Func<Ctx, object?>> h)
    {
        h["GetUserPollListForSession"] = c => Posted(c).Where(p => p.SessionId == c.Qi("selectedSessionId")).Select(p => Sum(c, p)).ToList();
        h["GetUserPollListForEntireEvent"] = c => Posted(c).Select(p => Sum(c, p)).ToList();
        h["GetModeratorPollListForSession"] = c =>
        {
            var s = c.Ses(c.Qi("selectedSessionId"));
            c.MustModerate(s);
            return c.Ev.Polls.Where(p => p.SessionId == s.EventSessionId).Select(p => Sum(c, p)).ToList();
        };
        h["GetAllowedSessionsForModerator"] = c => new PollSessionSelectionModel { SessionList = c.Ev.Sessions.Where(c.CanModerate).Select(s => ContentHandlers.Sum(c, s)).ToList() };
        h["GetAllowedSessionsForUser"] = c => new PollSessionSelectionModel
        {
            SessionList = c.Ev.Sessions.Where(s => Posted(c).Any(p => p.SessionId == s.EventSessionId)).Select(s => ContentHandlers.Sum(c, s)).ToList(),
        };
        h["GetPollDetailForRegistrant"] = c =>
        {
            var p = Poll(c, Posted(c));
            var d = As<PollDetailModel>(p);
            d.SessionTitle = Title(c, p.SessionId);
            if (c.Ans($"Poll:{p.PollId}") is { } a)
            {
                var parts = Parts(p, (string?)a.Value);
                (d.HasResponded, d.Response, d.ResponseDate) = (true, (string?)a.Value, a.Date);
                d.IsSelected = p.Items.Select(i => parts.Contains(Item(i))).ToList();
                d.OtherValue = parts.Except(p.Items.Select(Item)).FirstOrDefault();
            }
            return d;
        };
        h["GetPollDetailForModerator"] = c =>
        {
            var p = Poll(c, c.Ev.Polls);
            c.MustModerate(c.Ses(p.SessionId));
            var d = As<ModeratorPollDetailModel>(p);
            (d.SessionTitle, d.ResponsesCount) = (Title(c, p.SessionId), c.Ev.Answers.Count(a => a.Key == $"Poll:{p.PollId}"));
            return d;
        };
        h["GetPollResponsesCounts"] = c =>
        {
            var p = Poll(c, c.Ev.Polls);
            var responses = c.Ev.Answers.Where(a => a.Key == $"Poll:{p.PollId}").Select(a => Parts(p, (string?)a.Value)).ToList();
            IEnumerable<string> names = p.QuestionType == QuestionType.YesAndNo ? ["Yes", "No"] : p.Items.Select(Item);
            return new GuidePollResponsesCountsModel
            {
                TotalCountOfAllResponses = responses.Count,
                ResponsesCounts = names.Concat(responses.SelectMany(r => r)).Distinct()
                    .Select(n => new GuidePollResponseCountModel { Response = n, ResponseCount = responses.Count(r => r.Contains(n)) }).ToList(),
            };
        };
        h["SubmitPollResponse"] = c =>
        {
            var (p, response) = (Poll(c, Posted(c)), c.Qs("pollResponse"));
            _ = c.MyReg;
            if (string.IsNullOrWhiteSpace(response)) throw new Fail(ResultCodes.InvalidParameters, "No response.");
            c.Answer($"Poll:{p.PollId}", response);
            c.Points($"PollAnswer:{p.PollId}", t => t.PointsPerPollAnswered);
            return true;
        };
        h["AddPoll"] = c =>
        {
            var m = c.Body<AddPollModel>();
            c.MustModerate(c.Ses(m.SessionId));
            var p = new Poll { PollId = c.S.NextId() };
            Fill(p, m);
            c.Ev.Polls.Add(p);
            return p.PollId;
        };
        h["UpdatePoll"] = c =>
        {
            var m = c.Body<UpdatePollModel>();
            c.MustModerate(c.Ses(m.SessionId));
            Fill(Ctx.Find(c.Ev.Polls, p => p.PollId == m.PollId), m);
            return true;
        };
        h["DeletePoll"] = c =>
        {
            var m = c.Body<DeletePollModel>();
            c.MustModerate(c.Ses(m.SessionId));
            c.Ev.Answers.RemoveAll(a => a.Key == $"Poll:{m.PollId}");
            return c.Ev.Polls.Remove(Ctx.Find(c.Ev.Polls, p => p.PollId == m.PollId));
        };
        h["PostPollWithResultCode"] = c =>
        {
            var p = Poll(c, c.Ev.Polls);
            c.MustModerate(c.Ses(p.SessionId), PostPollResultCode.AccessDenied);
            p.PostedOn ??= DateTime.UtcNow;
            return PostPollResultCode.Success;
        };

        h["GetQuestionList"] = c =>
        {
            var s = c.Ses(c.Qi("sessionId"));
            c.MustModerate(s);
            return new QuestionsForSessionModel
            {
                IsQAndAEnabled = s.QAndAOpen,
                QuestionsForSession = c.Ev.Questions.Where(q => q.SessionId == s.EventSessionId).Select(As<QuestionForSessionDetailModel>).ToList(),
            };
        };
        h["SetQAndAStatusForSession"] = c =>
        {
            var s = c.Ses(c.Qi("sessionId"));
            c.MustModerate(s);
            s.QAndAOpen = c.Qb("isOpen");
            return true;
        };
        h["CanAttendeeAskQuestionForSession"] = c => CanAsk(c, c.Ses(c.Qi("sessionId")));
        h["SubmitQuestion"] = c =>
        {
            var (s, text) = (c.Ses(c.Qi("sessionId")), c.Qs("question"));
            if (CanAsk(c, s) is var can && can != Allowed) throw new Fail(ResultCodes.AccessForbidden, can.ToString());
            if (string.IsNullOrWhiteSpace(text)) throw new Fail(ResultCodes.InvalidParameters, "No question.");
            var q = new Question { QuestionId = c.S.NextId(), SessionId = s.EventSessionId, RegistrationId = c.MyReg.RegistrationId, Question = text, AttendeeName = c.Me.Name };
            c.Ev.Questions.Add(q);
            c.Points($"Question:{q.QuestionId}", t => t.PointsPerQuestionAsked);
            return true;
        };
        h["UpdateQuestionStatus"] = c =>
        {
            var (s, status) = (c.Ses(c.Qi("sessionId")), c.Qe<QuestionsForSessionsHelper.QuestionStatus>("newStatus"));
            c.MustModerate(s);
            Ctx.Find(c.Ev.Questions, q => q.QuestionId == c.Qi("questionId") && q.SessionId == s.EventSessionId).Status = status;
            return true;
        };

        h["GetEventSurveyList"] = c =>
        {
            _ = c.MyReg;
            return c.Ev.Surveys.Select(v =>
            {
                var m = As<EventSurveyListItemModel>(v);
                (m.HasResponded, m.ResponseDate) = c.Ans($"Survey:{v.SurveyId}") is { } a ? (true, a.Date) : (false, (DateTime?)null);
                return m;
            }).ToList();
        };
        h["GetEventSurveyDetail"] = c =>
        {
            var v = Ctx.Find(c.Ev.Surveys, v => v.SurveyId == c.Qi("surveyId"));
            var d = As<EventSurveyDetailModel>(v);
            if (c.Ans($"Survey:{v.SurveyId}") is { } a) (d.HasResponded, d.ResponseDate, d.SurveyForm) = (true, a.Date, a.Value!.ToObject<ObservableCollection<MobileFormElements>>()!);
            return d;
        };
        h["SubmitEventSurveyResponse"] = c =>
        {
            _ = c.MyReg;
            var v = Ctx.Find(c.Ev.Surveys, v => v.SurveyId == (int)c.B["SurveyId"]!);
            if (v.CloseDate < DateTime.UtcNow) throw new Fail(ResultCodes.AccessForbidden, "The survey is closed.");
            c.Answer($"Survey:{v.SurveyId}", c.B["SurveyForm"]);
            c.Points($"Survey:{v.SurveyId}", t => t.PointsPerSurveyCompletion);
            return true;
        };
        h["GetSessionFeedbackDetails"] = c =>
        {
            var s = c.Ses(c.Qi("sessionId"));
            var d = As<SessionFeedbackDetailsModel>(s.Feedback ?? throw new Fail(ResultCodes.NoData, "This session has no feedback form."));
            if (c.Ans($"Feedback:{s.EventSessionId}") is { } a) (d.HasResponded, d.ResponseDate, d.FeedbackForm) = (true, a.Date, a.Value!.ToObject<ObservableCollection<MobileFormElements>>()!);
            return d;
        };
        h["SubmitFeedbackResponse"] = c =>
        {
            _ = c.MyReg;
            var s = c.Ses((int)c.B["SessionId"]!);
            if (s.Feedback == null) throw new Fail(ResultCodes.NoData, "This session has no feedback form.");
            c.Answer($"Feedback:{s.EventSessionId}", c.B["FeedbackForm"]);
            return true;
        };

        h["GetMyMeetingListForEvent"] = c => c.Ev.Meetings.Where(m => Member(m, c.Me.Email)).OrderBy(m => m.StartDate).Select(m => View(c, m)).ToList();
        h["GetMeeting"] = c => View(c, Meeting(c));
        h["AddMeeting"] = c =>
        {
            var m = Sent(c);
            (m.MeetingId, m.EventId, m.MeetingUsers) = (c.S.NextId(), c.Ev.EventId, Users(c, m, null));
            c.Ev.Meetings.Add(m);
            return m.MeetingId;
        };
        h["UpdateMeeting"] = c =>
        {
            var (m, notify) = (Sent(c), c.Qb("sendUpdateNotifications"));
            var old = Own(c, Ctx.Find(c.Ev.Meetings, x => x.MeetingId == m.MeetingId && Member(x, c.Me.Email)));
            (old.Title, old.Description, old.Location, old.StartDate, old.EndDate) = (m.Title, m.Description, m.Location, m.StartDate, m.EndDate);
            if (m.MeetingUsers.Count > 0) old.MeetingUsers = Users(c, m, old);
            if (notify)
                foreach (var u in old.MeetingUsers.Where(u => !u.IsMeetingCreator))
                    c.S.Mail(u.Email!, "Meeting changed", $"{c.Me.Name} changed the meeting \"{old.Title}\": {old.Location}, {old.StartDate:g} - {old.EndDate:t}.");
            return true;
        };
        h["DeleteMeeting"] = c => c.Ev.Meetings.Remove(Own(c, Meeting(c)));
        h["SetMeetingUserStatus"] = c =>
        {
            var status = c.Qe<MeetingUserStatuses>("status");
            Meeting(c).MeetingUsers.First(u => Eq(u.Email, c.Me.Email)).MeetingUserStatus = status;
            return true;
        };
    }
}
